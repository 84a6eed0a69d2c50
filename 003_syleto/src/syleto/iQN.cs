using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using EvdeFen.SQLBroker;

namespace syleto
{
	/// <summary>
	/// Each service row's Tag holds a ServiceEntry and each user row's Tag holds a UserEntry.
	/// Drawing, validation, permission lookups and CollectSettings all cast Tag to those types, so
	/// any row added to lvServices or lvUsers must carry the matching object.
	/// </summary>
	internal class iQN : Form
	{
		/// <summary>
		/// Base for both lists: it turns on owner drawing, lets the system paint column headers,
		/// paints the selection background itself and leaves each cell's content to
		/// DrawSubItemContent in the subclass. Subclasses reach form state through owner, so
		/// SetOwner has to be called before the first paint, as InitializeForm does for both lists.
		/// </summary>
		private abstract class OwnerDrawListView : ListView
		{
			/// <summary>
			/// Null until SetOwner runs; ServiceListView column 4 and UserListView column 1
			/// dereference it while drawing.
			/// </summary>
			protected iQN owner;

			public OwnerDrawListView()
			{
				// Owner drawing is what makes the ListView raise OnDrawColumnHeader and
				// OnDrawSubItem below instead of painting cells itself.
				OwnerDraw = true;
			}

			public void SetOwner(iQN form)
			{
				owner = form;
			}

			protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
			{
				// Header drawing is handed back to the system, so only the body cells are custom
				// painted.
				e.DrawDefault = true;
				base.OnDrawColumnHeader(e);
			}

			protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
			{
				Color color;
				// A selected row gets the system highlight fill and highlight text color; an
				// unselected row keeps the item's ForeColor and gets no background fill here.
				if (e.Item.Selected)
				{
					e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
					color = SystemColors.HighlightText;
				}
				else
				{
					color = e.Item.ForeColor;
				}
				DrawSubItemContent(e, color);
			}

			protected override void OnDrawItem(DrawListViewItemEventArgs e)
			{
				// Only raises the DrawItem event; the visible content of each row comes from
				// OnDrawSubItem, one call per cell.
				base.OnDrawItem(e);
			}

			protected void DrawCellText(Graphics graphics, Rectangle bounds, TextFormatFlags flags, string text, Font font, Color color)
			{
				// The text rectangle is moved 1 pixel right and made 4 pixels narrower, so a cell
				// at X=10 with Width=100 draws into X=11, Width=96 and the text does not touch the
				// cell borders.
				Rectangle textBounds = bounds;
				textBounds.X += 1;
				textBounds.Width -= 4;
				TextRenderer.DrawText(graphics, text, font, textBounds, color, flags);
			}

			/// <summary>
			/// Implementations choose the text by e.ColumnIndex and call DrawCellText; the color
			/// passed in already reflects the selection.
			/// </summary>
			protected abstract void DrawSubItemContent(DrawListViewSubItemEventArgs e, Color color);
		}

		/// <summary>
		/// Cells are drawn from the row's ServiceEntry, not from the subitem strings. Column
		/// indexes follow the header order set in InitializeComponent: 0 state icon, 1 name, 2
		/// protocol, 3 port, 4 SSH host and listen port, 5 start mode.
		/// </summary>
		private sealed class ServiceListView : OwnerDrawListView
		{
			/// <summary>
			/// Each instance loads its own two images: index 0 is drawn for Started and index 1 for
			/// every other state. A resource that fails to load leaves a null slot, and
			/// DrawStateImage then draws nothing for that state.
			/// </summary>
			private Image[] stateImages = new Image[2]
			{
				LoadImage("MelmeTro.core.ServiceRunning.png"),
				LoadImage("MelmeTro.core.ServiceStop.png")
			};

			protected override void DrawSubItemContent(DrawListViewSubItemEventArgs e, Color color)
			{
				// The row must carry a ServiceEntry; any other Tag makes this cast throw during
				// painting.
				ServiceEntry entry = (ServiceEntry)e.Item.Tag;
				ServerEntry service = entry.Service;
				// An empty text ends the method without drawing, which is what happens for column
				// 0 (icon only), for a column 4 row without SecondFlag and for an unknown Mode.
				string text = "";
				Color textColor = color;
				switch (e.ColumnIndex)
				{
				case 1:
					text = service.Name;
					break;
				case 2:
					text = service.Protocol;
					break;
				case 3:
					text = string.Concat(service.Port);
					// PortConflict is set to 1 by MarkPortConflicts when another row uses the same
					// port; only the port cell turns red.
					if (entry.PortConflict == 1)
					{
						textColor = Color.Red;
					}
					break;
				case 4:
				{
					// Reads the SSH host text box on every paint, so this column follows unsaved
					// edits to the host once the list is redrawn; an empty host prints as
					// "Unspecified".
					string host = owner.tbSshHost.Text;
					if (string.IsNullOrEmpty(host))
					{
						host = "Unspecified";
					}
					// Only rows with SecondFlag set show an endpoint; with host "gw" and
					// ListenPort 5000 the cell reads "gw:5000".
					text = (service.SecondFlag ? string.Format("{0}:{1}", host, service.ListenPort) : "");
					break;
				}
				case 0:
					DrawStateImage(e.Graphics, e.Bounds, entry.State);
					break;
				case 5:
					// Mode values 0, 1 and 2 are shown as Automatic, Manual and Disabled, and any
					// other value leaves the cell blank. The same numbers drive behavior
					// elsewhere: Mode 0 rows are the ones CanStart and GetAutomaticServices
					// consider, and Mode 2 disables the start and stop controls.
					if (entry.Service.Mode == 0)
					{
						text = "Automatic";
					}
					else if (entry.Service.Mode == 1)
					{
						text = "Manual";
					}
					else if (entry.Service.Mode == 2)
					{
						text = "Disabled";
					}
					break;
				}
				if (string.IsNullOrEmpty(text))
				{
					return;
				}
				DrawCellText(e.Graphics, e.Bounds, TextFormatFlags.VerticalCenter, text, e.Item.Font, textColor);
			}

			/// <summary>
			/// Starting, Stopping, Stopped and Failed all share the second image; only Started uses
			/// the first.
			/// </summary>
			private void DrawStateImage(Graphics graphics, Rectangle bounds, iQf state)
			{
				Image image = null;
				if (state == iQf.Started)
				{
					image = stateImages[0];
				}
				else
				{
					image = stateImages[1];
				}
				if (image == null)
				{
					return;
				}
				Rectangle destRect;
				// The icon is a square sized to the cell's shorter side minus 2 pixels and
				// centered along the longer side. For a 30x20 cell at (0,0): X = (30-20)/2+1 = 6,
				// Y = 1, size 18x18.
				if (bounds.Width > bounds.Height)
				{
					destRect = new Rectangle(bounds.X + (bounds.Width - bounds.Height) / 2 + 1, bounds.Y + 1, bounds.Height - 2, bounds.Height - 2);
				}
				else
				{
					destRect = new Rectangle(bounds.X + 1, bounds.Y + (bounds.Height - bounds.Width) / 2 + 1, bounds.Width - 2, bounds.Width - 2);
				}
				graphics.DrawImage(image, destRect);
			}

			/// <summary>
			/// Base disposal runs first, then the images; slots that LoadImage left null are
			/// skipped by the null-conditional call.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				base.Dispose(disposing);
				Image[] images = stateImages;
				foreach (Image image in images)
				{
					image?.Dispose();
				}
			}

