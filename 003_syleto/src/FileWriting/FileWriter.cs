namespace FileWriting {
    //
    // Summary:
    //     Provides a write-only file stream.
    internal sealed class FileWriter : FileStreamBase {
        //
        // Summary:
        //     Initializes a new instance of the FileWriter class with the specified name,
        //     creating or truncating the file.
        //
        // Parameters:
        //   fileName:
        //     The complete path and name of the file to open.
        //
        // Exceptions:
        //   T:System.IO.IOException:
        //     The file cannot be opened.
        internal FileWriter(string fileName) : this(fileName, false) { }

        //
        // Summary:
        //     Initializes a new instance of the FileWriter class with the specified name.
        //
        // Parameters:
        //   fileName:
        //     The complete path and name of the file to open.
        //
        //   overWrite:
        //     true to append to an existing file; false to create or truncate the file.
        //
        // Exceptions:
        //   T:System.IO.IOException:
        //     The file cannot be opened.
        internal FileWriter(string fileName, bool overWrite)
            : this(fileName, overWrite, System.IO.FileShare.None) { }

        //
        // Summary:
        //     Initializes a new instance of the FileWriter class with the specified name
        //     and the specified sharing mode.
        //
        // Parameters:
        //   fileName:
        //     The complete path and name of the file to open.
        //
        //   overWrite:
        //     true to append to an existing file; false to create or truncate the file.
        //
        //   fileShare:
        //     The file share ways.
        //
        // Exceptions:
        //   T:System.IO.IOException:
        //     The file cannot be opened.
        internal FileWriter(string fileName, bool overWrite, System.IO.FileShare fileShare) {
            try {
                // Append creates a missing file and starts at its end, and it is valid only with
                // write-only access. Create truncates an existing file to zero length.
                InnerStream = FileStreamFactory.Create(fileName,
                    overWrite ? System.IO.FileMode.Append : System.IO.FileMode.Create,
                    System.IO.FileAccess.Write, fileShare);
            } catch (System.Exception ex) {
                // Every exception from opening, including argument and access errors and an
                // IOException itself, is rewrapped as a new IOException that keeps the message and
                // the original as inner exception, so callers need catch only IOException.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
