/*
 * Two dialogs create certificates and show their public keys. CreateCertificateForm collects
 * subject fields, serial number, validity, key size and signature algorithm. It requires Common
 * Name and Organization, and on Create passes the values to an LbW instance; the result is exposed
 * through Certificate once the dialog returns OK. PublicKeyForm takes an LNS certificate and
 * builds three text forms of its key in its constructor. It then swaps them into a read-only text
 * box as the format selection changes, and can save the shown text to a file. SeparatorLine paints
 * the labelled rule between the required and optional fields, and the structs at the end mirror
 * CryptoAPI certificate records field by field.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace syleto
{
	/// <summary>
	/// The three key strings are fixed at construction, so the selection handler only copies one of
	/// them into the text box and never recomputes anything.
	/// </summary>
	internal class PublicKeyForm : Form
	{
		private IContainer components = null;

		private TabControl tabControl;

		private TabPage publicKeyTab;

		private Button okButton;

		private TextBox publicKeyTextBox;

		private ComboBox formatComboBox;

		private Label formatLabel;

		private Button copyToFileButton;

		/// <summary>
		/// Each key string keeps this placeholder when the constructor gets a null certificate, so
		/// the dialog still opens and shows it for every format.
		/// </summary>
		private string openSshKey = "(The certificate is not specified)";

		private string ssh2Key = "(The certificate is not specified)";

		private string x509Key = "(The certificate is not specified)";

		protected override void Dispose(bool disposing)
		{
			bool skip = !disposing || components == null;
			if (!skip)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			okButton = new Button();
			copyToFileButton = new Button();
			tabControl = new TabControl();
			publicKeyTab = new TabPage();
			publicKeyTextBox = new TextBox();
			formatComboBox = new ComboBox();
			formatLabel = new Label();
			tabControl.SuspendLayout();
			publicKeyTab.SuspendLayout();
			SuspendLayout();
			okButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			okButton.DialogResult = DialogResult.Cancel;
			okButton.Location = new Point(504, 311);
			okButton.Name = "okButton";
			okButton.Size = new Size(75, 23);
			okButton.TabIndex = 4;
			okButton.Text = "OK";
			okButton.UseVisualStyleBackColor = true;
			copyToFileButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			copyToFileButton.Location = new Point(372, 243);
			copyToFileButton.Name = "copyToFileButton";
			copyToFileButton.Size = new Size(181, 23);
			copyToFileButton.TabIndex = 5;
			copyToFileButton.Text = "Copy to File. . .";
			copyToFileButton.UseVisualStyleBackColor = true;
			tabControl.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			tabControl.Controls.Add(publicKeyTab);
			tabControl.Location = new Point(7, 7);
			tabControl.Name = "tabControl";
			tabControl.SelectedIndex = 0;
			tabControl.Size = new Size(572, 298);
			tabControl.TabIndex = 6;
			publicKeyTab.Controls.Add(publicKeyTextBox);
			publicKeyTab.Controls.Add(formatComboBox);
			publicKeyTab.Controls.Add(formatLabel);
			publicKeyTab.Controls.Add(copyToFileButton);
			publicKeyTab.Location = new Point(4, 22);
			publicKeyTab.Name = "publicKeyTab";
			publicKeyTab.Padding = new Padding(3);
			publicKeyTab.Size = new Size(564, 272);
			publicKeyTab.TabIndex = 0;
			publicKeyTab.Text = "Public Key";
			publicKeyTab.UseVisualStyleBackColor = true;
			publicKeyTextBox.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
			publicKeyTextBox.Location = new Point(12, 36);
			publicKeyTextBox.Multiline = true;
			publicKeyTextBox.Name = "publicKeyTextBox";
			publicKeyTextBox.ReadOnly = true;
			publicKeyTextBox.ScrollBars = ScrollBars.Vertical;
			publicKeyTextBox.Size = new Size(541, 201);
			publicKeyTextBox.TabIndex = 8;
			formatComboBox.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			formatComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			formatComboBox.FormattingEnabled = true;
			formatComboBox.Items.AddRange(new object[]
			{
				"OpenSSH Public Key",
				"SSH2 Public Key",
				"X.509 Public Key"
			});
			formatComboBox.Location = new Point(372, 9);
			formatComboBox.Name = "formatComboBox";
			formatComboBox.Size = new Size(181, 21);
			formatComboBox.TabIndex = 7;
			formatLabel.AutoSize = true;
			formatLabel.Location = new Point(9, 12);
			formatLabel.Name = "formatLabel";
			formatLabel.Size = new Size(95, 13);
			formatLabel.TabIndex = 6;
			formatLabel.Text = "Public Key Format:";
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = okButton;
			ClientSize = new Size(584, 341);
			Controls.Add(tabControl);
			Controls.Add(okButton);
			MaximizeBox = false;
			MinimizeBox = false;
			MinimumSize = new Size(480, 380);
			Name = "PublicKeyForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Public Key";
			tabControl.ResumeLayout(false);
			publicKeyTab.ResumeLayout(false);
			publicKeyTab.PerformLayout();
			ResumeLayout(false);
		}

		internal PublicKeyForm(LNS certificate)
		{
			InitializeComponent();
			bool flag = certificate != null;
			if (flag)
			{
				x509Key = Encoding.ASCII.GetString(certificate.u());
				// The blob begins with the same algorithm name written into openSshKey's prefix,
				// so both text forms name one key type; the values after it go in the order the oo
				// calls list them, and reordering those calls changes the encoded bytes.
				LyH keyBlob = new LyH();
				flag = (certificate.Am() == 1);
				if (flag)
				{
					openSshKey = "ssh-rsa ";
					keyBlob.oB("ssh-rsa");
					LbT rsaKey = (LbT)certificate.sW();
					keyBlob.oo(rsaKey.sj().i());
					keyBlob.oo(rsaKey.DZ().i());
				}
				else
				{
					flag = (certificate.Am() == 2);
					if (flag)
					{
						openSshKey = "ssh-dss ";
						keyBlob.oB("ssh-dss");
						LWf dsaKey = (LWf)certificate.sW();
						keyBlob.oo(dsaKey.sU().sc().i());
						keyBlob.oo(dsaKey.sU().sX().i());
						keyBlob.oo(dsaKey.sU().sF().i());
						keyBlob.oo(dsaKey.sG().i());
					}
				}
				// ssh2Key and openSshKey are both built from this blob's bytes, so they differ
				// only in how dHG wraps them.
				ssh2Key = dHG.z(dHG.O(keyBlob.C(), "SSH2 PUBLIC KEY", 4, 72, ""));
				// The encoded blob follows the "ssh-rsa " or "ssh-dss " prefix with every CR-LF
				// pair removed, so the OpenSSH form stays on one line.
				openSshKey += dHG.z(dHG.E(keyBlob.C())).Replace("\r\n", "");
			}
			// The handler writes whatever the text box shows at that moment, so the file holds the
			// currently selected format; only the suggested name and filter (pubcert.cer or
			// pubkey.pub) follow the selection.
			copyToFileButton.Click += delegate(object sender, EventArgs args)
			{
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				// WriteAllText replaces an existing file without asking, so the prompt here is the
				// only confirmation before an overwrite.
				saveFileDialog.OverwritePrompt = true;
				string text = "";
				bool flag2 = formatComboBox.Text.Equals("X.509 Public Key", StringComparison.InvariantCultureIgnoreCase);
				if (flag2)
				{
					saveFileDialog.FileName = "pubcert.cer";
					text = "Base64 Encoded X.509 (*.cer)|*.cer";
				}
				else
				{
					saveFileDialog.FileName = "pubkey.pub";
					text = "Public Key Files (*.pub)|*.pub";
				}
				saveFileDialog.Filter = text + "|All Files (*.*)|*.*";
				flag2 = (saveFileDialog.ShowDialog(this) == DialogResult.OK);
				if (flag2)
				{
					File.WriteAllText(saveFileDialog.FileName, publicKeyTextBox.Text);
					MessageBox.Show(this, "The public key was saved successfully.", "Public Key");
				}
			};
			// SelectedIndexChanged: Mono's drop-down list raises no TextChanged
			formatComboBox.SelectedIndexChanged += delegate(object sender, EventArgs args)
			{
				bool flag2 = formatComboBox.Text.Equals("OpenSSH Public Key", StringComparison.InvariantCultureIgnoreCase);
				if (flag2)
				{
					publicKeyTextBox.Text = openSshKey;
				}
				else
				{
					flag2 = formatComboBox.Text.Equals("SSH2 Public Key", StringComparison.InvariantCultureIgnoreCase);
					if (flag2)
					{
						publicKeyTextBox.Text = ssh2Key;
					}
					else
					{
						flag2 = formatComboBox.Text.Equals("X.509 Public Key", StringComparison.InvariantCultureIgnoreCase);
						if (flag2)
						{
							publicKeyTextBox.Text = x509Key;
						}
					}
				}
			};
			// On a DropDownList, setting Text selects the matching item, which raises
			// SelectedIndexChanged and fills the text box; this must come after the handler is
			// attached or the box starts empty.
			formatComboBox.Text = "OpenSSH Public Key";
		}
	}

	/// <summary>
	/// Certificate stores through the base class's tJ and reads back through tQ, so this class
	/// keeps no field of its own; the index goes straight to the iQT constructor.
	/// </summary>
	internal sealed class CertificateItem : iQT
	{
		public CertificateItem(LNS certificate, int index) : base(index)
		{
			Certificate = certificate;
		}

		public LNS Certificate
		{
			get
			{
				LNS certificate = tQ();
				return certificate;
			}
			set
			{
				tJ(value);
			}
		}
	}

	internal class CreateCertificateForm : Form
	{
		/// <summary>
		/// The static constructor fills this before any instance exists. The items are strings, and
		/// CreateCertificate compares the selection to "2048" by object equality, so the entries
		/// must stay strings.
		/// </summary>
		private static string[] KeySizes;

		private static string[] SignatureAlgorithms;

		private TextBox emailTextBox;

		private Label emailLabel;

		private Label countryLabel;

		private TextBox stateTextBox;

		private Label stateLabel;

		private TextBox localityTextBox;

		private Label localityLabel;

		private TextBox orgUnitTextBox;

		private Label orgUnitLabel;

		private NumericUpDown validityNumericUpDown;

		private NumericUpDown serialNumberNumericUpDown;

		private TextBox countryTextBox;

		private ToolTip toolTip;

		private ToolTip secondaryToolTip;

		private SeparatorLine optionalSeparator;

		/// <summary>
		/// This stays null until a Create click succeeds, so callers should read Certificate only
		/// after ShowDialog returns OK.
		/// </summary>
		private LNS certificate;

		private Label commonNameLabel;

		private TextBox commonNameTextBox;

		private Label organizationLabel;

		private TextBox organizationTextBox;

		private Label serialNumberLabel;

		private Label validityLabel;

		private Label keySizeLabel;

		private Label signatureAlgorithmLabel;

		private Button createButton;

		private Button cancelButton;

		private ComboBox keySizeComboBox;

		private ComboBox signatureAlgorithmComboBox;

		private IContainer components = null;

		public CreateCertificateForm()
		{
			InitializeComponent();
			InitializeValues();
		}

		/// <summary>
		/// Attaching here and detaching in OnClosed keeps exactly one Click subscription while the
		/// dialog is up, so a form shown more than once runs OnCreateClick once per click.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			AttachEvents();
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			DetachEvents();
		}

		internal LNS Certificate
		{
			get
			{
				LNS result = certificate;
				return result;
			}
		}

		private void InitializeValues()
		{
			// Random.Next excludes its upper bound, giving 1 to 2147483646, inside the up-down's
			// 1..2147483647 range; a Value outside that range would throw. The later cast back to
			// int also cannot overflow.
			serialNumberNumericUpDown.Value = new decimal(new Random().Next(1, 2147483647));
			validityNumericUpDown.Value = new decimal(5);
			keySizeComboBox.Items.Clear();
			keySizeComboBox.Items.AddRange(KeySizes);
			// SelectedItem only takes effect for a value present in Items, so Clear and AddRange
			// must run first.
			keySizeComboBox.SelectedItem = "2048";
			signatureAlgorithmComboBox.Items.Clear();
			signatureAlgorithmComboBox.Items.AddRange(SignatureAlgorithms);
			signatureAlgorithmComboBox.SelectedItem = "SHA256";
			// MaxLength 2 limits only typing, so the current region's two letter code is assigned
			// directly as the default.
			countryTextBox.Text = RegionInfo.CurrentRegion.TwoLetterISORegionName;
		}

		/// <summary>
		/// An LbW is set up through its string settings and calls, then the certificate is read
		/// back from u(). Validity years become days at 365 each, so 5 gives 1825 with no leap days
		/// added. The subject string and serial are passed together between the two
		/// UsePlatformSecurityAPI settings.
		/// </summary>
		private LNS CreateCertificate()
		{
			LbW lbW = new LbW(null, new object());
			lbW.d("UsePlatformSecurityAPI=false");
			lbW.i(new LNS());
			lbW.V(1);
			lbW.u().R("1.3.6.1.5.5.7.3.1, 1.3.6.1.5.5.7.3.2");
			lbW.u().g("Digital Signatures, Key Encryption");
			lbW.R((int)validityNumericUpDown.Value * 365);
			// The CSP setting is sent only for the 2048 choice and always before KeySize; 512 and
			// 1024 skip it.
			bool flag = object.Equals(keySizeComboBox.SelectedItem, "2048");
			if (flag)
			{
				lbW.d("CSP=\"Microsoft Strong Cryptographic Provider\"");
			}
			lbW.d("KeySize=" + keySizeComboBox.SelectedItem);
			lbW.d("CertSignatureAlgorithm=" + signatureAlgorithmComboBox.SelectedItem);
			lbW.b((string)signatureAlgorithmComboBox.SelectedItem);
			// Fields go in a fixed order and blanks are skipped. For example, Common Name "host",
			// Organization "Org" and Country "US", with the rest empty, give "CN=host,O=Org,C=US".
			StringBuilder stringBuilder = new StringBuilder();
			AppendField(stringBuilder, "CN", commonNameTextBox.Text);
			AppendField(stringBuilder, "O", organizationTextBox.Text);
			AppendField(stringBuilder, "OU", orgUnitTextBox.Text);
			AppendField(stringBuilder, "L", localityTextBox.Text);
			AppendField(stringBuilder, "S", stateTextBox.Text);
			AppendField(stringBuilder, "C", countryTextBox.Text);
			AppendField(stringBuilder, "E", emailTextBox.Text);
			lbW.d(stringBuilder.ToString(), (int)serialNumberNumericUpDown.Value);
			lbW.d("UsePlatformSecurityAPI=true");
			LNS result = lbW.u();
			return result;
		}

		/// <summary>
		/// Setting DialogResult to None keeps the modal dialog open after a failed check or an
		/// exception, so the user can correct the input. certificate is assigned before OK, so the
		/// caller finds it once the dialog closes.
		/// </summary>
		private void OnCreateClick(object sender, EventArgs e)
		{
			bool flag = !ValidateInput();
			if (flag)
			{
				DialogResult = DialogResult.None;
			}
			else
			{
				try
				{
					certificate = CreateCertificate();
					// set here, not on the button: under Mono a button's DialogResult closes the
					// dialog before its Click handler can keep it open
					DialogResult = DialogResult.OK;
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, "Creating Certification is failed. Message: " + ex.Message, "Create Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					DialogResult = DialogResult.None;
				}
			}
		}

		/// <summary>
		/// Only Common Name and Organization are required, and IsNullOrEmpty lets a value made only
		/// of spaces pass.
		/// </summary>
		private bool ValidateInput()
		{
			bool result;
			bool flag = string.IsNullOrEmpty(commonNameTextBox.Text) || string.IsNullOrEmpty(organizationTextBox.Text);
			if (flag)
			{
				MessageBox.Show(this, "The Common Name and Organization are required.", "Create Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		private void AttachEvents()
		{
			createButton.Click += OnCreateClick;
		}

		private void DetachEvents()
		{
			createButton.Click -= OnCreateClick;
		}

		/// <summary>
		/// A comma is written only when the builder already holds text, so the first non-empty
		/// field has no leading separator and empty values add nothing.
		/// </summary>
		private void AppendField(StringBuilder builder, string name, string value)
		{
			bool flag = !string.IsNullOrEmpty(value);
			if (flag)
			{
				flag = (builder.Length != 0);
				if (flag)
				{
					builder.Append(",");
				}
				builder.Append(name).Append("=").Append(value);
			}
		}

		protected override void Dispose(bool disposing)
		{
			bool flag = !disposing || components == null;
			if (!flag)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			commonNameLabel = new Label();
			commonNameTextBox = new TextBox();
			this.organizationLabel = new Label();
			organizationTextBox = new TextBox();
			serialNumberLabel = new Label();
			validityLabel = new Label();
			keySizeLabel = new Label();
			this.signatureAlgorithmLabel = new Label();
			this.createButton = new Button();
			cancelButton = new Button();
			keySizeComboBox = new ComboBox();
			signatureAlgorithmComboBox = new ComboBox();
			emailTextBox = new TextBox();
			emailLabel = new Label();
			countryTextBox = new TextBox();
			countryLabel = new Label();
			stateTextBox = new TextBox();
			this.stateLabel = new Label();
			localityTextBox = new TextBox();
			localityLabel = new Label();
			orgUnitTextBox = new TextBox();
			orgUnitLabel = new Label();
			optionalSeparator = new SeparatorLine();
			validityNumericUpDown = new NumericUpDown();
			serialNumberNumericUpDown = new NumericUpDown();
			toolTip = new ToolTip(components);
			secondaryToolTip = new ToolTip(components);
			((System.ComponentModel.ISupportInitialize)validityNumericUpDown).BeginInit();
			((System.ComponentModel.ISupportInitialize)serialNumberNumericUpDown).BeginInit();
			SuspendLayout();
			commonNameLabel.AutoSize = true;
			commonNameLabel.Location = new Point(12, 15);
			commonNameLabel.Name = "commonNameLabel";
			commonNameLabel.Size = new Size(82, 13);
			commonNameLabel.TabIndex = 0;
			commonNameLabel.Text = "Common Name:";
			commonNameTextBox.Location = new Point(153, 12);
			commonNameTextBox.Name = "commonNameTextBox";
			commonNameTextBox.Size = new Size(188, 20);
			commonNameTextBox.TabIndex = 1;
			toolTip.SetToolTip(commonNameTextBox, "The fully qualified hostname of the server or the full name of the person administrating the certificate. If you are using a hostname, this can be the domain name or it may contain wildcards (e.g., 'www.example.com', 'example.com', '*.example.com').");
			organizationLabel.AutoSize = true;
			organizationLabel.Location = new Point(12, 41);
			organizationLabel.Name = "organizationLabel";
			organizationLabel.Size = new Size(69, 13);
			organizationLabel.TabIndex = 0;
			organizationLabel.Text = "Organization:";
			organizationTextBox.Location = new Point(153, 38);
			organizationTextBox.Name = "organizationTextBox";
			organizationTextBox.Size = new Size(188, 20);
			organizationTextBox.TabIndex = 2;
			toolTip.SetToolTip(organizationTextBox, "The legal name of your organization.");
			serialNumberLabel.AutoSize = true;
			serialNumberLabel.Location = new Point(12, 66);
			serialNumberLabel.Name = "serialNumberLabel";
			serialNumberLabel.Size = new Size(76, 13);
			serialNumberLabel.TabIndex = 0;
			serialNumberLabel.Text = "Serial Number:";
			validityLabel.AutoSize = true;
			validityLabel.Location = new Point(12, 92);
			validityLabel.Name = "validityLabel";
			validityLabel.Size = new Size(116, 13);
			validityLabel.TabIndex = 0;
			validityLabel.Text = "Validaty Period (Years):";
			keySizeLabel.AutoSize = true;
			keySizeLabel.Location = new Point(12, 119);
			keySizeLabel.Name = "keySizeLabel";
			keySizeLabel.Size = new Size(51, 13);
			keySizeLabel.TabIndex = 0;
			keySizeLabel.Text = "Key Size:";
			this.signatureAlgorithmLabel.AutoSize = true;
			this.signatureAlgorithmLabel.Location = new Point(12, 146);
			this.signatureAlgorithmLabel.Name = "signatureAlgorithmLabel";
			this.signatureAlgorithmLabel.Size = new Size(101, 13);
			this.signatureAlgorithmLabel.TabIndex = 0;
			this.signatureAlgorithmLabel.Text = "Signature Algorithm:";
			this.createButton.Location = new Point(185, 326);
			this.createButton.Name = "createButton";
			this.createButton.Size = new Size(75, 23);
			this.createButton.TabIndex = 12;
			this.createButton.Text = "&Create";
			this.createButton.UseVisualStyleBackColor = true;
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(266, 326);
			cancelButton.Name = "cancelButton";
			cancelButton.Size = new Size(75, 23);
			cancelButton.TabIndex = 13;
			cancelButton.Text = "&Cancel";
			cancelButton.UseVisualStyleBackColor = true;
			keySizeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			keySizeComboBox.FlatStyle = FlatStyle.System;
			keySizeComboBox.FormattingEnabled = true;
			keySizeComboBox.Location = new Point(153, 116);
			keySizeComboBox.Name = "keySizeComboBox";
			keySizeComboBox.Size = new Size(94, 21);
			keySizeComboBox.TabIndex = 5;
			signatureAlgorithmComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			signatureAlgorithmComboBox.FormattingEnabled = true;
			signatureAlgorithmComboBox.Location = new Point(153, 143);
			signatureAlgorithmComboBox.Name = "signatureAlgorithmComboBox";
			signatureAlgorithmComboBox.Size = new Size(94, 21);
			signatureAlgorithmComboBox.TabIndex = 6;
			emailTextBox.Location = new Point(153, 300);
			emailTextBox.Name = "emailTextBox";
			emailTextBox.Size = new Size(188, 20);
			emailTextBox.TabIndex = 11;
			toolTip.SetToolTip(emailTextBox, "The email address of the certificate administrator.");
			emailLabel.AutoSize = true;
			emailLabel.Location = new Point(12, 303);
			emailLabel.Name = "emailLabel";
			emailLabel.Size = new Size(35, 13);
			emailLabel.TabIndex = 12;
			emailLabel.Text = "Email:";
			countryTextBox.Location = new Point(153, 274);
			countryTextBox.MaxLength = 2;
			countryTextBox.Name = "countryTextBox";
			countryTextBox.Size = new Size(47, 20);
			countryTextBox.TabIndex = 10;
			toolTip.SetToolTip(countryTextBox, "The two letter ISO code for the country or region where the organization resides (US = United States, CA = Canada, etc.).");
			countryLabel.AutoSize = true;
			countryLabel.Location = new Point(12, 277);
			countryLabel.Name = "countryLabel";
			countryLabel.Size = new Size(97, 13);
			countryLabel.TabIndex = 13;
			countryLabel.Text = "Country Or Region:";
			stateTextBox.Location = new Point(153, 248);
			stateTextBox.Name = "stateTextBox";
			stateTextBox.Size = new Size(188, 20);
			stateTextBox.TabIndex = 9;
			toolTip.SetToolTip(stateTextBox, "The state or province where the organization resides.");
			this.stateLabel.AutoSize = true;
			this.stateLabel.Location = new Point(12, 251);
			this.stateLabel.Name = "stateLabel";
			this.stateLabel.Size = new Size(82, 13);
			this.stateLabel.TabIndex = 14;
			this.stateLabel.Text = "State/Province:";
			localityTextBox.Location = new Point(153, 222);
			localityTextBox.Name = "localityTextBox";
			localityTextBox.Size = new Size(188, 20);
			localityTextBox.TabIndex = 8;
			toolTip.SetToolTip(localityTextBox, "The city where the organization resides.");
			localityLabel.AutoSize = true;
			localityLabel.Location = new Point(12, 225);
			localityLabel.Name = "localityLabel";
			localityLabel.Size = new Size(72, 13);
			localityLabel.TabIndex = 15;
			localityLabel.Text = "Locality (City):";
			orgUnitTextBox.Location = new Point(153, 196);
			orgUnitTextBox.Name = "orgUnitTextBox";
			orgUnitTextBox.Size = new Size(188, 20);
			orgUnitTextBox.TabIndex = 7;
			toolTip.SetToolTip(orgUnitTextBox, "This can be used to identify a specific division in your orgnization. It is also used for DBA (Doing Business As) values.");
			orgUnitLabel.AutoSize = true;
			orgUnitLabel.Location = new Point(12, 199);
			orgUnitLabel.Name = "orgUnitLabel";
			orgUnitLabel.Size = new Size(99, 13);
			orgUnitLabel.TabIndex = 16;
			orgUnitLabel.Text = "Organizational Unit:";
			validityNumericUpDown.Location = new Point(153, 90);
			NumericUpDown numericUpDown = validityNumericUpDown;
			int[] array = new int[4];
			array[0] = 1;
			numericUpDown.Minimum = new decimal(array);
			validityNumericUpDown.Name = "validityNumericUpDown";
			validityNumericUpDown.Size = new Size(94, 20);
			validityNumericUpDown.TabIndex = 4;
			toolTip.SetToolTip(validityNumericUpDown, "The validity period for the certificate being generated.");
			NumericUpDown numericUpDown2 = validityNumericUpDown;
			array = new int[4];
			array[0] = 5;
			numericUpDown2.Value = new decimal(array);
			serialNumberNumericUpDown.Hexadecimal = true;
			serialNumberNumericUpDown.Location = new Point(153, 64);
			NumericUpDown numericUpDown3 = serialNumberNumericUpDown;
			array = new int[4];
			array[0] = 2147483647;
			numericUpDown3.Maximum = new decimal(array);
			NumericUpDown numericUpDown4 = serialNumberNumericUpDown;
			array = new int[4];
			array[0] = 1;
			numericUpDown4.Minimum = new decimal(array);
			serialNumberNumericUpDown.Name = "serialNumberNumericUpDown";
			serialNumberNumericUpDown.Size = new Size(94, 20);
			serialNumberNumericUpDown.TabIndex = 3;
			toolTip.SetToolTip(serialNumberNumericUpDown, "A Serial Number for the certificate that is used in conjunction with subject and/or issuer to identify the certificate. If regenerating the certificate, this should be a unique value.");
			NumericUpDown numericUpDown5 = serialNumberNumericUpDown;
			array = new int[4];
			array[0] = 5;
			numericUpDown5.Value = new decimal(array);
			toolTip.AutoPopDelay = 5000;
			toolTip.InitialDelay = 50;
			toolTip.ReshowDelay = 100;
			optionalSeparator.Location = new Point(12, 170);
			optionalSeparator.Name = "optionalSeparator";
			optionalSeparator.Size = new Size(329, 20);
			optionalSeparator.TabIndex = 15;
			optionalSeparator.Text = "Optional";
			optionalSeparator.TextStart = 6;
			AcceptButton = this.createButton;
			CancelButton = cancelButton;
			ClientSize = new Size(353, 358);
			Controls.Add(emailTextBox);
			Controls.Add(optionalSeparator);
			Controls.Add(emailLabel);
			Controls.Add(serialNumberNumericUpDown);
			Controls.Add(countryTextBox);
			Controls.Add(countryLabel);
			Controls.Add(validityNumericUpDown);
			Controls.Add(stateTextBox);
			Controls.Add(this.signatureAlgorithmComboBox);
			Controls.Add(this.stateLabel);
			Controls.Add(keySizeComboBox);
			Controls.Add(localityTextBox);
			Controls.Add(localityLabel);
			Controls.Add(cancelButton);
			Controls.Add(this.createButton);
			Controls.Add(orgUnitTextBox);
			Controls.Add(this.signatureAlgorithmLabel);
			Controls.Add(orgUnitLabel);
			Controls.Add(keySizeLabel);
			Controls.Add(validityLabel);
			Controls.Add(serialNumberLabel);
			Controls.Add(organizationTextBox);
			Controls.Add(this.organizationLabel);
			Controls.Add(commonNameTextBox);
			Controls.Add(commonNameLabel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Margin = new Padding(4);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "CreateCertificateForm";
			StartPosition = FormStartPosition.CenterParent;
			Text = "Create Certificate";
			((System.ComponentModel.ISupportInitialize)validityNumericUpDown).EndInit();
			((System.ComponentModel.ISupportInitialize)serialNumberNumericUpDown).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// This runs once before the first form is created, so InitializeValues always finds both
		/// lists filled.
		/// </summary>
		static CreateCertificateForm()
		{
			string[] array = new string[3];
			array[0] = "512";
			array[1] = "1024";
			array[2] = "2048";
			CreateCertificateForm.KeySizes = array;
			array = new string[2];
			array[0] = "SHA1";
			array[1] = "SHA256";
			CreateCertificateForm.SignatureAlgorithms = array;
		}
	}

	/// <summary>
	/// Draws Text at TextStart pixels from the left, centered vertically, with a rule on each side
	/// of it; setting TextStart repaints at once through Invalidate.
	/// </summary>
	internal class SeparatorLine : System.Windows.Forms.Control
	{
		private int textStart;

		[DisplayName("Text Start")]
		[Browsable(true)]
		[DefaultValue(10)]
		public int TextStart
		{
			get
			{
				int result = textStart;
				return result;
			}
			set
			{
				textStart = value;
				Invalidate();
			}
		}

		public SeparatorLine()
		{
			textStart = 10;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Color backColor = BackColor;
			// Halving each channel darkens the back color for the rule; a back color of
			// 240,240,240 gives 120,120,120.
			Color color = Color.FromArgb(backColor.R >> 1, backColor.G >> 1, backColor.B >> 1);
			Size size = TextRenderer.MeasureText(Text, Font);
			// The gap's width comes from measuring Text, so the left rule ends at textStart and
			// the right rule starts at textStart plus that width; empty Text leaves a zero-width
			// gap.
			Rectangle bounds = new Rectangle(textStart, 0, size.Width, ClientSize.Height);
			TextRenderer.DrawText(e.Graphics, Text, Font, bounds, ForeColor, TextFormatFlags.VerticalCenter);
			using (Pen pen = new Pen(color, 1f))
			{
				e.Graphics.DrawLine(pen, Padding.Left, Size.Height / 2, bounds.Left, Size.Height / 2);
				e.Graphics.DrawLine(pen, bounds.Right, Size.Height / 2, ClientSize.Width - Padding.Right, Size.Height / 2);
			}
			// A white line one pixel below each dark line spans the same two stretches on either
			// side of the text.
			using (Pen pen2 = new Pen(Color.White))
			{
				e.Graphics.DrawLine(pen2, Padding.Left, Size.Height / 2 + 1, bounds.Left, Size.Height / 2 + 1);
				e.Graphics.DrawLine(pen2, bounds.Right, Size.Height / 2 + 1, ClientSize.Width - Padding.Right, Size.Height / 2 + 1);
			}
		}
	}
}

namespace EvdeFen.SQLBroker
{
    /// <summary>
    /// Represents a command started by the SQLBroker
    /// </summary>
    public interface IStartCommand
    {
        /// <summary>
        /// This is the method that is called on startup.
        /// </summary>
        void Execute();
    }
}

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct BLOBHEADER
	{
		internal byte bType;
		internal byte bVersion;
		internal short reserved;
		internal int aiKeyAlg;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CERT_CHAIN_POLICY_STATUS
	{
		public int cbSize;
		public uint dwError;
		public uint lChainIndex;
		public uint lElementIndex;
		public unsafe void* pvExtraPolicyStatus;
	}

	/// <summary>
	/// Fields follow the CryptoAPI CERT_CONTEXT layout in order and type, and pCertInfo points to a
	/// CERT_INFO laid out below; reordering fields would misread the pointed-to memory.
	/// </summary>
	internal struct CERT_CONTEXT
	{
		public int dwCertEncodingType;
		public unsafe byte* pbCertEncoded;
		public uint cbCertEncoded;
		public unsafe CERT_INFO* pCertInfo;
		public unsafe void* hCertStore;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CERT_EXTENSION
	{
		public unsafe byte* pszObjId;
		public bool fCritical;
		public CRYPT_BLOB Value;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CERT_INFO
	{
		public uint dwVersion;
		public CRYPT_BLOB SerialNumber;
		public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;
		public CRYPT_BLOB Issuer;
		public MYFILETIME NotBefore;
		public MYFILETIME NotAfter;
		public CRYPT_BLOB Subject;
		public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
		public CRYPT_BIT_BLOB IssuerUniqueId;
		public CRYPT_BIT_BLOB SubjectUniqueId;
		public uint cExtension;
		public unsafe CERT_EXTENSION* rgExtension;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CERT_PUBLIC_KEY_INFO
	{
		public CRYPT_ALGORITHM_IDENTIFIER Algorithm;
		public CRYPT_BIT_BLOB PublicKey;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CERT_REQUEST_INFO
	{
		public int dwVersion;
		public CRYPT_BLOB Subject;
		public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
		public int cAttribute;
		public unsafe void* rgAttribute;
	}

	internal struct CERT_TRUST_STATUS
	{
		public int dwErrorStatus;
		public int dwInfoStatus;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CRYPT_ALGORITHM_IDENTIFIER
	{
		public unsafe byte* pszObjId;
		public CRYPT_BLOB Parameters;
	}

	/// <summary>
	/// As in CryptoAPI, cUnusedBits counts the unused bits in the last byte of the cbData bytes at
	/// pbData.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CRYPT_BIT_BLOB
	{
		public int cbData;
		public unsafe byte* pbData;
		public int cUnusedBits;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct CRYPT_BLOB
	{
		public int cbData;
		public IntPtr pbData;
	}
}
