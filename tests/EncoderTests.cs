/*
 * Tests the encoder's round trips: text encrypted with a password decrypts back to the same text,
 * and a saved data file gives back its non-empty lines only for the same password. Parallel test
 * runs are turned off for the whole assembly, so the message-box helper here and the updater
 * tests' change to the process-wide proxy never run at the same time.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace batchrenamer
{
    public class EncoderTests
    {
        // Answers the message box that show() opens on this thread with the given button; gives back the box's title.
        internal static string Answer(DialogResult answer, System.Action show)
        {
            string title = null;
            // A Windows Forms timer ticks only while this thread runs a message loop, which the
            // modal box inside show() provides; setting the form's DialogResult closes it, and if
            // no box opens the title stays null.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += delegate
            {
                if (Application.OpenForms.Count == 0) return;
                timer.Stop();
                title = Application.OpenForms[0].Text;
                Application.OpenForms[0].DialogResult = answer;
            };
            timer.Start();
            show();
            timer.Dispose();
            return title;
        }

        [Fact]
        public void EncryptedStringsDecryptBack()
        {
            encoder enc = new encoder();
            foreach (string text in new[] { "hello world 12", "Ünïcødé ✓", "a text longer than one sixteen byte block" })
            {
                string encrypted = null;
                // Any message box that EncryptString opens is confirmed with OK, so the call
                // returns without someone clicking it.
                Answer(DialogResult.OK, () => encrypted = enc.EncryptString(text, "pw" + text.Length));
                Assert.Equal(text, enc.DecryptString(encrypted, "pw" + text.Length));
            }
        }

        [Fact]
        public void DataFileGivesBackItsLinesOnlyForTheRightPassword()
        {
            encoder enc = new encoder();
            string file = Path.GetTempFileName();
            // The empty line between the second and third lines is expected to be dropped on
            // reading.
            enc.save_data_file("first line\r\nsecond line\r\n\r\nthird line", file, "secret");
            Assert.Equal(new[] { "first line", "second line", "third line" }, enc.read_data_file(file, "secret"));
            Assert.Null(enc.read_data_file(file, "wrong password"));
            File.Delete(file);
            Assert.Null(enc.read_data_file(file, "secret"));
        }
    }
}
