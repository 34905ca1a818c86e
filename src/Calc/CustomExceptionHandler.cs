/*
 * Handles an unhandled UI-thread exception: it shows an error box, opens a bug-report mail draft
 * and then quits the application.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;

namespace Calc
{
	internal class CustomExceptionHandler
	{
		public void OnThreadException(object sender, ThreadExceptionEventArgs t)
		{
			try
			{
				String message = Strings.Get("fatal.error.message");
				String title = Strings.Get("fatal.error.title");
				System.Windows.Forms.MessageBox.Show(message + "\n\n" + t.Exception.Message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// The stack trace's CRLF breaks become %0d%0a so the mailto body keeps its line
				// breaks.
				String mailURL = "mailto:bug@bugreports.example?subject=Bug report&body=" +
				                 t.Exception.Message + "%0d%0a%0d%0a" +
				                 t.Exception.StackTrace.Replace("\r\n", "%0d%0a");
				Process.Start(mailURL);
			}
			finally
			{
				// Runs even if showing the box or starting the mail handler throws, so the
				// application still exits.
				Application.Exit();
			}
		}
	}
}
