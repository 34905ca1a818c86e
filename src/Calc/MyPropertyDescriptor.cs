/*
 * Wraps an existing property descriptor so a property grid shows localized text for it. Category,
 * Description and DisplayName build keys from a fixed prefix plus the base category or the
 * property name, and look them up through Strings.Get. Every other member forwards to the wrapped
 * descriptor, so reading and writing values behaves exactly as the original property does.
 */
using System;
using System.ComponentModel;

namespace Calc
{
	/// <summary>
	/// PropertyDescriptor used for displaying .Net properties according to the current culture
	/// </summary>
	public class MyPropertyDescriptor : PropertyDescriptor 
	{
		/// <summary>
		/// Wrapped descriptor that receives all value access and type queries.
		/// </summary>
		private PropertyDescriptor baseProp ;
		
		public MyPropertyDescriptor( PropertyDescriptor baseProp,
									 Attribute[] filter)
									 : base(baseProp) 
		{
			this.baseProp = baseProp; 
		}
		
		public override string Category
		{ 
			get{ 
				// base.Category comes from the CategoryAttribute the base constructor copied from
				// baseProp, so a property marked "License" looks up
				// "PropertyGrid.Category.License".
				return Strings.Get( "PropertyGrid.Category." + base.Category ); 
			}
		} 
		
		public override string Description 
		{ 
			get{ 
				// Name is the wrapped property's name, so LicenseKey looks up
				// "PropertyGrid.Description.LicenseKey".
				return Strings.Get("PropertyGrid.Description." + this.Name); 
			} 
		} 
		public override string Name{ get { return baseProp.Name; } }
		public override string DisplayName 
		{ 
			get{ 
				return Strings.Get("PropertyGrid.DisplayName." + this.Name); 
			} 
		}
		public override bool IsReadOnly { get { return baseProp.IsReadOnly; } } 
		public override bool CanResetValue(object component){ return baseProp.CanResetValue(component); }
		public override Type ComponentType{ get { return baseProp.ComponentType; } }
		public override object GetValue(object component) { return baseProp.GetValue(component); } 
		public override Type PropertyType { get { return baseProp.PropertyType; } } 
		public override void ResetValue(object component) { baseProp.ResetValue(component); } 
		public override void SetValue(object component, object Value) { baseProp.SetValue(component, Value); }
		public override bool ShouldSerializeValue(object component) { return baseProp.ShouldSerializeValue(component); }
		 
	}
}
