/*
 * Keeps an in-memory log of timestamped lines, capped at 10000 by dropping the oldest, echoes each
 * line to Trace, and writes the whole log to a file on request.
 */
using System;
using System.Collections.Generic;

namespace Norletix.Tools.Data
{
    public class Logger
    {
        private static List<string> logs = new List<string>();

        public static void WriteLine(string st)
        {
            AddLog(st + "\r\n");
            System.Diagnostics.Trace.WriteLine(st);
        }

        private static void AddLog(string st)
        {
            logs.Add( DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") +" : " + st);
            if ( logs.Count > 10000 )
            {
                logs.RemoveAt( 0 );
            }
        }

        public static void Save(string filename = "log.txt")
        {
            // Entries already end in CRLF, so they are joined with no separator; an existing file
            // is overwritten.
            System.IO.File.WriteAllText(filename, string.Join("", logs));
        }

    }
}
