/*
 * Turns a plain text file into a Word document shown on screen, in three steps driven by
 * ProcessFile. First, the lines are written into a right-to-left HTML page in the system temp
 * folder. Next, a hidden Word instance opens that page and saves it as DOCX. Finally, a second
 * Word instance copies the DOCX content into a new, unsaved document and becomes visible. Each
 * temp file is deleted once the next step has used it, and a failing step closes and releases its
 * Word objects before the exception reaches ProcessFile, which turns it into a false result and a
 * message.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using Application = NetOffice.WordApi.Application;
using Range = NetOffice.WordApi.Range;

namespace OpenInWord
{
    /// <summary>
    /// Handles opening text files in Word using a two-step conversion process:
    /// TXT → HTML → DOCX with RTL and proper alignment
    /// Uses NetOffice for better Word integration
    /// </summary>
    public class WordOpener
    {
        /// <summary>
        /// Both temp files are named from the input's base name, so a.txt gives a.html and then
        /// a.docx here, replacing earlier files of the same name.
        /// </summary>
        private readonly string tempFolder;

        // Clipboard functions
        [DllImport("user32.dll")]
        private static extern bool OpenClipboard(IntPtr hWndNewOwner);

        /// <summary>
        /// Used together in OpenInWord: OpenClipboard must succeed before EmptyClipboard, and
        /// CloseClipboard releases the clipboard to other programs.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool EmptyClipboard();

        [DllImport("user32.dll")]
        private static extern bool CloseClipboard();

        public WordOpener()
        {
            tempFolder = Path.GetTempPath();
        }

        /// <summary>
        /// Convert TXT file to HTML with proper formatting
        /// </summary>
        public string ConvertTxtToHtml(string inputFilePath)
        {
            try
            {
                LogInfo($"מתחיל המרה של קובץ: {inputFilePath}");

                // The thrown FileNotFoundException reaches ProcessFile as that type, which then
                // reports it with the not-found prefix.
                if (!File.Exists(inputFilePath))
                {
                    throw new FileNotFoundException($"הקובץ לא נמצא: {inputFilePath}");
                }

                // סיומת .html
                string fileName = Path.GetFileNameWithoutExtension(inputFilePath);
                string htmlPath = Path.Combine(tempFolder, $"{fileName}.html");

                // The input is decoded as UTF-8, and the page is written and declared as UTF-8, so
                // Word reads the characters with the same encoding.
                string[] lines = File.ReadAllLines(inputFilePath, Encoding.UTF8);

                using (var writer = new StreamWriter(htmlPath, false, Encoding.UTF8))
                {
                    // כותב את ה-HTML כולו בלי סגנון CSS של יישור לימין (text-align: right)
                    writer.WriteLine("<!DOCTYPE html>");
                    writer.WriteLine("<html lang=\"he\">");
                    writer.WriteLine("<head>");
                    writer.WriteLine("<meta charset=\"UTF-8\">");
                    writer.WriteLine("</head>");
                    writer.WriteLine("<body dir=\"rtl\">");

                    // Line text is copied without HTML escaping, so markup in the source reaches
                    // Word as markup. A line whose trimmed, lowercased start is "<h" is written
                    // untouched and sets this flag. The nonblank line right after it is also
                    // written bare, and every other nonblank line becomes its own div. For
                    // example, "<h2>Intro</h2>", "first", "second" become the heading, "first" and
                    // "<div>second</div>". Blank lines are written unchanged and clear the flag.
                    bool previousWasHeading = false;

                    foreach (string line in lines)
                    {
                        string processedLine = line.TrimEnd('\r', '\n');

                        if (processedLine.Trim().ToLower().StartsWith("<h"))
                        {
                            previousWasHeading = true;
                        }
                        else
                        {
                            if (!previousWasHeading && !string.IsNullOrWhiteSpace(processedLine))
                            {
                                processedLine = $"<div>{processedLine}</div>";
                            }
                            previousWasHeading = false;
                        }

                        writer.WriteLine(processedLine);
                    }

                    writer.WriteLine("</body>");
                    writer.WriteLine("</html>");
                }

                LogInfo($"קובץ HTML נוצר בהצלחה: {htmlPath}");
                return htmlPath;
            }
            catch (Exception ex)
            {
                LogError($"שגיאה בהמרה ל-HTML: {ex.Message}");
                // throw; keeps the original exception type and stack trace, which the not-found
                // branch in ProcessFile depends on.
                throw;
            }
        }

        /// <summary>
        /// Convert HTML file to DOCX
        /// </summary>
        public string ConvertHtmlToDocx(string htmlFilePath)
        {
            // Declared outside the try so the catch block can close and release whatever was
            // created before the failure.
            Application? tempWord = null;
            Document? tempDoc = null;

            try
            {
                LogInfo($"מתחיל המרה ל-DOCX: {htmlFilePath}");

                if (!File.Exists(htmlFilePath))
                {
                    throw new FileNotFoundException($"קובץ HTML לא נמצא: {htmlFilePath}");
                }

                // Output path
                string fileName = Path.GetFileNameWithoutExtension(htmlFilePath);
                string docxPath = Path.Combine(tempFolder, $"{fileName}.docx");

                LogInfo($"נתיב DOCX יעד: {docxPath}");

                // Check if file already exists
                if (File.Exists(docxPath))
                {
                    // Removes a leftover DOCX of the same name; a failed delete is ignored and the
                    // save below still runs.
                    try
                    {
                        File.Delete(docxPath);
                    }
                    catch { }
                }

                // Create Word application instance - using NetOffice
                tempWord = new Application();
                tempWord.Visible = false;
                tempWord.DisplayAlerts = WdAlertLevel.wdAlertsNone;

                LogInfo("Word Application נוצר בהצלחה");

                // Wait a moment for Word to be ready
                System.Threading.Thread.Sleep(500);

                // Use absolute paths
                string htmlPath = Path.GetFullPath(htmlFilePath);
                LogInfo($"פותח קובץ HTML: {htmlPath}");

                // Word imports the page, so its right-to-left direction and div blocks become
                // document formatting before the save.
                tempDoc = tempWord.Documents.Open(htmlPath);
                LogInfo("קובץ HTML נפתח ב-Word");

                // Save as DOCX
                string docxFullPath = Path.GetFullPath(docxPath);
                LogInfo($"שומר כ-DOCX: {docxFullPath}");

                // Save as DOCX (wdFormatXMLDocument == 12)
                tempDoc.SaveAs2(docxFullPath, WdSaveFormat.wdFormatXMLDocument);

                LogInfo("קובץ DOCX נשמר בהצלחה");

                // Close documents
                tempDoc.Close(WdSaveOptions.wdDoNotSaveChanges);
                // Word is closed and quit before Dispose releases the wrappers; the existence
                // check below then confirms that SaveAs2 produced the file.
                tempWord.Quit();

                // Release COM objects
                tempDoc.Dispose();
                tempWord.Dispose();

                // Verify file was created
                if (!File.Exists(docxPath))
                {
                    throw new FileNotFoundException($"קובץ DOCX לא נוצר: {docxPath}");
                }

                LogInfo($"קובץ DOCX נוצר בהצלחה: {docxPath}");
                return docxPath;
            }
            catch (Exception ex)
            {
                LogError($"שגיאה בהמרה ל-DOCX: {ex.Message}");
                LogError($"Stack Trace: {ex.StackTrace}");
                
                // Clean up on error
                try
                {
                    // Each cleanup step has its own try, so that one failure, such as Quit on a
                    // Word instance that is already gone, does not stop the remaining objects from
                    // being released.
                    tempDoc?.Close(WdSaveOptions.wdDoNotSaveChanges);
                }
                catch { }

                try
                {
                    tempWord?.Quit();
                }
                catch { }

                try
                {
                    tempDoc?.Dispose();
                }
                catch { }

                try
                {
                    tempWord?.Dispose();
                }
                catch { }

                throw;
            }
        }

        /// <summary>
        /// Open DOCX file in Word and finalize
        /// Note: Temp DOCX file is deleted after opening
        /// </summary>
        public void OpenInWord(string docxFilePath)
        {
            // On success, only sourceDoc is closed and released; wordApp and newDoc stay alive as
            // the document the user sees.
            Application? wordApp = null;
            Document? newDoc = null;
            Document? sourceDoc = null;

            try
            {
                LogInfo($"פותח קובץ ב-Word: {docxFilePath}");

                // Create application
                wordApp = new Application();
                wordApp.Visible = false;
                wordApp.DisplayAlerts = WdAlertLevel.wdAlertsNone;

                // Open the DOCX file
                string fullPath = Path.GetFullPath(docxFilePath);
                sourceDoc = wordApp.Documents.Open(fullPath);

                // Create a new empty document
                newDoc = wordApp.Documents.Add();

                // Copy the content with all formatting to the new document
                Range sourceRange = sourceDoc.Range();
                // Assigning FormattedText copies text and formatting into a document with no file
                // behind it, so the temp DOCX can be closed and deleted while the user's copy
                // stays open, untitled.
                newDoc.Range().FormattedText = sourceRange.FormattedText;

                // Close the source document
                sourceDoc.Close(WdSaveOptions.wdDoNotSaveChanges);
                sourceDoc.Dispose();

                // Clear clipboard to prevent paste errors when opening multiple files
                try
                {
                    // IntPtr.Zero ties the clipboard to the current task; if another program holds
                    // the clipboard, OpenClipboard fails and clearing is skipped.
                    if (OpenClipboard(IntPtr.Zero))
                    {
                        EmptyClipboard();
                        CloseClipboard();
                    }
                }
                catch { }

                // Make visible
                wordApp.Visible = true;

                // Delete the temp DOCX file after successful opening
                try
                {
                    // Deletion happens only after the content has been copied; if it fails, the
                    // file is left in the temp folder and opening still counts as a success.
                    File.Delete(docxFilePath);
                    LogInfo($"קובץ DOCX זמני נמחק: {docxFilePath}");
                }
                catch { }

                LogInfo("הקובץ נפתח בהצלחה ב-Word");
            }
            catch (Exception ex)
            {
                LogError($"שגיאה בפתיחת Word: {ex.Message}");

                try
                {
                    sourceDoc?.Close(WdSaveOptions.wdDoNotSaveChanges);
                }
                catch { }

                try
                {
                    newDoc?.Close(WdSaveOptions.wdDoNotSaveChanges);
                }
                catch { }

                try
                {
                    wordApp?.Quit();
                }
                catch { }

                try
                {
                    sourceDoc?.Dispose();
                }
                catch { }

                try
                {
                    newDoc?.Dispose();
                }
                catch { }

                try
                {
                    wordApp?.Dispose();
                }
                catch { }

                throw;
            }
        }

        /// <summary>
        /// Main function to process TXT file
        /// </summary>
        public bool ProcessFile(string txtFilePath, out string? errorMessage)
        {
            // Cleared first, so that success leaves it null; each catch below sets it before
            // returning false.
            errorMessage = null;

            try
            {
                // Step 1: Convert TXT to HTML
                string htmlPath = ConvertTxtToHtml(txtFilePath);

                // Step 2: Convert HTML to DOCX
                string docxPath = ConvertHtmlToDocx(htmlPath);

                // Clean up HTML file after DOCX is created
                try
                {
                    // The HTML is deleted only once the DOCX exists, and a failed delete does not
                    // stop the file from opening.
                    File.Delete(htmlPath);
                    LogInfo($"קובץ HTML זמני נמחק: {htmlPath}");
                }
                catch { }

                // Step 3: Open DOCX in Word (DOCX will be deleted there)
                OpenInWord(docxPath);

                return true;
            }
            catch (FileNotFoundException ex)
            {
                errorMessage = $"הקובץ לא נמצא: {ex.Message}";
                LogError(errorMessage);
                return false;
            }
            catch (Exception ex)
            {
                errorMessage = $"שגיאה בעיבוד הקובץ: {ex.Message}";
                LogError(errorMessage);
                return false;
            }
        }

        /// <summary>
        /// The level prefixes keep INFO and ERROR entries apart in the single log file that Logger
        /// appends to.
        /// </summary>
        private void LogInfo(string message)
        {
            Logger.Log($"INFO - {message}");
        }

        private void LogError(string message)
        {
            Logger.Log($"ERROR - {message}");
        }
    }
}