			/// <summary>
			/// Any failure while opening or decoding the manifest resource, including a name that
			/// is not in the assembly, returns null instead of throwing, so the list view can still
			/// be constructed.
			/// </summary>
			private static Image LoadImage(string resourceName)
			{
				try
				{
					return Image.FromStream(typeof(iQN).Assembly.GetManifestResourceStream(resourceName));
				}
				catch (Exception)
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Column 0 shows the user's name; column 1 is built at paint time from the services' rule
		/// lists through the owner form, so it changes as soon as the rules change and the list is
		/// redrawn.
		/// </summary>
		private sealed class UserListView : OwnerDrawListView
		{
			/// <summary>
			/// Column 1 lists services for the user. When P is set, every service is listed.
			/// Otherwise only levels above 0 are listed, and the read-only level gets a suffix.
			/// </summary>
			protected override void DrawSubItemContent(DrawListViewSubItemEventArgs e, Color color)
			{
				UserEntry user = (UserEntry)e.Item.Tag;
				string text = "";
				switch (e.ColumnIndex)
				{
				case 0:
					text = user.Name;
					break;
				case 1:
				{
					StringBuilder stringBuilder = new StringBuilder();
					// user.Enabled, not the stored rules, chooses between the two branches below.
					if (user.Enabled)
					{
						// GetAllServicePermissions builds one new rule per service row with Limit
						// 0, so in this branch every service name appears, comma separated,
						// whatever rules the user actually has.
						RuleEntry[] permissions = owner.GetAllServicePermissions();
						foreach (RuleEntry permission in permissions)
						{
							if (stringBuilder.Length > 0)
							{
								stringBuilder.Append(", ");
							}
							stringBuilder.Append(permission.Filter);
						}
					}
					else
					{
						RuleEntry[] permissions = owner.GetUserPermissions(user.Name);
						foreach (RuleEntry permission in permissions)
						{
							// Rules with Limit 0 or below are left out. With rules sales (Limit
							// iHO.ReadOnly) and hr (Limit 0), the cell reads "sales(Readonly)".
							if (permission.Limit > 0)
							{
								if (stringBuilder.Length > 0)
								{
									stringBuilder.Append(", ");
								}
								stringBuilder.Append(permission.Filter);
								if (permission.Limit == iHO.ReadOnly)
								{
									stringBuilder.Append("(Readonly)");
								}
							}
						}
					}
					text = stringBuilder.ToString();
					break;
				}
				}
				DrawCellText(e.Graphics, e.Bounds, TextFormatFlags.VerticalCenter, text, e.Item.Font, color);
			}
		}

		/// <summary>
		/// A closed set of instances, since the constructor is private, each pairing a display name
		/// with the numeric code stored in Ssh.AuthMode. cbAuthMethod holds these objects directly;
		/// InitializeForm adds only Password and PublicKey, while UpdateAuthControls also
		/// recognizes the MultiFactor and KeyboardInteractive codes.
		/// </summary>
		private sealed class AuthMethod
		{
			public static readonly AuthMethod Password = new AuthMethod("Password", 2);

			public static readonly AuthMethod PublicKey = new AuthMethod("PublicKey", 3);

			public static readonly AuthMethod MultiFactor = new AuthMethod("Multi-Factor", 4);

			public static readonly AuthMethod KeyboardInteractive = new AuthMethod("Keyboard-Interactive", 5);

			/// <summary>
			/// Compared with settings.Ssh.AuthMode when loading, written back by CollectSettings
			/// and passed to the SSH test.
			/// </summary>
			public int Value;

			private string name;

			private AuthMethod(string name, int value)
			{
				this.name = name;
				Value = value;
			}

			/// <summary>
			/// Supplies the text the combo box shows for each item.
			/// </summary>
			public override string ToString()
			{
				string result = name;
				return result;
			}
		}

		/// <summary>
		/// State and PortConflict exist only at run time: CollectSettings saves only Service. State
		/// starts as Stopped in CreateServiceItem and is changed by RefreshServiceStates and by the
		/// start and stop callbacks.
		/// </summary>
		private sealed class ServiceEntry
		{
			public ServerEntry Service;

			public iQf State;

			public int PortConflict = 0;
		}

		/// <summary>
		/// Runs a single Stop or Start for a list of service names on a new thread, then calls
		/// onSuccess or onFailure on the thread behind invoker (the form), passing the same list.
		/// Each use in the form creates a fresh instance and calls one Begin method.
		/// </summary>
		private sealed class ServiceOperationRunner
		{
			private Action<IList<string>> onSuccess;

			private Action<IList<string>> onFailure;

			private ISynchronizeInvoke invoker;

			private IServiceController controller;

			private IList<string> serviceNames;

			/// <summary>
			/// Only stores its arguments. onFailure is checked for null before each use; onSuccess
			/// is invoked without a check.
			/// </summary>
			public ServiceOperationRunner(IList<string> serviceNames, ISynchronizeInvoke invoker, Action<IList<string>> onSuccess, Action<IList<string>> onFailure, IServiceController controller)
			{
				this.invoker = invoker;
				this.onSuccess = onSuccess;
				this.onFailure = onFailure;
				this.controller = controller;
				this.serviceNames = serviceNames;
			}

			/// <summary>
			/// If the thread cannot be created or started, the error is logged through iHT.H and
			/// neither callback runs.
			/// </summary>
			public void BeginStop()
			{
				try
				{
					// A new Thread is a foreground thread by default, so the process keeps running
					// until the controller call returns.
					Thread thread = new Thread(RunStop);
					thread.Start();
				}
				catch (Exception ex)
				{
					iHT.H(ResourceMessages.Format("Failed to stop thread. {0}.", ex.Message));
				}
			}

			public void BeginStart()
			{
				try
				{
					Thread thread = new Thread(RunStart);
					thread.Start();
				}
				catch (Exception ex)
				{
					iHT.H(ResourceMessages.Format("Failed to start thread. {0}.", ex.Message));
				}
			}

			/// <summary>
			/// Stop returning true leads to onSuccess, false to onFailure. When Stop throws, the
			/// exception is logged and onFailure is attempted, and any exception from that second
			/// Invoke is discarded, for example when the form has already been disposed.
			/// </summary>
			private void RunStop()
			{
				try
				{
					if (controller.Stop(serviceNames))
					{
						// Invoke is synchronous: the worker waits until the handler has finished
						// on the UI thread, where it can touch controls.
						invoker.Invoke(onSuccess, new object[] { serviceNames });
					}
					else if (onFailure != null)
					{
						invoker.Invoke(onFailure, new object[] { serviceNames });
					}
				}
				catch (Exception ex)
				{
					iHT.H(ResourceMessages.Format("Failed to stop process. {0}.", ex.Message));
					if (onFailure != null)
					{
						try
						{
							invoker.Invoke(onFailure, new object[] { serviceNames });
						}
						catch
						{
						}
					}
				}
			}

			/// <summary>
			/// Same flow as RunStop, with controller.Start and start-specific log text.
			/// </summary>
			private void RunStart()
			{
				try
				{
					if (controller.Start(serviceNames))
					{
						invoker.Invoke(onSuccess, new object[] { serviceNames });
					}
					else if (onFailure != null)
					{
						invoker.Invoke(onFailure, new object[] { serviceNames });
					}
				}
				catch (Exception ex)
				{
					iHT.H(ResourceMessages.Format("Failed to start process. {0}.", ex.Message));
					if (onFailure != null)
					{
						try
						{
							invoker.Invoke(onFailure, new object[] { serviceNames });
						}
						catch
						{
						}
					}
				}
			}
		}

		/// <summary>
		/// Lock taken by AppendLog around every change to the log box; created in the static
		/// constructor.
		/// </summary>
		private static object syncRoot;

		/// <summary>
		/// Subkey of HKEY_CURRENT_USER where the window size is kept; assigned in the static
		/// constructor.
		/// </summary>
		private static string registryPath;

		/// <summary>
		/// Compared with incoming message ids in WndProc; assigned once in the static constructor
		/// from iHZ.C.
		/// </summary>
		public static readonly int s;

		private IContainer components = null;

		/// <summary>
		/// Created in Q; until then OnLogTimerTick does nothing. It also receives the
		/// ReportServiceState messages and is handed to serviceController.Initialize.
		/// </summary>
		private iQA traceListener;

		/// <summary>
		/// Returned by S and read for the tray icon texts in InitializeForm.
		/// </summary>
		private iQy productInfo = new iQy();

		private ComponentResourceManager resourceManager = new ComponentResourceManager(typeof(iQN));

		private ToolStrip toolStrip;

		private ToolStripButton btStart;

		private ToolStripButton btRestart;

		private ToolStripButton btStop;

		private ToolStripButton btSave;

		private ToolStripButton btExit;

		private ToolStripSeparator toolStripSeparator1;

		private ToolStripSeparator toolStripSeparator2;

		private StatusStrip statusStrip;

		private TabControl tabControl;

		private TabPage tabServices;

		private TabPage tabUsers;

		private TabPage tabSsh;

		private TabPage tabOther;

		private ToolStripStatusLabel stLabelStatus;

		private TabPage tabGeneral;

		/// <summary>
		/// Set by OnSettingsChanged after any edit and cleared by a successful SaveSettings or by
		/// OnExitClick. While it is set, the Save button and Ctrl+S are active, and start, stop and
		/// restart save the settings first.
		/// </summary>
		private bool settingsChanged = false;

		/// <summary>
		/// True from the moment a start, stop or restart is launched until its completion callback
		/// runs; while true, the toolbar and tray start, restart and stop items stay disabled.
		/// </summary>
		private bool busy = false;

		/// <summary>
		/// Set when the Windows-service check box changes; the next ReloadSettings replaces
		/// serviceController with the kind that matches the read setting and clears the flag.
		/// </summary>
		private bool serviceModeChanged = false;

		/// <summary>
		/// Set after a successful save on the start, restart and stop paths; ReloadSettings then
		/// reloads the controls and reinitializes the controller once, and clears it.
		/// </summary>
		private bool reloadAfterSave = false;

		/// <summary>
		/// Names to start once the stop phase of a restart succeeds; filled by RestartServices and
		/// passed through ApplyRenames in OnStoppedForRestart.
		/// </summary>
		private List<string> restartList = new List<string>();

		/// <summary>
		/// Maps a service's old name to its new name after a rename, or to null after a delete. It
		/// is applied to restartList and emptied only when a restart's stop phase succeeds.
		/// </summary>
		private Dictionary<string, string> renamedServices = new Dictionary<string, string>();

		/// <summary>
		/// Loaded from General.Verbose and written back unchanged by CollectSettings; when true,
		/// the service dialog gets V set to 0 before it is shown.
		/// </summary>
		private bool restrictedEdit = false;

		private CheckBox cbWindowsService;

		private GroupBox gbServiceMode;

		private GroupBox gbLog;

		private GroupBox gbServices;

		private Button btEditService;

		private Button btDeleteService;

		private Button btAddService;

		private ServiceListView lvServices;

		private ColumnHeader chServiceName;

		private ColumnHeader chPort;

		private ColumnHeader chRemotePort;

		private ColumnHeader chProtocol;

		private GroupBox gbUsers;

		private Button btEditUser;

		private Button btDeleteUser;

		private Button btAddUser;

		private UserListView lvUsers;

		private ColumnHeader chUserName;

		private ColumnHeader chUserServices;

		private GroupBox gbSsh;

		private TextBox tbSshHost;

		private Label lblSshHost;

		private TextBox tbFingerprint;

		private Label lblFingerprint;

		private TextBox tbPrivateKey;

		private Label lblPrivateKey;

		private TextBox tbSshUser;

		private Label lblSshUser;

		private Label lblSshPort;

		private NumericUpDown nudKeepAlive;

		private ComboBox cbAuthMethod;

		private Label lblAuthMethod;

		private Button btSelectPrivateKey;

		private Label lblSshPassword;

		private TextBox tbSshPassword;

		private GroupBox gbConnection;

		private Label lblKeepAlive;

		private NumericUpDown nudSshPort;

		private Label lblConnection1;

		private Label lblConnection2;

		private Label lblConnection3;

		private CheckBox cbAutoReconnect;

		private Label lblConnection4;

		private NumericUpDown nudReconnectInterval;

		private NumericUpDown nudReconnectAttempts;

		private Button btTestSsh;

		private GroupBox gbOtherSettings;

		private GroupBox gbAdditionalSettings;

		private Label lblCertificate;

		private TextBox tbCertificate;

		private Label lblAdditional1;

		private Label lblAdditional2;

		private Label lblAdditional3;

		private NumericUpDown nudAdditional1;

		private NumericUpDown nudAdditional2;

		private Button btSelectCertificate;

		private RichTextBox rtbLog;

		private ToolStripStatusLabel lbTaskState;

		private ContextMenuStrip cmsUsers;

		private ToolStripMenuItem tsmiEditUser;

		private ToolStripMenuItem tsmiDeleteUser;

		private ContextMenuStrip cmsServices;

		private ToolStripMenuItem tsmiRefreshService;

		private ToolStripMenuItem tsmiEditService;

		private ToolStripMenuItem tsmiAddService;

		private ToolStripMenuItem tsmiDeleteService;

		private ToolStripStatusLabel tsslStatusLabel;

		private NotifyIcon notifyIcon;

		private ContextMenuStrip cmsNotify;

		private ToolStripMenuItem otsmiOpenApplication;

		private ToolStripSeparator toolStripSeparator3;

		private ToolStripMenuItem otsmiStart;

		private ToolStripMenuItem otsmiRestart;

		private ToolStripMenuItem otsmiStop;

		private ToolStripSeparator toolStripSeparator4;

		private ToolStripMenuItem otsmiExit;

		private System.Windows.Forms.Timer logTimer;

		/// <summary>
		/// Null until Q runs, and RefreshServiceStates returns early in that case. A
		/// WindowsServiceController is used when General.Enabled is set, otherwise an
		/// InProcessServiceController; ReloadSettings may swap it after the mode check box changes.
		/// </summary>
		private IServiceController serviceController = null;

		private ToolStripMenuItem tsmiRestartService;

		private ToolStripSeparator toolStripSeparator5;

		private ToolStripSeparator toolStripSeparator6;

		private ToolStripSeparator toolStripSeparator7;

		private Button btStartService;

		private Button btStopService;

		private ColumnHeader chState;

		private ToolStripMenuItem tsmiStartService;

		private ToolStripMenuItem tsmiStopService;

		private ColumnHeader chStartType;

		private ToolStripDropDownButton btHelp;

		private ToolStripMenuItem btContents;

		private ToolStripSeparator toolStripMenuItem1;

		private ToolStripMenuItem btAbout;

		private Panel pnlLog;

		/// <summary>
		/// Control on the Other tab holding the proxy fields; LoadSettings hands it the proxy
		/// values through XR, and CollectSettings fills General.Proxy from its m, y, E and K
		/// results.
		/// </summary>
		private iHO otherSettings;

		/// <summary>
		/// S returns the productInfo field that InitializeForm reads for the tray texts.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public iQy S()
		{
			iQy result = productInfo;
			return result;
		}

		/// <summary>
		/// components owns the context menus, the tray icon and the log timer created with it in
		/// InitializeComponent, so disposing it removes the tray icon and stops the timer; it is
		/// skipped when called from a finalizer (disposing false) or before InitializeComponent
		/// ran.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			bool flag = !disposing || components == null;
			if (!flag)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds and lays out every control; texts, sizes and positions come from the form's
		/// resources by key. The ranges set here limit later assignments: SSH port 1 to 65535
		/// (default 3306), keep-alive and reconnect interval 0 to 9999999 (default 15), reconnect
		/// attempts -1 to 9999999 (default -1, the decimal bits with the sign flag set),
		/// nudAdditional1 default 20. The log timer starts enabled with the default 100 ms
		/// interval.
		/// </summary>
		[DebuggerStepThrough]
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(iQN));
			toolStrip = new System.Windows.Forms.ToolStrip();
			btStart = new System.Windows.Forms.ToolStripButton();
			btRestart = new System.Windows.Forms.ToolStripButton();
			btStop = new System.Windows.Forms.ToolStripButton();
			toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			btSave = new System.Windows.Forms.ToolStripButton();
			toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			btExit = new System.Windows.Forms.ToolStripButton();
			statusStrip = new System.Windows.Forms.StatusStrip();
			stLabelStatus = new System.Windows.Forms.ToolStripStatusLabel();
			lbTaskState = new System.Windows.Forms.ToolStripStatusLabel();
			tsslStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			tabControl = new System.Windows.Forms.TabControl();
			tabGeneral = new System.Windows.Forms.TabPage();
			gbLog = new System.Windows.Forms.GroupBox();
			pnlLog = new System.Windows.Forms.Panel();
			rtbLog = new System.Windows.Forms.RichTextBox();
			gbServiceMode = new System.Windows.Forms.GroupBox();
			cbWindowsService = new System.Windows.Forms.CheckBox();
			tabServices = new System.Windows.Forms.TabPage();
			gbServices = new System.Windows.Forms.GroupBox();
			btStopService = new System.Windows.Forms.Button();
			btStartService = new System.Windows.Forms.Button();
			btEditService = new System.Windows.Forms.Button();
			btDeleteService = new System.Windows.Forms.Button();
			btAddService = new System.Windows.Forms.Button();
			lvServices = new iQN.ServiceListView();
			chState = new System.Windows.Forms.ColumnHeader();
			chServiceName = new System.Windows.Forms.ColumnHeader();
			chPort = new System.Windows.Forms.ColumnHeader();
			chRemotePort = new System.Windows.Forms.ColumnHeader();
			chProtocol = new System.Windows.Forms.ColumnHeader();
			chStartType = new System.Windows.Forms.ColumnHeader();
			cmsServices = new System.Windows.Forms.ContextMenuStrip(components);
			tsmiStartService = new System.Windows.Forms.ToolStripMenuItem();
			tsmiStopService = new System.Windows.Forms.ToolStripMenuItem();
			tsmiRestartService = new System.Windows.Forms.ToolStripMenuItem();
			toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			tsmiRefreshService = new System.Windows.Forms.ToolStripMenuItem();
			tsmiAddService = new System.Windows.Forms.ToolStripMenuItem();
			tsmiEditService = new System.Windows.Forms.ToolStripMenuItem();
			tsmiDeleteService = new System.Windows.Forms.ToolStripMenuItem();
			tabUsers = new System.Windows.Forms.TabPage();
			gbUsers = new System.Windows.Forms.GroupBox();
			btEditUser = new System.Windows.Forms.Button();
			btDeleteUser = new System.Windows.Forms.Button();
			btAddUser = new System.Windows.Forms.Button();
			lvUsers = new iQN.UserListView();
			chUserName = new System.Windows.Forms.ColumnHeader();
			chUserServices = new System.Windows.Forms.ColumnHeader();
			cmsUsers = new System.Windows.Forms.ContextMenuStrip(components);
			tsmiEditUser = new System.Windows.Forms.ToolStripMenuItem();
			tsmiDeleteUser = new System.Windows.Forms.ToolStripMenuItem();
			tabSsh = new System.Windows.Forms.TabPage();
			gbConnection = new System.Windows.Forms.GroupBox();
			cbAutoReconnect = new System.Windows.Forms.CheckBox();
			lblConnection2 = new System.Windows.Forms.Label();
			lblConnection3 = new System.Windows.Forms.Label();
			lblConnection4 = new System.Windows.Forms.Label();
			lblConnection1 = new System.Windows.Forms.Label();
			nudReconnectAttempts = new System.Windows.Forms.NumericUpDown();
			nudReconnectInterval = new System.Windows.Forms.NumericUpDown();
			lblKeepAlive = new System.Windows.Forms.Label();
			nudKeepAlive = new System.Windows.Forms.NumericUpDown();
			gbSsh = new System.Windows.Forms.GroupBox();
			btTestSsh = new System.Windows.Forms.Button();
			nudSshPort = new System.Windows.Forms.NumericUpDown();
			btSelectPrivateKey = new System.Windows.Forms.Button();
			cbAuthMethod = new System.Windows.Forms.ComboBox();
			tbFingerprint = new System.Windows.Forms.TextBox();
			lblFingerprint = new System.Windows.Forms.Label();
			tbPrivateKey = new System.Windows.Forms.TextBox();
			lblPrivateKey = new System.Windows.Forms.Label();
			tbSshPassword = new System.Windows.Forms.TextBox();
			tbSshUser = new System.Windows.Forms.TextBox();
			lblSshPassword = new System.Windows.Forms.Label();
			lblSshUser = new System.Windows.Forms.Label();
			lblSshPort = new System.Windows.Forms.Label();
			tbSshHost = new System.Windows.Forms.TextBox();
			lblAuthMethod = new System.Windows.Forms.Label();
			lblSshHost = new System.Windows.Forms.Label();
			tabOther = new System.Windows.Forms.TabPage();
			gbAdditionalSettings = new System.Windows.Forms.GroupBox();
			btSelectCertificate = new System.Windows.Forms.Button();
			nudAdditional2 = new System.Windows.Forms.NumericUpDown();
			nudAdditional1 = new System.Windows.Forms.NumericUpDown();
			tbCertificate = new System.Windows.Forms.TextBox();
			lblAdditional1 = new System.Windows.Forms.Label();
			lblAdditional2 = new System.Windows.Forms.Label();
			lblAdditional3 = new System.Windows.Forms.Label();
			lblCertificate = new System.Windows.Forms.Label();
			gbOtherSettings = new System.Windows.Forms.GroupBox();
			otherSettings = new iHO();
			notifyIcon = new System.Windows.Forms.NotifyIcon(components);
			cmsNotify = new System.Windows.Forms.ContextMenuStrip(components);
			otsmiOpenApplication = new System.Windows.Forms.ToolStripMenuItem();
			toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			otsmiStart = new System.Windows.Forms.ToolStripMenuItem();
			otsmiRestart = new System.Windows.Forms.ToolStripMenuItem();
			otsmiStop = new System.Windows.Forms.ToolStripMenuItem();
			toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			otsmiExit = new System.Windows.Forms.ToolStripMenuItem();
			logTimer = new System.Windows.Forms.Timer(components);
			btHelp = new System.Windows.Forms.ToolStripDropDownButton();
			btContents = new System.Windows.Forms.ToolStripMenuItem();
			toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			btAbout = new System.Windows.Forms.ToolStripMenuItem();
			toolStrip.SuspendLayout();
			statusStrip.SuspendLayout();
			tabControl.SuspendLayout();
			tabGeneral.SuspendLayout();
			gbLog.SuspendLayout();
			pnlLog.SuspendLayout();
			gbServiceMode.SuspendLayout();
			tabServices.SuspendLayout();
			gbServices.SuspendLayout();
			cmsServices.SuspendLayout();
			tabUsers.SuspendLayout();
			gbUsers.SuspendLayout();
			cmsUsers.SuspendLayout();
			tabSsh.SuspendLayout();
			gbConnection.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)nudReconnectAttempts).BeginInit();
			((System.ComponentModel.ISupportInitialize)nudReconnectInterval).BeginInit();
			((System.ComponentModel.ISupportInitialize)nudKeepAlive).BeginInit();
			gbSsh.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)nudSshPort).BeginInit();
			tabOther.SuspendLayout();
			gbAdditionalSettings.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)nudAdditional2).BeginInit();
			((System.ComponentModel.ISupportInitialize)nudAdditional1).BeginInit();
			gbOtherSettings.SuspendLayout();
			cmsNotify.SuspendLayout();
			SuspendLayout();
			System.Windows.Forms.ToolStripItemCollection toolStripItems = toolStrip.Items;
			System.Windows.Forms.ToolStripItem[] toolStripItems2 = new System.Windows.Forms.ToolStripItem[8]
			{
				btStart,
				btRestart,
				btStop,
				toolStripSeparator1,
				btSave,
				toolStripSeparator2,
				btExit,
				btHelp
			};
			toolStripItems.AddRange(toolStripItems2);
			resources.ApplyResources(toolStrip, "g");
			toolStrip.Name = "g";
			resources.ApplyResources(btStart, "P");
			btStart.Name = "btStart";
			resources.ApplyResources(btRestart, "y");
			btRestart.Name = "btRestart";
			resources.ApplyResources(btStop, "T");
			btStop.Name = "btStop";
			toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(toolStripSeparator1, "d");
			resources.ApplyResources(btSave, "b");
			btSave.Name = "btSave";
			toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(toolStripSeparator2, "u");
			resources.ApplyResources(btExit, "h");
			btExit.Name = "btExit";
			System.Windows.Forms.ToolStripItemCollection toolStripItems3 = statusStrip.Items;
			System.Windows.Forms.ToolStripItem[] toolStripItems4 = new System.Windows.Forms.ToolStripItem[3]
			{
				stLabelStatus,
				lbTaskState,
				tsslStatusLabel
			};
			toolStripItems3.AddRange(toolStripItems4);
			resources.ApplyResources(statusStrip, "l");
			statusStrip.Name = "l";
			stLabelStatus.Name = "stLabelStatus";
			resources.ApplyResources(stLabelStatus, "Aq");
			lbTaskState.Name = "lbTaskState";
			resources.ApplyResources(lbTaskState, "WF");
			tsslStatusLabel.Name = "tsslStatusLabel";
			resources.ApplyResources(tsslStatusLabel, "Wh");
			tabControl.Controls.Add(tabGeneral);
			tabControl.Controls.Add(tabServices);
			tabControl.Controls.Add(tabUsers);
			tabControl.Controls.Add(tabSsh);
			tabControl.Controls.Add(tabOther);
			resources.ApplyResources(tabControl, "m");
			tabControl.Name = "m";
			tabControl.SelectedIndex = 0;
			tabGeneral.Controls.Add(gbLog);
			tabGeneral.Controls.Add(gbServiceMode);
			resources.ApplyResources(tabGeneral, "AA");
			tabGeneral.Name = "AA";
			tabGeneral.UseVisualStyleBackColor = true;
			resources.ApplyResources(gbLog, "Ai");
			gbLog.Controls.Add(pnlLog);
			gbLog.Name = "Ai";
			gbLog.TabStop = false;
			resources.ApplyResources(pnlLog, "iT");
			pnlLog.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			pnlLog.Controls.Add(rtbLog);
			pnlLog.Name = "iT";
			rtbLog.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(rtbLog, "Wv");
			rtbLog.Name = "Wv";
			rtbLog.ReadOnly = true;
			resources.ApplyResources(gbServiceMode, "AW");
			gbServiceMode.Controls.Add(cbWindowsService);
			gbServiceMode.Name = "AW";
			gbServiceMode.TabStop = false;
			resources.ApplyResources(cbWindowsService, "As");
			cbWindowsService.Name = "As";
			cbWindowsService.UseVisualStyleBackColor = true;
			tabServices.Controls.Add(gbServices);
			resources.ApplyResources(tabServices, "C");
			tabServices.Name = "C";
			tabServices.UseVisualStyleBackColor = true;
			resources.ApplyResources(gbServices, "Ae");
			gbServices.Controls.Add(btStopService);
			gbServices.Controls.Add(btStartService);
			gbServices.Controls.Add(btEditService);
			gbServices.Controls.Add(btDeleteService);
			gbServices.Controls.Add(btAddService);
			gbServices.Controls.Add(lvServices);
			gbServices.Name = "Ae";
			gbServices.TabStop = false;
			resources.ApplyResources(btStopService, "iJ");
			btStopService.Name = "iJ";
			btStopService.UseVisualStyleBackColor = true;
			resources.ApplyResources(btStartService, "ir");
			btStartService.Name = "ir";
			btStartService.UseVisualStyleBackColor = true;
			resources.ApplyResources(btEditService, "Av");
			btEditService.Name = "Av";
			btEditService.UseVisualStyleBackColor = true;
			resources.ApplyResources(btDeleteService, "AF");
			btDeleteService.Name = "AF";
			btDeleteService.UseVisualStyleBackColor = true;
			resources.ApplyResources(btAddService, "Ar");
			btAddService.Name = "Ar";
			btAddService.UseVisualStyleBackColor = true;
			resources.ApplyResources(lvServices, "AJ");
			System.Windows.Forms.ListView.ColumnHeaderCollection columns = lvServices.Columns;
			System.Windows.Forms.ColumnHeader[] values = new System.Windows.Forms.ColumnHeader[6]
			{
				chState,
				chServiceName,
				chProtocol,
				chPort,
				chRemotePort,
				chStartType
			};
			columns.AddRange(values);
			lvServices.ContextMenuStrip = cmsServices;
			lvServices.FullRowSelect = true;
			lvServices.MultiSelect = false;
			lvServices.Name = "AJ";
			lvServices.OwnerDraw = true;
			lvServices.UseCompatibleStateImageBehavior = false;
			lvServices.View = System.Windows.Forms.View.Details;
			resources.ApplyResources(chState, "ix");
			resources.ApplyResources(chServiceName, "AK");
			resources.ApplyResources(chPort, "Ax");
			resources.ApplyResources(chRemotePort, "Ag");
			resources.ApplyResources(chProtocol, "AP");
			resources.ApplyResources(chStartType, "iy");
			System.Windows.Forms.ToolStripItemCollection toolStripItems5 = cmsServices.Items;
			System.Windows.Forms.ToolStripItem[] toolStripItems6 = new System.Windows.Forms.ToolStripItem[10]
			{
				tsmiStartService,
				tsmiStopService,
				tsmiRestartService,
				toolStripSeparator5,
				tsmiRefreshService,
				toolStripSeparator6,
				tsmiAddService,
				tsmiDeleteService,
				toolStripSeparator7,
				tsmiEditService
			};
			toolStripItems5.AddRange(toolStripItems6);
			cmsServices.Name = "Wx";
			resources.ApplyResources(cmsServices, "Wx");
			tsmiStartService.Name = "tsmiStartService";
			resources.ApplyResources(tsmiStartService, "ig");
			tsmiStopService.Name = "tsmiStopService";
			resources.ApplyResources(tsmiStopService, "iP");
			tsmiRestartService.Name = "tsmiRestartService";
			resources.ApplyResources(tsmiRestartService, "ii");
			toolStripSeparator5.Name = "toolStripSeparator5";
			resources.ApplyResources(toolStripSeparator5, "ie");
			toolStripSeparator6.Name = "toolStripSeparator6";
			resources.ApplyResources(toolStripSeparator6, "iv");
			toolStripSeparator6.Name = "toolStripSeparator7";
			resources.ApplyResources(toolStripSeparator7, "iF");
			tsmiRefreshService.Name = "tsmiRefreshService";
			resources.ApplyResources(tsmiRefreshService, "Wg");
			tsmiEditService.Name = "tsmiEditService";
			resources.ApplyResources(tsmiEditService, "WP");
			tsmiAddService.Name = "tsmiAddService";
			resources.ApplyResources(tsmiAddService, "Wy");
			tsmiDeleteService.Name = "tsmiDeleteService";
			resources.ApplyResources(tsmiDeleteService, "WT");
			tabUsers.Controls.Add(gbUsers);
			resources.ApplyResources(tabUsers, "O");
			tabUsers.Name = "O";
			tabUsers.UseVisualStyleBackColor = true;
			resources.ApplyResources(gbUsers, "Ay");
			gbUsers.Controls.Add(btEditUser);
			gbUsers.Controls.Add(btDeleteUser);
			gbUsers.Controls.Add(btAddUser);
			gbUsers.Controls.Add(lvUsers);
			gbUsers.Name = "Ay";
			gbUsers.TabStop = false;
			resources.ApplyResources(btEditUser, "AT");
			btEditUser.Name = "AT";
			btEditUser.UseVisualStyleBackColor = true;
			resources.ApplyResources(btDeleteUser, "Ab");
			btDeleteUser.Name = "Ab";
			btDeleteUser.UseVisualStyleBackColor = true;
			resources.ApplyResources(btAddUser, "Ah");
			btAddUser.Name = "Ah";
			btAddUser.UseVisualStyleBackColor = true;
			resources.ApplyResources(lvUsers, "Ad");
			System.Windows.Forms.ListView.ColumnHeaderCollection columns2 = lvUsers.Columns;
			System.Windows.Forms.ColumnHeader[] values2 = new System.Windows.Forms.ColumnHeader[2]
			{
				chUserName,
				chUserServices
			};
			columns2.AddRange(values2);
			lvUsers.ContextMenuStrip = cmsUsers;
			lvUsers.FullRowSelect = true;
			lvUsers.MultiSelect = false;
			lvUsers.Name = "Ad";
			lvUsers.OwnerDraw = true;
			lvUsers.UseCompatibleStateImageBehavior = false;
			lvUsers.View = System.Windows.Forms.View.Details;
			resources.ApplyResources(chUserName, "Au");
			resources.ApplyResources(chUserServices, "Al");
			System.Windows.Forms.ToolStripItemCollection toolStripItems7 = cmsUsers.Items;
			System.Windows.Forms.ToolStripItem[] toolStripItems8 = new System.Windows.Forms.ToolStripItem[2]
			{
				tsmiEditUser,
				tsmiDeleteUser
			};
			toolStripItems7.AddRange(toolStripItems8);
			cmsUsers.Name = "Wr";
			resources.ApplyResources(cmsUsers, "Wr");
			tsmiEditUser.Name = "tsmiEditUser";
			resources.ApplyResources(tsmiEditUser, "WJ");
			tsmiDeleteUser.Name = "tsmiDeleteUser";
			resources.ApplyResources(tsmiDeleteUser, "WK");
			tabSsh.Controls.Add(gbConnection);
			tabSsh.Controls.Add(gbSsh);
			resources.ApplyResources(tabSsh, "n");
			tabSsh.Name = "n";
			tabSsh.UseVisualStyleBackColor = true;
			resources.ApplyResources(gbConnection, "sx");
			gbConnection.Controls.Add(cbAutoReconnect);
			gbConnection.Controls.Add(lblConnection2);
			gbConnection.Controls.Add(lblConnection3);
			gbConnection.Controls.Add(lblConnection4);
			gbConnection.Controls.Add(lblConnection1);
			gbConnection.Controls.Add(nudReconnectAttempts);
			gbConnection.Controls.Add(nudReconnectInterval);
			gbConnection.Controls.Add(lblKeepAlive);
			gbConnection.Controls.Add(nudKeepAlive);
			gbConnection.Name = "sx";
			gbConnection.TabStop = false;
			resources.ApplyResources(cbAutoReconnect, "sh");
			cbAutoReconnect.Name = "sh";
			cbAutoReconnect.UseVisualStyleBackColor = true;
			resources.ApplyResources(lblConnection2, "sT");
			lblConnection2.Name = "sT";
			resources.ApplyResources(lblConnection3, "sb");
			lblConnection3.Name = "sb";
			resources.ApplyResources(lblConnection4, "sd");
			lblConnection4.Name = "sd";
			resources.ApplyResources(lblConnection1, "sy");
			lblConnection1.Name = "sy";
			resources.ApplyResources(nudReconnectAttempts, "sl");
			nudReconnectAttempts.Maximum = new decimal(new int[4]
			{
				9999999,
				0,
				0,
				0
			});
			nudReconnectAttempts.Minimum = new decimal(new int[4]
			{
				1,
				0,
				0,
				-2147483648
			});
			nudReconnectAttempts.Name = "sl";
			nudReconnectAttempts.Value = new decimal(new int[4]
			{
				1,
				0,
				0,
				-2147483648
			});
			resources.ApplyResources(nudReconnectInterval, "su");
			nudReconnectInterval.Maximum = new decimal(new int[4]
			{
				9999999,
				0,
				0,
				0
			});
			nudReconnectInterval.Name = "su";
			nudReconnectInterval.Value = new decimal(new int[4]
			{
				15,
				0,
				0,
				0
			});
			resources.ApplyResources(lblKeepAlive, "sg");
			lblKeepAlive.Name = "sg";
			resources.ApplyResources(nudKeepAlive, "se");
			nudKeepAlive.Maximum = new decimal(new int[4]
			{
				9999999,
				0,
				0,
				0
			});
			nudKeepAlive.Name = "se";
			nudKeepAlive.Value = new decimal(new int[4]
			{
				15,
				0,
				0,
				0
			});
			resources.ApplyResources(gbSsh, "Am");
			gbSsh.Controls.Add(btTestSsh);
			gbSsh.Controls.Add(nudSshPort);
			gbSsh.Controls.Add(btSelectPrivateKey);
			gbSsh.Controls.Add(cbAuthMethod);
			gbSsh.Controls.Add(tbFingerprint);
			gbSsh.Controls.Add(lblFingerprint);
			gbSsh.Controls.Add(tbPrivateKey);
			gbSsh.Controls.Add(lblPrivateKey);
			gbSsh.Controls.Add(tbSshPassword);
			gbSsh.Controls.Add(tbSshUser);
			gbSsh.Controls.Add(lblSshPassword);
			gbSsh.Controls.Add(lblSshUser);
			gbSsh.Controls.Add(lblSshPort);
			gbSsh.Controls.Add(tbSshHost);
			gbSsh.Controls.Add(lblAuthMethod);
			gbSsh.Controls.Add(lblSshHost);
			gbSsh.Name = "Am";
			gbSsh.TabStop = false;
			resources.ApplyResources(btTestSsh, "sm");
			btTestSsh.Name = "sm";
			btTestSsh.UseVisualStyleBackColor = true;
			resources.ApplyResources(nudSshPort, "sP");
			nudSshPort.Maximum = new decimal(new int[4]
			{
				65535,
				0,
				0,
				0
			});
			nudSshPort.Minimum = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			nudSshPort.Name = "sP";
			nudSshPort.Value = new decimal(new int[4]
			{
				3306,
				0,
				0,
				0
			});
			resources.ApplyResources(btSelectPrivateKey, "sr");
			btSelectPrivateKey.Name = "sr";
			btSelectPrivateKey.UseVisualStyleBackColor = true;
			cbAuthMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cbAuthMethod.FormattingEnabled = true;
			resources.ApplyResources(cbAuthMethod, "sv");
			cbAuthMethod.Name = "sv";
			resources.ApplyResources(tbFingerprint, "An");
			tbFingerprint.Name = "An";
			tbFingerprint.ReadOnly = true;
			resources.ApplyResources(lblFingerprint, "Az");
			lblFingerprint.Name = "Az";
			resources.ApplyResources(tbPrivateKey, "sq");
			tbPrivateKey.Name = "sq";
			tbPrivateKey.ReadOnly = true;
			resources.ApplyResources(lblPrivateKey, "sA");
			lblPrivateKey.Name = "sA";
			resources.ApplyResources(tbSshPassword, "sK");
			tbSshPassword.Name = "sK";
			resources.ApplyResources(tbSshUser, "ss");
			tbSshUser.Name = "ss";
			resources.ApplyResources(lblSshPassword, "sJ");
			lblSshPassword.Name = "sJ";
			resources.ApplyResources(lblSshUser, "sW");
			lblSshUser.Name = "sW";
			resources.ApplyResources(lblSshPort, "si");
			lblSshPort.Name = "si";
			resources.ApplyResources(tbSshHost, "AC");
			tbSshHost.Name = "AC";
			resources.ApplyResources(lblAuthMethod, "sF");
			lblAuthMethod.Name = "sF";
			resources.ApplyResources(lblSshHost, "AO");
			lblSshHost.Name = "AO";
			tabOther.Controls.Add(gbAdditionalSettings);
			tabOther.Controls.Add(gbOtherSettings);
			resources.ApplyResources(tabOther, "z");
			tabOther.Name = "z";
			tabOther.UseVisualStyleBackColor = true;
			resources.ApplyResources(gbAdditionalSettings, "sO");
			gbAdditionalSettings.Controls.Add(btSelectCertificate);
			gbAdditionalSettings.Controls.Add(nudAdditional2);
			gbAdditionalSettings.Controls.Add(nudAdditional1);
			gbAdditionalSettings.Controls.Add(tbCertificate);
			gbAdditionalSettings.Controls.Add(lblAdditional1);
			gbAdditionalSettings.Controls.Add(lblAdditional2);
			gbAdditionalSettings.Controls.Add(lblAdditional3);
			gbAdditionalSettings.Controls.Add(lblCertificate);
			gbAdditionalSettings.Name = "sO";
			gbAdditionalSettings.TabStop = false;
			resources.ApplyResources(btSelectCertificate, "We");
			btSelectCertificate.Name = "We";
			btSelectCertificate.UseVisualStyleBackColor = true;
			resources.ApplyResources(nudAdditional2, "Wi");
			nudAdditional2.Maximum = new decimal(new int[4]
			{
				9999999,
				0,
				0,
				0
			});
			nudAdditional2.Name = "Wi";
			resources.ApplyResources(nudAdditional1, "WW");
			nudAdditional1.Maximum = new decimal(new int[4]
			{
				9999999,
				0,
				0,
				0
			});
			nudAdditional1.Name = "WW";
			nudAdditional1.Value = new decimal(new int[4]
			{
				20,
				0,
				0,
				0
			});
			resources.ApplyResources(tbCertificate, "sz");
			tbCertificate.Name = "sz";
			tbCertificate.ReadOnly = true;
			resources.ApplyResources(lblAdditional1, "Wq");
			lblAdditional1.Name = "Wq";
			resources.ApplyResources(lblAdditional2, "WA");
			lblAdditional2.Name = "WA";
			resources.ApplyResources(lblAdditional3, "Ws");
			lblAdditional3.Name = "Ws";
			resources.ApplyResources(lblCertificate, "sn");
			lblCertificate.Name = "sn";
			resources.ApplyResources(gbOtherSettings, "sC");
			gbOtherSettings.Controls.Add(otherSettings);
			gbOtherSettings.Name = "sC";
			gbOtherSettings.TabStop = false;
			resources.ApplyResources(otherSettings, "iK");
			otherSettings.Name = "iK";
			notifyIcon.ContextMenuStrip = cmsNotify;
			resources.ApplyResources(notifyIcon, "Wd");
			System.Windows.Forms.ToolStripItemCollection toolStripItems9 = cmsNotify.Items;
			System.Windows.Forms.ToolStripItem[] toolStripItems10 = new System.Windows.Forms.ToolStripItem[7]
			{
				otsmiOpenApplication,
				toolStripSeparator3,
				otsmiStart,
				otsmiRestart,
				otsmiStop,
				toolStripSeparator4,
				otsmiExit
			};
			toolStripItems9.AddRange(toolStripItems10);
			cmsNotify.Name = "Wu";
			resources.ApplyResources(cmsNotify, "Wu");
			otsmiOpenApplication.Name = "otsmiOpenApplication";
			resources.ApplyResources(otsmiOpenApplication, "Wl");
			toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(toolStripSeparator3, "Wm");
			otsmiStart.Name = "otsmiStart";
			resources.ApplyResources(otsmiStart, "WC");
			otsmiRestart.Name = "otsmiRestart";
			resources.ApplyResources(otsmiRestart, "WO");
			otsmiStop.Name = "otsmiStop";
			resources.ApplyResources(otsmiStop, "Wn");
			toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(toolStripSeparator4, "Wz");
			otsmiExit.Name = "otsmiExit";
			resources.ApplyResources(otsmiExit, "iq");
			logTimer.Enabled = true;
			logTimer.Tick += new System.EventHandler(OnLogTimerTick);
			btHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			System.Windows.Forms.ToolStripItemCollection dropDownItems = btHelp.DropDownItems;
			System.Windows.Forms.ToolStripItem[] toolStripItems11 = new System.Windows.Forms.ToolStripItem[3]
			{
				btContents,
				toolStripMenuItem1,
				btAbout
			};
			dropDownItems.AddRange(toolStripItems11);
			resources.ApplyResources(btHelp, "ib");
			btHelp.Name = "btHelp";
			btContents.Name = "btContents";
			resources.ApplyResources(btContents, "ih");
			toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(toolStripMenuItem1, "id");
			btAbout.Name = "btAbout";
			resources.ApplyResources(btAbout, "iu");
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(tabControl);
			Controls.Add(statusStrip);
			Controls.Add(toolStrip);
			Name = "iQN";
			toolStrip.ResumeLayout(false);
			toolStrip.PerformLayout();
			statusStrip.ResumeLayout(false);
			statusStrip.PerformLayout();
			tabControl.ResumeLayout(false);
			tabGeneral.ResumeLayout(false);
			gbLog.ResumeLayout(false);
			pnlLog.ResumeLayout(false);
			gbServiceMode.ResumeLayout(false);
			gbServiceMode.PerformLayout();
			tabServices.ResumeLayout(false);
			gbServices.ResumeLayout(false);
			cmsServices.ResumeLayout(false);
			tabUsers.ResumeLayout(false);
			gbUsers.ResumeLayout(false);
			cmsUsers.ResumeLayout(false);
			tabSsh.ResumeLayout(false);
			gbConnection.ResumeLayout(false);
			gbConnection.PerformLayout();
			((System.ComponentModel.ISupportInitialize)nudReconnectAttempts).EndInit();
			((System.ComponentModel.ISupportInitialize)nudReconnectInterval).EndInit();
			((System.ComponentModel.ISupportInitialize)nudKeepAlive).EndInit();
			gbSsh.ResumeLayout(false);
			gbSsh.PerformLayout();
			((System.ComponentModel.ISupportInitialize)nudSshPort).EndInit();
			tabOther.ResumeLayout(false);
			gbAdditionalSettings.ResumeLayout(false);
			gbAdditionalSettings.PerformLayout();
			((System.ComponentModel.ISupportInitialize)nudAdditional2).EndInit();
			((System.ComponentModel.ISupportInitialize)nudAdditional1).EndInit();
			gbOtherSettings.ResumeLayout(false);
			cmsNotify.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// Builds the controls and the tray and list setup only; settings are loaded by Q, and
		/// event handlers are attached in OnLoad.
		/// </summary>
		public iQN()
		{
			InitializeComponent();
			InitializeForm();
		}

		/// <summary>
		/// Startup sequence: create the trace listener, read the configuration, choose the
		/// controller kind from General.Enabled, fill the controls, then initialize the controller
		/// with the same settings and listener. RefreshServiceStates and MarkPortConflicts come
		/// last because both walk the service rows that LoadSettings creates.
		/// </summary>
		internal void Q()
		{
			traceListener = new iQA();
			iHT.V(traceListener);
			BrokerConfiguration settings = iQd.i().Read();
			iHT.b(iQd.i());
			if (settings.General.Enabled)
			{
				serviceController = new WindowsServiceController();
			}
			else
			{
				serviceController = new InProcessServiceController();
			}
			if (settings != null)
			{
				LoadSettings(settings);
			}
			serviceController.Initialize(settings, traceListener);
			UpdateSaveButton();
			RefreshServiceStates();
			MarkPortConflicts();
		}

		/// <summary>
		/// Handlers are attached here rather than in the constructor, so control values set before
		/// the form loads do not raise OnSettingsChanged; UpdateAllControls then sets enablement
		/// from the loaded state.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			AttachEvents();
			UpdateAllControls();
			base.OnLoad(e);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
		}

		/// <summary>
		/// Closing is always cancelled: the size is saved, and the window is hidden and removed
		/// from the taskbar. The form is torn down only through Dispose, from OnExitClick or
		/// OnStoppedForExit.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			SaveFormSize(Size);
			Hide();
			ShowInTaskbar = false;
			e.Cancel = true;
			base.OnClosing(e);
		}

		/// <summary>
		/// Size.Empty from LoadFormSize means there is no usable saved size, so the designer size
		/// stays.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			Size size = LoadFormSize();
			if (!size.Equals(Size.Empty))
			{
				Size = size;
			}
			base.OnShown(e);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Ctrl+S saves only when there are unsaved edits; the key still goes to the base
			// handling afterwards.
			if (keyData == (Keys.S | Keys.Control) && settingsChanged)
			{
				OnSaveClick(this, new EventArgs());
			}
			bool result = base.ProcessCmdKey(ref msg, keyData);
			return result;
		}

		protected override void WndProc(ref Message m)
		{
			// A message whose id equals s brings the hidden window back before normal processing.
			if (m.Msg == s)
			{
				ShowMainWindow();
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// The subitem strings give the row six cells, but ServiceListView paints from the
		/// ServiceEntry in Tag. New rows start as Stopped until RefreshServiceStates or a start
		/// callback updates them.
		/// </summary>
		private static ListViewItem CreateServiceItem(ServerEntry service)
		{
			ListViewItem listViewItem = new ListViewItem(new string[6]
			{
				"",
				service.Name,
				service.Protocol,
				string.Concat(service.Port),
				string.Concat(service.ListenPort),
				string.Concat(service.Mode)
			});
			ServiceEntry tag = new ServiceEntry
			{
				Service = service,
				State = iQf.Stopped
			};
			listViewItem.Tag = tag;
			ListViewItem result = listViewItem;
			return result;
		}

		/// <summary>
		/// Column 1 starts empty; UserListView computes its text when painting.
		/// </summary>
		private static ListViewItem CreateUserItem(UserEntry user)
		{
			ListViewItem listViewItem = new ListViewItem(new string[2]
			{
				user.Name,
				""
			});
			listViewItem.Tag = user;
			ListViewItem result = listViewItem;
			return result;
		}

		/// <summary>
		/// Removes the first selected row and selects the row that moves into its index, or the new
		/// last row when the last one was removed. With three rows, removing index 2 selects index
		/// 1, removing index 0 selects the former second row, and removing the only row leaves
		/// nothing selected.
		/// </summary>
		private static void RemoveSelectedItem(ListView listView)
		{
			if (listView.SelectedIndices.Count > 0)
			{
				int index = listView.SelectedIndices[0];
				int count = listView.Items.Count;
				if (index > -1 && index < count)
				{
					ListViewItem item = listView.Items[index];
					listView.Items.Remove(item);
					if (index == count - 1)
					{
						index--;
					}
					if (index > -1 && index < listView.Items.Count)
					{
						ListViewItem listViewItem = listView.Items[index];
						listViewItem.Selected = true;
					}
					listView.Refresh();
				}
			}
		}

		/// <summary>
		/// The result depends on b(): 6 gives "PEM File:" followed by the bytes of y() decoded with
		/// Encoding.GetEncoding(0), the system default code page; 10 gives the same decoding
		/// without the prefix; anything else gives Ax().
		/// </summary>
		private static string DescribeCertificate(LNS certificate)
		{
			string result = ((certificate.b() != 6) ? ((certificate.b() != 10) ? certificate.Ax() : Encoding.GetEncoding(0).GetString(certificate.y())) : ("PEM File:" + Encoding.GetEncoding(0).GetString(certificate.y())));
			return result;
		}

		/// <summary>
		/// Text used in status and log messages; a value outside the five listed states gives an
		/// empty string.
		/// </summary>
		private static string GetStateText(iQf state)
		{
			string result;
			switch (state)
			{
			case iQf.Starting:
				result = "Starting";
				break;
			case iQf.Stopping:
				result = "Stopping";
				break;
			case iQf.Started:
				result = "Started";
				break;
			case iQf.Stopped:
				result = "Stopped";
				break;
			case iQf.Failed:
				result = "Failed";
				break;
			default:
				result = "";
				break;
			}
			return result;
		}

		/// <summary>
		/// Rebuilds both lists from scratch and selects the first row of each, then copies the SSH
		/// and other settings into their controls. The rows hold the ServerEntry and UserEntry
		/// objects from settings, so later edits to rules change those objects in place.
		/// </summary>
		private void LoadSettings(BrokerConfiguration settings)
		{
			cbWindowsService.Checked = settings.General.Enabled;
			restrictedEdit = settings.General.Verbose;
			lvServices.Items.Clear();
			ListViewItem firstService = null;
			// The enumerator from x() is disposed by the using block after the loop.
			using (dmv<ServerEntry> services = settings.Servers.x())
			{
				while (services.MoveNext())
				{
					ListViewItem serviceItem = CreateServiceItem(services.Current);
					lvServices.Items.Add(serviceItem);
					if (firstService == null)
					{
						firstService = serviceItem;
					}
				}
			}
			if (firstService != null)
			{
				firstService.Selected = true;
			}
			lvUsers.Items.Clear();
			ListViewItem firstUser = null;
			using (dmv<UserEntry> users = settings.Users.x())
			{
				while (users.MoveNext())
				{
					ListViewItem userItem = CreateUserItem(users.Current);
					lvUsers.Items.Add(userItem);
					if (firstUser == null)
					{
						firstUser = userItem;
					}
				}
			}
			if (firstUser != null)
			{
				firstUser.Selected = true;
			}
			tbSshHost.Text = settings.Ssh.Host;
			nudSshPort.Value = settings.Ssh.Port;
			// Picks the combo item whose code matches the stored AuthMode. Only Password (2) and
			// PublicKey (3) are in the list, so a stored 4 or 5 falls through to Password and is
			// saved back as 2 by the next CollectSettings.
			foreach (AuthMethod method in cbAuthMethod.Items)
			{
				if (method.Value == settings.Ssh.AuthMode)
				{
					cbAuthMethod.SelectedItem = method;
					break;
				}
			}
			if (cbAuthMethod.SelectedItem == null)
			{
				cbAuthMethod.SelectedItem = AuthMethod.Password;
			}
			tbSshUser.Text = settings.Ssh.User;
			tbSshPassword.Text = settings.Ssh.Password;
			// The certificate object itself rides in Tag; the box text is for display only, and
			// CollectSettings and the select dialog read the object back from Tag.
			if (settings.Ssh.Certificate != null)
			{
				tbPrivateKey.Text = DescribeCertificate(settings.Ssh.Certificate);
				tbPrivateKey.Tag = settings.Ssh.Certificate;
			}
			else
			{
				tbPrivateKey.Text = "";
				tbPrivateKey.Tag = null;
			}
			tbFingerprint.Text = settings.Ssh.CertificateSubject;
			// Control and field names do not line up one to one: nudKeepAlive holds Ssh.Timeout,
			// cbAutoReconnect holds Ssh.Enabled, nudReconnectInterval holds Ssh.KeepAlive and
			// nudReconnectAttempts holds Ssh.MaxRetries. CollectSettings uses the same pairing, so
			// a change must be made in both places. A stored value outside a control's Minimum and
			// Maximum makes the Value assignment throw.
			nudKeepAlive.Value = settings.Ssh.Timeout;
			cbAutoReconnect.Checked = settings.Ssh.Enabled;
			nudReconnectInterval.Value = settings.Ssh.KeepAlive;
			nudReconnectAttempts.Value = settings.Ssh.MaxRetries;
			// Without a proxy section, the control is set to disabled with an empty address and
			// zero port and mode.
			if (settings.General.Proxy != null)
			{
				otherSettings.XR(settings.General.Proxy.Enabled, settings.General.Proxy.Address, settings.General.Proxy.Port, settings.General.Proxy.Mode);
			}
			else
			{
				otherSettings.XR(false, "", 0, 0);
			}
			// MaxConnections goes to nudAdditional1 and Timeout to nudAdditional2, both limited to
			// 0 through 9999999.
			nudAdditional1.Value = settings.General.MaxConnections;
			nudAdditional2.Value = settings.General.Timeout;
			if (settings.General.Certificate != null)
			{
				tbCertificate.Text = DescribeCertificate(settings.General.Certificate);
				tbCertificate.Tag = settings.General.Certificate;
			}
			else
			{
				tbCertificate.Text = "";
				tbCertificate.Tag = null;
			}
		}

		/// <summary>
		/// Builds a fresh configuration from the controls. Servers and users are added in list
		/// order and are the objects held in the row Tags; certificates come from the text boxes'
		/// Tags and may be null; Verbose is restrictedEdit as it was loaded.
		/// </summary>
		private BrokerConfiguration CollectSettings()
		{
			BrokerConfiguration settings = new BrokerConfiguration();
			settings.Servers = new diu<ServerEntry>();
			foreach (ListViewItem item in lvServices.Items)
			{
				ServerEntry service = ((ServiceEntry)item.Tag).Service;
				settings.Servers.Add(service);
			}
			settings.Users = new diu<UserEntry>();
			foreach (ListViewItem item2 in lvUsers.Items)
			{
				UserEntry user = (UserEntry)item2.Tag;
				settings.Users.Add(user);
			}
			settings.Ssh = new SshSettings();
			settings.Ssh.Host = tbSshHost.Text;
			// The numeric controls here have no decimal places, so Convert.ToInt32 returns the
			// number shown.
			settings.Ssh.Port = Convert.ToInt32(nudSshPort.Value);
			if (cbAuthMethod.SelectedItem != null)
			{
				settings.Ssh.AuthMode = ((AuthMethod)cbAuthMethod.SelectedItem).Value;
			}
			else
			{
				settings.Ssh.AuthMode = AuthMethod.Password.Value;
			}
			settings.Ssh.User = tbSshUser.Text;
			settings.Ssh.Password = tbSshPassword.Text;
			settings.Ssh.Certificate = (LNS)tbPrivateKey.Tag;
			settings.Ssh.CertificateSubject = tbFingerprint.Text;
			settings.Ssh.Timeout = Convert.ToInt32(nudKeepAlive.Value);
			settings.Ssh.Enabled = cbAutoReconnect.Checked;
			settings.Ssh.KeepAlive = Convert.ToInt32(nudReconnectInterval.Value);
			settings.Ssh.MaxRetries = Convert.ToInt32(nudReconnectAttempts.Value);
			settings.General = new GeneralSettings();
			settings.General.Enabled = cbWindowsService.Checked;
			settings.General.Proxy = new ProxySettings();
			settings.General.Proxy.Enabled = otherSettings.m();
			settings.General.Proxy.Address = otherSettings.y();
			settings.General.Proxy.Port = otherSettings.E();
			settings.General.Proxy.Mode = otherSettings.K();
			settings.General.MaxConnections = Convert.ToInt32(nudAdditional1.Value);
			settings.General.Timeout = Convert.ToInt32(nudAdditional2.Value);
			settings.General.Verbose = restrictedEdit;
			settings.General.Certificate = (LNS)tbCertificate.Tag;
			BrokerConfiguration result = settings;
			return result;
		}

		/// <summary>
		/// Returns whether the clicked button equals expected, with the form's Text as caption.
		/// Callers that pass DialogResult.Cancel get true when the user cancelled, and return early
		/// on it.
		/// </summary>
		private bool ShowMessage(IWin32Window window, string text, MessageBoxButtons buttons, MessageBoxIcon icon, DialogResult expected)
		{
			bool result = MessageBox.Show(window, text, Text, buttons, icon) == expected;
			return result;
		}

		/// <summary>
		/// Must run after InitializeComponent: it sets the tray texts, gives both lists their owner
		/// before they paint, fills cbAuthMethod with Password and PublicKey, and calls
		/// otherSettings.Xd().
		/// </summary>
		private void InitializeForm()
		{
			notifyIcon.Text = productInfo.k + " SQL Broker.";
			notifyIcon.BalloonTipText = ResourceMessages.Format("{0} is running. Right-click here for application management options.", productInfo.L);
			lvServices.SetOwner(this);
			lvUsers.SetOwner(this);
			cbAuthMethod.Items.Add(AuthMethod.Password);
			cbAuthMethod.Items.Add(AuthMethod.PublicKey);
			otherSettings.Xd();
		}

		/// <summary>
		/// Most value-change handlers end in OnSettingsChanged; the auth method and auto-reconnect
		/// handlers update control enablement first.
		/// </summary>
		private void AttachEvents()
		{
			cmsNotify.Opening += OnNotifyMenuOpening;
			notifyIcon.DoubleClick += OnOpenApplication;
			otsmiOpenApplication.Click += OnOpenApplication;
			otsmiStart.Click += OnStartClick;
			otsmiRestart.Click += OnRestartClick;
			otsmiStop.Click += OnStopClick;
			otsmiExit.Click += OnExitClick;
			btStart.Click += OnStartClick;
			btRestart.Click += OnRestartClick;
			btStop.Click += OnStopClick;
			btSave.Click += OnSaveClick;
			btExit.Click += OnExitClick;
			btContents.Click += OnHelpContentsClick;
			btAbout.Click += OnAboutClick;
			lvServices.SelectedIndexChanged += OnServiceSelectionChanged;
			lvServices.DoubleClick += OnServiceDoubleClick;
			lvServices.KeyDown += OnServiceKeyDown;
			cmsServices.Opening += OnServiceMenuOpening;
			tsmiAddService.Click += OnAddServiceClick;
			tsmiEditService.Click += OnEditServiceClick;
			tsmiRefreshService.Click += OnRefreshServicesClick;
			tsmiDeleteService.Click += OnDeleteServiceClick;
			tsmiRestartService.Click += OnRestartServiceMenuClick;
			tsmiStartService.Click += OnStartServiceMenuClick;
			tsmiStopService.Click += OnStopServiceMenuClick;
			btAddService.Click += OnAddServiceClick;
			btEditService.Click += OnEditServiceClick;
			btDeleteService.Click += OnDeleteServiceClick;
			btStartService.Click += OnStartServiceClick;
			btStopService.Click += OnStopServiceClick;
			lvUsers.SelectedIndexChanged += OnUserSelectionChanged;
			lvUsers.DoubleClick += OnUserDoubleClick;
			lvUsers.KeyDown += OnUserKeyDown;
			cmsUsers.Opening += OnUserMenuOpening;
			tsmiEditUser.Click += OnEditUserClick;
			tsmiDeleteUser.Click += OnDeleteUserClick;
			btAddUser.Click += OnAddUserClick;
			btEditUser.Click += OnEditUserClick;
			btDeleteUser.Click += OnDeleteUserClick;
			btSelectPrivateKey.Click += OnSelectPrivateKeyClick;
			tbSshHost.TextChanged += OnSshHostChanged;
			nudSshPort.ValueChanged += OnSshPortChanged;
			cbAuthMethod.SelectedIndexChanged += OnAuthMethodChanged;
			tbSshUser.TextChanged += OnSshUserChanged;
			tbSshPassword.TextChanged += OnSshPasswordChanged;
			tbFingerprint.TextChanged += OnFingerprintChanged;
			nudKeepAlive.ValueChanged += OnKeepAliveChanged;
			cbAutoReconnect.CheckedChanged += OnAutoReconnectChanged;
			nudReconnectInterval.ValueChanged += OnReconnectIntervalChanged;
			nudReconnectAttempts.ValueChanged += OnReconnectAttemptsChanged;
			btTestSsh.Click += OnTestSshClick;
			cbWindowsService.CheckedChanged += OnServiceModeChanged;
			otherSettings.R(OnSettingsChanged);
			btSelectCertificate.Click += OnSelectCertificateClick;
			nudAdditional1.ValueChanged += OnAdditional1Changed;
			nudAdditional2.ValueChanged += OnAdditional2Changed;
			otherSettings.Xm();
			logTimer.Tick += OnLogTimerTick;
		}

		/// <summary>
		/// Common sink for edits. Besides control events, it is called from code when
		/// RefreshServiceStates copies a Windows start type into a service and when the SSH test
		/// returns a new fingerprint.
		/// </summary>
		private void OnSettingsChanged(object sender, EventArgs e)
		{
			btSave.Enabled = true;
			settingsChanged = true;
			UpdateSaveButton();
		}

		/// <summary>
		/// Each tick hands the array from traceListener.u() to AppendLogAsync; before Q creates the
		/// listener, ticks do nothing.
		/// </summary>
		private void OnLogTimerTick(object sender, EventArgs e)
		{
			if (!(traceListener == null))
			{
				iHp[] entries = traceListener.u();
				AppendLogAsync(entries);
			}
		}

		private void OnSshHostChanged(object sender, EventArgs e)
		{
			OnSettingsChanged(sender, e);
		}

		private void OnSshPortChanged(object sender, EventArgs e)
		{
			OnSettingsChanged(sender, e);
		}

		private void OnAuthMethodChanged(object sender, EventArgs e)
		{
			UpdateAuthControls();
			OnSettingsChanged(sender, e);
		}

		private void OnSshUserChanged(object sender, EventArgs e)
		{
			OnSettingsChanged(sender, e);
		}

		private void OnSshPasswordChanged(object sender, EventArgs e)
		{
			OnSettingsChanged(sender, e);
		}

		private void OnFingerprintChanged(object sender, EventArgs e)
		{
			OnSettingsChanged(sender, e);
		}

		private void OnKeepAliveChanged(object sender, EventArgs e)
		{
			OnSettingsChanged(sender, e);
		}

		private void OnAutoReconnectChanged(object sender, EventArgs e)
		{
			UpdateReconnectControls();
			OnSettingsChanged(sender, e);
		}

		private void OnReconnectIntervalChanged(object sender, EventArgs e)
		{
			OnSettingsChanged(sender, e);
		}

		private void OnReconnectAttemptsChanged(object sender, EventArgs e)
		{
			OnSettingsChanged(sender, e);
		}

		private void OnNotifyMenuOpening(object sender, CancelEventArgs e)
		{
			UpdateNotifyMenu();
		}

		private void OnOpenApplication(object sender, EventArgs e)
		{
			ShowMainWindow();
		}

		/// <summary>
		/// A null name means every service with Mode 0 in the configuration as read back.
		/// </summary>
		private void OnStartClick(object sender, EventArgs e)
		{
			StartServices(null);
		}

		/// <summary>
		/// A null name means every service the controller reports as running.
		/// </summary>
		private void OnRestartClick(object sender, EventArgs e)
		{
			RestartServices(null, true);
		}

		private void OnStopClick(object sender, EventArgs e)
		{
			StopServices(null, false);
		}

		/// <summary>
		/// Save is a restart without the confirmation prompt: when there are unsaved edits,
		/// RestartServices writes them and then stops and restarts the services that were running,
		/// so saving restarts running services.
		/// </summary>
		private void OnSaveClick(object sender, EventArgs e)
		{
			RestartServices(null, false);
		}

		/// <summary>
		/// After confirmation, settingsChanged is cleared so that no save prompt follows. When Read
		/// returns null or General.Enabled is set, the form is disposed at once; otherwise all
		/// running services are stopped first and OnStoppedForExit disposes the form.
		/// </summary>
		private void OnExitClick(object sender, EventArgs e)
		{
			if (ShowMessage(this, ResourceMessages.Format("Are you sure you want to exit?"), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, DialogResult.Yes))
			{
				settingsChanged = false;
				BrokerConfiguration settings = iQd.i().Read();
				iHT.b(iQd.i());
				if (settings == null || settings.General.Enabled)
				{
					Dispose();
				}
				else
				{
					StopServices(null, true);
				}
			}
		}

		private void OnHelpContentsClick(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			try
			{
				// The help path is relative to the process's current directory; any failure is
				// logged rather than shown.
				Process.Start("..\\help\\help.htm");
			}
			catch (Exception ex)
			{
				iHT.H(ResourceMessages.Format("An error occurred while attempting to access the help:{0}", ex.Message));
			}
			Cursor = Cursors.Arrow;
		}

		private void OnAboutClick(object sender, EventArgs e)
		{
			iGm.V();
		}

		/// <summary>
		/// Besides marking an edit, the flag makes the next ReloadSettings swap the controller
		/// kind.
		/// </summary>
		private void OnServiceModeChanged(object sender, EventArgs e)
		{
			OnSettingsChanged(sender, e);
			serviceModeChanged = true;
		}

		private void OnServiceSelectionChanged(object sender, EventArgs e)
		{
			UpdateServiceButtons();
		}

		private void OnServiceDoubleClick(object sender, EventArgs e)
		{
			OnEditServiceClick(sender, e);
		}

		private void OnServiceKeyDown(object sender, KeyEventArgs e)
		{
			// Delete asks to delete the selected service, and Enter opens it for editing.
			if (e.KeyCode == Keys.Delete)
			{
				OnDeleteServiceClick(sender, e);
			}
			else if (e.KeyCode == Keys.Return)
			{
				OnEditServiceClick(sender, e);
			}
		}

		private void OnServiceMenuOpening(object sender, CancelEventArgs e)
		{
			// Start, stop and restart follow the selected row: none for Mode 2 (Disabled), start
			// only for Stopped or Failed, stop and restart for Started, and none while Starting or
			// Stopping or without a selection. Add is always available; edit and delete need a
			// selected row.
			ServiceEntry entry = GetSelectedService();
			if (entry != null)
			{
				if (entry.Service.Mode == 2)
				{
					tsmiStartService.Enabled = false;
					tsmiStopService.Enabled = false;
					tsmiRestartService.Enabled = false;
				}
				else if (entry.State == iQf.Stopped || entry.State == iQf.Failed)
				{
					tsmiStartService.Enabled = true;
					tsmiStopService.Enabled = false;
					tsmiRestartService.Enabled = false;
				}
				else if (entry.State == iQf.Started)
				{
					tsmiStartService.Enabled = false;
					tsmiStopService.Enabled = true;
					tsmiRestartService.Enabled = true;
				}
				else
				{
					tsmiStartService.Enabled = false;
					tsmiStopService.Enabled = false;
					tsmiRestartService.Enabled = false;
				}
			}
			else
			{
				tsmiStartService.Enabled = false;
				tsmiStopService.Enabled = false;
				tsmiRestartService.Enabled = false;
			}
			if (lvServices.SelectedItems.Count > 0)
			{
				tsmiAddService.Enabled = true;
				tsmiEditService.Enabled = true;
				tsmiDeleteService.Enabled = true;
			}
			else
			{
				tsmiAddService.Enabled = true;
				tsmiEditService.Enabled = false;
				tsmiDeleteService.Enabled = false;
			}
		}

		private void OnRestartServiceMenuClick(object sender, EventArgs e)
		{
			ServiceEntry entry = GetSelectedService();
			// The state is checked again at click time, since it may have changed after the menu
			// opened.
			if (entry != null && entry.State == iQf.Started)
			{
				RestartServices(entry.Service.Name, true);
			}
		}

		private void OnStartServiceMenuClick(object sender, EventArgs e)
		{
			ServiceEntry entry = GetSelectedService();
			if (entry != null && (entry.State == iQf.Stopped || entry.State == iQf.Failed))
			{
				StartServices(entry.Service.Name);
			}
		}

		private void OnStopServiceMenuClick(object sender, EventArgs e)
		{
			ServiceEntry entry = GetSelectedService();
			if (entry != null && entry.State == iQf.Started)
			{
				StopServices(entry.Service.Name, false);
			}
		}

		/// <summary>
		/// Opens the service dialog on a default entry and hands it ValidateNewServiceName, which
		/// expects the candidate name as sender. On OK, the new row is selected, port conflicts are
		/// recomputed, and the edit is only marked, not saved.
		/// </summary>
		private void OnAddServiceClick(object sender, EventArgs e)
		{
			iQk dialog = new iQk();
			if (restrictedEdit)
			{
				dialog.V = 0;
			}
			ServerEntry defaultService = CreateDefaultService();
			dialog.R(defaultService);
			if (dialog.x(ValidateNewServiceName) == DialogResult.OK)
			{
				ServerEntry service = dialog.UV();
				ListViewItem listViewItem = CreateServiceItem(service);
				lvServices.Items.Add(listViewItem);
				listViewItem.Selected = true;
				MarkPortConflicts();
				OnSettingsChanged(sender, e);
				lvServices.Refresh();
				UpdateToolbarButtons();
			}
		}

		private void OnRefreshServicesClick(object sender, EventArgs e)
		{
			RefreshServiceStates();
		}

		/// <summary>
		/// Applies the dialog result only when it differs from the current entry by Equals. The new
		/// ServerEntry replaces the one inside the row's ServiceEntry, so State and the row itself
		/// stay the same.
		/// </summary>
		private void OnEditServiceClick(object sender, EventArgs e)
		{
			ServiceEntry entry = GetSelectedService();
			if (entry == null)
			{
				return;
			}
			ServerEntry current = entry.Service;
			iQk dialog = new iQk();
			if (restrictedEdit)
			{
				dialog.V = 0;
			}
			dialog.R(current);
			if (dialog.J(ValidateEditedServiceName) == DialogResult.OK)
			{
				string oldName = entry.Service.Name;
				ServerEntry service = dialog.UV();
				if (!entry.Service.Equals(service))
				{
					entry.Service = service;
					MarkPortConflicts();
					OnSettingsChanged(sender, e);
					// A running service switched to Disabled (Mode 2) is stopped under its old
					// name, which is the name the controller knows it by.
					if (entry.State == iQf.Started && entry.Service.Mode == 2)
					{
						List<string> names = new List<string>
						{
							oldName
						};
						BeginStop(names, false);
					}
					// Records the rename so that a pending restart starts the service under its
					// new name; see ApplyRenames.
					if (!string.Equals(oldName, entry.Service.Name))
					{
						renamedServices[oldName] = entry.Service.Name;
					}
					lvServices.Refresh();
					UpdateToolbarButtons();
				}
			}
		}

		private void OnDeleteServiceClick(object sender, EventArgs e)
		{
			ServiceEntry entry = GetSelectedService();
			// entry is captured before the row is removed, so its name is still available below.
			if (entry != null && ShowMessage(this, ResourceMessages.Format("Delete the service '{0}'.\r\nAre you sure?", entry.Service.Name), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, DialogResult.Yes))
			{
				RemoveSelectedItem(lvServices);
				MarkPortConflicts();
				OnSettingsChanged(sender, e);
				lvServices.Refresh();
				UpdateToolbarButtons();
				// A null target tells ApplyRenames to drop the name from the next restart list.
				renamedServices[entry.Service.Name] = null;
			}
		}

		private void OnStartServiceClick(object sender, EventArgs e)
		{
			ServiceEntry entry = GetSelectedService();
			if (entry != null)
			{
				StartServices(entry.Service.Name);
			}
		}

		private void OnStopServiceClick(object sender, EventArgs e)
		{
			ServiceEntry entry = GetSelectedService();
			if (entry != null)
			{
				StopServices(entry.Service.Name, false);
			}
		}

		private void OnUserSelectionChanged(object sender, EventArgs e)
		{
			UpdateUserButtons();
		}

		private void OnUserDoubleClick(object sender, EventArgs e)
		{
			OnEditUserClick(sender, e);
		}

		private void OnUserKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				OnDeleteUserClick(sender, e);
			}
			else if (e.KeyCode == Keys.Return)
			{
				OnEditUserClick(sender, e);
			}
		}

		private void OnUserMenuOpening(object sender, CancelEventArgs e)
		{
			UpdateUserMenu();
		}

		/// <summary>
		/// The dialog starts from an enabled user with an empty name and password, and one Limit 0
		/// rule per service. On OK, the dialog's rules are stored in the matching services' Rules
		/// under the new user name before the row is added.
		/// </summary>
		private void OnAddUserClick(object sender, EventArgs e)
		{
			iQX dialog = new iQX();
			UserEntry defaultUser = CreateDefaultUser();
			RuleEntry[] permissions = GetAllServicePermissions();
			dialog.SetCaptions(defaultUser, permissions);
			if (dialog.Add(ValidateNewUserName) == DialogResult.OK)
			{
				UserEntry user = dialog.GetUser();
				SetUserPermissions(user.Name, dialog.GetPermissions());
				ListViewItem listViewItem = CreateUserItem(user);
				lvUsers.Items.Add(listViewItem);
				// Selects the first row only when nothing is selected, so a selection the user
				// already made is kept.
				if (lvUsers.Items.Count > 0 && lvUsers.SelectedItems.Count == 0)
				{
					lvUsers.Items[0].Selected = true;
				}
				OnSettingsChanged(sender, e);
			}
		}

		private void OnEditUserClick(object sender, EventArgs e)
		{
			if (lvUsers.SelectedItems.Count <= 0)
			{
				return;
			}
			ListViewItem listViewItem = lvUsers.SelectedItems[0];
			UserEntry user = (UserEntry)listViewItem.Tag;
			// Builds one fresh rule per service and copies into it the Limit of the user's
			// existing rule, so the dialog shows the current levels. The built rules have a null
			// Pattern, so the Filter (service name) match decides: services A and B with an
			// existing rule for A at Limit 2 give A=2 and B=0.
			RuleEntry[] allPermissions = GetAllServicePermissions();
			RuleEntry[] userPermissions = GetUserPermissions(user.Name);
			foreach (RuleEntry permission in allPermissions)
			{
				foreach (RuleEntry granted in userPermissions)
				{
					if (string.Equals(permission.Pattern, granted.Pattern, StringComparison.CurrentCultureIgnoreCase) || string.Equals(permission.Filter, granted.Filter, StringComparison.CurrentCultureIgnoreCase))
					{
						permission.Limit = granted.Limit;
					}
				}
			}
			iQX dialog = new iQX();
			dialog.SetCaptions(user, allPermissions);
			if (dialog.Edit(ValidateEditedUserName) == DialogResult.OK)
			{
				// The dialog's user replaces the row's Tag. Permissions under the old name are
				// dropped, then rewritten under the possibly new name.
				UserEntry editedUser = (UserEntry)(listViewItem.Tag = dialog.GetUser());
				RemoveUserPermissions(user.Name);
				SetUserPermissions(editedUser.Name, dialog.GetPermissions());
				OnSettingsChanged(sender, e);
			}
			// Refreshes even after Cancel, so column 1 is repainted.
			lvUsers.Refresh();
		}

		private void OnDeleteUserClick(object sender, EventArgs e)
		{
			if (lvUsers.SelectedItems.Count > 0)
			{
				UserEntry user = (UserEntry)lvUsers.SelectedItems[0].Tag;
				if (MessageBox.Show(this, ResourceMessages.Format("Delete the user '{0}'.\r\nAre you sure?", user.Name), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
				{
					// Removes the row and then the user's rules from every service, matched by
					// Pattern alone.
					RemoveSelectedItem(lvUsers);
					RemoveUserPermissions(user.Name);
					OnSettingsChanged(sender, e);
				}
			}
		}

		/// <summary>
		/// The dialog passes the candidate name as sender. The comparison is case-insensitive in
		/// the current culture, so "Db" is rejected when "db" exists; setting Cancel signals the
		/// clash.
		/// </summary>
		private void ValidateNewServiceName(object sender, CancelEventArgs e)
		{
			string name = (string)sender;
			foreach (ListViewItem item in lvServices.Items)
			{
				ServerEntry service = ((ServiceEntry)item.Tag).Service;
				if (string.Equals(name, service.Name, StringComparison.CurrentCultureIgnoreCase))
				{
					e.Cancel = true;
					break;
				}
			}
		}

		/// <summary>
		/// Skips the row being edited, so keeping the same name passes; with no selection, every
		/// name is accepted.
		/// </summary>
		private void ValidateEditedServiceName(object sender, CancelEventArgs e)
		{
			string name = (string)sender;
			if (lvServices.SelectedItems.Count <= 0)
			{
				return;
			}
			ListViewItem selectedItem = lvServices.SelectedItems[0];
			foreach (ListViewItem item in lvServices.Items)
			{
				if (!object.ReferenceEquals(item, selectedItem))
				{
					ServerEntry service = ((ServiceEntry)item.Tag).Service;
					if (string.Equals(name, service.Name, StringComparison.CurrentCultureIgnoreCase))
					{
						e.Cancel = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Same rule as ValidateNewServiceName, applied to user names.
		/// </summary>
		private void ValidateNewUserName(object sender, CancelEventArgs e)
		{
			string name = (string)sender;
			foreach (ListViewItem item in lvUsers.Items)
			{
				UserEntry user = (UserEntry)item.Tag;
				if (string.Equals(name, user.Name, StringComparison.CurrentCultureIgnoreCase))
				{
					e.Cancel = true;
					break;
				}
			}
		}

		/// <summary>
		/// Same rule as ValidateEditedServiceName, applied to user names.
		/// </summary>
		private void ValidateEditedUserName(object sender, CancelEventArgs e)
		{
			string name = (string)sender;
			if (lvUsers.SelectedItems.Count <= 0)
			{
				return;
			}
			ListViewItem selectedItem = lvUsers.SelectedItems[0];
			foreach (ListViewItem item in lvUsers.Items)
			{
				if (!object.ReferenceEquals(item, selectedItem))
				{
					UserEntry user = (UserEntry)item.Tag;
					if (string.Equals(name, user.Name, StringComparison.CurrentCultureIgnoreCase))
					{
						e.Cancel = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// The dialog is seeded with the current key object from Tag. OK with a null result clears
		/// the key; Cancel changes nothing and does not mark an edit.
		/// </summary>
		private void OnSelectPrivateKeyClick(object sender, EventArgs e)
		{
			iQO dialog = new iQO((LNS)tbPrivateKey.Tag, 2);
			dialog.S();
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				LNS certificate = dialog.J();
				if (certificate == null)
				{
					tbPrivateKey.Text = "";
					tbPrivateKey.Tag = null;
				}
				else
				{
					tbPrivateKey.Text = DescribeCertificate(certificate);
					tbPrivateKey.Tag = certificate;
				}
				OnSettingsChanged(sender, e);
			}
		}

		/// <summary>
		/// Same flow as OnSelectPrivateKeyClick, for the certificate that ValidateBeforeRun
		/// requires when any service uses TDS.
		/// </summary>
		private void OnSelectCertificateClick(object sender, EventArgs e)
		{
			iQO dialog = new iQO((LNS)tbCertificate.Tag, 2);
			dialog.S();
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				LNS certificate = dialog.J();
				if (certificate == null)
				{
					tbCertificate.Text = "";
					tbCertificate.Tag = null;
				}
				else
				{
					tbCertificate.Text = DescribeCertificate(certificate);
					tbCertificate.Tag = certificate;
				}
				OnSettingsChanged(sender, e);
			}
		}

		/// <summary>
		/// Reads the SSH fields on the UI thread, disables the button and queues TestSshConnection
		/// with BeginInvoke. BeginInvoke posts to this same UI thread, so the loop below pumps
		/// messages with Application.DoEvents until the queued call has run; TestSshConnection
		/// re-enables the button in its finally block.
		/// </summary>
		private void OnTestSshClick(object sender, EventArgs e)
		{
			string host = tbSshHost.Text;
			int port = (int)nudSshPort.Value;
			string user = tbSshUser.Text;
			string password = tbSshPassword.Text;
			int authMethod = 0;
			if (cbAuthMethod.SelectedItem != null)
			{
				authMethod = ((AuthMethod)cbAuthMethod.SelectedItem).Value;
			}
			else
			{
				authMethod = AuthMethod.Password.Value;
			}
			btTestSsh.Enabled = false;
			// The six values travel as one object[]; it is wrapped again because BeginInvoke's
			// argument array supplies the single object parameter of the Action.
			IAsyncResult asyncResult = BeginInvoke(new Action<object>(TestSshConnection), new object[] { new object[] { host, port, user, password, authMethod, (LNS)tbPrivateKey.Tag } });
			while (!asyncResult.IsCompleted)
			{
				Application.DoEvents();
			}
		}

		private void OnAdditional1Changed(object sender, EventArgs e)
		{
			OnSettingsChanged(sender, e);
		}

		private void OnAdditional2Changed(object sender, EventArgs e)
		{
			OnSettingsChanged(sender, e);
		}

		/// <summary>
		/// While busy, all three are disabled. Otherwise Start needs a Mode 0 service that is not
		/// Started, and Restart and Stop need at least one Started service.
		/// </summary>
		private void UpdateToolbarButtons()
		{
			if (busy)
			{
				btStart.Enabled = false;
				btRestart.Enabled = false;
				btStop.Enabled = false;
				return;
			}
			bool running = AnyServiceRunning();
			btStart.Enabled = CanStart();
			btRestart.Enabled = running;
			btStop.Enabled = running;
		}

		/// <summary>
		/// Same rules as UpdateToolbarButtons, applied to the tray menu each time it opens.
		/// </summary>
		private void UpdateNotifyMenu()
		{
			if (busy)
			{
				otsmiStart.Enabled = false;
				otsmiRestart.Enabled = false;
				otsmiStop.Enabled = false;
				return;
			}
			bool running = AnyServiceRunning();
			otsmiStart.Enabled = CanStart();
			otsmiRestart.Enabled = running;
			otsmiStop.Enabled = running;
		}

		private void UpdateAllControls()
		{
			UpdateSaveButton();
			UpdateToolbarButtons();
			UpdateServiceButtons();
			UpdateUserButtons();
			UpdateReconnectControls();
			UpdateAuthControls();
		}

		private void UpdateSaveButton()
		{
			if (settingsChanged)
			{
				btSave.Enabled = true;
			}
			else
			{
				btSave.Enabled = false;
			}
		}

		/// <summary>
		/// With a selection, Starting and Stopping rows leave the start and stop buttons as they
		/// were. GetSelectedService cannot return null inside this branch because the selection
		/// count was checked.
		/// </summary>
		private void UpdateServiceButtons()
		{
			if (lvServices.SelectedItems.Count > 0)
			{
				btEditService.Enabled = true;
				btDeleteService.Enabled = true;
				ServiceEntry entry = GetSelectedService();
				if (entry.Service.Mode == 2)
				{
					btStartService.Enabled = false;
					btStopService.Enabled = false;
				}
				else if (entry.State == iQf.Started)
				{
					btStartService.Enabled = false;
					btStopService.Enabled = true;
				}
				else if (entry.State == iQf.Stopped)
				{
					btStartService.Enabled = true;
					btStopService.Enabled = false;
				}
				else if (entry.State == iQf.Failed)
				{
					btStartService.Enabled = true;
					btStopService.Enabled = false;
				}
			}
			else
			{
				btEditService.Enabled = false;
				btDeleteService.Enabled = false;
				btStartService.Enabled = false;
				btStopService.Enabled = false;
			}
			// Repaints the rows so the state icons and colors match the entries.
			lvServices.Refresh();
		}

		private void UpdateUserButtons()
		{
			if (lvUsers.SelectedItems.Count > 0)
			{
				btEditUser.Enabled = true;
				btDeleteUser.Enabled = true;
			}
			else
			{
				btEditUser.Enabled = false;
				btDeleteUser.Enabled = false;
			}
		}

		private void UpdateUserMenu()
		{
			if (lvUsers.SelectedItems.Count > 0)
			{
				tsmiEditUser.Enabled = true;
				tsmiDeleteUser.Enabled = true;
			}
			else
			{
				tsmiEditUser.Enabled = false;
				tsmiDeleteUser.Enabled = false;
			}
		}

		private void UpdateReconnectControls()
		{
			if (cbAutoReconnect.Checked)
			{
				nudReconnectInterval.Enabled = true;
				nudReconnectAttempts.Enabled = true;
			}
			else
			{
				nudReconnectInterval.Enabled = false;
				nudReconnectAttempts.Enabled = false;
			}
		}

		/// <summary>
		/// Password (2) and Keyboard-Interactive (5) enable only the password; PublicKey (3)
		/// enables only the key; Multi-Factor (4) enables both. Any other code leaves the controls
		/// as they were.
		/// </summary>
		private void UpdateAuthControls()
		{
			int method = 0;
			if (cbAuthMethod.SelectedItem != null)
			{
				method = ((AuthMethod)cbAuthMethod.SelectedItem).Value;
			}
			else
			{
				method = AuthMethod.Password.Value;
			}
			if (method == AuthMethod.Password.Value || method == AuthMethod.KeyboardInteractive.Value)
			{
				tbSshPassword.Enabled = true;
				tbPrivateKey.Enabled = false;
				btSelectPrivateKey.Enabled = false;
			}
			else if (method == AuthMethod.PublicKey.Value)
			{
				tbSshPassword.Enabled = false;
				tbPrivateKey.Enabled = true;
				btSelectPrivateKey.Enabled = true;
			}
			else if (method == AuthMethod.MultiFactor.Value)
			{
				tbSshPassword.Enabled = true;
				tbPrivateKey.Enabled = true;
				btSelectPrivateKey.Enabled = true;
			}
		}

		/// <summary>
		/// Updates the first row whose name matches case-insensitively; an unknown name, such as
		/// one deleted since the operation started, is ignored. No repaint happens here; callers
		/// follow with UpdateServiceButtons.
		/// </summary>
		private void SetServiceState(string serviceName, iQf state)
		{
			ServiceEntry found = null;
			foreach (ListViewItem item in lvServices.Items)
			{
				ServiceEntry entry = (ServiceEntry)item.Tag;
				if (string.Equals(entry.Service.Name, serviceName, StringComparison.CurrentCultureIgnoreCase))
				{
					found = entry;
					break;
				}
			}
			if (found != null)
			{
				found.State = state;
			}
		}

		/// <summary>
		/// Sets each row to Started when ib.dk returns true for some name from the controller's
		/// Running() list and the row's name, otherwise to Stopped. In Windows-service mode, two
		/// more steps follow for each row: a Windows start type other than -1 that differs from
		/// Mode is copied into Mode and marks an edit, and the Windows service status overrides the
		/// state, with Running giving Started and any other status giving Stopped.
		/// </summary>
		private void RefreshServiceStates()
		{
			if (serviceController == null)
			{
				return;
			}
			List<string> runningServices = serviceController.Running();
			foreach (ListViewItem item in lvServices.Items)
			{
				ServiceEntry entry = (ServiceEntry)item.Tag;
				bool running = false;
				foreach (string name in runningServices)
				{
					if (ib.dk(name, entry.Service.Name))
					{
						running = true;
						break;
					}
				}
				if (running)
				{
					entry.State = iQf.Started;
				}
				else
				{
					entry.State = iQf.Stopped;
				}
				if (cbWindowsService.Checked)
				{
					int startType = ServiceOperations.GetWindowsServiceStartType(entry.Service.Name);
					if (startType != -1 && entry.Service.Mode != startType)
					{
						entry.Service.Mode = startType;
						OnSettingsChanged(this, EventArgs.Empty);
					}
					ServiceControllerStatus serviceStatus = ServiceOperations.GetServiceStatus(ServiceOperations.GetWindowsServiceName(entry.Service.Name));
					if (serviceStatus == ServiceControllerStatus.Running)
					{
						entry.State = iQf.Started;
					}
					else
					{
						entry.State = iQf.Stopped;
					}
				}
			}
			lvServices.Refresh();
		}

		/// <summary>
		/// True when some Mode 0 row is not Started, so starting all automatic services would have
		/// work to do; an empty list gives false.
		/// </summary>
		private bool CanStart()
		{
			foreach (ListViewItem item in lvServices.Items)
			{
				ServiceEntry entry = (ServiceEntry)item.Tag;
				if (entry.State != iQf.Started && entry.Service.Mode == 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when at least one row is Started; an empty list gives false.
		/// </summary>
		private bool AnyServiceRunning()
		{
			foreach (ListViewItem item in lvServices.Items)
			{
				ServiceEntry entry = (ServiceEntry)item.Tag;
				if (entry.State == iQf.Started)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Defaults for a new service: localhost, port 1433, protocol TDS, Mode 0 (Automatic),
		/// FirstFlag set, SecondFlag clear, empty mapping and rule lists, and a cleared proxy. Name
		/// is left unset for the dialog to fill.
		/// </summary>
		private ServerEntry CreateDefaultService()
		{
			ServerEntry result = new ServerEntry
			{
				Mappings = new diu<MappingEntry>(),
				Rules = new diu<RuleEntry>(),
				FirstFlag = true,
				SecondFlag = false,
				Host = "localhost",
				Port = 1433,
				Protocol = "TDS",
				Mode = 0,
				Proxy = new ProxySettings()
			};
			result.Proxy.Address = null;
			result.Proxy.Port = 0;
			result.Proxy.Mode = 0;
			return result;
		}

		private UserEntry CreateDefaultUser()
		{
			UserEntry result = new UserEntry
			{
				Name = "",
				Password = "",
				Enabled = true
			};
			return result;
		}

		/// <summary>
		/// Returns new rule objects, one per service row in list order, with Filter set to the
		/// service name, a null Pattern and Limit 0; callers may change them freely, as
		/// OnEditUserClick does.
		/// </summary>
		private RuleEntry[] GetAllServicePermissions()
		{
			List<RuleEntry> list = new List<RuleEntry>();
			foreach (ListViewItem item in lvServices.Items)
			{
				ServerEntry service = ((ServiceEntry)item.Tag).Service;
				list.Add(new RuleEntry
				{
					Filter = service.Name,
					Pattern = null,
					Limit = 0
				});
			}
			return list.ToArray();
		}

		/// <summary>
		/// Returns the rule objects stored in the services themselves, so changing them changes the
		/// configuration. A rule is included when its Filter equals its own service's name and its
		/// Pattern equals userName, both compared case-insensitively.
		/// </summary>
		private RuleEntry[] GetUserPermissions(string userName)
		{
			List<RuleEntry> list = new List<RuleEntry>();
			foreach (ListViewItem item in lvServices.Items)
			{
				ServerEntry service = ((ServiceEntry)item.Tag).Service;
				using (dmv<RuleEntry> permissions = service.Rules.x())
				{
					while (permissions.MoveNext())
					{
						RuleEntry permission = permissions.Current;
						if (string.Equals(service.Name, permission.Filter, StringComparison.CurrentCultureIgnoreCase) && string.Equals(permission.Pattern, userName, StringComparison.CurrentCultureIgnoreCase))
						{
							list.Add(permission);
						}
					}
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Clears the user's existing rules first, then adds each given rule to every service whose
		/// name equals the rule's Filter. A rule whose Pattern is not userName is dropped, so
		/// callers must pass rules that already carry the user's name.
		/// </summary>
		private void SetUserPermissions(string userName, RuleEntry[] permissions)
		{
			RemoveUserPermissions(userName);
			foreach (ListViewItem item in lvServices.Items)
			{
				ServerEntry service = ((ServiceEntry)item.Tag).Service;
				foreach (RuleEntry permission in permissions)
				{
					if (string.Equals(service.Name, permission.Filter, StringComparison.CurrentCultureIgnoreCase) && string.Equals(permission.Pattern, userName, StringComparison.CurrentCultureIgnoreCase))
					{
						service.Rules.Add(permission);
					}
				}
			}
		}

		/// <summary>
		/// Collects the matches first and removes them afterwards, so the rule list is not changed
		/// while it is being enumerated. Matching is by Pattern alone, across all services.
		/// </summary>
		private void RemoveUserPermissions(string userName)
		{
			foreach (ListViewItem item in lvServices.Items)
			{
				ServerEntry service = ((ServiceEntry)item.Tag).Service;
				List<RuleEntry> list = new List<RuleEntry>();
				using (dmv<RuleEntry> permissions = service.Rules.x())
				{
					while (permissions.MoveNext())
					{
						RuleEntry permission = permissions.Current;
						if (string.Equals(permission.Pattern, userName, StringComparison.CurrentCultureIgnoreCase))
						{
							list.Add(permission);
						}
					}
				}
				foreach (RuleEntry permission in list)
				{
					service.Rules.Remove(permission);
				}
			}
		}

		/// <summary>
		/// Reverses what OnClosing does, brings the window forward and repaints its children.
		/// </summary>
		private void ShowMainWindow()
		{
			Show();
			ShowInTaskbar = true;
			WindowState = FormWindowState.Normal;
			Activate();
			BringToFront();
			Invalidate(invalidateChildren: true);
		}

		/// <summary>
		/// Reading Handle on the UI thread makes sure the window handle exists, since BeginInvoke
		/// throws when the handle has not been created. AppendLog is then queued, so the timer tick
		/// returns without waiting for it.
		/// </summary>
		private void AppendLogAsync(iHp[] entries)
		{
			if (!InvokeRequired)
			{
				IntPtr handle = Handle;
			}
			Action<iHp[]> method = AppendLog;
			BeginInvoke(method, new object[] { entries });
		}

		/// <summary>
		/// Keeps the log box at no more than 1000 lines, with the newest entries last and Error or
		/// Critical entries in red.
		/// </summary>
		private void AppendLog(iHp[] entries)
		{
			Monitor.Enter(syncRoot);
			try
			{
				if (entries.Length <= 0)
				{
					return;
				}
				// Holds up to the newest 1000 entries; unused slots stay null and stop the append
				// loop below.
				iHp[] array = new iHp[1000];
				if (entries.Length > 1000)
				{
					int offset = entries.Length - 1000;
					Array.Copy(entries, offset, array, 0, 1000);
				}
				else
				{
					Array.Copy(entries, 0, array, 0, entries.Length);
				}
				// More than 1000 new entries replace the whole box. Otherwise the oldest lines are
				// dropped so that old plus new lines fit: 950 lines in the box and 100 new entries
				// give an excess of 50, so the box keeps its last 900 lines and ends with 1000.
				if (entries.Length > 1000)
				{
					rtbLog.Clear();
				}
				else
				{
					int excess = entries.Length + rtbLog.Lines.Length - 1000;
					if (excess > 0)
					{
						string[] lines = new string[rtbLog.Lines.Length - excess];
						Array.Copy(rtbLog.Lines, excess, lines, 0, rtbLog.Lines.Length - excess);
						rtbLog.Lines = lines;
					}
				}
				iHp[] array2 = array;
				foreach (iHp entry in array2)
				{
					if (entry == null)
					{
						break;
					}
					string text = entry.H + Environment.NewLine;
					rtbLog.AppendText(text);
					if (entry.R == TraceEventType.Error || entry.R == TraceEventType.Critical)
					{
						// The line just appended is selected by its length, counted back from the
						// end of the text, and recolored; the selection start is clamped at 0.
						rtbLog.SelectionStart = ((rtbLog.Text.Length - text.Length >= 0) ? (rtbLog.Text.Length - text.Length) : 0);
						rtbLog.SelectionLength = text.Length;
						rtbLog.SelectionColor = Color.Red;
					}
				}
				// Putting the caret on the last character and scrolling to it keeps the newest
				// line in view.
				rtbLog.SelectionStart = ((rtbLog.TextLength - 1 > 0) ? (rtbLog.TextLength - 1) : 0);
				rtbLog.SelectionLength = 1;
				rtbLog.ScrollToCaret();
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		/// <summary>
		/// Names of the Mode 0 services, in configuration order.
		/// </summary>
		private List<string> GetAutomaticServices(BrokerConfiguration settings)
		{
			List<string> list = new List<string>();
			using (dmv<ServerEntry> services = settings.Servers.x())
			{
				while (services.MoveNext())
				{
					ServerEntry service = services.Current;
					if (service.Mode == 0)
					{
						list.Add(service.Name);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// With unsaved edits and a controller whose Has(null) is true, the request is turned into
		/// a restart. Otherwise unsaved edits are saved after confirmation; a failed save is only
		/// logged, and the start proceeds with what is stored.
		/// </summary>
		private void StartServices(string serviceName)
		{
			if (settingsChanged && serviceController.Has(null))
			{
				RestartServices(serviceName, true);
				return;
			}
			List<string> list = new List<string>();
			if (settingsChanged)
			{
				if (ShowMessage(this, ResourceMessages.Format("The settings will be saved before the start action. Do you want to continue?"), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, DialogResult.Cancel))
				{
					return;
				}
				if (SaveSettings())
				{
					reloadAfterSave = true;
				}
				else
				{
					iHT.H(ResourceMessages.Format("Saving settings failed."));
				}
			}
			// The service list comes from the configuration as read back, not from the rows, so a
			// null name starts the Mode 0 services that were saved.
			BrokerConfiguration settings = iQd.i().Read();
			iHT.b(iQd.i());
			if (string.IsNullOrEmpty(serviceName))
			{
				list.AddRange(GetAutomaticServices(settings));
			}
			else
			{
				list.Add(serviceName);
			}
			// ValidateBeforeRun can block the start; it shows its own message.
			if (ValidateBeforeRun())
			{
				BeginStart(list, false);
			}
		}

		/// <summary>
		/// With unsaved edits: confirm when asked, save, then stop every running service and
		/// afterwards start that same set plus serviceName. With A and B running and serviceName C,
		/// A and B are stopped and then A, B and C are started. Without edits, the named service,
		/// or all running ones, are stopped and then started again.
		/// </summary>
		private void RestartServices(string serviceName, bool confirm)
		{
			List<string> list = new List<string>();
			if (settingsChanged)
			{
				if (confirm && ShowMessage(this, ResourceMessages.Format("The settings will be saved before the restart action. Do you want to continue?"), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, DialogResult.Cancel))
				{
					return;
				}
				// If the save fails, list stays empty and restartList keeps its earlier contents.
				if (SaveSettings())
				{
					iQd.i().Read();
					iHT.b(iQd.i());
					reloadAfterSave = true;
					restartList.Clear();
					restartList.AddRange(serviceController.Running());
					if (!string.IsNullOrEmpty(serviceName))
					{
						restartList.Add(serviceName);
					}
					list.AddRange(serviceController.Running());
				}
				else
				{
					iHT.H(ResourceMessages.Format("Saving settings failed."));
				}
			}
			else
			{
				iQd.i().Read();
				iHT.b(iQd.i());
				if (string.IsNullOrEmpty(serviceName))
				{
					list.AddRange(serviceController.Running());
				}
				else
				{
					list.Add(serviceName);
				}
				restartList.Clear();
				restartList.AddRange(list);
			}
			if (ValidateBeforeRun())
			{
				BeginRestart(list);
			}
		}

		/// <summary>
		/// Same save-first flow as RestartServices, except the confirmation is always shown when
		/// there are unsaved edits. After a save, all running services are stopped, whatever
		/// serviceName is.
		/// </summary>
		private void StopServices(string serviceName, bool exitAfterStop)
		{
			List<string> list = new List<string>();
			if (settingsChanged)
			{
				if (ShowMessage(this, ResourceMessages.Format("The settings will be saved before the stop action. Do you want to continue?"), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, DialogResult.Cancel))
				{
					return;
				}
				if (SaveSettings())
				{
					iQd.i().Read();
					iHT.b(iQd.i());
					reloadAfterSave = true;
					list.AddRange(serviceController.Running());
				}
				else
				{
					iHT.H(ResourceMessages.Format("Saving settings failed."));
				}
			}
			else
			{
				iQd.i().Read();
				if (string.IsNullOrEmpty(serviceName))
				{
					list.AddRange(serviceController.Running());
				}
				else
				{
					list.Add(serviceName);
				}
			}
			// The exit path skips ValidateBeforeRun, so a missing fingerprint or certificate
			// cannot prevent exiting.
			if (exitAfterStop || ValidateBeforeRun())
			{
				BeginStop(list, exitAfterStop);
			}
		}

		/// <summary>
		/// When afterRestart is true, only the rows are marked Starting. When it is false,
		/// OnRestartStarting also runs ReloadSettings, so a plain start applies a pending reload
		/// and controller swap before the worker calls Start.
		/// </summary>
		private void BeginStart(IList<string> serviceNames, bool afterRestart)
		{
			if (afterRestart)
			{
				OnStarting(serviceNames);
			}
			else
			{
				OnRestartStarting(serviceNames);
			}
			new ServiceOperationRunner(serviceNames, this, OnStarted, OnStartFailed, serviceController).BeginStart();
		}

		/// <summary>
		/// Rows are marked Stopping before the worker starts; exitAfterStop chooses
		/// OnStoppedForExit, which disposes the form, over OnStopped.
		/// </summary>
		private void BeginStop(IList<string> serviceNames, bool exitAfterStop)
		{
			OnStopping(serviceNames);
			if (exitAfterStop)
			{
				new ServiceOperationRunner(serviceNames, this, OnStoppedForExit, OnStopFailed, serviceController).BeginStop();
			}
			else
			{
				new ServiceOperationRunner(serviceNames, this, OnStopped, OnStopFailed, serviceController).BeginStop();
			}
		}

		/// <summary>
		/// Stop phase of a restart: rows show Starting during it, and success leads to
		/// OnStoppedForRestart, which starts restartList. A failed stop ends in OnStopFailed, and
		/// nothing is started.
		/// </summary>
		private void BeginRestart(IList<string> serviceNames)
		{
			OnStarting(serviceNames);
			new ServiceOperationRunner(serviceNames, this, OnStoppedForRestart, OnStopFailed, serviceController).BeginStop();
		}

		private void OnRestartStarting(IList<string> serviceNames)
		{
			busy = true;
			SetServiceStates(serviceNames, iQf.Starting);
			ReloadSettings(iQd.i().Read());
			iHT.b(iQd.i());
		}

		private void OnStopping(IList<string> serviceNames)
		{
			busy = true;
			SetServiceStates(serviceNames, iQf.Stopping);
		}

		private void OnStarting(IList<string> serviceNames)
		{
			busy = true;
			SetServiceStates(serviceNames, iQf.Starting);
		}

		private void OnStarted(IList<string> serviceNames)
		{
			busy = false;
			SetServiceStates(serviceNames, iQf.Started);
		}

		/// <summary>
		/// Rows are set by what the controller still has, then settings are reloaded if a save
		/// requested it.
		/// </summary>
		private void OnStartFailed(IList<string> serviceNames)
		{
			busy = false;
			UpdateStatesAfterFailure(serviceNames, true);
			ReloadSettings(iQd.i().Read());
			iHT.b(iQd.i());
		}

		private void OnStopped(IList<string> serviceNames)
		{
			busy = false;
			SetServiceStates(serviceNames, iQf.Stopped);
			ReloadSettings(iQd.i().Read());
			iHT.b(iQd.i());
		}

		private void OnStopFailed(IList<string> serviceNames)
		{
			busy = false;
			UpdateStatesAfterFailure(serviceNames, false);
			ReloadSettings(iQd.i().Read());
			iHT.b(iQd.i());
		}

		/// <summary>
		/// The form is disposed without updating row states; the tray icon goes away with the
		/// components container.
		/// </summary>
		private void OnStoppedForExit(IList<string> serviceNames)
		{
			busy = false;
			ReloadSettings(iQd.i().Read());
			iHT.b(iQd.i());
			Dispose();
		}

		/// <summary>
		/// renamedServices is cleared only after it has been applied, so renames and deletes made
		/// before this restart are mapped exactly once.
		/// </summary>
		private void OnStoppedForRestart(IList<string> serviceNames)
		{
			busy = false;
			SetServiceStates(serviceNames, iQf.Stopped);
			ReloadSettings(iQd.i().Read());
			iHT.b(iQd.i());
			restartList = ApplyRenames(restartList, renamedServices);
			renamedServices.Clear();
			BeginStart(restartList, true);
		}

		/// <summary>
		/// Walks backwards so that RemoveAt does not shift entries still to be visited. The list is
		/// changed in place and returned: [A, B, C] with {B: null, C: D} becomes [A, D].
		/// </summary>
		private List<string> ApplyRenames(List<string> serviceNames, Dictionary<string, string> renames)
		{
			if (renames.Count > 0)
			{
				for (int index = serviceNames.Count - 1; index >= 0; index--)
				{
					string key = serviceNames[index];
					if (renames.ContainsKey(key))
					{
						string newName = renames[key];
						if (string.IsNullOrEmpty(newName))
						{
							serviceNames.RemoveAt(index);
						}
						else
						{
							serviceNames[index] = newName;
						}
					}
				}
			}
			return serviceNames;
		}

		/// <summary>
		/// A null list only refreshes the buttons.
		/// </summary>
		private void SetServiceStates(IList<string> serviceNames, iQf state)
		{
			if (serviceNames != null)
			{
				for (int index = 0; index < serviceNames.Count; index++)
				{
					ReportServiceState(serviceNames[index], state);
				}
			}
			UpdateToolbarButtons();
			UpdateServiceButtons();
		}

		/// <summary>
		/// After a failed start, a service the controller still has is reported Started and the
		/// rest Failed. After a failed stop, one it still has is reported Failed and the rest
		/// Stopped.
		/// </summary>
		private void UpdateStatesAfterFailure(IList<string> serviceNames, bool wasStarting)
		{
			if (serviceNames != null)
			{
				for (int index = 0; index < serviceNames.Count; index++)
				{
					string name = serviceNames[index];
					if (wasStarting)
					{
						if (serviceController.Has(name))
						{
							ReportServiceState(serviceNames[index], iQf.Started);
						}
						else
						{
							ReportServiceState(serviceNames[index], iQf.Failed);
						}
					}
					else if (serviceController.Has(name))
					{
						ReportServiceState(serviceNames[index], iQf.Failed);
					}
					else
					{
						ReportServiceState(serviceNames[index], iQf.Stopped);
					}
				}
			}
			UpdateToolbarButtons();
			UpdateServiceButtons();
		}

		/// <summary>
		/// Shows the message in the status bar and writes it to the trace listener, as an Error
		/// event for Failed so that AppendLog colors it red, then updates the row.
		/// </summary>
		private void ReportServiceState(string serviceName, iQf state)
		{
			string text = ResourceMessages.Format("Service {0} status: {1}.", serviceName, GetStateText(state));
			stLabelStatus.Text = text;
			if (state == iQf.Failed)
			{
				traceListener.TraceEvent(new TraceEventCache(), null, TraceEventType.Error, -1, text);
			}
			else
			{
				traceListener.Write(text);
			}
			SetServiceState(serviceName, state);
		}

		/// <summary>
		/// Swaps the controller kind when the mode check box has changed; the new controller is
		/// initialized only in the reloadAfterSave branch. After a save, the controls are rebuilt
		/// from the read configuration and the controller is initialized with it.
		/// </summary>
		private void ReloadSettings(BrokerConfiguration settings)
		{
			if (serviceModeChanged)
			{
				if (settings.General.Enabled)
				{
					serviceController = new WindowsServiceController();
				}
				else
				{
					serviceController = new InProcessServiceController();
				}
				serviceModeChanged = false;
			}
			if (reloadAfterSave)
			{
				reloadAfterSave = false;
				if (settings != null)
				{
					LoadSettings(settings);
				}
				serviceController.Initialize(settings, traceListener);
				UpdateSaveButton();
				MarkPortConflicts();
			}
		}

		/// <summary>
		/// Entry of the first selected row, or null without a selection; MultiSelect is off, so
		/// there is at most one.
		/// </summary>
		private ServiceEntry GetSelectedService()
		{
			ServiceEntry result;
			if (lvServices.SelectedItems.Count > 0)
			{
				result = (ServiceEntry)lvServices.SelectedItems[0].Tag;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// ports runs parallel to the rows by index. A port seen before flags both the current row
		/// and the first row that used it, and -1 is appended to keep the indexes aligned. With
		/// ports 1433, 1434 and 1433, the first and third rows get PortConflict 1 and the second
		/// gets 0.
		/// </summary>
		private void MarkPortConflicts()
		{
			List<int> ports = new List<int>();
			for (int index = 0; index < lvServices.Items.Count; index++)
			{
				ServiceEntry entry = (ServiceEntry)lvServices.Items[index].Tag;
				if (ports.Contains(entry.Service.Port))
				{
					entry.PortConflict = 1;
					ServiceEntry other = (ServiceEntry)lvServices.Items[ports.IndexOf(entry.Service.Port)].Tag;
					other.PortConflict = 1;
					ports.Add(-1);
				}
				else
				{
					ports.Add(entry.Service.Port);
					entry.PortConflict = 0;
				}
			}
		}

		/// <summary>
		/// Checks every configured service, not only the ones about to run: any SecondFlag service
		/// requires a fingerprint, and any service whose protocol ib.dk matches to "TDS" requires a
		/// certificate. Both problems are reported together in one message box.
		/// </summary>
		private bool ValidateBeforeRun()
		{
			bool invalid = false;
			string text = "";
			bool usesSsh = false;
			bool usesTds = false;
			for (int index = 0; index < lvServices.Items.Count; index++)
			{
				ServiceEntry entry = (ServiceEntry)lvServices.Items[index].Tag;
				if (entry.Service.SecondFlag)
				{
					usesSsh = true;
				}
				if (ib.dk(entry.Service.Protocol, "TDS"))
				{
					usesTds = true;
				}
			}
			if (usesSsh && string.IsNullOrEmpty(tbFingerprint.Text))
			{
				invalid = true;
				text += ResourceMessages.Format("The server fingerprint is empty. Please click \"Test SSH Connection\" button to update the server fingerprint first.");
			}
			if (usesTds && string.IsNullOrEmpty(tbCertificate.Text))
			{
				invalid = true;
				if (!string.IsNullOrEmpty(text))
				{
					text += "\r\n";
				}
				text += ResourceMessages.Format("The certificate is empty. Please select a certificate first in \"Other\" > \"Additional Settings\" first.");
			}
			if (invalid)
			{
				ShowMessage(this, text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, DialogResult.OK);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Writes the collected settings and returns true, or returns false without writing when
		/// nothing has changed.
		/// </summary>
		private bool SaveSettings()
		{
			if (settingsChanged)
			{
				BrokerConfiguration settings = CollectSettings();
				iQd.i().Write(settings);
				List<string> list = new List<string>();
				// In Windows-service mode, each service's Windows start type is brought in line
				// with its Mode, and its name is collected for the cleanup below.
				if (settings.General.Enabled)
				{
					using (dmv<ServerEntry> services = settings.Servers.x())
					{
						while (services.MoveNext())
						{
							ServerEntry service = services.Current;
							list.Add(service.Name);
							int startType = ServiceOperations.GetWindowsServiceStartType(service.Name);
							if (startType != -1 && startType != service.Mode)
							{
								ServiceOperations.SetWindowServiceStartType(service.Name, service.Mode);
							}
						}
					}
				}
				// On a write error, the first error's message is shown and settingsChanged stays
				// set, so the edits remain pending.
				int errorCount = iQd.i().ErrorCount();
				if (errorCount > 0)
				{
					Exception exception = iQd.i().GetErrorException(0);
					StringBuilder stringBuilder = new StringBuilder();
					stringBuilder.AppendLine(ResourceMessages.Format("Unable to save the settings."));
					if (exception != null && exception.Message != null)
					{
						stringBuilder.AppendLine(exception.Message);
					}
					ShowMessage(this, stringBuilder.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Hand, DialogResult.OK);
					return false;
				}
				settingsChanged = false;
				// Every broker Windows service whose name matches no configured service is stopped
				// and deleted. In in-process mode the name list is empty, so every broker Windows
				// service returned by GetBrokerWinServices is removed.
				IEnumerable<string> brokerWinServices = ServiceOperations.GetBrokerWinServices();
				foreach (string winService in brokerWinServices)
				{
					bool found = false;
					foreach (string name in list)
					{
						if (ib.dk(ServiceOperations.GetWindowsServiceName(name), winService))
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						ServiceOperations.StopAndDeleteWindowService(winService);
					}
				}
				UpdateSaveButton();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Unpacks the values in the order OnTestSshClick packed them; without a key object, zero
		/// and nulls go in the key positions. The returned fingerprint replaces the box text, and
		/// unless ib.dd holds for the new and old values, the change is marked as an edit so it
		/// gets saved. Any exception is shown as a failed test.
		/// </summary>
		private void TestSshConnection(object state)
		{
			object[] args = (object[])state;
			string host = (string)args[0];
			int port = (int)args[1];
			string user = (string)args[2];
			string password = (string)args[3];
			int authMethod = (int)args[4];
			LNS privateKey = (LNS)args[5];
			string oldFingerprint = tbFingerprint.Text;
			try
			{
				string fingerprint = "";
				fingerprint = ((privateKey != null) ? iQd.a(host, port, user, authMethod, password, privateKey.b(), privateKey.y(), privateKey.T(), privateKey.Ax(), oldFingerprint) : iQd.a(host, port, user, authMethod, password, 0, null, null, null, oldFingerprint));
				tbFingerprint.Text = fingerprint;
				if (!ib.dd(fingerprint, oldFingerprint))
				{
					OnSettingsChanged(tbFingerprint, EventArgs.Empty);
				}
				ShowMessage(this, ResourceMessages.Format("Successfully established an outgoing SSH connection."), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, DialogResult.OK);
			}
			catch (Exception ex)
			{
				ShowMessage(this, ResourceMessages.Format("Test failed. {0}.", ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Hand, DialogResult.OK);
			}
			finally
			{
				// Re-enabled after both success and failure.
				btTestSsh.Enabled = true;
			}
		}

		/// <summary>
		/// Expects "width,height", so "800,600" gives 800x600. A missing value, a different number
		/// of parts, unparsable numbers or any exception, including one from a null key, gives
		/// Size.Empty.
		/// </summary>
		private Size LoadFormSize()
		{
			Size empty = Size.Empty;
			RegistryKey registryKey = OpenRegistryKey(false);
			try
			{
				object value = registryKey.GetValue("Form.Size");
				if (value == null)
				{
					return empty;
				}
				string text = Convert.ToString(value);
				if (string.IsNullOrEmpty(text))
				{
					return empty;
				}
				string[] array = text.Split(',');
				if (array.Length != 2)
				{
					return empty;
				}
				if (int.TryParse(array[0], out var width) && int.TryParse(array[1], out var height))
				{
					return new Size(width, height);
				}
				return empty;
			}
			catch (Exception)
			{
				return empty;
			}
		}

		/// <summary>
		/// Stores the size as "width,height"; failures, including a null key, are ignored.
		/// </summary>
		private void SaveFormSize(Size size)
		{
			RegistryKey registryKey = OpenRegistryKey(true);
			try
			{
				registryKey.SetValue("Form.Size", size.Width + "," + size.Height);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Opens the subkey under HKEY_CURRENT_USER. For reading, a missing key gives null; for
		/// writing, the key is created. Any exception gives null, which callers handle inside their
		/// own try blocks.
		/// </summary>
		private RegistryKey OpenRegistryKey(bool writable)
		{
			RegistryKey registryKey = Registry.CurrentUser;
			try
			{
				RegistryKey result = registryKey.OpenSubKey(registryPath, writable);
				if (result == null && writable)
				{
					result = registryKey.CreateSubKey(registryPath);
				}
				return result;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Sets the lock object, the registry path and s before any instance exists.
		/// </summary>
		static iQN()
		{
			syncRoot = new object();
			registryPath = "SOFTWARE\\WOW6432Node\\EvdeFen\\EvdeFen SQL Broker";
			s = iHZ.C("PSS_RESTOREWINDOW|{0}", "8958CDD3-FFC1-4BDB-A623-090B280777BC");
		}
	}
}
