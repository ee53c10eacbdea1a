using System;
using System.IO;
using System.Text;

namespace OpenInWord
{
    /// <summary>
    /// Handles logging for the OpenInWord application
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// The log path is fixed once for the whole process, beside the executable, and the form
        /// shows it in error messages.
        /// </summary>
        private static readonly string logFilePath;

        static Logger()
        {
            // שמירת הלוג באותה תיקייה שבה נמצא הקובץ התפעולי
            string exePath = AppDomain.CurrentDomain.BaseDirectory;
            logFilePath = Path.Combine(exePath, "open_in_word.log");
        }

        public static string LogFilePath => logFilePath;

        public static void Log(string message)
        {
            // Any write failure is swallowed, so logging never stops or breaks a processing step.
            try
            {
                string logEntry = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} - {message}";
                File.AppendAllText(logFilePath, logEntry + Environment.NewLine, Encoding.UTF8);
            }
            catch
            {
                // אם יש בעיה בכתיבת הלוג, נמשיך בלי לעצור את התוכנית
            }
        }
    }
}
