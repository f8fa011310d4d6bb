/*
 * Drives the operator's main form through its buttons and checks what it shows, saves and opens.
 * The tests share state on disk and in static fields: the current user's options file, the cached
 * gate configuration, the day's log, and the single log and gate windows. For that reason parallel
 * runs are disabled, and each test sets the options it depends on or restores what it changes.
 * ShowForm, Member and Answer are helpers that other tests, the integrity tests among them, use to
 * create the form, read its private fields and answer the modal boxes it shows.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using uarm.Cfg;
using uarm.Gate.UI;
using uarm.Logs.UI;
using uarm.Usr;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace uarm.Oper.Tests
{
    public class OperFormTests
    {
        internal static OperForm ShowForm()
        {
            // Each call makes a new form, whose Load event runs on Show; callers dispose it with
            // using.
            var form = new OperForm();
            form.Show();
            return form;
        }

        internal static T Member<T>(OperForm form, string name)
        {
            // Reads a private instance field by name; with a wrong name GetField returns null and
            // the call throws.
            return (T)typeof(OperForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Runs open, which shows a modal box, and presses that box's button named answer.
        /// </summary>
        internal static Form Answer(string answer, Action open)
        {
            // Stays null when no modal form appears before open returns.
            Form box = null;
            // The WinForms timer ticks on this thread. While open is blocked in a modal box's
            // message loop, those ticks are still delivered, which is how the box gets found and
            // answered.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    // The last modal form among the open ones is taken as the box; until one
                    // exists each tick just returns, and the next comes 100 ms later.
                    box = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal);
                    if (box == null) return;
                    // Stopping the timer first means a later tick cannot press a button a second
                    // time.
                    timer.Stop();
                    // Single throws unless exactly one button carries the answer text.
                    box.Controls.OfType<Button>().Single(button => button.Text == answer).PerformClick();
                };
                timer.Start();
                open();
            }
            return box;
        }

        [Fact]
        public void LoadPlacesFormAndListsEveryPoint()
        {
            // The spaces after two of the commas check that they are tolerated: the bounds must
            // still come out as 120, 130, 520, 410.
            uarmUsr.Options.Set("Oper", "FormPosition", "120,130, 520, 410");
            using (var form = ShowForm())
            {
                Assert.True(form.Visible);
                Assert.Equal("КБР-Н. Оператор", form.Text);
                Assert.Equal(new System.Drawing.Rectangle(120, 130, 520, 410), form.Bounds);
                string sndDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FS1");
                // Each point lists its send gate, then its receive gate, each with "да"/"нет"
                // flags, a "---" separator and its resources, and ends with an empty line. The
                // inactive OLD point shows a single line, and the last empty string comes from the
                // text's final newline. AMQP1's output resource has the
                // Host:Port/QueueManager/Queue form that SvkPrm.mqAdrTo builds.
                string[] expected =
                {
                    "FS1 - Обмен через каталоги", " Шлюз отправки:", "  Валидация: да", "  Проверка КА/ЗК: да",
                    "  Проверка варианта защиты: нет", "  Вариант защиты: код аутентификации (КА)", "  ---",
                    "  Входной каталог <FS1/Cli>", "  Выходной ресурс <FS1/Out>", "  Каталог забракованных <FS1/Err>",
                    "  Каталог ЭС, подготовленных к отправке в ЦОИ <" + sndDir + ">", "  СК. Адрес получателя <uic:4500000000>",
                    " Шлюз приема:", "  Валидация: да", "  Проверка КА/ЗК: да", "  Проверка варианта защиты: да",
                    "  Вариант защиты: код аутентификации (КА)", "  Передавать квитанции: да", "  ---",
                    "  Входной ресурс <FS1/Inc>", "  Выходной каталог <FS1/Rcv>", "  Каталог забракованных <FS1/Err>", "",
                    "AMQP1 - Обмен через очереди", " Шлюз отправки:", "  Валидация: да", "  Проверка КА/ЗК: нет",
                    "  Проверка варианта защиты: нет", "  Вариант защиты: защитный код (ЗК)", "  ---",
                    "  Входная очередь <client.out>", "  Выходной ресурс <localhost:1414/QM.SVK/SVK.IN>", "  Очередь забракованных <client.err>",
                    "  Каталог ЭС, подготовленных к отправке в ЦОИ <AMQP1/Snd>", "  СК. Адрес получателя <uic:4500000000>",
                    " Шлюз приема:", "  Валидация: нет", "  Проверка КА/ЗК: да", "  Проверка варианта защиты: нет",
                    "  Вариант защиты: код аутентификации (КА)", "  Передавать квитанции: нет", "  ---",
                    "  Входной ресурс <localhost:1414/QM.SVK/SVK.OUT>", "  Выходная очередь <client.in>", "  Очередь забракованных <client.err>", "",
                    "OLD - Прежняя точка", " Точка неактивна", "", ""
                };
                // StringSplitOptions.None keeps the empty entries, so the blank separator lines
                // are compared too.
                Assert.Equal(expected, Member<TextBox>(form, "tbGatePrm").Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None));
                // FS1's SndDir is expected to have been rewritten in the cached configuration to
                // the program folder joined with the point's name, as setDefaultSndDir builds it,
                // while AMQP1 keeps its configured relative AMQP1/Snd.
                Assert.Equal(sndDir, UarmCfg.GatePrmList()[0].pointInterface.SndDir);
            }
        }

        [Fact]
        public void LogButtonOpensLogUntilItCloses()
        {
            // With LogVisible at 0 the log window starts closed, so the click below is what opens
            // it.
            uarmUsr.Options.Set("Oper", "LogVisible", "0");
            using (var form = ShowForm())
            {
                // A new Guid makes the line unique to this run, so Contains cannot match an older
                // line.
                string message = "проверка " + Guid.NewGuid();
                // The line is printed before the click because the log window reads the day's file
                // only when it is created.
                kbr.Logs.KbrLog.Print(kbr.Logs.LogMsgTypes.Dbg, "тест", message);
                var bLog = Member<Button>(form, "bLog");
                bLog.PerformClick();
                Assert.True(LogFormRev3.IsInited);
                Assert.False(bLog.Enabled);
                var logForm = Application.OpenForms.OfType<LogFormRev3>().Single();
                // KbrLog.Print writes the mode in brackets before the message, so the line ends
                // with "[тест] " followed by the message.
                Assert.Contains(logForm.Controls.OfType<ListBox>().Single().Items.Cast<string>(), line => line.EndsWith("[тест] " + message));
                logForm.Close();
                // Closing the log window must enable the button again.
                Assert.True(bLog.Enabled);
                Assert.False(LogFormRev3.IsInited);
                form.Close();
            }
        }

        [Fact]
        public void GateButtonTogglesMonitor()
        {
            // GateVisible at 0 makes the monitor start closed, so the first click opens it and the
            // second closes it.
            uarmUsr.Options.Set("Oper", "GateVisible", "0");
            using (var form = ShowForm())
            {
                var bGate = Member<Button>(form, "bGate");
                bGate.PerformClick();
                Assert.True(GateMonitorForm.IsInited);
                bGate.PerformClick();
                Assert.False(GateMonitorForm.IsInited);
                form.Close();
            }
        }

        [Fact]
        public void CloseSavesOptionsThatNextLoadReads()
        {
            using (var form = ShowForm())
            {
                form.Bounds = new System.Drawing.Rectangle(140, 150, 540, 430);
                // Opening the monitor before closing makes its open state part of what Close
                // saves.
                Member<Button>(form, "bGate").PerformClick();
                form.Close();
                Assert.False(GateMonitorForm.IsInited);
            }
            // The position is saved comma-joined without spaces.
            Assert.Equal("140,150,540,430", uarmUsr.Options.Get("Oper", "FormPosition", null));
            Assert.Equal("0", uarmUsr.Options.Get("Oper", "LogVisible", null));
            using (var form = ShowForm())
            {
                Assert.Equal(new System.Drawing.Rectangle(140, 150, 540, 430), form.Bounds);
                // The second load reads the saved options and reopens the monitor.
                Assert.True(GateMonitorForm.IsInited);
                form.Close();
            }
            Assert.False(GateMonitorForm.IsInited);
        }
    
        [Fact]
        public void LoadClosesFormWhenGateFailsToStart()
        {
            // Turning off every active point in the cached list makes UarmGate.Init find none, so
            // it shows its "Шлюз" error box and returns false.
            var activePoints = UarmCfg.GatePrmList().Where(point => point.active).ToList();
            activePoints.ForEach(point => point.active = false);
            // Both windows are requested at load, so the test can check that a failed start leaves
            // neither of them open.
            uarmUsr.Options.Set("Oper", "LogVisible", "1");
            uarmUsr.Options.Set("Oper", "GateVisible", "1");
            try
            {
                var form = new OperForm();
                // form.Show runs Load, which shows the error box modally; Answer presses its OK
                // button and returns the box so its caption can be checked.
                Assert.Equal("Шлюз", Answer("OK", form.Show).Text);
                // After the failed load the form is expected to be closed and disposed, with both
                // windows closed and t1 not enabled.
                Assert.True(form.IsDisposed);
                Assert.False(LogFormRev3.IsInited);
                Assert.False(GateMonitorForm.IsInited);
                Assert.False(Member<Timer>(form, "t1").Enabled);
            }
            finally
            {
                // The points are reactivated even after a failed assertion, because UarmGate.Init
                // returns false while no point is active.
                activePoints.ForEach(point => point.active = true);
            }
        }

        [Fact]
        public void RestartAsksAndRestartsOnYes()
        {
            using (var form = ShowForm())
            {
                var bRestart = Member<Button>(form, "bRestart");
                string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", DateTime.Now.ToString("yyyyMMdd") + ".log");
                // The day's log line count, taken before each answer, shows whether anything was
                // logged.
                int lines = File.ReadAllLines(log).Length;
                Assert.Equal("No", Answer("No", bRestart.PerformClick).ActiveControl.Text);
                // Answering No must log nothing.
                Assert.Equal(lines, File.ReadAllLines(log).Length);
                Answer("Yes", bRestart.PerformClick);
                Assert.EndsWith("Шлюз запущен", File.ReadAllLines(log).Last());
                // Yes adds exactly two lines, as UarmGate.Restart logs one for the stop and then
                // one ending "Шлюз запущен".
                Assert.Equal(lines + 2, File.ReadAllLines(log).Length);
                form.Close();
            }
        }

        [Fact]
        public void AboutButtonShowsAboutBox()
        {
            using (var form = ShowForm())
            {
                // The about box is expected to carry the caption "О программе".
                Assert.Equal("О программе", Answer("OK", Member<Button>(form, "bAbout").PerformClick).Text);
                form.Close();
            }
        }
    }
}
