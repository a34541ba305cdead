using System;
using System.IO;

namespace QuanoTro
{
    //dziennik programu, w katalogu programu
    public static class Log
    {
        private static readonly string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QuanoTro.log");

        public static void Add(string text)
        {
            // Each call appends one line stamped with local time. The first call creates the file.
            File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
        }

        public static void AddSysExc(Exception ex)
        {
            // The exception's full text goes in, including its type and stack trace.
            Add("[BŁĄD] " + ex);
        }
    }
}
