using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TORDABEX.PluginBase;
using TORDABEX.PluginBase.Admin.ItemsUserControls;
using TORDABEX.PluginBase.ItemsManagement;
using VideoOS.Platform;

namespace PluginBaseExample
{
    /// <summary>The plug-in whose items are saved.</summary>
    internal class ExamplePlugin : Definition
    {
    }

    /// <summary>
    /// Marks the plug-in's items of the items file and saves them through DeviceItemSaver, which shows
    /// SaveProgressForm: once to the end, then again with an operator who closes the form after the
    /// first item and confirms the question, which cancels the rest.
    /// Usage: PluginBaseExample.exe [ITEMSFILE] (items.json beside the exe by default); needs a display.
    /// </summary>
    internal class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            Configuration.Instance.Load(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "items.json"));
            new ExamplePlugin();
            var items = Definition.MyItems;
            items.ForEach(item => item.Properties["Checked"] = DateTime.Now.ToString("s"));

            using (new Operator(false))
            {
                Console.WriteLine("all saved: " + new DeviceItemSaver(items).Save());
            }
            using (new Operator(true))
            {
                Console.WriteLine("all saved: " + new DeviceItemSaver(items).Save());
            }
            return 0;
        }
    }

    /// <summary>
    /// The operator at the screen, reading the server's output: once an item is saved it watches the
    /// progress form, printing what the form showed when it closes; when cancelling, it closes the
    /// form there and answers Yes to the question.
    /// </summary>
    internal class Operator : TextWriter
    {
        private readonly TextWriter console = Console.Out;
        private readonly Timer answer = new Timer { Interval = 1 };
        private readonly bool cancel;
        private SaveProgressForm seen;

        public Operator(bool cancel)
        {
            this.cancel = cancel;
            answer.Tick += (sender, e) =>
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box == null) return;
                console.WriteLine($"asked '{box.Text}': Yes");
                box.DialogResult = DialogResult.Yes;
            };
            answer.Start();
            Console.SetOut(this);
        }

        public override Encoding Encoding => console.Encoding;

        public override void WriteLine(string value)
        {
            console.WriteLine(value);
            var form = Application.OpenForms.OfType<SaveProgressForm>().FirstOrDefault();
            if (form == null || form == seen || !value.StartsWith("[config] saved")) return;
            seen = form;
            form.FormClosed += (sender, e) => console.Write(form.Controls[0].Text);
            if (cancel) form.BeginInvoke((Action)form.Close);
        }

        protected override void Dispose(bool disposing)
        {
            Console.SetOut(console);
            answer.Dispose();
            base.Dispose(disposing);
        }
    }
}
