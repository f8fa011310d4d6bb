/*
 * Runs the integrity checks in a fixed order (user accounts, configuration, logs, software) and
 * stops at the first failure. That failure becomes an IntegrityCheckingResult whose event code
 * names the failed stage. The result, success included, is then sent as an ED997 through the first
 * gate point that is active and has sending enabled. The checks and the send are protected
 * virtual, so a subclass can replace them, and failures from the send are wrapped in
 * IntegrityCheckerException.
 */
using kbr.Logs;
using System;
using System.Runtime.Serialization;
using uarm.Cfg;
using uarm.Common.Tools;
using uarm.Gate;

namespace uarm.Oper
{
    [Serializable]
    public sealed class IntegrityCheckerException : Exception
    {
        public IntegrityCheckerException(string message) : base(message) { }

        public IntegrityCheckerException(string message, Exception inner_exception) : base(message, inner_exception) { }

        private IntegrityCheckerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    public class IntegrityCheckingResult
    {
        public Ed997Enveloper.EventCode EventCode { get; private set; }

        public string Message { get; private set; }

        /// <summary>
        /// True only for NotBroken; any stage code means a check failed or threw.
        /// </summary>
        public bool Successfully => EventCode == Ed997Enveloper.EventCode.NotBroken;

        public IntegrityCheckingResult(Ed997Enveloper.EventCode event_code, string message = null)
        {
            EventCode = event_code;
            Message = message;
        }
    }

    public class IntegrityChecker
    {
        /// <summary>
        /// event_code and mode are moved forward before each stage, so the catch reports the stage
        /// that threw. A throw from checkConfig, for example, yields EventCode.Config with the
        /// exception text. Any exception counts as a violation, not only a failed comparison.
        /// </summary>
        public IntegrityCheckingResult checkCommonIntegrity()
        {
            var event_code = Ed997Enveloper.EventCode.Users;
            string mode = "Проверка целостности учётных записей";

            try
            {
                // checkUsers reports by return value rather than by throwing, so a false result is
                // turned into an exception to reach the shared failure path.
                if (checkUsers()) KbrLog.Print(LogMsgTypes.Dbg, mode, "Целостность учётных записей не нарушена");
                else throw new IntegrityCheckerException("Нарушение целостности списка зарегистрированных пользователей");

                event_code = Ed997Enveloper.EventCode.Config;
                mode = "Проверка целостности конфигурации";
                checkConfig();
                KbrLog.Print(LogMsgTypes.Dbg, mode, "Целостность конфигурации не нарушена");

                event_code = Ed997Enveloper.EventCode.Journal;
                mode = "Проверка целостности ПВО";
                checkLogs();

                event_code = Ed997Enveloper.EventCode.PO;
                mode = "Проверка целостности ПО";
                checkSoftware();
                KbrLog.Print(LogMsgTypes.Dbg, mode, "Целостность ПО не нарушена");

                return new IntegrityCheckingResult(Ed997Enveloper.EventCode.NotBroken);
            }
            catch (Exception exc)
            {
                KbrLog.Print(LogMsgTypes.Avg, mode, exc.Message);
                return new IntegrityCheckingResult(event_code, exc.Message);
            }
        }

        public void sendEd997(IntegrityCheckingResult integrity_checking_result)
        {
            try
            {
                // A missing send point is raised like any other send error, so the caller always
                // gets IntegrityCheckerException with the cause as the inner exception.
                var gate_parameters = findActiveGate();
                if (gate_parameters == null) throw new IntegrityCheckerException("Не найдена точка для отправки ED997");

                sendED997(gate_parameters, integrity_checking_result.EventCode);
            }
            catch (Exception exc)
            {
                KbrLog.Print(LogMsgTypes.Avg, "Отправка ED997", exc.Message);
                throw new IntegrityCheckerException("Ошибка отправки ED997", exc);
            }
        }

        protected virtual void sendED997(UarmCfg.GatePrm gate_parameters, Ed997Enveloper.EventCode event_code) 
        {
            new EdXmlSender(gate_parameters).sendXml(new Ed997Enveloper(event_code));
        }

        /// <summary>
        /// Returns the first point in configuration order that is active and has sending enabled,
        /// or null when none qualifies.
        /// </summary>
        private UarmCfg.GatePrm findActiveGate()
        {
            foreach (var gate_parameters in UarmCfg.GatePrmList())
            {
                if (gate_parameters.active && gate_parameters.pointInterface.SndActive) return gate_parameters;
            }

            return null;
        }

        protected virtual bool checkUsers()
        {
            // The users check passes only when the integrity report lists no records.
            return Usr.uarmUsr.CheckRecordsOfUsersIntegrity().Count == 0;
        }

        protected virtual void checkConfig()
        {
            UarmCfg.CheckHashCfg();
        }

        protected virtual void checkLogs()
        {
            (KbrLog.MainLogsDirectory as kbr.Logs.HashedMainLogsDirectory).checkHashAllLogs();
        }

        protected virtual void checkSoftware()
        {
            SoftwareCheck.Check(false);
        }
    }
}
