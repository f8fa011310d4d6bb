/*
 * Stand-in for the maker's uarm.Common library: the product name, the wait, error and about boxes
 * of the workstation's programs, and the check of the program's .exe and .dll files against the
 * hash list stored beside them (recorded at the first check, standing for the installer).
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using kbr.Logs;
using kbr.Tools;

namespace uarm.Common
{
    public static class uarmRes
    {
        public const string Product = "КБР-Н";
    }
}

namespace uarm.Common.UI
{
    /// <summary>
    /// Runs on its own thread, so it repaints and can be stepped from any thread while its
    /// caller's thread is busy.
    /// </summary>
    public static class WaitBox
    {
        private static readonly object sync = new object();
        private static Form form;
        private static ProgressBar bar;

        public static void Show(string text, int steps)
        {
            var shown = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                var box = new Form { Text = uarmRes.Product, ControlBox = false, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, Size = new Size(300, 100) };
                bar = new ProgressBar { Dock = DockStyle.Bottom, Maximum = steps, Step = 1 };
                box.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
                box.Controls.Add(bar);
                box.Shown += (sender, e) => { form = box; shown.Set(); };
                Application.Run(box);
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            shown.Wait();
        }

        /// <summary>
        /// One step of the progress bar; a step that comes after Close does nothing.
        /// </summary>
        public static void Step()
        {
            lock (sync) form?.BeginInvoke(new MethodInvoker(bar.PerformStep));
        }

        public static void Close()
        {
            lock (sync)
            {
                form?.BeginInvoke(new MethodInvoker(form.Close));
                form = null;
                bar = null;
            }
        }
    }

    public class ErrorBox
    {
        private readonly LogMsgTypes type;
        private readonly string caption;
        private readonly string message;

        public ErrorBox(LogMsgTypes type, string caption, string message)
        {
            this.type = type;
            this.caption = caption;
            this.message = message;
        }

        public void Show(IWin32Window owner, bool printToLog)
        {
            if (printToLog) KbrLog.Print(type, caption, message);
            MessageBox.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    public static class AboutBox
    {
        /// <summary>
        /// Shows the version of the program that calls it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Execute()
        {
            MessageBox.Show(uarmRes.Product + Environment.NewLine + "Версия " + Assembly.GetCallingAssembly().GetName().Version, "О программе", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}

namespace uarm.Common.Tools
{
    public static class SoftwareCheck
    {
        private static readonly string ListFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Software" + FileHash.Extension);

        public static void Check(bool printResult)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            var entries = Directory.GetFiles(dir, "*.exe").Concat(Directory.GetFiles(dir, "*.dll")).ToDictionary(Path.GetFileName, file => Path.GetFileName(file) + "\t" + FileHash.OfFile(file));
            if (!File.Exists(ListFile)) File.WriteAllLines(ListFile, entries.Values);
            var stored = File.ReadAllLines(ListFile);
            foreach (var entry in entries)
            {
                if (!stored.Contains(entry.Value))
                    throw new Exception("Нарушена целостность файла " + entry.Key);
            }
            if (printResult) KbrLog.Print(LogMsgTypes.Dbg, "Проверка целостности ПО", "Целостность ПО не нарушена");
        }
    }
}
