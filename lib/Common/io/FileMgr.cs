using System.IO;

namespace Common.io
{
	/// <summary>
	/// Opens one data file at a time for reading: Open(path), read through reader, Close().
	/// Paths are relative to the working directory (e.g. "Content/gfx/logos.zsx").
	/// </summary>
	public static class FileMgr
	{
		public static BinaryReader reader;

		public static void Open(string path)
		{
			reader = new BinaryReader(File.OpenRead(path));
		}

		public static void Close()
		{
			reader.Dispose();
			reader = null;
		}
	}
}
