/*
 * Builds a right-to-left Windows Forms window that takes one text file, either from a file dialog
 * or by drag and drop, and hands it to WordOpener for conversion and display in Word. Both input
 * paths end in ProcessFile, which runs the whole conversion synchronously on the UI thread and
 * reports progress in the status label. When the checkbox is ticked, ProcessFile exits the
 * application once Word has opened the file. Failures arrive either as a false result with a
 * message or as an exception, and both go through ShowError, which logs them and shows a message
 * box that points to the log file.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace OpenInWord
{
    /// <summary>
    /// Main application form
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Created once in the constructor, so every file chosen during the session goes through
        /// this same instance.
        /// </summary>
        private WordOpener? wordOpener;
        /// <summary>
        /// Assigned in InitializeUI, which the constructor runs before any event handler can fire;
        /// ProcessFile and ShowError rely on that order when they use the null-forgiving operator.
        /// </summary>
        private CheckBox? closeOnOpenCheckbox;
        private Label? statusLabel;

        public MainForm()
        {
            wordOpener = new WordOpener();
            InitializeUI();
        }

        private void InitializeUI()
        {
            // הגדרות חלון
            this.Text = "פתיחת קבצי טקסט ב-Word";
            this.Size = new Size(550, 450);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.AllowDrop = true;
            // RightToLeftLayout mirrors the form only together with RightToLeft set to Yes, so
            // both settings are needed for the Hebrew layout.
            this.RightToLeft = RightToLeft.Yes;
            this.RightToLeftLayout = true;

            // הגדרת אייקון
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                // The resource name is the default namespace followed by the file name; if no such
                // embedded file exists, the stream is null, a warning is logged and the form keeps
                // its default icon.
                string iconResourceName = "OpenInWord.myicon.ico";

                using (var stream = assembly.GetManifestResourceStream(iconResourceName))
                {
                    if (stream != null)
                    {
                        this.Icon = new Icon(stream);
                    }
                    else
                    {
                        Logger.Log($"WARNING - משאב אייקון לא נמצא: {iconResourceName}");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"WARNING - לא ניתן לטעון אייקון: {ex.Message}");
            }

            // יצירת TableLayout
            var mainLayout = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                RowCount = 5,
                ColumnCount = 1,
                Padding = new Padding(20)
            };

            // הגדרת שורות
            mainLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 180)); // תמונה
            mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize)); // כפתור
            mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize)); // הסבר
            mainLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize)); // צ'קבוקס
            // The status row takes all the height left after the fixed and auto-sized rows, so it
            // grows when the window is resized.
            mainLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100)); // סטטוס

            // תמונה
            var pictureBox = CreateIconPictureBox();
            // When the PNG is missing or fails to load, row 0 stays empty but still keeps its
            // fixed 180 pixels.
            if (pictureBox != null)
            {
                mainLayout.Controls.Add(pictureBox, 0, 0);
            }

            // כפתור בחירת קובץ
            Button selectButton = new Button
            {
                Text = "בחר קובץ טקסט",
                Font = new Font("Segoe UI", 16, FontStyle.Regular),
                Height = 55,
                Dock = DockStyle.Fill,
                FlatStyle = FlatStyle.System,
                Margin = new Padding(50, 10, 50, 5)
            };
            selectButton.Click += SelectButton_Click;
            mainLayout.Controls.Add(selectButton, 0, 1);

            // הסבר
            Label dragLabel = new Label
            {
                Text = "או גרור קובץ טקסט לתוך חלון זה",
                Font = new Font("Segoe UI", 13, FontStyle.Regular),
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.Fill,
                Margin = new Padding(0, 0, 0, 10)
            };
            mainLayout.Controls.Add(dragLabel, 0, 2);

            // צ'קבוקס סגירה
            closeOnOpenCheckbox = new CheckBox
            {
                Text = "סגור תוכנה זו בפתיחת וורד",
                Font = new Font("Segoe UI", 11, FontStyle.Regular),
                Checked = true,
                AutoSize = true,
                Anchor = AnchorStyles.None,
                Margin = new Padding(0, 5, 0, 5)
            };
            mainLayout.Controls.Add(closeOnOpenCheckbox, 0, 3);

            // תווית סטטוס
            statusLabel = new Label
            {
                Text = "",
                Font = new Font("Segoe UI", 10, FontStyle.Regular),
                ForeColor = Color.Gray,
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.Fill
            };
            mainLayout.Controls.Add(statusLabel, 0, 4);

            // הוספת TableLayout לחלון
            this.Controls.Add(mainLayout);

            // Drag and Drop
            this.DragEnter += MainForm_DragEnter;
            this.DragDrop += MainForm_DragDrop;
        }

        /// <summary>
        /// Returns null instead of throwing, so a missing or unreadable image never stops the form
        /// from being built; both kinds of failure are only logged.
        /// </summary>
        private PictureBox? CreateIconPictureBox()
        {
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                string pngResourceName = "OpenInWord.myicon.png";

                using (var stream = assembly.GetManifestResourceStream(pngResourceName))
                {
                    if (stream != null)
                    {
                        Image iconImage = Image.FromStream(stream);
                        // The 160-pixel height plus the 10-pixel top and bottom margins fills the
                        // 180-pixel first row exactly; Zoom scales the image to fit while keeping
                        // its aspect ratio.
                        return new PictureBox
                        {
                            Image = iconImage,
                            SizeMode = PictureBoxSizeMode.Zoom,
                            Width = 160,
                            Height = 160,
                            Anchor = AnchorStyles.None,
                            Margin = new Padding(0, 10, 0, 10)
                        };
                    }
                    else
                    {
                        Logger.Log($"WARNING - משאב PNG לא נמצא: {pngResourceName}");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"WARNING - שגיאה בטעינת תמונת אייקון: {ex.Message}");
            }
            return null;
        }

        /// <summary>
        /// The dialog's second filter entry accepts any file, so unlike a drop, this path can send
        /// a non-.txt file on to ProcessFile; cancelling the dialog does nothing.
        /// </summary>
        private void SelectButton_Click(object? sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = "קבצי טקסט (*.txt)|*.txt|כל הקבצים (*.*)|*.*";
                dialog.Title = "בחר קובץ טקסט";

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    ProcessFile(dialog.FileName);
                }
            }
        }

        /// <summary>
        /// Setting Effect to Copy, and only when the data carries file paths, is what lets a file
        /// drop reach MainForm_DragDrop.
        /// </summary>
        private void MainForm_DragEnter(object? sender, DragEventArgs? e)
        {
            if (e?.Data?.GetDataPresent(DataFormats.FileDrop) == true)
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void MainForm_DragDrop(object? sender, DragEventArgs? e)
        {
            // Only the first path is used when several files are dropped. The extension test
            // lowercases the name, so FILE.TXT passes, while any other extension gets a warning
            // box and nothing is processed.
            string[]? files = (string[]?)e?.Data?.GetData(DataFormats.FileDrop);
            if (files != null && files.Length > 0)
            {
                string filePath = files[0];
                if (filePath.ToLower().EndsWith(".txt"))
                {
                    ProcessFile(filePath);
                }
                else
                {
                    MessageBox.Show("אנא בחר קובץ טקסט בסיומת .txt", "שגיאה", 
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void ProcessFile(string filePath)
        {
            // Refresh repaints the label at once, because the conversion below blocks the UI
            // thread and a plain change to Text would not be drawn until it returns.
            statusLabel!.Text = "מעבד קובץ...";
            statusLabel.Refresh();

            try
            {
                string? errorMessage;
                // WordOpener.ProcessFile catches its own exceptions and sets errorMessage in every
                // failing branch, so the message is non-null whenever success is false; the outer
                // catch covers anything else thrown here.
                bool success = wordOpener!.ProcessFile(filePath, out errorMessage);

                if (success)
                {
                    statusLabel.Text = "הקובץ נפתח בהצלחה ב-Word!";
                    
                    if (closeOnOpenCheckbox!.Checked)
                    {
                        // Application.Exit ends the message loop and closes this form, while Word
                        // runs in its own process, so the document it shows stays open.
                        System.Threading.Thread.Sleep(500);
                        Application.Exit();
                    }
                }
                else
                {
                    ShowError(errorMessage!);
                }
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }

        private void ShowError(string errorMsg)
        {
            statusLabel!.Text = "שגיאה בעיבוד";
            Logger.Log($"ERROR - {errorMsg}");

            string message;
            // The choice is a case-sensitive substring test on the message text: for example, a
            // COM error mentioning "COM" gets the hint to check the Word installation, while a
            // file-not-found message gets the generic text. Both versions include the path from
            // Logger.LogFilePath.
            if (errorMsg.Contains("Word") || errorMsg.Contains("COM"))
            {
                message = $"לא ניתן לפתוח את Word\n\n" +
                         $"וודא ש-Microsoft Word מותקן במחשב.\n\n" +
                         $"שגיאה: {errorMsg}\n\n" +
                         $"פרטים נוספים בקובץ הלוג:\n{Logger.LogFilePath}";
            }
            else
            {
                message = $"אירעה שגיאה:\n{errorMsg}\n\n" +
                         $"פרטים נוספים בקובץ הלוג:\n{Logger.LogFilePath}";
            }

            MessageBox.Show(message, "שגיאה", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
