/*
 * Opens a write-only stream via FileStreamFactory, creating or overwriting unless appending, and
 * keeps it in the inherited stream field.
 */
using System;
using System.IO;

namespace FileWriting
{
	internal sealed class FileWriter2 : StreamWriterBase
	{
		internal FileWriter2(string path) : this(path, false)
		{
		}

		internal FileWriter2(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal FileWriter2(string path, bool append, FileShare share)
		{
			try
			{
				this.stream = FileStreamFactory.Open(path, (!append) ? FileMode.Create : FileMode.Append, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Every open failure surfaces as IOException, keeping the original as inner
				// exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
