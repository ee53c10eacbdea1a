/*
 * Logs a 50-character separator and a start message, then runs MainForm on an STA thread, which
 * Windows Forms needs for its file dialog and for drag and drop.
 */
using System;
using System.Windows.Forms;

namespace OpenInWord
{
    /// <summary>
    /// Main entry point for the application
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Logger.Log(new string('=', 50));
            Logger.Log("התוכנה התחילה לפעול");

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }

    public static class IconBase64
    {
        public const string IconData = "";
    }
}
