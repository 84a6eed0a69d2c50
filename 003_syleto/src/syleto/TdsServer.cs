/*
 * Runs a TDS socket server that keeps registered users, programs and server properties, turns each
 * accepted socket into a TdsSession, and answers function-only queries itself. Mt builds the
 * system table with @@SPID and @@VERSION, registers the COLLATIONNAME and SERVERPROPERTY functions
 * through LSJ.i, and then calls the base i(true). ov tears down in reverse: first the sessions,
 * then the transaction holder, then the base. LSp and LSO adapt a live result and an in-memory
 * table to the same row and column interface. LSZ uses LSJ and LSO to return the values of a
 * select list of function calls, for a query whose E().It() is null, as one row.
 */
using SQLBroker;
using System;
using System.Net.Sockets;
using System.Collections;
using System.Windows.Forms;

using System.Data.SqlTypes;

namespace syleto
{
    /// <summary>
    /// TDS socket server of the SQL broker.
    /// </summary>
    internal sealed class TdsServer : LiO, LvX
	{
        /// <summary>
        /// Receives forwarded log and message events. Every forwarding method checks it for null,
        /// so events are dropped until sP sets it.
        /// </summary>
        private LvW m_Event_Listener;
        /// <summary>
        /// Set only after i(true) succeeds in Mt, so a failed open can be retried and a second call
        /// after success does nothing.
        /// </summary>
        private bool m_bOpen;
        /// <summary>
        /// Null until Mt runs create_SystemTable. W returns it as is.
        /// </summary>
        private LCE m_systemTable;
        /// <summary>
        /// Created in the constructor. It supplies the layer for a user in u, receives the logger
        /// in se, and is closed by ov after all sessions.
        /// </summary>
        private Lvi m_tranHolder;
        private LvE m_logger;
        /// <summary>
        /// Registered users. qP rejects a duplicate id, i copies the map into an array, and d
        /// filters it by granted database.
        /// </summary>
        private dmi<LSQ> m_userMap = new dmi<LSQ>();
        private LSS m_serverProperties = new LSS();
        /// <summary>
        /// Program name and password pairs checked by H. IX does not reject duplicates.
        /// </summary>
        private dmi<LSH> m_programList = new dmi<LSH>();
        /// <summary>
        /// When true, d returns only users granted the database through qt; when false, it returns
        /// every user. Set by the EnableGrant property.
        /// </summary>
        private bool m_bGrant = true;

        /// <summary>
        /// Hands the caller's lock object and the class-wide m_lock to the base server.
        /// </summary>
        public TdsServer(Object lock_object) : base(lock_object, TdsServer.m_lock)
		{	
			m_bOpen = false;
			x(2);

			m_tranHolder = new Lvi();
		}
		public void sP(LvW listener)
		{
			m_Event_Listener = listener;
        }  

		public string MP()
		{
			string serviceName = TDS_NAME;
			return serviceName;
		}

		/// <summary>
		/// Opens only once. It builds the system table and then calls i(true) on the base. A dHQ
		/// from i is rethrown as a new dHQ carrying its message.
		/// </summary>
		public void Mt()
		{	

			//Make sure the socket driver is not already open.
			if(m_bOpen == false)
			{
				// Runs again on every attempt while m_bOpen is false, so a retry after a failed
				// open starts with a fresh table.
				create_SystemTable();
				try
				{
					this.i(true);
					m_bOpen = true;
				}
				catch (dHQ e)
				{					
					throw new dHQ(dHQ.R(e));
				}
			}
		}
        /// <summary>
        /// Closes each session registered under its key in H(), then the transaction holder, then
        /// the base server, in that order.
        /// </summary>
        public void ov()
        {
            dmf dbx;
            string key;
            TdsSession tpClient;
            dbx = H().i();
            while (dbx.Uo())
            {
                key = (string)dbx.UU();
                // Every value in H() is cast to TdsSession, so any other entry makes this cast
                // throw.
                tpClient = (TdsSession)H().C(key);
                tpClient.O();
            }
			m_tranHolder.l();
            base.ov();
        }

