/*
 * Stand-in for the maker's uarm.Cfg library: the gate points of the configuration, read once from
 * UarmCfg.xml in the program's folder and then the same objects. The file's hash is stored beside
 * it when it is first read, standing for the administrator's save; CheckHashCfg compares the file
 * with that hash.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using kbr.Tools;
using kbr.Transport;
using uarm.Gate.SAX;

namespace uarm.Cfg
{
    public static class UarmCfg
    {
        private static readonly string CfgFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UarmCfg.xml");

        private static List<GatePrm> gatePrmList;

        public static List<GatePrm> GatePrmList()
        {
            if (gatePrmList == null)
            {
                if (FileHash.Stored(CfgFile) == null) FileHash.Store(CfgFile, FileHash.OfFile(CfgFile));
                using (var stream = File.OpenRead(CfgFile))
                    gatePrmList = (List<GatePrm>)new XmlSerializer(typeof(List<GatePrm>), new XmlRootAttribute("UarmCfg")).Deserialize(stream);
            }
            return gatePrmList;
        }

        public static void CheckHashCfg()
        {
            GatePrmList();
            if (FileHash.Stored(CfgFile) != FileHash.OfFile(CfgFile))
                throw new Exception("Файл конфигурации изменён после его сохранения администратором");
        }

        public class GatePrm
        {
            public string Name;
            public string description;
            public bool active;
            public PointInterface pointInterface = new PointInterface();
            public InputCheck inputCheck = new InputCheck();
            public Signatura signatura = new Signatura();
            public Envelope envelope = new Envelope();
            public SvkPrm SvkParameters = new SvkPrm();
        }

        public class PointInterface
        {
            public bool SndActive;
            public bool RcvActive;
            public InterfaceType interfaceClient;
            public InterfaceType interfaceCOI;
            public string SndDir;
            public string CliDir;
            public string OutDir;
            public string IncDir;
            public string RcvDir;
            public string ErrDir;
            public string CliQueue;
            public string RcvQueue;
            public string ErrQueue;
            public string AmqpFromClientQueue;
            public string AmqpToClientQueue;
            public string AmqpErrorQueue;

            /// <summary>
            /// The folder of messages ready to send, named after the point, in the program's folder.
            /// </summary>
            public void setDefaultSndDir(string name)
            {
                SndDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            }
        }

        public class InputCheck
        {
            public bool validateCli;
            public bool checkSignCli;
            public bool checkModeCli;
            public bool validateCOI;
            public bool checkSignCOI;
            public bool checkModeCOI;
            public bool transmitKvit;
        }

        public class Signatura
        {
            public ZKMethod ZKMethodSign;
            public ZKMethod ZKMethodCheck;
        }

        public class Envelope
        {
            public string To;
        }

        /// <summary>
        /// Where the processing centre is reached over MQ or HTTP.
        /// </summary>
        public class SvkPrm
        {
            public string Host;
            public int Port;
            public string QueueManager;
            public string QueueTo;
            public string QueueFrom;
            public string PathTo;
            public string PathFrom;

            public string mqAdrTo() => string.Format("{0}:{1}/{2}/{3}", Host, Port, QueueManager, QueueTo);

            public string mqAdrFrom() => string.Format("{0}:{1}/{2}/{3}", Host, Port, QueueManager, QueueFrom);

            public string httpAdrTo() => string.Format("http://{0}:{1}/{2}", Host, Port, PathTo);

            public string httpAdrFrom() => string.Format("http://{0}:{1}/{2}", Host, Port, PathFrom);
        }
    }
}
