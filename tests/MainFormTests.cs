/*
 * Drives the form's drag-and-drop handling without a real mouse: hand-built DragEventArgs are
 * passed to its protected OnDragEnter and OnDragDrop methods through reflection. One test drops a
 * temporary text file, then checks the status label and that the form is still visible. The other
 * checks that DragEnter sets Copy for file drops and leaves plain text at None.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace OpenInWord.Tests
{
    public class MainFormTests
    {
        private static DragEventArgs Drag(DataObject data)
        {
            // Effect starts at None, so a handler that never assigns it leaves None, which the
            // text-drop check relies on.
            return new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
        }

        // Raises the form's drag events as Windows Forms does, through its protected On... methods.
        private static void Raise(Form form, string method, DragEventArgs e)
        {
            // The lookup on typeof(Form) finds the inherited protected method, and Invoke
            // dispatches virtually, so MainForm's override runs; a misspelled name gives a null
            // and throws.
            typeof(Form).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(form, new object[] { e });
        }

        [Fact]
        public void DroppedTextFile_OpensInWordAndWindowStaysOpen()
        {
            string input = Path.Combine(Path.GetTempPath(), $"dropped-{Guid.NewGuid():N}.txt");
            File.WriteAllText(input, "שורה אחת\nשורה שתיים\n");
            using (var form = new MainForm())
            {
                // Assumes the form's first control is the container that holds the checkbox and
                // the labels.
                Control layout = form.Controls[0];
                form.Show();
                // Single() fails the test unless the layout holds exactly one CheckBox.
                layout.Controls.OfType<CheckBox>().Single().Checked = false;

                Raise(form, "OnDragDrop", Drag(new DataObject(DataFormats.FileDrop, new[] { input })));

                Assert.Equal("הקובץ נפתח בהצלחה ב-Word!", layout.Controls.OfType<Label>().Last().Text);
                Assert.True(form.Visible);
            }
            // Runs only if every assertion passed, so a failing run leaves the temporary file
            // behind.
            File.Delete(input);
        }

        [Fact]
        public void DragEnter_AcceptsOnlyFileDrops()
        {
            using (var form = new MainForm())
            {
                var files = Drag(new DataObject(DataFormats.FileDrop, new[] { "notes.txt" }));
                var text = Drag(new DataObject(DataFormats.Text, "notes.txt"));

                Raise(form, "OnDragEnter", files);
                Raise(form, "OnDragEnter", text);

                Assert.Equal(DragDropEffects.Copy, files.Effect);
                Assert.Equal(DragDropEffects.None, text.Effect);
            }
        }
    }
}
