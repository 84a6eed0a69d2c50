/*
 * Wraps a TraceSource named after the log so that messages whose severity is at most the
 * configured level reach whatever listeners have been added. Write maps the severity to a trace
 * event type, puts a non-empty stack name in brackets before the text and takes an event id from
 * it. WriteBytes cuts a byte array into hex-formatted chunks and sends each one through Write.
 */
using System;
using System.Diagnostics;

namespace FileWriting
{
    /// <summary>
    /// 日志服务
    /// </summary>
    internal sealed class TraceLog : syleto.LvE
    {
        #region 私有变量

        /// <summary>
        /// Upper bound for severity: a message is written only when its severity is at most this
        /// value, and the one-argument constructor leaves it at 0.
        /// </summary>
        private int level = 0;
        private string name;
        private TraceSource traceSource;        

        private object syncRoot = new object();     

        #endregion

        #region 构造函数

        /// <summary>
        /// 创建Log对象
        /// </summary>
        /// <param name="name">日志名称</param>
        /// <param name="level">日志级别</param>
        public TraceLog(string name, int level)
        {
            this.name = name;
            this.level = level;

            // SourceLevels.All means the source itself filters no event type, so only the level
            // check in Write and WriteBytes decides what is written.
            this.traceSource = new TraceSource(name, SourceLevels.All);          
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name">日志名称</param>
        public TraceLog(string name)
            : this(name, 0)
        {
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 增加输出代理
        /// </summary>
        /// <param name="listener">一个跟踪事件信息输出代理。</param>
        public void AddListener(TraceListener listener)
        {
            // Adding listeners is serialized on syncRoot, but Write does not take this lock.
            lock (syncRoot)
            {
                this.traceSource.Listeners.Add(listener);
            }
        }

        /// <summary>
        /// 输出堆栈信息
        /// </summary>
        /// <param name="severity">错误级别</param>
        /// <param name="stack">堆栈名称</param>
        /// <param name="str">输出字符串</param>
        public void Write(int severity, string stack, string str)
        {
            if (severity > level) return;

            string template = "[{0}] {1}";
            string content = str;

            TraceEventType et = syleto.TraceLevelMapper.ToEventType(severity);

            // The id stays -1 when the stack name is null or empty, or when the call below throws,
            // since that exception is swallowed.
            int eventId = -1;
            if (stack != null && stack.Length > 0)
            {
                content = syleto.ib.dr(template, new string[] { stack, str });
                try
                {
                    eventId = syleto.ib.S(stack, -1);
                }
                catch (Exception)
                {
                }
            }

            this.traceSource.TraceEvent(et, eventId, content);
        }

        /// <summary>
        /// 输出16进制的字节数组
        /// </summary>
        /// <param name="severity">错误级别</param>
        /// <param name="stack">堆栈名称</param>
        /// <param name="str">输出字符串</param>
        /// <param name="bytes">字节数组</param>
        public void WriteBytes(int severity, string stack, string str, byte[] bytes)
        {
            if (severity > level) return;
            int dumpLen = bytes.Length;
            // A do-while runs at least once, so an empty array still writes one line with a
            // zero-length chunk. For example, 2500 bytes give chunks of 1024, 1024 and 452
            // starting at offsets 0, 1024 and 2048.
            do
            {
                int len = 0;
                if (dumpLen > LENGTH_OF_LINE)
                {
                    len = LENGTH_OF_LINE;
                }
                else
                {
                    len = dumpLen;
                }

                // The offset is bytes.Length minus the bytes still remaining, and every chunk
                // repeats str as its prefix.
                Write(severity, stack, str + " " + HexFormatter.C(bytes, bytes.Length - dumpLen, len));
                dumpLen -= len;
            } while (dumpLen > 0);
        }

        private static readonly int LENGTH_OF_LINE = 1024;


        #endregion
    }
}
