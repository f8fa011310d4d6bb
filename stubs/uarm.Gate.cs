/*
 * Stand-in for the maker's gate library. The real gate carries messages between the points'
 * clients and the bank's processing centre through crypto and queues, which are not rebuilt here:
 * UarmGate only keeps and logs its state, and the monitor window shows it with each point.
 * Ed997Enveloper builds the ED997 report, and EdXmlSender writes it as a new file into the point's
 * folder of messages ready to send.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using kbr.Logs;
using uarm.Cfg;
using uarm.Common.UI;
using uarm.Gate.SAX;

namespace uarm.Gate.SAX
{
    /// <summary>
    /// The protection variants of a message.
    /// </summary>
    public enum ZKMethod
    {
        None,
        KA,
        ZK
    }
}

namespace uarm.Gate
{
    public static class GateBase
    {
        public static string GetZKMethod(ZKMethod method)
        {
            switch (method)
            {
                case ZKMethod.KA: return "код аутентификации (КА)";
                case ZKMethod.ZK: return "защитный код (ЗК)";
                default: return "без защиты";
            }
        }
    }

    public static class UarmGate
    {
        private const string NotInitialised = "не инициализирован";

        internal static string State { get; private set; } = NotInitialised;

        public static bool Init(IWin32Window owner)
        {
            if (!UarmCfg.GatePrmList().Exists(gatePrm => gatePrm.active))
            {
                new ErrorBox(LogMsgTypes.Avg, "Шлюз", "В конфигурации нет активных точек").Show(owner, true);
                return false;
            }
            return SetState("инициализирован");
        }

        public static bool Start(IWin32Window owner)
        {
            return State != NotInitialised && SetState("запущен");
        }

        public static void Done()
        {
            SetState("остановлен");
        }

        public static void Restart()
        {
            Done();
            SetState("запущен");
        }

        private static bool SetState(string state)
        {
            State = state;
            KbrLog.Print(LogMsgTypes.Dbg, "Шлюз", "Шлюз " + state);
            return true;
        }
    }

    public class Ed997Enveloper : XmlDocument
    {
        public enum EventCode
        {
            NotBroken,
            Users,
            Config,
            Journal,
            PO
        }

        public Ed997Enveloper(EventCode eventCode)
        {
            XmlElement ed = CreateElement("ED997");
            ed.SetAttribute("EventCode", eventCode.ToString());
            ed.SetAttribute("EventTime", DateTime.Now.ToString("s"));
            AppendChild(ed);
        }
    }

    public class EdXmlSender
    {
        private readonly UarmCfg.GatePrm gatePrm;

        public EdXmlSender(UarmCfg.GatePrm gatePrm)
        {
            this.gatePrm = gatePrm;
        }

        public void sendXml(XmlDocument ed)
        {
            Directory.CreateDirectory(gatePrm.pointInterface.SndDir);
            ed.Save(Path.Combine(gatePrm.pointInterface.SndDir, ed.DocumentElement.Name + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".xml"));
        }
    }
}

namespace uarm.Gate.UI
{
    public class GateMonitorForm : Form
    {
        private static GateMonitorForm form;

        public static bool IsInited => form != null;

        public static void Init()
        {
            form = new GateMonitorForm();
            form.Show();
        }

        public static void Done()
        {
            form.Close();
        }

        private GateMonitorForm()
        {
            Text = "Шлюз";
            var lines = new ListBox { Dock = DockStyle.Fill };
            lines.Items.Add("Состояние шлюза: " + UarmGate.State);
            foreach (UarmCfg.GatePrm gatePrm in UarmCfg.GatePrmList())
                lines.Items.Add(gatePrm.Name + " - " + gatePrm.description + (gatePrm.active ? ": активна" : ": неактивна"));
            Controls.Add(lines);
            FormClosed += (sender, e) => form = null;
        }
    }
}
