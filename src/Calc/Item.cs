/*
 * Modal dialog for creating or editing either a variable or a function: a name, a value (for a
 * function, its definition) and a hint. The Subtree passed to a constructor is kept and decides
 * which label, validators and result fields apply. The Validating handlers only show or clear
 * ErrorProvider icons; the OK handler reruns the same checks and keeps the dialog open on failure.
 * After it closes, the caller reads Key, Value, Hint and, for functions, Definition from the
 * public fields.
 */
namespace Calc
{
    using System;
    using System.Drawing;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Text.RegularExpressions;

    public class Item : Form
    {
        #region Fields
        private Subtree subtree;
        public string Key;
        public string Value;
        public string Hint;
        public string Definition;

        private Label lb_key;
        private Label lb_value;
        private Label lb_hint;
        private TextBox tb_key;
        private TextBox tb_value;
        private TextBox tb_hint;
        private Button pb_ok;
        private Button pb_cancel;
        private ErrorProvider errorProvider;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Create mode: the name box stays enabled, so the name validators check the name's syntax
        /// and that it is not already used.
        /// </summary>
        public Item(Subtree s, string caption)
        {
            InitializeComponent();
            this.Text = caption;
            Translate(s);
        }

        /// <summary>
        /// Edit mode: disabling tb_key makes both name validators return true at once, so the
        /// existing name is accepted without the "already exists" check.
        /// </summary>
        public Item(Subtree s, string key, string value, string hint)
        {
            InitializeComponent();
            if (s == Subtree.Function)
                this.Text = Strings.Get("builder.change.function");
            else
                this.Text = Strings.Get("builder.change.variable");
            tb_key.Enabled = false;
            tb_key.Text = key;
            tb_value.Text = value;
            tb_hint.Text = hint;
            Translate(s);
        }

		#endregion

		#region Translate
		/// <summary>
		/// Must run after InitializeComponent because it writes control text. It also stores the
		/// subtree that every validator and pb_ok_Click branch on.
		/// </summary>
		private void Translate(Subtree s)
		{
			subtree = s;
			lb_key.Text			= Strings.Get("item.name") + " : ";
			lb_hint.Text		= Strings.Get("item.hint") + " : ";
			switch(s)
			{
				case Subtree.Variable:
					lb_value.Text = Strings.Get("item.value") + " : ";
					break;
				case Subtree.Function:
					lb_value.Text = Strings.Get("item.definition") + " : ";
					break;
			}
			pb_ok.Text			= Strings.Get("form.ok");
			pb_cancel.Text		= Strings.Get("form.cancel");
		}
		#endregion
        
