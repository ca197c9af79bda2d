using System;
using System.Windows.Forms;

namespace valdedor
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Both calls must come before the first window is created or they have no effect.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            ApplicationContext context = new ApplicationContext(new Main());
            // Under Mono, closing the console during the start's dialogs loses the message that
            // ends the loop; once the start is over, a closed console posts it again.
            context.MainForm.Load += delegate { if (context.MainForm.IsDisposed) { context.MainForm = null; context.ExitThread(); } };
            Application.Run(context);
        }
    }
}
