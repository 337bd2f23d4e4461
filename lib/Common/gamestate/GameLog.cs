using System;
using System.Collections.Generic;
using System.IO;

namespace Common.gamestate
{
	/// <summary>
	/// The session log: each line is time-stamped, written to a new file in the log folder given
	/// to Init and kept in memory so a bug report can attach it (GetAllLogsDump).
	/// </summary>
	public static class GameLog
	{
		private static readonly object lockObj = new object();
		private static List<string> lines = new List<string>();
		private static StreamWriter writer;

		public static void Init(string folder)
		{
			Directory.CreateDirectory(folder);
			string path = Path.Combine(folder, "log_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt");
			lock (lockObj)
			{
				writer = new StreamWriter(path, true);
				writer.AutoFlush = true;
			}
		}

		public static void WriteLog(string s)
		{
			string line = DateTime.Now.ToString("HH:mm:ss.fff") + " " + s;
			lock (lockObj)
			{
				lines.Add(line);
				if (writer != null)
				{
					writer.WriteLine(line);
				}
			}
		}

		/// <summary>
		/// A copy of every line logged this session, oldest first.
		/// </summary>
		public static List<string> GetAllLogsDump()
		{
			lock (lockObj)
			{
				return new List<string>(lines);
			}
		}

		public static void OnExiting()
		{
			lock (lockObj)
			{
				if (writer != null)
				{
					writer.Dispose();
					writer = null;
				}
			}
		}
	}
}
