/*
 * Opens a file for writing, overwriting by default or appending, with no sharing unless a share
 * mode is given.
 */
using System;
using System.IO;

namespace StreamSupport
{
	internal sealed class FileOutputStream : OutputStreamBase
	{
		internal FileOutputStream(string path) : this(path, false)
		{
		}

		internal FileOutputStream(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		internal FileOutputStream(string path, bool append, FileShare share)
		{
			try
			{
				base.Stream = FileHelper.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Any failure from opening is rethrown as IOException, keeping the original
				// message and inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
