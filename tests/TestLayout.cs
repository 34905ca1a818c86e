using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using Pelvavio.Mathematics;

namespace Calc
{
	/// <summary>
	/// Lays out a temporary copy of the run layout (bin/ beside xml/, ico/, history/ and
	/// expressions/) and makes its bin/ the working directory, as Paths expects, so no test
	/// writes the tracked data files.
	/// </summary>
	[SetUpFixture]
	public class TestLayout
	{
		public static string Root;

		[OneTimeSetUp]
		public void Lay()
		{
			Root = Path.Combine(Path.GetTempPath(), "calc-tests-" + Guid.NewGuid().ToString("N"));
			Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, "layout"), Root);
			foreach (string d in new string[] { "bin", "history", "expressions" })
				Directory.CreateDirectory(Path.Combine(Root, d));
			Directory.SetCurrentDirectory(Path.Combine(Root, "bin"));
		}

		[OneTimeTearDown]
		public void Clear()
		{
			Directory.SetCurrentDirectory(Path.GetTempPath());
			Directory.Delete(Root, true);
		}

		private static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string f in Directory.GetFiles(from))
				File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
			foreach (string d in Directory.GetDirectories(from))
				Copy(d, Path.Combine(to, Path.GetFileName(d)));
		}

		/// <summary>
		/// A copy of a shipped data file for a test to edit.
		/// </summary>
		public static string CopyOf(string file)
		{
			string copy = Path.Combine(Root, Guid.NewGuid().ToString("N") + ".xml");
			File.Copy(file, copy);
			return copy;
		}

		/// <summary>
		/// Runs an expression through the chain that Child.Calculate uses: Parser, Checker,
		/// Tokens, Evaluator; returns the last step.
		/// </summary>
		public static string Evaluate(string expression, DegRadGrad drg = DegRadGrad.Rad)
		{
			IList errors = new Checker(new Parser(expression), NumberSize.Bits_32).Execute();
			Assert.That(errors, Is.Empty, expression);
			Tokens tokens = new Tokens(new Parser(expression), NumberSize.Bits_32, ToolBox.Instance.Variables);
			IList steps = new Evaluator(tokens, drg).Result();
			return steps[steps.Count - 1].ToString();
		}

		/// <summary>
		/// The message of each error that Checker finds.
		/// </summary>
		public static string[] Errors(string expression)
		{
			IList errors = new Checker(new Parser(expression), NumberSize.Bits_8).Execute();
			string[] messages = new string[errors.Count];
			for (int i = 0; i < errors.Count; i++)
				messages[i] = ((CheckResult) errors[i]).Message;
			return messages;
		}

		/// <summary>
		/// Reads a private field of the program's own classes.
		/// </summary>
		public static T Field<T>(object o, string name)
		{
			return (T) o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		/// <summary>
		/// Calls a private method of the program's own classes.
		/// </summary>
		public static object Call(object o, string name, params object[] args)
		{
			return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
		}

		/// <summary>
		/// Runs action while a timer answers each modal form that opens meanwhile with answer.
		/// </summary>
		public static void Answering(Action<Form> answer, Action action)
		{
			Timer timer = new Timer();
			timer.Interval = 100;
			Form answered = null;
			timer.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
				{
					if (f.Modal && f != answered)
					{
						answered = f;
						answer(f);
						return;
					}
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				timer.Stop();
				timer.Dispose();
			}
		}

		public static void Answering(DialogResult result, Action action)
		{
			Answering(delegate(Form f) { f.DialogResult = result; }, action);
		}
	}
}
