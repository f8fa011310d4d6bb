/*
 * Stand-in for the maker's uarm.Usr library: the options of the current OS user, kept in a file in
 * the program's folder and saved at every Set, and the integrity check of the registered users list
 * (Users.txt), each of whose records ends with the checksum of its fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using kbr.Tools;

namespace uarm.Usr
{
    public static class uarmUsr
    {
        private static readonly string UsersFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Users.txt");

        public static UserOptions Options { get; } = new UserOptions(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Environment.UserName + ".options"));

        /// <summary>
        /// The records "login;full name;role;checksum" whose checksum, the hash of the text before
        /// the last ';', no longer matches.
        /// </summary>
        public static List<string> CheckRecordsOfUsersIntegrity()
        {
            var broken = new List<string>();
            foreach (string record in File.ReadAllLines(UsersFile))
            {
                int last = record.LastIndexOf(';');
                if (last < 0 || FileHash.Of(Encoding.UTF8.GetBytes(record.Substring(0, last))) != record.Substring(last + 1))
                    broken.Add(record);
            }
            return broken;
        }
    }

    public class UserOptions
    {
        private readonly string file;
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public UserOptions(string file)
        {
            this.file = file;
            if (!File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
        }

        public string Get(string section, string key, string defaultValue)
        {
            string value;
            return values.TryGetValue(section + "." + key, out value) ? value : defaultValue;
        }

        public void Set(string section, string key, string value)
        {
            values[section + "." + key] = value;
            File.WriteAllLines(file, values.Select(v => v.Key + "=" + v.Value));
        }

        /// <summary>
        /// The comma-separated values that are integers, in order; the others are left out.
        /// </summary>
        public static int[] ParseParamString(string paramString)
        {
            var result = new List<int>();
            foreach (string part in paramString.Split(','))
            {
                int value;
                if (int.TryParse(part, out value)) result.Add(value);
            }
            return result.ToArray();
        }

        public static string MergeParamString(int[] values)
        {
            return string.Join(",", values);
        }
    }
}
