/*
 * Tests the text-to-Word pipeline. The full run captures standard output, where the Word
 * Application prints each open document's text when made visible. The tests check the HTML shown
 * there, the removal of the temporary files and the log entries. A conversion test pins the
 * per-line HTML rules, and a missing-file test covers the error path. Parallel runs are turned off
 * because the tests share Console.Out and the log file.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OpenInWord.Tests
{
    public class WordOpenerTests
    {
        private static string WriteInput(params string[] lines)
        {
            string path = Path.Combine(Path.GetTempPath(), $"input-{Guid.NewGuid():N}.txt");
            // No byte-order mark is written, so the first line starts with its own text; each line
            // gets a trailing newline.
            File.WriteAllLines(path, lines, new UTF8Encoding(false));
            return path;
        }

        [Fact]
        public void ProcessFile_ShowsEachLineInVisibleWordAndRemovesTempFiles()
        {
            string input = WriteInput("שורה ראשונה", "שורה שנייה", "שורה שלישית");
            string html = Path.ChangeExtension(input, ".html");
            string docx = Path.ChangeExtension(input, ".docx");
            var shown = new StringWriter();
            TextWriter console = Console.Out;
            // Restored in the finally block, so a throwing ProcessFile can't leave later tests
            // writing into this buffer.
            Console.SetOut(shown);
            bool success;
            string? error;
            try
            {
                success = new WordOpener().ProcessFile(input, out error);
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.True(success);
            Assert.Null(error);
            string output = shown.ToString();
            // Line endings are normalised first so the check holds with either newline style.
            Assert.Contains("<body dir=\"rtl\">\n<div>שורה ראשונה</div>\n<div>שורה שנייה</div>\n<div>שורה שלישית</div>\n</body>",
                output.Replace("\r\n", "\n"));
            // Both temporary paths sit beside the input with changed extensions, matching the
            // paths named in the log.
            Assert.False(File.Exists(html));
            Assert.False(File.Exists(docx));
            // The log accumulates across tests, so entries are checked with Contains rather than
            // equality.
            string log = File.ReadAllText(Logger.LogFilePath);
            Assert.Contains($"INFO - קובץ DOCX נוצר בהצלחה: {docx}", log);
            Assert.Contains($"INFO - קובץ HTML זמני נמחק: {html}", log);
            Assert.Contains($"INFO - קובץ DOCX זמני נמחק: {docx}", log);
            File.Delete(input);
        }

        [Fact]
        public void ConvertTxtToHtml_AppliesLineRules()
        {
            // As the expected output shows, ordinary lines are wrapped in div, while empty and
            // whitespace-only lines are kept as they are. A line whose content is an H2 tag is
            // kept raw, and so is the line right after it; "סוף" is wrapped again.
            string input = WriteInput("שלום עולם", "", "   ", "  <H2>כותרת</H2>", "אחרי כותרת", "סוף");
            string html = new WordOpener().ConvertTxtToHtml(input);
            string[] written = File.ReadAllLines(html, Encoding.UTF8);
            File.Delete(html);
            File.Delete(input);

            Assert.Equal(new[]
            {
                "<!DOCTYPE html>",
                "<html lang=\"he\">",
                "<head>",
                "<meta charset=\"UTF-8\">",
                "</head>",
                "<body dir=\"rtl\">",
                "<div>שלום עולם</div>",
                "",
                "   ",
                "  <H2>כותרת</H2>",
                "אחרי כותרת",
                "<div>סוף</div>",
                "</body>",
                "</html>",
            }, written);
        }

        [Fact]
        public void MissingFiles_FailWithNotFound()
        {
            string missing = Path.Combine(Path.GetTempPath(), $"missing-{Guid.NewGuid():N}.txt");
            var opener = new WordOpener();

            // A missing input gives false with a message in error rather than an exception, and
            // that message is logged after "ERROR - ".
            Assert.False(opener.ProcessFile(missing, out string? error));
            Assert.StartsWith("הקובץ לא נמצא", error);
            Assert.Contains($"ERROR - {error}", File.ReadAllText(Logger.LogFilePath));

            // Unlike ProcessFile, this call lets the FileNotFoundException reach the caller.
            Assert.Throws<FileNotFoundException>(() => opener.ConvertHtmlToDocx(Path.ChangeExtension(missing, ".html")));
        }
    }
}