		//The client must calls this to add the user and pswd that will be used
		//to allow access to this socket server.
		public void qP(string UID, string PWD, string dbname)
		{
			// Only the user id is checked. Password and database name are stored as given, null
			// included. Duplicate detection uses getUser's dmr.u comparison, so two ids that dmr.u
			// treats as equal collide.
			LSQ user;
			if(UID == null || UID.Equals(""))
			{
				//username cannot be null
				throw new dHQ(CommonResource.DatabaseNameEmpty);
			}
			//Must check that the user does not already exists.
            if (this.getUser(UID) != null)
			{
                throw new dHQ(CommonResource.DatabaseExists(UID));
			}
			user = new LSQ();
			user.p = UID;
            user.O = PWD;
            user.B = dbname;
            m_userMap.Add(user);
		}

		public void IX(string program, string pwd)
		{
			// Both name and password must be non-empty. The name is checked first, so a call with
			// both empty fails on the name.
			LSH prog;
            if (program == null || program.Equals(""))
            {
                throw new dHQ(CommonResource.UserNameEmpty);
            }
			if(pwd == null || pwd.Equals(""))
			{
				throw new dHQ(CommonResource.PasswordEmpty);
			}
			prog = new LSH();
			prog.k = program;
			prog.c = pwd;
			m_programList.Add(prog);
		}

		public void sv(string host)
		{
			this.W(host);
		}

        /// <summary>
        /// Names are matched through ib.dk. The three numeric properties need a boxed int, and any
        /// other type makes the cast throw. A name that matches none goes to base.Ur as a
        /// name=value pair, for example Timeout=30.
        /// </summary>
        public void IF(string propName, Object propVal)
        {
            //The user may pass its application name and the listeningPort to override the
            //defaults.
            if (ib.dk(propName, "ProgramName"))
            {
                this.m_serverProperties.w = (string)propVal;
            }
            else if (ib.dk(propName, "EnableGrant"))
            {
                // Parsed by ib.J with false as the fallback. It affects only later calls to d.
                this.m_bGrant = ib.J((string)propVal, false);
            }
            else if (ib.dk(propName, "ListeningPort"))
            {
                this.oc((int)propVal);
            }
            else if (ib.dk(propName, "KeepAliveTime"))
            {
                this.sn((int)propVal);
            }
            else if (ib.dk(propName, "MaxConnections"))
            {
                this.oF((int)propVal);
            }
            else
            {
                base.Ur(new dHm(propName + "=" + propVal));
            }
        }

		public void Mv()
		{
			Wq();
		}

        public void oA(object value)
        {
            base.oA((LNS)value);
        }

        //Grants the database to the registered user.
        public void qt(string UID, string dbname, int mode)
        {
            // Walks the array from i(). Only the first user whose id matches gets dbname, and an
            // unknown id is ignored without error. Each call appends, so repeating a grant adds
            // the database again.
            LSQ[] users = this.i();
            if (users != null && users.Length > 0)
            {
                for (int k = 0; k < users.Length; k++)
                {
                    if (ib.dk(users[k].p, UID))
                    {
                        users[k].i(dbname);
                        break;
                    }
                }
            }
        }

        public void IU(string name, Lvb layer)
        {
            m_tranHolder.a(name, layer);
        }

        public void sk(int port)
        {
            base.oc(port);
        }

        public void oF(int maxCons)
        {
            base.oF(maxCons);
        }

        public void sn(int ctimeout)
        {
            Cq(ctimeout);
        }

        public void sB(int backlog)
        {
            Cx(backlog);
        }

        public void sh(bool val)
        {
            this.CO(val);
        }

        public void se(LvE logger)
        {
            // The same logger serves the transaction holder and this server, where
            // create_SystemTable and As write their failures.
            m_tranHolder.b(logger);
            m_logger = logger;
        }

        public bool st(string exStr)
        {
            LiJ eo;
            bool bOK;
            // The lookup result must be an LiJ or null, or the cast throws. The method returns
            // true only when an entry exists and its dG() is true.
            eo = (LiJ)this.H().u(exStr);
            bOK = eo != null && eo.dG();
            return bOK;
        }

