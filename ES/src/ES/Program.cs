/*
 * Starts the Windows Forms app on a single-threaded apartment thread with visual styles, and runs
 * MainForm until it closes.
 */
using System;
using System.Windows.Forms;

namespace ES
{
    internal static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
