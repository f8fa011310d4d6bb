/*
 * Stand-in for the maker's uarm.Logs.UI library: the operation log window, a modeless window that
 * lists the lines of the day's log. StateFormClosing is raised whenever it closes.
 */
using System.IO;
using System.Windows.Forms;
using kbr.Logs;

namespace uarm.Logs.UI
{
    public class LogFormRev3 : Form
    {
        private static LogFormRev3 form;

        public static event FormClosingEventHandler StateFormClosing;

        public static bool IsInited => form != null;

        public static void Start(IWin32Window owner)
        {
            if (IsInited) return;
            form = new LogFormRev3();
            form.Show(owner);
        }

        public static void Stop()
        {
            if (IsInited) form.Close();
        }

        private LogFormRev3()
        {
            Text = "Протокол выполненных операций";
            Width = 600;
            var lines = new ListBox { Dock = DockStyle.Fill, HorizontalScrollbar = true };
            string file = KbrLog.MainLogsDirectory.CurrentLogFile;
            if (File.Exists(file)) lines.Items.AddRange(File.ReadAllLines(file));
            Controls.Add(lines);
            FormClosing += (sender, e) =>
            {
                form = null;
                StateFormClosing?.Invoke(sender, e);
            };
        }
    }
}
