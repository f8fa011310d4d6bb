/*
 * Stand-in for the maker's kbr.Logs library: the operation log. Each Print appends a dated line to
 * the day's log file in the program's Logs folder, and the folder stores that file's hash beside it
 * after every write, chained from the hash before it and the new line, so that checkHashAllLogs
 * finds a log that anything else has changed, even where the log was written to after that.
 */
using System;
using System.IO;
using System.Text;
using kbr.Tools;

namespace kbr.Logs
{
    public enum LogMsgTypes
    {
        Dbg,
        Avg
    }

    public static class KbrLog
    {
        public static readonly HashedMainLogsDirectory MainLogsDirectory = new HashedMainLogsDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs"));

        public static void Print(LogMsgTypes type, string mode, string message)
        {
            MainLogsDirectory.Write(string.Format("{0:dd.MM.yyyy HH:mm:ss} {1} [{2}] {3}", DateTime.Now, type, mode, message));
        }
    }

    public class HashedMainLogsDirectory
    {
        private readonly string path;

        public HashedMainLogsDirectory(string path)
        {
            this.path = path;
        }

        internal string CurrentLogFile => Path.Combine(path, DateTime.Now.ToString("yyyyMMdd") + ".log");

        internal void Write(string line)
        {
            lock (this)
            {
                Directory.CreateDirectory(path);
                string file = CurrentLogFile;
                string hash = Chain(FileHash.Stored(file), line);
                File.AppendAllText(file, line + Environment.NewLine);
                FileHash.Store(file, hash);
            }
        }

        public void checkHashAllLogs()
        {
            foreach (string file in Directory.GetFiles(path, "*.log"))
            {
                string hash = null;
                foreach (string line in File.ReadAllLines(file))
                    hash = Chain(hash, line);
                if (FileHash.Stored(file) != hash)
                    throw new Exception("Нарушена целостность журнала " + Path.GetFileName(file));
            }
        }

        private static string Chain(string hash, string line)
        {
            return FileHash.Of(Encoding.UTF8.GetBytes(hash + line));
        }
    }
}