        public void Io(string db,  string dbname)
        {
            string message;
            string error;
            // Only the exact, case-sensitive codes ENT, SRRF and 1SRV pass. Any other value, null
            // included, throws an error keyed checkLicense with dbname as its argument.
            bool bCheck = "ENT".Equals(db) || "SRRF".Equals(db) || "1SRV".Equals(db);
            if (!bCheck)
            {
                error = "checkLicense";
                message = LocalizedMessages.Format("The TDS Remoting feature is only available with the Enterprise server license of the {0}.", new object[0]);
                throw LocalizedMessages.CreateError(error, message, new object[] { dbname });
            }
        }       


		/************* CServerEventListener Methods  *********/
		
		protected internal override void qq(string logTime, int count, string msg)
		{
			// These four overrides each forward to the matching listener method only when a
			// listener is set; otherwise the event is lost.
			if(m_Event_Listener != null)
				m_Event_Listener.qk(logTime, count, msg);
		}

		protected internal override void qw(string logTime, int ID, bool[] msg)
		{
			if(m_Event_Listener != null)
				m_Event_Listener.qh(logTime, ID, msg);
		}

        protected internal override void qr(string logTime, int ID, string msg)
		{
			if(m_Event_Listener != null)
				m_Event_Listener.qn(logTime, ID, msg);
		}

        protected internal override void qL(string logTime, int ID, string msg)
		{
			if(m_Event_Listener != null)
				m_Event_Listener.qB(logTime, ID, msg);
		}

        public void C(string key, byte[] msg)
        {
            // C and b forward raw message bytes for a key to the listener, and likewise do nothing
            // without one.
            if (m_Event_Listener != null)
                m_Event_Listener.IG(key, msg);
        }

        public void b(string key, byte[] msg)
        {
            if (m_Event_Listener != null)
                m_Event_Listener.ID(key, msg);
        }


        internal LvL u(LSQ user)
        {
            LvL layer;
            // The layer is looked up from the user's database name, the user's password and the
            // TDS service name.
            layer = m_tranHolder.T(user.B, user.O, TDS_NAME);
            return layer;
        }


        /// <summary>
        /// Creates a session for each accepted socket, but adds it to H() under key only when its
        /// u() returns true. A process id is assigned and the session is returned either way.
        /// </summary>
        protected internal override LiC As(Socket clientSocket, string key)
		{
            TdsSession tpClient;
            LiC client;
            tpClient = new TdsSession(this, clientSocket, key, m_logger); 
            if (tpClient.u() == true)
            {
                H().H(key, tpClient);
            }

            // The PID counter is static, so it is advanced inside lock P. A CodedReason from b is
            // logged instead of thrown, and the session is still returned.
            lock (P)
            {
                try
                {
                    tpClient.b(getLastPID());
                }
                catch (CodedReason e)
                {
                    m_logger.Write(0, key, dHQ.R(e));
                }
            }
            
            client = tpClient;
			return client;

		}

		private LSQ getUser(string UID)
        {
            // Linear search that returns the first user whose id matches UID under dmr.u, or null
            // when none does.
            LSQ user, rvalue;
            IEnumerator iter;
            iter = m_userMap.GetEnumerator();
            while (iter.MoveNext())
            {
                user = (LSQ)iter.Current;
                if (dmr.u(UID, user.p))
                {
                    rvalue = user;
                    return rvalue;
                }
            }
            rvalue = null;
            return rvalue;
		}

        public LSQ[] d(string dbname)
        {
            dmi<LSQ> values = new dmi<LSQ>();
            LSQ user;
            // Returns the users allowed into dbname as a new array. With grants off every user
            // qualifies; with grants on only users whose V(dbname) is true. When ib.TO(dbname) is
            // true, the result is an empty array.
            if (m_userMap != null && !ib.TO(dbname))
            {
                // Enumerates inside lock P and disposes the enumerator in finally when it is
                // disposable.
                lock (P)
                {
                    IEnumerator iter = m_userMap.GetEnumerator();
                    try
                    {
                        while (iter.MoveNext())
                        {
                            user = (LSQ)iter.Current;
                            if (m_bGrant == false || ( m_bGrant == true && user.V(dbname) ))
                            {
                                values.Add(user);
                            }
                        }
                    }
                    finally
                    {
                        IDisposable disposable = iter as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }

                }
            }
            LSQ[] result;
            result = (LSQ[])values.ToArray(typeof(LSQ));
            return result;
        }

