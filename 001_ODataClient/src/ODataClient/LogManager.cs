using System;
using System.Collections.Generic;
using System.IO;

namespace ODataClient {
	/// <summary>
	/// One log per file: H(file) gives it, B(level, message) appends a line.
	/// </summary>
	internal class LogManager {
		private static Dictionary<string, LogManager> logs = new Dictionary<string, LogManager>();
		private string file;

		private LogManager(string file) {
			this.file = file;
		}

		public static LogManager H(string file) {
			lock (logs) {
				LogManager log;
				if (!logs.TryGetValue(file, out log)) {
					log = new LogManager(file);
					logs[file] = log;
				}
				return log;
			}
		}

		public void B(int level, string message) {
			lock (this) {
				File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + level + "] " + message + Environment.NewLine);
			}
		}
	}
}
