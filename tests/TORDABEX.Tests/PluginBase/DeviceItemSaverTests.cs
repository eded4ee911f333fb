/*
 * Runs DeviceItemSaver.Save on an STA thread of its own while Console.Out goes to an Operator. On
 * each line the saver writes, the Operator looks for the SaveProgressForm, keeps its text when it
 * closes, and can close it. A timer on the saving thread answers the message box that closing
 * raises with the Operator's DialogResult. Items come from FlySensePluginTests.LoadItems with
 * every item checked. The items file path is kept in a static field so a test can reload the
 * configuration from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using TORDABEX.PluginBase;
using TORDABEX.PluginBase.Admin.ItemsUserControls;
using TORDABEX.PluginBase.ItemsManagement;
using TORDABEX.Tests.FlySense;
using VideoOS.Platform;
using Xunit;

namespace TORDABEX.Tests.PluginBase
{
    /// <summary>The saver and its form need a display: run the tests under xvfb-run.</summary>
    public class DeviceItemSaverTests
    {
        /// <summary>
        /// Items constructs one of these before reading Definition.PluginId and Definition.MyItems.
        /// </summary>
        private class TestPlugin : Definition
        {
        }

        /// <summary>
        /// The operator at the screen, reading the server's output: after the first item is saved it
        /// closes the progress form and gives its answer to the question; it keeps what the form showed.
        /// </summary>
        private class Operator : TextWriter
        {
            /// <summary>
            /// Null means the operator never closes the form, so no question should be asked.
            /// </summary>
            private readonly DialogResult? answer;
            /// <summary>
            /// WriteLine runs for every output line, so this keeps handlers from being attached
            /// twice to one form.
            /// </summary>
            private SaveProgressForm seen;
            public readonly StringBuilder Server = new StringBuilder();
            public string Shown = "";

            public Operator(DialogResult? answer)
            {
                this.answer = answer;
            }

            public override Encoding Encoding => Encoding.UTF8;

            public override void WriteLine(string value)
            {
                Server.AppendLine(value);
                var form = Application.OpenForms.OfType<SaveProgressForm>().FirstOrDefault();
                if (form == null || form == seen) return;
                seen = form;
                // The form's first control holds the progress text, read at the moment it closes.
                form.FormClosed += (sender, e) => Shown = form.Controls[0].Text;
                // BeginInvoke posts the close to the form's own thread, so it happens after this
                // line is written. Only the first line that finds the form does this, which is
                // after the first item is saved.
                if (answer != null) form.BeginInvoke((Action)form.Close);
            }

            /// <summary>Saves the items on a thread of its own, answering the question when it is asked.</summary>
            public bool Save(List<Item> items)
            {
                bool saved = false;
                var thread = new Thread(() =>
                {
                    // A Windows Forms timer ticks on the thread that created it, and only while
                    // that thread pumps messages, as it does while the form and message box are
                    // shown.
                    using (var timer = new System.Windows.Forms.Timer { Interval = 1 })
                    {
                        timer.Tick += (sender, e) =>
                        {
                            var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                            // Setting DialogResult on the modal box closes it with that answer.
                            if (box != null) box.DialogResult = answer.Value;
                        };
                        timer.Start();
                        saved = new DeviceItemSaver(items).Save();
                    }
                });
                // Windows Forms needs a single-threaded apartment for the form and the message
                // box.
                thread.SetApartmentState(ApartmentState.STA);
                TextWriter console = Console.Out;
                // Console output is redirected only for the save and restored after the thread has
                // ended.
                Console.SetOut(this);
                thread.Start();
                thread.Join();
                Console.SetOut(console);
                return saved;
            }
        }

        /// <summary>
        /// Set by Items to the items file, which the first test reloads to check what was saved.
        /// </summary>
        private static string file;

        private static List<Item> Items()
        {
            new TestPlugin();
            file = FlySensePluginTests.LoadItems(Definition.PluginId);
            List<Item> items = Definition.MyItems;
            // Marking every item checked means all three are saved.
            items.ForEach(i => i.Properties["Checked"] = "yes");
            return items;
        }

        [Fact]
        public void SavesEachItemShowingItsProgressAndClosesByItself()
        {
            var items = Items();
            var watcher = new Operator(null);
            Assert.True(watcher.Save(items));
            // Three items give 33, 66 and 100. Two of three is expected as 66, cut rather than
            // rounded.
            Assert.Equal("33% - Saved Cam3\r\n66% - Saved Mic1\r\n100% - Saved Tamper1\r\n".Replace("\r\n", Environment.NewLine), watcher.Shown);
            // Each save also writes one "saved item" line to the server output.
            Assert.Equal(3, Regex.Matches(watcher.Server.ToString(), "saved item").Count);

            // What was saved is in the items file the configuration is read from.
            Configuration.Instance.Load(file);
            // Every reloaded item is still checked.
            Assert.True(Definition.MyItems.All(i => i.Properties["Checked"] == "yes"));
        }

        [Fact]
        public void ClosingTheFormAsksAndOnlyAYesCancelsTheItemsNotSavedYet()
        {
            var items = Items();
            var no = new Operator(DialogResult.No);
            // Answering No lets the save go on, so all three items are saved and Save returns
            // true.
            Assert.True(no.Save(items));
            Assert.Equal(3, Regex.Matches(no.Server.ToString(), "saved item").Count);

            var yes = new Operator(DialogResult.Yes);
            // Answering Yes cancels the rest: Save returns false and only the first item was
            // saved.
            Assert.False(yes.Save(items));
            Assert.Single(Regex.Matches(yes.Server.ToString(), "saved item").Cast<Match>());
            Assert.StartsWith("33% - Saved Cam3", yes.Shown);
        }
    }
}
