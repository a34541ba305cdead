using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace QuanoTro
{
    //plik ini z ustawieniami programu, w katalogu programu
    public static class Config
    {
        private static readonly string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QuanoTro.ini");

        /// <summary>
        /// The section under which this computer's own settings are kept, so one file can serve
        /// several machines.
        /// </summary>
        public static string machine(string section)
        {
            return section + "_" + Environment.MachineName;
        }

        public static string ReadValue(string section, string key)
        {
            return ReadValue(section, key, "");
        }

        public static string ReadValue(string section, string key, string def)
        {
            List<string> lines = readLines();
            int i = findKey(lines, section, key);
            if (i < 0)
                return def;
            return lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
        }

        public static bool ReadBoolValue(string section, string key, bool def)
        {
            return bool.TryParse(ReadValue(section, key), out bool v) ? v : def;
        }

        public static int ReadIntValue(string section, string key, int def)
        {
            return int.TryParse(ReadValue(section, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : def;
        }

        public static double ReadDoubleValue(string section, string key, double def)
        {
            return double.TryParse(ReadValue(section, key), NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : def;
        }

        /// <summary>
        /// Stores the value's text in the invariant culture, so numbers read back on any machine;
        /// the file, section and key are added when missing and the other lines are kept.
        /// </summary>
        public static void WriteValue(string section, string key, object value)
        {
            List<string> lines = readLines();
            string line = key + "=" + Convert.ToString(value, CultureInfo.InvariantCulture);
            int i = findKey(lines, section, key);
            if (i >= 0)
            {
                lines[i] = line;
            }
            else
            {
                int s = lines.FindIndex(l => isSection(l, section));
                if (s < 0)
                    lines.Add("[" + section + "]");
                lines.Insert(s < 0 ? lines.Count : s + 1, line);
            }
            File.WriteAllLines(file, lines);
        }

        private static List<string> readLines()
        {
            return File.Exists(file) ? new List<string>(File.ReadAllLines(file)) : new List<string>();
        }

        private static bool isSection(string line, string section)
        {
            return string.Equals(line.Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase);
        }

        //numer wiersza klucza w sekcji albo -1
        private static int findKey(List<string> lines, string section, string key)
        {
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string l = lines[i].Trim();
                int eq = l.IndexOf('=');
                if (l.StartsWith("["))
                    inSection = isSection(l, section);
                else if (inSection && eq > 0 && string.Equals(l.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}
