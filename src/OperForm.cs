/*
 * Main operator window. On load it restores its saved position, writes a text summary of every
 * configured gate point, starts the gate and reopens the log and gate monitor windows that were
 * open last time. A UI timer then runs the IntegrityChecker checks, reports the result as ED997,
 * and shuts the application down on a violation. On closing it saves position and window
 * visibility under the Oper section of the user options, which the next load reads back. It then
 * stops the gate while a progress box is stepped from a background timer.
 */
using System;
using System.Windows.Forms;
using kbr.Tools;
using uarm.Common.UI;
using uarm.Usr;
using System.Threading;
using System.Reflection;
using System.Text;
using System.Collections.Generic;
using kbr.Logs;
using kbr.Transport;
using uarm.Common;
using uarm.Cfg;
using uarm.Gate.SAX;
using uarm.Gate.UI;
using uarm.Gate;
using uarm.Logs.UI;
using kbr.Tools.Extensions;
using uarm.Common.Tools;

namespace uarm.Oper
{
    public partial class OperForm : Form
    {
        /// <summary>
        /// One hour in milliseconds (60 × 60 × 1000), the normal gap between integrity checks.
        /// </summary>
        private const int DEFAULT_INTEGRITY_CHECK_INTERVAL = 3600000;

        /// <summary>
        /// 180000 ms is three minutes, the retry gap after a failed ED997 send; the unit word
        /// beside it and the literal 3 in the log text in t1_Tick have to change together with it.
        /// </summary>
        private const int SENDERROR_INTEGRITY_CHECK_INTERVAL = 180000;
        private const string SENDERROR_INTEGRITY_CHECK_INTERVAL_UNIT = "минуты";

        private readonly string SectionName = "Oper";
        /// <summary>
        /// Set once gate shutdown has finished, so WaitBoxTick stops stepping the wait box.
        /// </summary>
        bool _isFormClosed = false;

        public OperForm()
        {
            InitializeComponent();
            // The interval is set before Load enables the timer, so the first check runs one hour
            // after start.
            t1.Interval = DEFAULT_INTEGRITY_CHECK_INTERVAL;
            // Lets the log button be re-enabled when the log window closes.
            LogFormRev3.StateFormClosing += LogFormClosed;
        }

