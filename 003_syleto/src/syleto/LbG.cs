namespace syleto {
    using System;
    using System.IO;
    using System.Security.Authentication;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The server side of a TLS channel that is driven by hand: the bytes received from the peer are
    /// given to qX, the bytes to send go to the LyT (in blocks of at most DX bytes) and the
    /// decrypted bytes to the LiS. qX returns once the channel waits for more input, so whatever
    /// the input gives is sent or delivered before it returns. SslStream does the TLS.
    /// </summary>
    internal sealed class LbG {

        private object gate = new object();

        private LNS certificate;

        private int blockSize = 16384;

        private string subject = "*";

        private bool askClientCertificate;

        private LyT transport;

        private LiS receiver;

        private byte[] input = new byte[0];

        private TaskCompletionSource<int> waiting;

        private byte[] waitingBuffer;

        private int waitingOffset;

        private int waitingCount;

        private bool started;

        private bool finished;

        /// <summary>
        /// The arguments name the Windows security provider and its options; SslStream stands in
        /// its place and only takes the server side.
        /// </summary>
        public LbG(bool client, bool manual, int protocols, string provider, int flags, bool revocation, int timeout, bool compression) {
        }

        /// <summary>
        /// The certificate the server shows.
        /// </summary>
        public void DY(LNS value) {
            certificate = value;
            input = new byte[0];
        }

        /// <summary>
        /// The most bytes handed to the LyT at once.
        /// </summary>
        public void DX(int size) {
            blockSize = size;
        }

        /// <summary>
        /// The subject the certificate must carry; "*" takes any.
        /// </summary>
        public void DL(string value) {
            subject = value;
        }

        public void DI(bool value) {
            askClientCertificate = value;
        }

        public void DG(LyT value) {
            transport = value;
        }

        public void Dr(LiS value) {
            receiver = value;
        }

        /// <summary>
        /// Gives the channel bytes received from the peer; the first call starts the handshake.
        /// </summary>
        public void qX(byte[] data, int offset, int count) {
            lock (gate) {
                byte[] all = new byte[input.Length + count];
                Array.Copy(input, all, input.Length);
                Array.Copy(data, offset, all, input.Length, count);
                input = all;
                if (!started) {
                    started = true;
                    Task.Run(new Func<Task>(Run));
                } else if (waiting != null) {
                    TaskCompletionSource<int> pending = waiting;
                    waiting = null;
                    pending.SetResult(Take(waitingBuffer, waitingOffset, waitingCount));
                }
                while (waiting == null && !finished) {
                    Monitor.Wait(gate);
                }
            }
        }

        private async Task Run() {
            try {
                X509Certificate2 server = certificate == null ? null : certificate.Certificate();
                if (server == null || subject != "*" && server.Subject.IndexOf(subject, StringComparison.OrdinalIgnoreCase) < 0) {
                    throw new dHQ("No certificate for the secure connection.");
                }
                using (System.Net.Security.SslStream ssl = new System.Net.Security.SslStream(new Channel(this), false)) {
                    await ssl.AuthenticateAsServerAsync(server, askClientCertificate, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false).ConfigureAwait(false);
                    byte[] buffer = new byte[32768];
                    int count;
                    while ((count = await ssl.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0) {
                        receiver.qI(buffer, 0, count);
                    }
                }
            } catch (Exception error) {
                transport.oG(error as dHQ ?? new dHQ(dHQ.R(error), error));
            } finally {
                lock (gate) {
                    finished = true;
                    Monitor.PulseAll(gate);
                }
            }
        }

        private int Take(byte[] buffer, int offset, int count) {
            int taken = Math.Min(count, input.Length);
            Array.Copy(input, 0, buffer, offset, taken);
            byte[] rest = new byte[input.Length - taken];
            Array.Copy(input, taken, rest, 0, rest.Length);
            input = rest;
            return taken;
        }

        /// <summary>
        /// A read waits, without a thread, until qX brings input; qX is woken when it does.
        /// </summary>
        private Task<int> Read(byte[] buffer, int offset, int count) {
            lock (gate) {
                if (input.Length > 0) {
                    return Task.FromResult(Take(buffer, offset, count));
                }
                waiting = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
                waitingBuffer = buffer;
                waitingOffset = offset;
                waitingCount = count;
                Monitor.PulseAll(gate);
                return waiting.Task;
            }
        }

        private void Write(byte[] buffer, int offset, int count) {
            int blocks = (count + blockSize - 1) / blockSize;
            for (int block = 0; block < blocks; block++) {
                int start = block * blockSize;
                transport.v(buffer, offset + start, Math.Min(blockSize, count - start), block, blocks);
            }
        }

        /// <summary>
        /// The stream SslStream works on.
        /// </summary>
        private sealed class Channel : Stream {

            private LbG owner;

            public Channel(LbG owner) {
                this.owner = owner;
            }

            public override bool CanRead { get { return true; } }

            public override bool CanSeek { get { return false; } }

            public override bool CanWrite { get { return true; } }

            public override long Length { get { throw new NotSupportedException(); } }

            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

            public override void Flush() {
            }

            public override int Read(byte[] buffer, int offset, int count) {
                return owner.Read(buffer, offset, count).Result;
            }

            public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) {
                return owner.Read(buffer, offset, count);
            }

            public override void Write(byte[] buffer, int offset, int count) {
                owner.Write(buffer, offset, count);
            }

            public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) {
                owner.Write(buffer, offset, count);
                return Task.FromResult(0);
            }

            public override long Seek(long offset, SeekOrigin origin) {
                throw new NotSupportedException();
            }

            public override void SetLength(long value) {
                throw new NotSupportedException();
            }
        }
    }
}
