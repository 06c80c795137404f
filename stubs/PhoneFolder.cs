// Stand-in helper, not part of any phone API: the phone folder of plain text files that the
// stand-ins for the phone's OS, its PIM data, its mail stores and its Bluetooth radio read.
// Its path is the BTWATCH_PHONE setting, by default the folder "phone" beside the program.
using System;
using System.Collections.Generic;
using System.IO;

namespace StandIn
{
    static class PhoneFolder
    {
        public static string Root
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("BTWATCH_PHONE");
                return String.IsNullOrEmpty(dir) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "phone") : dir;
            }
        }

        /// <summary>The file's lines, less blank ones and # comments; none when it is missing.</summary>
        public static string[] Lines(string name)
        {
            List<string> lines = new List<string>();
            string file = Path.Combine(Root, name);
            if (File.Exists(file))
            {
                // shared, so that a file being written meanwhile (a user's edit) is not refused
                using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Trim() != "" && !line.StartsWith("#")) lines.Add(line);
                    }
                }
            }
            return lines.ToArray();
        }

        /// <summary>A value of state.txt, a file of Name=value lines; null when its line is left out.</summary>
        public static string State(string name)
        {
            foreach (string line in Lines("state.txt"))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && line.Substring(0, eq).Trim() == name) return line.Substring(eq + 1).Trim();
            }
            return null;
        }

        public static int StateInt(string name)
        {
            int value;
            return Int32.TryParse(State(name), out value) ? value : 0;
        }

        /// <summary>The mail accounts: one file a account in mail/, named after it, in name order.</summary>
        public static string[] MailAccounts()
        {
            string dir = Path.Combine(Root, "mail");
            if (!Directory.Exists(dir)) return new string[0];
            string[] files = Directory.GetFiles(dir, "*.txt");
            Array.Sort(files, StringComparer.Ordinal);
            for (int i = 0; i < files.Length; i++) files[i] = Path.GetFileNameWithoutExtension(files[i]);
            return files;
        }
    }
}