        public static void Run()
        {
            try
            {
                Application.Run(new OperForm());
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        private void operForm_Load(object sender, EventArgs e)
        {
            this.Text = string.Format("{0}. Оператор", uarmRes.Product);

            // Position is stored as four integers: left, top, width, height. With the default
            // "100,100, 500, 400" the form opens at (100,100) with a size of 500×400; any other
            // count of values leaves the designer size untouched.
            var pars = UserOptions.ParseParamString(uarmUsr.Options.Get(SectionName, "FormPosition", "100,100, 500, 400"));
            if (pars.Length == 4)
            {
                SuspendLayout();
                Left = pars[0];
                Top = pars[1];
                Width = pars[2];
                Height = pars[3];
                ResumeLayout();
            }

            MailSender.ApplicationName = "КБР-Н";

            List<UarmCfg.GatePrm> parameters = UarmCfg.GatePrmList();
            StringBuilder gateParametersString = new StringBuilder();

            // Each point gets a header line with its name and description. Send and receive
            // details follow only for active points, and a blank separator line comes after each
            // point.
            foreach (UarmCfg.GatePrm gateParameters in parameters)
            {
                gateParametersString.AppendLine(gateParameters.Name + " - " + gateParameters.description);

                if (gateParameters.active)
                {
                    AppendSendGateLines(gateParametersString, gateParameters);
                    AppendReceiveGateLines(gateParametersString, gateParameters);
                }
                else
                {
                    gateParametersString.AppendLine(" Точка неактивна");
                }

                gateParametersString.AppendLine(); // пробельная строка между точками Шлюза
            }

            tbGatePrm.Text = gateParametersString.ToString();

            // The || short-circuits, so a failed Init skips Start, and either failure closes the
            // form and skips the rest of loading.
            if (!UarmGate.Init(this) || !UarmGate.Start(this))
            {
                Close();
                return;
            }

            // Reopens the windows recorded by the last FormClosing. bGate_Click toggles, so it
            // opens the monitor only when it is not already open.
            if (uarmUsr.Options.Get(SectionName, "GateVisible", "0") == "1")
            {
                bGate_Click(bGate, EventArgs.Empty);
            }

            if (uarmUsr.Options.Get(SectionName, "LogVisible", "0") == "1")
            {
                bLog_Click(bLog, EventArgs.Empty);
            }

            // Integrity checking starts only once loading has finished.
            t1.Enabled = true;
        }

        private void AppendSendGateLines(StringBuilder stringBuilder, UarmCfg.GatePrm gateParameters)
        {
            if (!gateParameters.pointInterface.SndActive)
            {
                stringBuilder.AppendLine(" Шлюз отправки неактивен");
                return; 
            }

            stringBuilder.AppendLine(" Шлюз отправки:");

            AppendValidationAndCheckingLines(stringBuilder, gateParameters.inputCheck.validateCli, gateParameters.inputCheck.checkSignCli, gateParameters.inputCheck.checkModeCli, gateParameters.signatura.ZKMethodSign);
            stringBuilder.AppendLine("  ---");
            AppendSendGateInterfaceLines(stringBuilder, gateParameters);

            // Fills in a default directory from the point name when none is set. This changes the
            // parameters object itself, not only the displayed text.
            if (string.IsNullOrEmpty(gateParameters.pointInterface.SndDir))
                gateParameters.pointInterface.setDefaultSndDir(gateParameters.Name);

            stringBuilder.AppendLine("  Каталог ЭС, подготовленных к отправке в ЦОИ <" + gateParameters.pointInterface.SndDir + ">");
            stringBuilder.AppendLine("  СК. Адрес получателя <" + gateParameters.envelope.To + ">");
        }

        private void AppendSendGateInterfaceLines(StringBuilder gateParametersString, UarmCfg.GatePrm gateParameters)
        {
            // The input and rejected-message lines depend on the client interface, while the
            // output resource depends on interfaceCOI through getSndOutResource. Any client type
            // other than FS and AMQP falls back to the CliQueue and ErrQueue fields.
            switch (gateParameters.pointInterface.interfaceClient)
            {
                case InterfaceType.FS:
                    {
                        gateParametersString.AppendLine("  Входной каталог <" + gateParameters.pointInterface.CliDir + ">");
                        gateParametersString.AppendLine("  Выходной ресурс <" + getSndOutResource(gateParameters) + ">");
                        gateParametersString.AppendLine("  Каталог забракованных <" + gateParameters.pointInterface.ErrDir + ">");
                        break;
                    }
                case InterfaceType.AMQP:
                    {
                        gateParametersString.AppendLine("  Входная очередь <" + gateParameters.pointInterface.AmqpFromClientQueue + ">");
                        gateParametersString.AppendLine("  Выходной ресурс <" + getSndOutResource(gateParameters) + ">");
                        gateParametersString.AppendLine("  Очередь забракованных <" + gateParameters.pointInterface.AmqpErrorQueue + ">");
                        break;
                    }
                default:
                    {
                        gateParametersString.AppendLine("  Входная очередь <" + gateParameters.pointInterface.CliQueue + ">");
                        gateParametersString.AppendLine("  Выходной ресурс <" + getSndOutResource(gateParameters) + ">");
                        gateParametersString.AppendLine("  Очередь забракованных <" + gateParameters.pointInterface.ErrQueue + ">");
                        break;
                    }
            }
        }

        private void AppendReceiveGateLines(StringBuilder gateParametersString, UarmCfg.GatePrm gateParameters)
        {
            if (!gateParameters.pointInterface.RcvActive)
            {
                gateParametersString.AppendLine(" Шлюз приема неактивен");
                return;
            }

            gateParametersString.AppendLine(" Шлюз приема:");

            AppendValidationAndCheckingLines(gateParametersString, gateParameters.inputCheck.validateCOI, gateParameters.inputCheck.checkSignCOI, gateParameters.inputCheck.checkModeCOI, gateParameters.signatura.ZKMethodCheck);
            gateParametersString.AppendLine("  Передавать квитанции: " + gateParameters.inputCheck.transmitKvit.ToHumanString());
            gateParametersString.AppendLine("  ---");
            
            AppendReceiveGateInterfaceLines(gateParametersString, gateParameters);
        }

        private void AppendReceiveGateInterfaceLines(StringBuilder gateParametersString, UarmCfg.GatePrm gateParameters)
        {
            // Mirrors the send layout: the incoming resource comes from interfaceCOI, and the
            // output and rejected lines come from the client interface.
            switch (gateParameters.pointInterface.interfaceClient)
            {
                case InterfaceType.FS:
                    {
                        gateParametersString.AppendLine("  Входной ресурс <" + getRcvIncResource(gateParameters) + ">");
                        gateParametersString.AppendLine("  Выходной каталог <" + gateParameters.pointInterface.RcvDir + ">");
                        gateParametersString.AppendLine("  Каталог забракованных <" + gateParameters.pointInterface.ErrDir + ">");
                        break;
                    }
                case InterfaceType.AMQP:
                    {
                        gateParametersString.AppendLine("  Входной ресурс <" + getRcvIncResource(gateParameters) + ">");
                        gateParametersString.AppendLine("  Выходная очередь <" + gateParameters.pointInterface.AmqpToClientQueue + ">");
                        gateParametersString.AppendLine("  Очередь забракованных <" + gateParameters.pointInterface.AmqpErrorQueue + ">");
                        break;
                    }
                default:
                    {
                        gateParametersString.AppendLine("  Входной ресурс <" + getRcvIncResource(gateParameters) + ">");
                        gateParametersString.AppendLine("  Выходная очередь <" + gateParameters.pointInterface.RcvQueue + ">");
                        gateParametersString.AppendLine("  Очередь забракованных <" + gateParameters.pointInterface.ErrQueue + ">");
                        break;
                    }
            }
        }

        /// <summary>
        /// Shared by the send and receive sections. The caller passes either the client flags or
        /// the COI flags, together with the sign or check protection method, so both directions
        /// show the same four lines.
        /// </summary>
        private static void AppendValidationAndCheckingLines(StringBuilder stringBuilder, bool isValidationEnabled, bool isCheckSignEnabled, bool isCheckProtectionModeEnabled, ZKMethod protectionMode)
        {
            stringBuilder.AppendLine("  Валидация: " + isValidationEnabled.ToHumanString());
            stringBuilder.AppendLine("  Проверка КА/ЗК: " + isCheckSignEnabled.ToHumanString());
            stringBuilder.AppendLine("  Проверка варианта защиты: " + isCheckProtectionModeEnabled.ToHumanString());
            stringBuilder.AppendLine("  Вариант защиты: " + GateBase.GetZKMethod(protectionMode));
        }

        /// <summary>
        /// Picks the outgoing resource by interfaceCOI: the output directory for FS, or the MQ or
        /// HTTP target address. Any other type shows "??" instead of failing.
        /// </summary>
        private string getSndOutResource(UarmCfg.GatePrm gatePrm)
        {
            switch (gatePrm.pointInterface.interfaceCOI)
            {
                case InterfaceType.FS: return gatePrm.pointInterface.OutDir;
                case InterfaceType.MQ: return gatePrm.SvkParameters.mqAdrTo();
                case InterfaceType.HTTP: return gatePrm.SvkParameters.httpAdrTo();
                default: return "??";
            }
        }
        private string getRcvIncResource(UarmCfg.GatePrm gatePrm)
        {
            switch (gatePrm.pointInterface.interfaceCOI)
            {
                case InterfaceType.FS: return gatePrm.pointInterface.IncDir;
                case InterfaceType.MQ: return gatePrm.SvkParameters.mqAdrFrom();
                case InterfaceType.HTTP: return gatePrm.SvkParameters.httpAdrFrom();
                default: return "??";
            }
        }

        private void operForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            KbrLog.Print(LogMsgTypes.Dbg, this.Text, "Закрытие приложения");

            // Bounds are saved only in the normal state, because a minimized or maximized form
            // would store bounds unsuitable for restoring.
            if ((this.WindowState != FormWindowState.Minimized) && (this.WindowState != FormWindowState.Maximized))
            {
                uarmUsr.Options.Set(SectionName, "FormPosition", UserOptions.MergeParamString(new int[]{ Left, Top, Width, Height }));
            }

            // operForm_Load reads these flags back to reopen the same windows. They must be
            // written before the windows are closed below, while IsInited still reflects what the
            // operator had open.
            uarmUsr.Options.Set(SectionName, "LogVisible", LogFormRev3.IsInited ? "1" : "0");
            uarmUsr.Options.Set(SectionName, "GateVisible", GateMonitorForm.IsInited ? "1" : "0");

            if (GateMonitorForm.IsInited)
                GateMonitorForm.Done();

            LogFormRev3.Stop();

            this.Cursor = Cursors.Default;
            WaitBox.Show("Завершение работы АРМ", 15);

            // A thread-pool timer steps the wait box every second, starting at once (due time 0),
            // while UarmGate.Done blocks the UI thread.
            System.Threading.Timer infBar = new System.Threading.Timer(WaitBoxTick, null, 0, 1000);

            try
            {
                this.Enabled = false;
                UarmGate.Done();
            }
            finally
            {
                // Placed in finally so the form is re-enabled, ticking stops and the wait box
                // closes even when UarmGate.Done throws. Change is called before Dispose so that
                // no new callbacks are scheduled.
                _isFormClosed = true;
                this.Enabled = true;

                infBar.Change(Timeout.Infinite, Timeout.Infinite);
                infBar.Dispose();
                WaitBox.Close();
            }
        }

        private void WaitBoxTick(object state)
        {
            // Runs on a thread-pool thread. The wait box runs on its own thread, so it is stepped
            // directly, not through the UI thread that UarmGate.Done keeps busy. Once shutdown has
            // finished, no further step is requested.
            if (!_isFormClosed)
            {
                WaitBox.Step();
            }
        }

        private void bExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void bLog_Click(object sender, EventArgs e)
        {
            // Disabled while the log window is open so it is not started twice; LogFormClosed
            // re-enables it.
            bLog.Enabled = false;
            LogFormRev3.Start(this);
        }

        private void LogFormClosed(object sender, FormClosingEventArgs e)
        {
            bLog.Enabled = true;
        }

        /// <summary>
        /// Toggles the gate monitor: opens it when it is not open, otherwise closes it. The button
        /// is disabled while Init runs.
        /// </summary>
        private void bGate_Click(object sender, EventArgs e)
        {
            if (!GateMonitorForm.IsInited)
            {
                bGate.Enabled = false;
                GateMonitorForm.Init();
                bGate.Enabled = true;
            }
            else
            {
                GateMonitorForm.Done();
            }
        }

        private void bRestart_Click(object sender, EventArgs e)
        {
            // The default button is No, so pressing Enter does not restart the gate.
            if (MessageBox.Show(this, "Будет выполнен перезапуск шлюза. Продолжить?", "Перезапуск шлюза", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                UarmGate.Restart();
            }
        }

        private void t1_Tick(object sender, EventArgs e)
        {
            // The timer is stopped for the whole handler, so no second check starts while this one
            // or its error box is running. It is re-enabled only on the success path.
            t1.Enabled = false;

            // Every run resets to the hourly interval; only a failed send below shortens the next
            // wait.
            t1.Interval = DEFAULT_INTEGRITY_CHECK_INTERVAL;
            string fatalErrorMessage = null;
            IntegrityChecker integrityChecker = new IntegrityChecker();
            IntegrityCheckingResult integrityCheckingResult = integrityChecker.checkCommonIntegrity();

            if (!integrityCheckingResult.Successfully)
            {
                fatalErrorMessage = "Завершение работы по нарушению целостности.";
            }

            // The ED997 goes out on success as well as on violation. If sending fails, the next
            // tick comes after 180000 ms (3 minutes) and repeats all checks, not just the send;
            // sendEd997 has already logged the cause.
            try
            {
                integrityChecker.sendEd997(integrityCheckingResult);
            }
            catch (Exception)
            {
                t1.Interval = SENDERROR_INTEGRITY_CHECK_INTERVAL;
                KbrLog.Print(LogMsgTypes.Dbg, this.Text, string.Format("Следующая попытка отправки ED997 - через {0} {1}", 3, SENDERROR_INTEGRITY_CHECK_INTERVAL_UNIT));
            }

            // On a violation the gate is stopped, the error is shown, and the form closes through
            // the exit button path, so FormClosing still saves the options. The timer stays
            // disabled, so a failed send is not retried in this case.
            if (!string.IsNullOrEmpty(fatalErrorMessage))
            {
                UarmGate.Done();
                new ErrorBox(LogMsgTypes.Avg, this.Text, fatalErrorMessage).Show(this, true);
                bExit_Click(bExit, EventArgs.Empty);
            }
            else
            {
                t1.Enabled = true;
            }
        }

        private void bAbout_Click(object sender, EventArgs e)
        {
            AboutBox.Execute();
        }
    }
}
