// Stand-in for the maker's logging library Logger_.NET_, which no registry serves: only the
// members that Rendano calls, appending one line a call to a daily file under LogPath.
using System;
using System.IO;
using System.Text.Json;

namespace Logger_.NET_
{
    public class Log
    {
        private static readonly object fileLock = new object();

        public string Product { get; set; }
        public string AppVersion { get; set; }
        public string Vendor { get; set; }
        /// <summary>
        /// The folder that holds the log files; created on the first write when it is missing.
        /// </summary>
        public string LogPath { get; set; }

        public void Info(string title, object message)
        {
            Write("INFO", title, message);
        }

        public void Error(string title, object message)
        {
            Write("ERROR", title, message);
        }

        private void Write(string level, string title, object message)
        {
            // A string or an exception is written as its text, any other object as JSON; line breaks
            // are folded so that each call stays one line.
            var text = (message is string || message is Exception ? message.ToString() : JsonSerializer.Serialize(message)).ReplaceLineEndings(" ");
            var now = DateTime.Now;
            var line = now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + title + ": " + text + Environment.NewLine;
            lock (fileLock)
            {
                Directory.CreateDirectory(LogPath);
                File.AppendAllText(Path.Combine(LogPath, now.ToString("yyyyMMdd") + ".log"), line);
            }
        }
    }
}
