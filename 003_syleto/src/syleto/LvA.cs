using System;
using System.Globalization;
using System.IO;

namespace syleto
{
	/// <summary>
	/// Writes log lines to a file. Rotation 1, 2 and 3 (daily, weekly, monthly) move the file
	/// aside when a new period begins; 0 keeps one file.
	/// </summary>
	internal sealed class LvA
	{
		private string file;
		private int level;
		private int rotation;
		private DateTime periodStart;
		private object syncRoot = new object();

		public LvA(string file, int level, int rotation)
		{
			this.file = file;
			this.level = level;
			this.rotation = rotation;
			this.periodStart = PeriodStart(DateTime.Now);
			if (File.Exists(file))
			{
				DateTime written = File.GetLastWriteTime(file);
				if (PeriodStart(written) < this.periodStart)
				{
					Rotate(PeriodStart(written));
				}
			}
		}

		public void qM(int severity, string sender, string text)
		{
			if (severity > level)
			{
				return;
			}
			DateTime now = DateTime.Now;
			string line = now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " [" + severity + "] " + (ib.TO(sender) ? "" : "[" + sender + "] ") + text;
			lock (syncRoot)
			{
				DateTime period = PeriodStart(now);
				if (period > periodStart)
				{
					Rotate(periodStart);
					periodStart = period;
				}
				File.AppendAllText(file, line + Environment.NewLine);
			}
		}

		// the start of the period a time falls in
		private DateTime PeriodStart(DateTime time)
		{
			switch (rotation)
			{
				case 1:
					return time.Date;
				case 2:
					return time.Date.AddDays(-(int)time.DayOfWeek);
				case 3:
					return new DateTime(time.Year, time.Month, 1);
				default:
					return DateTime.MinValue;
			}
		}

		// moves the file aside under the name of the period it holds
		private void Rotate(DateTime period)
		{
			if (rotation == 0 || !File.Exists(file))
			{
				return;
			}
			string target = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(file)), Path.GetFileNameWithoutExtension(file) + "." + period.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + Path.GetExtension(file));
			if (File.Exists(target))
			{
				File.AppendAllText(target, File.ReadAllText(file));
				File.Delete(file);
			}
			else
			{
				File.Move(file, target);
			}
		}
	}
}
