/*
 * Evaluates a user-defined function: each argument's text replaces its numbered placeholder, from
 * @1 up. The resulting text is run through a new parser, token list and Evaluator.
 */
using System;
using Pelvavio.Mathematics;

namespace Calc
{
	public class UDF
	{
		private Number[] parameters;
		private string definition;
		private DegRadGrad drg;
		private NumberSize size;

		public UDF(Number[] parameters, string definition, DegRadGrad drg, NumberSize size)
		{
			this.parameters = parameters;
			this.definition = definition;
			this.drg = drg;
			this.size = size;
		}
		
		public Number GetResult()
		{
			int i = 1;
			foreach (Number o in parameters)
			{
				definition = definition.Replace("@" + i, o.ToString());
				i++;
			}
			
			Parser p = new Parser(definition);
			Tokens t = new Tokens(p, size, ToolBox.Instance.Variables);
			
			Evaluator ev = new Evaluator(t, drg);
			
			System.Collections.IList ilist = ev.Result();
			string res = ilist[ ilist.Count-1 ].ToString();
			
			// Text with a slash after its first character is read as a Fraction, else as a Real.
			if (res.IndexOf("/") > 0)
				return new Fraction(res);
			else
			{
				return new Real(res);
			}
		}
	}
}
