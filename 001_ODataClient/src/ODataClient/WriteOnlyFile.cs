/*
 * Opens a file write-only, either appending to it or creating it anew, with no sharing by default.
 */
using System;
using System.IO;

namespace ODataClient {
  sealed class WriteOnlyFile : FileStreamBase {
    internal WriteOnlyFile(String path)
      : this(path, false) {
    }
    internal WriteOnlyFile(String path, Boolean append)
      : this(path, append, FileShare.None) {
    }
    internal WriteOnlyFile(String path, Boolean append, FileShare share) {
      try {
        stream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
      } catch (Exception e) {
        // Any failure to open becomes an IOException that keeps the original exception as its
        // inner exception.
        throw new IOException(e.Message, e);
      }
    }
  }
}