        public LCE W()
        {
            LCE retValue;
            retValue = m_systemTable;
            return retValue;
        }

        public LSQ[] i()
        {
            dmi<LSQ> dbx;
            LSQ[] uArray;
            int i;
            // The array is filled from a clone of m_userMap, so its length and order are those of
            // the map when it was cloned, and later adds do not change it.
            dbx = (dmi<LSQ>) m_userMap.Clone();
            uArray = new LSQ[dbx.u()];
            i = 0;
            while (i < uArray.Length)
            {
                uArray[i] = dbx.a(i);
                i++;
            }
            LSQ[] rvalue;
            rvalue = uArray;
            return rvalue;
        }

		//Verifies that the program is registered with the given password.
		public void H(string program, string pwd)
		{
            LSH prog;

            // Program name and password must both match with case-sensitive Equals, and the first
            // matching pair returns normally. With no match, an empty list included, CodedReason
            // 14 with the login-failed message is thrown.
            IEnumerator iter = m_programList.GetEnumerator();
            try
            {
                while (iter.MoveNext())
                {
                    prog = (LSH) iter.Current;
                    if (prog.k.Equals(program) && prog.c.Equals(pwd))
                    {
                        return;
                    }
                }
            }
            finally
            {
                IDisposable disposable = iter as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            throw new CodedReason(14, CommonResource.LoginFailed(program));
		}

		//Returns SQLServer the Server Properties
		public LSS J()
		{
            LSS retValue;
            // Returns the same object each time, so changes made by a caller, or by the
            // ProgramName property, are seen by every holder.
            retValue = m_serverProperties;
            return retValue;
		}

		//The Following methods are used to the server to execute anonymous db
		//commands.

		private void create_SystemTable()
		{
			m_systemTable = new LCE();			
			try
			{
				// Both variables are declared with their types, but only @@VERSION gets a value,
				// ADO_NET_NAME.
				m_systemTable.u("@@SPID", LSN.I);
                m_systemTable.u("@@VERSION", LSN.hM);
                m_systemTable.C("@@VERSION", ADO_NET_NAME);
			}catch(CodedReason e)
			{
				// Failures here and from LSJ.i are logged and swallowed, so Mt goes on with a
				// partial table or function set. The logger comes from se.
				m_logger.Write(0, null, dHQ.R(e));
			}
			try
			{
                LSJ.i();
			}catch(Exception e)
			{
				m_logger.Write(0, null, dHQ.R(e));
			}
		}
	
		private short getLastPID()
		{
            short retValue;
            // The counter is returned and then incremented, and it wraps to 1 when it reaches
            // 0xffff, so results run from 1 to 0xfffe. For example, a counter of 0xffff resets to
            // 1, returns 1 and leaves 2. The short cast makes values above 32767 negative: a
            // counter of 40000 returns -25536.
            if (m_lastPID == 0xffff)
            {
                m_lastPID = 1;
            }
            retValue = (short)(0xffff & m_lastPID++);
            return retValue;
		}

        /// <summary>
        /// Static, so one sequence is shared by every TdsServer instance.
        /// </summary>
        private static int m_lastPID = 1;
        private static string TDS_NAME = "TDS";
        private static string ADO_NET_NAME = "Example TDS Daemon";
        /// <summary>
        /// Passed to the base constructor of every instance.
        /// </summary>
        private static object m_lock = new object();
	    public static LHv L = new LHv();
		
	}

    #region LSH

    /// <summary>
    /// A registered program credential that TdsServer.H checks; IX fills it.
    /// </summary>
    internal sealed class LSH
	{
		//program name
		public string k;
		//program password
		public string c;
        public LSH()
        {
        }
	}

    #endregion LSH

    #region LSQ

    /// <summary>
    /// A registered user together with the databases granted to it by TdsServer.qt.
    /// </summary>
    internal class LSQ
	{	
		//database name
		public string B;
		//user id
        public string p;
		//password
        public string O;
	    /// <summary>
	    /// Null until the first grant. V treats null as having no grants.
	    /// </summary>
	    protected dmL containers;


        /// <summary>
        /// Appends without checking for duplicates.
        /// </summary>
        public void i (string dbname)
        {
            if (this.containers == null)
            {
                this.containers = new dmL();
            }
            this.containers.Add(dbname);
        }

