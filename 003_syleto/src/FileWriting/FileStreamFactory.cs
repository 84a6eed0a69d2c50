namespace FileWriting {
    //
    // Summary:
    //     Opens the file streams of FileWriting.
    internal static class FileStreamFactory {
        internal static System.IO.Stream Create(string fileName, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share) {
            return new System.IO.FileStream(fileName, mode, access, share);
        }
    }
}