		#region Dispose
		/// <summary>
		///Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lb_key = new System.Windows.Forms.Label();
			this.lb_value = new System.Windows.Forms.Label();
			this.lb_hint = new System.Windows.Forms.Label();
			this.tb_key = new System.Windows.Forms.TextBox();
			this.tb_value = new System.Windows.Forms.TextBox();
			this.tb_hint = new System.Windows.Forms.TextBox();
			this.pb_ok = new System.Windows.Forms.Button();
			this.pb_cancel = new System.Windows.Forms.Button();
			this.errorProvider = new System.Windows.Forms.ErrorProvider();
			this.SuspendLayout();
			// 
			// lb_key
			// 
			this.lb_key.BackColor = System.Drawing.SystemColors.Control;
			this.lb_key.Location = new System.Drawing.Point(16, 8);
			this.lb_key.Name = "lb_key";
			this.lb_key.Size = new System.Drawing.Size(248, 20);
			this.lb_key.TabIndex = 0;
			// 
			// lb_value
			// 
			this.lb_value.BackColor = System.Drawing.SystemColors.Control;
			this.lb_value.Location = new System.Drawing.Point(16, 48);
			this.lb_value.Name = "lb_value";
			this.lb_value.Size = new System.Drawing.Size(248, 20);
			this.lb_value.TabIndex = 1;
			// 
			// lb_hint
			// 
			this.lb_hint.BackColor = System.Drawing.SystemColors.Control;
			this.lb_hint.Location = new System.Drawing.Point(16, 88);
			this.lb_hint.Name = "lb_hint";
			this.lb_hint.Size = new System.Drawing.Size(248, 20);
			this.lb_hint.TabIndex = 2;
			// 
			// tb_key
			// 
			this.tb_key.Location = new System.Drawing.Point(16, 24);
			this.tb_key.Name = "tb_key";
			this.tb_key.Size = new System.Drawing.Size(248, 20);
			this.tb_key.TabIndex = 4;
			this.tb_key.Text = "";
			this.tb_key.Validating += new System.ComponentModel.CancelEventHandler(this.tb_key_Validating);
			// 
			// tb_value
			// 
			this.tb_value.Location = new System.Drawing.Point(16, 64);
			this.tb_value.Name = "tb_value";
			this.tb_value.Size = new System.Drawing.Size(248, 20);
			this.tb_value.TabIndex = 5;
			this.tb_value.Text = "";
			this.tb_value.Validating += new System.ComponentModel.CancelEventHandler(this.tb_value_Validating);
			// 
			// tb_hint
			// 
			this.tb_hint.Location = new System.Drawing.Point(16, 104);
			this.tb_hint.Name = "tb_hint";
			this.tb_hint.Size = new System.Drawing.Size(248, 20);
			this.tb_hint.TabIndex = 6;
			this.tb_hint.Text = "";
			this.tb_hint.Validating += new System.ComponentModel.CancelEventHandler(this.tb_hint_Validating);
			// 
			// pb_ok
			// 
			this.pb_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.pb_ok.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.pb_ok.Location = new System.Drawing.Point(72, 136);
			this.pb_ok.Name = "pb_ok";
			this.pb_ok.Size = new System.Drawing.Size(72, 24);
			this.pb_ok.TabIndex = 8;
			this.pb_ok.Click += new System.EventHandler(this.pb_ok_Click);
			// 
			// pb_cancel
			// 
			this.pb_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.pb_cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.pb_cancel.Location = new System.Drawing.Point(152, 136);
			this.pb_cancel.Name = "pb_cancel";
			this.pb_cancel.Size = new System.Drawing.Size(64, 24);
			this.pb_cancel.TabIndex = 9;
			this.pb_cancel.Click += new System.EventHandler(this.pb_cancel_Click);
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// Item
			// 
			this.AcceptButton = this.pb_ok;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.pb_cancel;
			this.ClientSize = new System.Drawing.Size(282, 168);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.pb_cancel,
                                                                          this.pb_ok,
                                                                          this.tb_hint,
                                                                          this.tb_value,
                                                                          this.tb_key,
                                                                          this.lb_hint,
                                                                          this.lb_value,
                                                                          this.lb_key});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "Item";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Item";
			this.ResumeLayout(false);
		}
		#endregion

		#region Button events
		/// <summary>
		/// The button's DialogResult is Cancel, so the caller sees Cancel and the public fields
		/// stay unset.
		/// </summary>
		private void pb_cancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// The non-short-circuit &amp; runs both validators, so both fields get their error icons
		/// in one click.
		/// </summary>
		private void pb_ok_Click(object sender, EventArgs e)
		{
			bool go;

			if(subtree == Subtree.Function)
				go = ValidateFunctionName() & ValidateDefinition();
			else
				go = ValidateVariableName() & ValidateVariableValue();

			if(!go)
			{
				// pb_ok has DialogResult OK; resetting it to None stops the form from closing.
				DialogResult = DialogResult.None;
				return;
			}

			Key = tb_key.Text;

			if(subtree == Subtree.Function)
			{
				string def = tb_value.Text;
				Definition = def;
				// For a function, Value holds the argument count derived from the definition
				// rather than the typed text.
				Value = NumberOfArgs(def);
			}
			else
			{
				Value = tb_value.Text;
			}
			Hint = tb_hint.Text;

			Close();
		}

		private string NumberOfArgs(string def)
		{
            int num = 0;
			Regex re = new Regex(@"@\d+");
			MatchCollection mc = re.Matches(def);
			foreach(Match m in mc)
			{
				string digits = m.Value.Substring(1);
				int argument = int.Parse(digits);
				if(argument > num) num = argument;
			}
            return num.ToString();
		}

		#endregion
        
		#region Validating
		/// <summary>
		/// Does not set e.Cancel, so focus may leave an invalid field; pb_ok_Click is the real
		/// gate.
		/// </summary>
		private void tb_key_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
            if (subtree == Subtree.Function)
                ValidateFunctionName();
            else
                ValidateVariableName();
		}

        private bool ValidateVariableName()
        {
            if (!tb_key.Enabled) return true;

			// A name is a letter followed by letters, digits or underscores: "x_1" passes, "1x"
			// and "a-b" fail.
			if(!Regex.IsMatch(tb_key.Text, @"^([A-Za-z]{1}[A-Za-z0-9_]*)$"))
			{
				errorProvider.SetError(tb_key, Strings.Get("item.invalid.name"));
				return false;
			}
            IDictionary variables = ToolBox.Instance.Variables;
			if(variables.Contains(tb_key.Text))
			{
				errorProvider.SetError(tb_key, Strings.Get("item.variable.exists"));
				return false;
			}

			tb_key.Text = tb_key.Text;
			// Passing null clears any earlier error icon on the box.
			errorProvider.SetError(tb_key, null);
			return true;
        }

        private bool ValidateFunctionName()
        {
            if (!tb_key.Enabled) return true;

            if(!Regex.IsMatch(tb_key.Text, @"^([A-Za-z]{1}[A-Za-z0-9_]*)$"))
			{
				errorProvider.SetError(tb_key, Strings.Get("item.invalid.name"));
				return false;
			}
            Functions f = ToolBox.Instance.Functions;
			if(f.Exists(tb_key.Text))
			{
				errorProvider.SetError(tb_key, Strings.Get("item.function.exists"));
				return false;
			}
	
			tb_key.Text = tb_key.Text;
			errorProvider.SetError(tb_key, null);
			return true;
        }

		private void tb_value_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
            if (subtree == Subtree.Function)
                ValidateDefinition();
            else
                ValidateVariableValue();
		}

        private bool ValidateDefinition()
        {
            // A definition only needs to be non-blank; it is stored trimmed.
            if (tb_value.Text.Trim() != "")
            {
                errorProvider.SetError(tb_value, null);
                tb_value.Text = tb_value.Text.Trim();
                return true;
            }
            else
            {
                errorProvider.SetError(tb_value, Strings.Get("item.function.definition"));
                return false;
            }
        }

        private bool IsReal(string s)
        {
            try
            {
                Real.Parse(s);
                return true;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// Accepts a fraction (a/b, or four slash-separated integers), #h hex, #o octal, #b binary,
        /// or any text Real.Parse accepts. Accepted text is rewritten in Real's own format when
        /// Real.Parse succeeds; otherwise the trimmed text is kept as typed.
        /// </summary>
        private bool ValidateVariableValue()
		{
            string val = tb_value.Text.Trim();
			//Check if value is a fraction, a hexadecimal, octal or binary number, or a real
			if((Regex.IsMatch(val, @"^(([+-]?\d+\/[+-]?\d+\/[+-]?\d+\/[+-]?\d+)|([+-]?\d+\/[+-]?\d+))$"))
				||(Regex.IsMatch(val, @"^(#h[A-Fa-f0-9]+)$"))
				||(Regex.IsMatch(val, @"^(#o[0-7]+)$"))
				||(Regex.IsMatch(val, @"^(#b[01]+)$"))
				||(IsReal(val)))
			{
			    try
                {
                    tb_value.Text = Real.ToString(Real.Parse(val));				    
                }
                catch
                {
				    tb_value.Text = val;            
                }
				errorProvider.SetError(tb_value, null);
				return true;
			}
			else
			{
				errorProvider.SetError(tb_value, Strings.Get("item.variable.value"));
				return false;
			}
		}
		#endregion
        
		#region Hint Validating
		/// <summary>
		/// The hint is only trimmed and never rejected.
		/// </summary>
		private void tb_hint_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			tb_hint.Text = tb_hint.Text.Trim();
		}
		#endregion
	}
}
