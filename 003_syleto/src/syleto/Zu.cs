/*
 * Provides an in-process named lock for replicate commands and the dotted name used as its key.
 * Each name maps to one XB in a static dictionary guarded by syncRoot, and XB.a true means free.
 * IU claims a free entry at once or waits on the XB monitor until YU marks it free and pulses.
 * Callers pair IU with YU.
 */
using System;
using syleto;

namespace syleto 
{
    internal abstract class ZW
    {
        protected ZW() { }
        public abstract void IU(int AcquireLockTimeoutInMS);
        public abstract void YU();
    }
    internal sealed class Zu : ZW
    {
        private static readonly object syncRoot = new object();
        /// <summary>
        /// Entries are never removed, so a name once used keeps its XB.
        /// </summary>
        private static readonly dNk<string, XB> locks = new dNk<string, XB>();
		private string tagName;
		public Zu(string cache_tagname)
        {
			tagName = cache_tagname;
		}
        public override void IU(int AcquireLockTimeoutInMS)
        {
			Zu.XB @object;
			object obj;
			System.Threading.Monitor.Enter(obj = syncRoot);
			try
			{
				// First attempt under syncRoot: a new entry starts with a = true and is claimed
				// without waiting.
				if (locks.ContainsKey(this.tagName))
				{
					@object = (Zu.XB)locks.W(this.tagName);
				}
				else
				{
					@object = new Zu.XB();
					locks.d(this.tagName, @object);
				}
				lock (@object)
				{
					if (@object.a)
					{
						@object.a = false;
						return;
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
            // syncRoot is released before waiting so YU can enter it and pulse.
            Zu.XB obj2;
			System.Threading.Monitor.Enter(obj2 = @object);
			try
			{
				try
				{
					// The waiter claims the lock once it is free; a timeout without the lock
					// becoming free raises ZG.
					while (!@object.a)
					{
						// a is checked again after a false return from Monitor.Wait because it may
						// have been set just as the wait ended.
						if (!WaitForPulse(@object, AcquireLockTimeoutInMS) && !@object.a)
							throw new ZG("Replicate is busy.");
					}
					@object.a = false;
				}
				catch (System.Exception ex)
				{
					// Any exception during the wait, including the ZG just thrown, becomes a new
					// ZG.
					throw new ZG("Replicate is busy.");
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(obj2);
			}
		}
        /// <summary>
        /// Marks the entry free and wakes one waiter with Monitor.Pulse, holding syncRoot and then
        /// the entry; a name with no entry is ignored.
        /// </summary>
        public override void YU()
        {
			object obj;
			System.Threading.Monitor.Enter(obj = syncRoot);
			try
			{
				string text = this.tagName;
				if (locks.ContainsKey(text))
				{
					Zu.XB @object = (Zu.XB)locks.W(this.tagName);
					@object.a = true;
					Zu.XB obj2;
					System.Threading.Monitor.Enter(obj2 = @object);
					try
					{
						SendPulse(@object);
					}
					finally
					{
						System.Threading.Monitor.Exit(obj2);
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}

        private static bool WaitForPulse(object locker, int waittime)
        {
            return System.Threading.Monitor.Wait(locker, waittime);
		}
        private static void SendPulse(object locker)
        {
            System.Threading.Monitor.Pulse(locker);
		}
        /// <summary>
        /// Joins db_name, schema and tbl_name with dots, skipping null parts. cacheschema from conn
        /// replaces schema unless ib.TO is true for it. Example: db null, schema "dbo", no override
        /// and table "Orders" give "dbo.Orders".
        /// </summary>
        public static string b(Nb conn, string db_name, string schema, string tbl_name)
        {
            string table_name = "";
            if (db_name != null)
                table_name = table_name + db_name + ".";
            
            string new_schema = conn.rr("cacheschema");
            schema = (!ib.TO(new_schema)) ? new_schema : schema;
            if (schema != null)
                table_name = table_name + schema + ".";
            table_name = table_name + tbl_name;
			return table_name;
		}
        internal sealed class XB
        {
            public object n = new object();
            public bool a = true;
            public XB()
            {
            }
        }
    }
}