        /// <summary>
        /// Returns false for a null name or when there are no grants. Otherwise it returns true at
        /// the first non-null granted entry that matches dbname under dmr.u.
        /// </summary>
        public bool V (string dbname)
        {
            bool rvalue;
            int i;
            string scb2;
            if (this.containers == null || dbname == null)
            {
                rvalue = false;
                return rvalue;
            }

            i = 0;
            while (i < this.containers.V())
            {
                scb2 = (string) this.containers.W(i);
                if (scb2 != null && dmr.u(dbname, scb2))
                {
                    rvalue = true;
                    return rvalue;
                }
                i++;
            }
            rvalue = false;
            return rvalue;
        }
    }

    #endregion LSQ

    #region LSS

    /// <summary>
    /// Server properties returned by TdsServer.J. The ProgramName property replaces w.
    /// </summary>
    internal sealed class LSS
	{
		public string j			= "Example";
		
		//Server Version....
		public short U		= 0x00;
		public int b		= 1074147850;

		public string w	= "Microsoft SQL Server";
        public LSS()
        {
        }
	}

    #endregion LSS

    #region LSC

   /// <summary>
   /// Column descriptor filled by LSp.Pw, LSO.Pw and LCG.P, and written out as strings by LSO.y.
   /// </summary>
   internal class LSC
	{
		//column name
		public string U;

		//TDS type
		public byte dbg;
		//column size
		public int dbh;
		//precision
		public int i;
		//scale
		public int c;
		//nullable
		public bool k;
		//read only
		public bool d;
		//key column
		public bool L;
        public LSC()
        {
        }
	}
    #endregion LSC

    #region LSJ

    /// <summary>
    /// Built-in scalar functions kept in a static registry keyed by name and shared by all servers.
    /// LSp.Pw and LSZ look names up here.
    /// </summary>
    internal abstract class LSJ : yb
    {
        protected string m_name;
        protected LSN m_retType;

        public static void i()
        {
            // Adds COLLATIONNAME and SERVERPROPERTY with their return types, then passes every
            // registered function to XX.W. Runs from create_SystemTable each time a server opens.
            s_functions.d("COLLATIONNAME", new LSr("COLLATIONNAME", LSN.C(128, LHb.T(38735446068L))));
            s_functions.d("SERVERPROPERTY", new LST("SERVERPROPERTY", LSN.C(200, LHb.T(38735446068L))));			
			LSJ action;
			IEnumerator iter = s_functions.Values.GetEnumerator();
			try
			{
				while(iter.MoveNext())
				{
                    action = (LSJ)iter.Current;
					XX.W((yf)action);
				}
			}
			finally
			{
				IDisposable disposable = iter as IDisposable;
				if(disposable != null)
				{
					disposable.Dispose ();
				}
			}
			
		}


        public static bool V(string name)
        {
            bool rvalue;
            rvalue = s_functions.Contains(name);
            return rvalue;
        }

        /// <summary>
        /// Returns null for an unknown name. LSZ turns that null into a function-not-supported
        /// error.
        /// </summary>
        public static LSJ R(string name)
		{
            LSJ rvalue;
            if (s_functions.Contains(name))
            {
                rvalue = s_functions.W(name);
            }
            else
            {
                rvalue = null;
            }
            return rvalue;
		}

		protected LSJ(string name, LSN retType, int groupId, int paramCnt,
			int reqParams) : base( name, groupId, paramCnt,  reqParams)
		{
			this.m_name = name;
            this.m_retType = retType;
		}
		
		public LSN C()
        {
            LSN rvalue;
            rvalue = m_retType;
            return rvalue;
		}		

		/// <summary>
		/// Runs the function call on its own. Any failure is wrapped as CodedReason code 16.
		/// </summary>
		public static Object C(NZ action, Hm obj)
		{
			try
			{
                // Evaluates obj on its own through action, with no surrounding context, and
                // returns its value.
                Xy act = Xy.P(action, null, obj, "", null, null);
				return act.Lo(null);
			}catch(Exception e)
			{
                throw new CodedReason(16, dHQ.R(e));
			}
		}

