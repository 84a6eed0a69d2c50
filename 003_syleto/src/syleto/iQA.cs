/*
 * Collects trace output in memory. Each Write, WriteLine and TraceEvent call becomes an iHp entry,
 * with the event type in R and a timestamped text in H, and is queued under one lock. u hands
 * every queued entry to the caller and empties the queue, so each entry is returned only once.
 */
namespace syleto
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal sealed class iQA : TraceListener
    {
        private Queue<iHp> entries = new Queue<iHp>();
        private object syncRoot = new object();
        /// <summary>
        /// Local time to the millisecond, followed by the UTC offset.
        /// </summary>
        private static readonly string TimestampFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzzz";
        /// <summary>
        /// Every entry's text is the timestamp in brackets, then a space, then the message.
        /// </summary>
        private static readonly string EntryFormat = "[{0}] {1}";

        public iQA()
        {
            base.TraceOutputOptions = TraceOptions.None;
        }

        public iHp[] u()
        {
            // Entries are copied out while the lock is held, and the array is built after it is
            // released.
            List<iHp> list = new List<iHp>();
            lock (this.syncRoot)
            {
                // Because the draining happens inside the lock, an entry added at the same time
                // lands either in this batch or in the next one, and is never lost or returned
                // twice.
                while (this.entries.Count > 0)
                {
                    list.Add(this.entries.Dequeue());
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Only the overload without arguments is overridden, so its format text is stored as
        /// given, with no argument substitution.
        /// </summary>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format)
        {
            lock (this.syncRoot)
            {
                iHp entry = new iHp();
                entry.R = eventType;
                entry.H = string.Format(EntryFormat, DateTime.Now.ToString(TimestampFormat), format);
                this.entries.Enqueue(entry);
            }
        }

        public override void Write(string message)
        {
            lock (this.syncRoot)
            {
                iHp entry = new iHp();
                // Write adds no line break and gets the same Information entry as WriteLine, so
                // one message split over several Write calls becomes several entries.
                entry.R = TraceEventType.Information;
                entry.H = string.Format(EntryFormat, DateTime.Now.ToString(TimestampFormat), message);
                this.entries.Enqueue(entry);
            }
        }

        public override void WriteLine(string message)
        {
            lock (this.syncRoot)
            {
                iHp entry = new iHp();
                entry.R = TraceEventType.Information;
                entry.H = string.Format(EntryFormat, DateTime.Now.ToString(TimestampFormat), message);
                this.entries.Enqueue(entry);
            }
        }
    }
}
