namespace FileWriting {
    //
    // Summary:
    //     A stream that hands every call to the file stream its subclass opens (InnerStream);
    //     FileWriter opens it write-only.
    internal abstract class FileStreamBase : System.IO.Stream {
        protected System.IO.Stream InnerStream;

        public override bool CanRead { get { return InnerStream.CanRead; } }
        public override bool CanSeek { get { return InnerStream.CanSeek; } }
        public override bool CanWrite { get { return InnerStream.CanWrite; } }
        public override long Length { get { return InnerStream.Length; } }
        public override long Position {
            get { return InnerStream.Position; }
            set { InnerStream.Position = value; }
        }

        public override void Flush() { InnerStream.Flush(); }
        public override int Read(byte[] buffer, int offset, int count) { return InnerStream.Read(buffer, offset, count); }
        public override long Seek(long offset, System.IO.SeekOrigin origin) { return InnerStream.Seek(offset, origin); }
        public override void SetLength(long value) { InnerStream.SetLength(value); }
        public override void Write(byte[] buffer, int offset, int count) { InnerStream.Write(buffer, offset, count); }

        protected override void Dispose(bool disposing) {
            if (disposing && InnerStream != null) {
                InnerStream.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