        /// <summary>
        /// Static, so registrations last across every server in the process.
        /// </summary>
        private static dNk<string, LSJ> s_functions = new dNk<string, LSJ>();

    }

    #endregion LSJ

    #region LSr

    /// <summary>
    /// COLLATIONNAME, which takes one required argument and returns the d() value of what LHb.V
    /// finds for the argument's text.
    /// </summary>
    internal sealed class LSr : LSJ
    {
        public LSr(string name, LSN retType)
            : base(name, retType, 0x10, 1, 1) { }

        public override Object rG(Object[] args)
        {
            // Returns null unless the first argument is an Hm whose first child is an Sf and LHb.V
            // finds its text. Errors while reading the text become CodedReason 16.
            if ((args != null) && (args.Length >= 1))
            {
                if (args[0] is Hm)
                {
                    Hm mgr;
                    mgr = (Hm)args[0];
                    if (mgr.d().Count > 0)
                    {
                        Gp column;
                        string arg;
                        LQN common;

                        column = mgr.d()[0];
                        try
                        {
                            if (column is Sf)
                            {
                                arg = ((Sf)column).Ih().E("");
                                common = LHb.V(arg);
                                if (common != null)
                                {
                                    return common.d();
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            throw new CodedReason(16, dHQ.R(e));
                        }
                    }
                }
            }
            return null;
        }
    }

    #endregion LSr

    #region LST

    /// <summary>
    /// SERVERPROPERTY, which takes one required argument.
    /// </summary>
    internal sealed class LST : LSJ
    {
        public LST(string name, LSN retType)
            : base(name, retType, 0x10, 1, 1) { }

        public override Object rG(Object[] args)
        {
            if ((args != null) && (args.Length >= 1))
            {
                if (args[0] is Hm)
                {
                    Hm mgr;
                    mgr = (Hm)args[0];
                    Gp column;
                    string arg;
                    // For the argument EDITION, matched by dmr.u, returns a Developer Edition
                    // string chosen by pointer size, where 4 bytes means a 32-bit process. Any
                    // other property or argument shape gives an empty string, not null.
                    column = mgr.d()[0];
                    try
                    {
                        if (column is Sf)
                        {
                            arg = ((Sf)column).Ih().E("");
                            if (dmr.u(arg, "EDITION"))
                            {
                                bool mode = false;
                                mode = IntPtr.Size == 4;
                                if (mode)
                                {
                                    return "Developer Edition (32-bit)";
                                }
                                return "Developer Edition (64-bit)";
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        throw new CodedReason(16, dHQ.R(e));
                    }
                }
            }
            return "";
        }
    }

    #endregion LST

	#region TpBootStrap


		/// <summary>
		/// Adapts a live result and its owning set to the row interface. Column metadata is read
		/// once in the constructor, and failures become CodedReason 20.
		/// </summary>
		internal class LSp : LSA
		{
            private Nv m_result;
            private CA[] m_cols;
            private LSC[] m_descArray;
			private Gv m_rset;
            /// <summary>
            /// Passed to LQk.Y when the TDS type of each column is derived.
            /// </summary>
            private long m_recordcount;

			public LSp(Gv rset, Nv result, long reccnt)
			{
				m_rset  = rset;
				m_result = result;
				try
				{
					m_cols = m_result.rt();
				}catch(Exception e)
				{
					throw new CodedReason(20, dHQ.R(e));
				}
                m_recordcount = reccnt;
			}

			/// <summary>
			/// Advances through m_result.rM. A failure here is wrapped as code 0, not the code 20
			/// used by the other members.
			/// </summary>
			public bool MZ()
			{
				try
				{
					return m_result.rM();
				}
				catch(Exception e)
				{
					throw new CodedReason(0, dHQ.R(e));
				}
			}
			
			public Object Mw(int idx)
			{
				try
				{
					return m_result.rY(idx);
				}catch(Exception e)
				{
					throw new CodedReason(20, dHQ.R(e));
				}
			}

			public QG Pj()
			{
				QG core;
				// When there is no set, or the set has no It(), an empty QG is returned instead of
				// null.
				if(m_rset != null && m_rset.It() != null)
				{
					try
					{
						core = m_rset.It();
					}catch(Exception e)
					{
						throw new CodedReason(20, dHQ.R(e));
					}
				}else
					core = new QG("");

				return core;
			}

			public LSC[] Pw()
			{
                // The array is built on the first call and cached, so later calls return the same
                // array. A null column list gives an empty array.
                if (m_descArray != null)
                {
                    return m_descArray;
                }
				if(m_cols == null)
				{
					m_descArray = new LSC[0];				
				    return m_descArray;
				}			
				m_descArray = new LSC[m_cols.Length];
                LSC picker;
				CA col;
                byte prec, scale;
				string native;
                string colname;
				bool bMax;
				int type, size;
                LSN gb;
				for(int i = 0; i < m_cols.Length; i++)
				{
                    picker = new LSC();
					col = m_cols[i];
					try
					{
						native = col.E();
						// A column whose E() names a registered function, and whose upper-case
						// name starts with that name, gets an empty name. For example,
						// SERVERPROPERTY('EDITION') with native SERVERPROPERTY. Other columns keep
						// col.d().
						if ((native != null) && LSJ.V(native))
						{
							colname = col.d().ToUpper();			
							if (colname.StartsWith(native))
							{
                                picker.U = "";
							}else
							{
                                picker.U = col.d();
							}
						}else
						{
                            picker.U = col.d();
						}
						type = col.O();
						size = col.g();
						prec = (byte)col.x();
						scale = (byte)col.Lf();
						// bMax is the negation of the key flag. It feeds LQk.Y and also becomes
						// the nullable flag, so key columns are reported as not nullable.
						bMax = !col.Ld();
                        gb = LQk.Y(type, m_recordcount, size, prec, scale, bMax);
                        // TDS type, size, scale and precision all come from the LSN that LQk.Y
                        // derives.
                        picker.dbg = gb.daf;
                        picker.dbh = (int)gb.e;
                        picker.c = gb.i;
                        picker.i = gb.U;
                        picker.k = bMax;
                        picker.d = col.LE();
                        picker.L = col.Ld();
					}catch(Exception e)
					{
						throw new CodedReason(20, dHQ.R(e));
					}
                    m_descArray[i] = picker;
				}
				return m_descArray;
			}
		}

		/// <summary>
		/// In-memory table whose column schema records are in m_aCols and whose rows are in
		/// m_aRows. Each row is a dmL of values read by column index.
		/// </summary>
		internal sealed class LSO : LSA
		{

			private dmL m_aCols;
			private dmL m_aRows;			
			/// <summary>
			/// Starts at -1, so MZ must be called before Mw can read the first row.
			/// </summary>
			private int m_Crow;


			private LSC[] m_descArray;
		
			public LSO(dmL cols, dmL rows)
			{
				m_aCols  = cols;
				m_aRows  = rows;
				m_Crow = -1;
			}

			public bool MZ()
			{
				// Increments first and then checks, so the first call moves to row 0. With two
				// rows the calls return true, true, false. A null row list always gives false.
				m_Crow++;
				bool rvalue;
				rvalue = m_aRows != null && m_Crow < m_aRows.V();
                return rvalue;
			}
			
			public Object Mw(int idx)
			{
				try
				{
					dmL row;
					row = (dmL) m_aRows.W(m_Crow);
					return row.W(idx);
				}catch(Exception e)
				{
					throw new CodedReason(20, dHQ.R(e));
				}
			}

			public QG Pj()
			{
				// Always null here, unlike LSp, which returns an empty QG.
				QG core = null;
				return core;
			}

			public LSC[] Pw()
			{
                // Cached after the first build. Each field is parsed from its string with a
                // fallback: type 231, size 2000, precision equal to the size, scale 0, nullable
                // true, read-only and key false.
                if (m_descArray != null)
                {
                    return m_descArray;
                }
				int i;
				i = m_aCols.V();	
				m_descArray = new LSC[i];
                LSC picker;
				duL wrec;
				for(int j = 0; j < i; j++)
				{
					picker = new LSC();
					wrec = (duL) m_aCols.W(j);
					 try
                     {
                         picker.U = wrec.FX("COLUMN_NAME");
                         picker.dbg = ib.Q(wrec.FX("TDS_TYPE"), (byte)231);
                         picker.dbh = ib.S(wrec.FX("COLUMN_SIZE"), 2000);
                         picker.i = ib.S(wrec.FX("NUMERICPRECISION"), picker.dbh);
                         picker.c = ib.S(wrec.FX("NUMERICSCALE"), 0);
                         picker.k = ib.J(wrec.FX("NULLABLE"), true);
                         picker.d = ib.J(wrec.FX("ISREADONLY"), false);
                         picker.L = ib.J(wrec.FX("ISKEY"), false);
                         m_descArray[j] = picker;
                     }catch(LC e)
					{
						throw new CodedReason(20, dHQ.R(e));
					}
				}
				return m_descArray;	
			}

            public static duL y(LSC desc)
            {
				// Writes the same keys that Pw reads, each value made into text by string
				// concatenation, so a bool becomes True or False.
				duL stringMap = new LHW();
				
                try
                {
                    stringMap.Ar("COLUMN_NAME", desc.U);
                    stringMap.Ar("TDS_TYPE", "" + desc.dbg);
                    stringMap.Ar("COLUMN_SIZE", "" + desc.dbh);
                    stringMap.Ar("NUMERICPRECISION", "" + desc.i);
                    stringMap.Ar("NUMERICSCALE", "" + desc.c);
                    stringMap.Ar("NULLABLE", "" + desc.k);
                    stringMap.Ar("ISREADONLY", "" + desc.d);
                    stringMap.Ar("ISKEY", "" + desc.L);
                    return stringMap;
                }catch(LC e)
				{
					throw new CodedReason(20, dHQ.R(e));
				}
			}
		}

	#endregion TpBootStrap

	#region TPDialector
	
	/// <summary>
	/// Evaluates each function call in the select list of a query whose E().It() is null and
	/// returns the results as a one-row LSO. Queries with an It() are left untouched.
	/// </summary>
	internal class LSZ : LSX
	{
		public override void rj(LSE bVector, Qy query, Object[] args)
		{
			try
			{
				if(query.E().It() == null)
				{	
					LSC[] desc;
					// Sized by the select-list count but filled only for Hm items. Other items
					// leave trailing slots null and add no value to the row.
					desc = new LSC[query.E().Iv().d()];
					
					dmL rows;				
					dmL row;
					rows = new dmL();
					row = new dmL();

                    //This current executor of the expression..This is not
                    //related to the vector query Execute Visitor.
                    NZ execute;
                    // The executor that LSJ.C uses for each function.
                    execute = new yk(null);

                    int i;
                    i = 0;
					dmv< GO > col_enum;
                    col_enum = query.E().Iv().C();
                    try
                    {
                        GO smart;
                        LSJ defn;
                        while (col_enum.MoveNext())
                        {
                            smart = col_enum.Current;
                            if (smart is Hm)
                            {
                                // An unknown function name stops the query with code 16, naming
                                // the function in upper case.
                                defn = LSJ.R(smart.V());
                                if (defn != null)
                                {
                                    LSN dataType;
                                    dataType = defn.C();
                                    desc[i++] = LCG.P(smart.R(), dataType.daf, (int)dataType.e, dataType.U, dataType.i, false, false, false);
                                    row.Add(LSJ.C(execute, (Hm)smart));
                                }
                                else
                                {
                                    throw new CodedReason(16, CommonResource.FunctionNotSupported(smart.V().ToUpper()));
                                }
                            }
                        }
                    }
                    finally
                    {
                        IDisposable disposable = col_enum as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                    
					rows.Add(row); 

                    //Convert the Cols to the Colums Schema Table Resultset
                    //and Convert the Rows to a Table which is added to the
                    //TP Table set.

                    //Create Schema Table Result Set;					
					dmL coldesc; 
					// These schema rows describe desc, and together with the single value row they
					// form the LSO passed to a.
					coldesc = LCG.V(desc, null);

					//Now create Rows Table Result set
					LSO tkMod;
                    tkMod = new LSO(coldesc, rows);
                    a(bVector, tkMod, 0, false);					
				}
			}catch(CodedReason e)
			{
				// CodedReason errors pass through unchanged, so their codes survive. Any other exception
				// becomes code 16.
				throw e;
			}
			catch(Exception e)
			{
				throw new CodedReason(16, dHQ.R(e));
			}
		}
    }
    #endregion TPDialector
}
