using System;
using Pelvavio.Mathematics;

namespace Calc
{
	/// <summary>
	/// Computes a built-in function, one of Functions.xml without a definition, by its name on the
	/// argument values.
	/// </summary>
	public class FunctionResult
	{
		private string name;
		private DegRadGrad drg;
		private double[] parameters;

		public FunctionResult(string name, DegRadGrad drg, double[] parameters)
		{
			this.name = name;
			this.drg = drg;
			this.parameters = parameters;
		}

		/// <summary>
		/// Radians in one unit of the angular mode.
		/// </summary>
		private double RadiansPerUnit
		{
			get
			{
				switch (drg)
				{
					case DegRadGrad.Deg: return Math.PI / 180;
					case DegRadGrad.Grad: return Math.PI / 200;
				}
				return 1;
			}
		}

		public double Result
		{
			get
			{
				double x = parameters[0];
				switch (name)
				{
					// Trigonometric functions take angles in the angular mode's unit; the inverse
					// ones give them in it.
					case "sin": return Math.Sin(x * RadiansPerUnit);
					case "cos": return Math.Cos(x * RadiansPerUnit);
					case "tan": return Math.Tan(x * RadiansPerUnit);
					case "asin": return Math.Asin(x) / RadiansPerUnit;
					case "acos": return Math.Acos(x) / RadiansPerUnit;
					case "atan": return Math.Atan(x) / RadiansPerUnit;
					case "sinh": return Math.Sinh(x);
					case "cosh": return Math.Cosh(x);
					case "tanh": return Math.Tanh(x);
					case "exp": return Math.Exp(x);
					case "ln": return Math.Log(x);
					case "log": return Math.Log10(x);
					case "sqrt": return Math.Sqrt(x);
					case "abs": return Math.Abs(x);
					case "pow": return Math.Pow(x, parameters[1]);
				}

				// The rest take any number of arguments.
				double result = x;
				double sum = 0;
				foreach (double p in parameters)
				{
					sum += p;
					if (name == "min") result = Math.Min(result, p);
					if (name == "max") result = Math.Max(result, p);
				}
				switch (name)
				{
					case "min":
					case "max": return result;
					case "sum": return sum;
					case "average": return sum / parameters.Length;
				}
				throw new ArgumentException(name);
			}
		}
	}
}
