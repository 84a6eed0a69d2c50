/*
 * Runs a modal dialog for adding or editing one service entry: a name, an ODBC data source, a
 * startup type, a protocol of TDS or MySQL with its port and two flags, and account values held in
 * an iHO control. R fills the lists and loads an existing ServerEntry. x or J shows the dialog
 * with a name validator. After OK, UV reads a fresh ServerEntry back from the controls. Handlers
 * are attached only in OnLoad, so values set before the dialog shows do not trigger them, and the
 * lists are filled only when R runs. Switching protocol swaps in a remembered per-protocol port
 * and locks the first flag on for TDS.
 */
namespace syleto
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    internal class iQk : Form
    {
        System.Windows.Forms.GroupBox generalGroupBox;
        System.Windows.Forms.Label serviceNameLabel;
        System.Windows.Forms.ComboBox dataSourceComboBox;
        System.Windows.Forms.CheckBox optionCheckBox;
        System.Windows.Forms.TextBox serviceNameTextBox;
        System.Windows.Forms.Label portLabel;
        System.Windows.Forms.NumericUpDown portNumericUpDown;
        System.Windows.Forms.Label dataSourceLabel;
        System.Windows.Forms.Label optionLabel;
        System.Windows.Forms.CheckBox secondOptionCheckBox;
        System.Windows.Forms.GroupBox accountGroupBox;
        System.Windows.Forms.Label secondOptionLabel;
        iHO accountControl;
        System.Windows.Forms.Button cancelButton;
        System.Windows.Forms.Button okButton;
        System.Windows.Forms.GroupBox startupGroupBox;
        System.Windows.Forms.ComboBox startupTypeComboBox;
        System.Windows.Forms.Label startupTypeLabel;
        System.Windows.Forms.RadioButton tdsRadioButton;
        System.Windows.Forms.RadioButton mySqlRadioButton;
        ServerEntry currentService;
        System.Windows.Forms.Button configureButton;
        /// <summary>
        /// Collects the name validators added by x and J. ValidateInput calls it with the typed
        /// name as sender and treats Cancel set to true as a duplicate name.
        /// </summary>
        CancelEventHandler serviceNameValidating;

        /// <summary>
        /// Supplies the localized properties of every control by key, and the form caption through
        /// the ServiceForm, AddNewService or EditService entries.
        /// </summary>
        ComponentResourceManager resources = new ComponentResourceManager(typeof(iQk));
        IContainer components = null;
        /// <summary>
        /// Last port used in MySQL mode, restored by UpdateProtocol when MySQL is picked. 0x0cea is
        /// 3306, the same as the port box's initial value.
        /// </summary>
        decimal mySqlPort = 0x0cea;
        /// <summary>
        /// Last port used in TDS mode. OnPortChanged keeps it current and UpdateProtocol restores
        /// it when TDS is picked.
        /// </summary>
        decimal tdsPort = 0x0599;
        /// <summary>
        /// The first flag's state from before TDS forced it on. It stays null until TDS is picked
        /// while the box is enabled, and is restored on switching back.
        /// </summary>
        bool? savedOptionChecked = null;

        public iQk()
        {
            this.InitializeComponent();
            // The default filter 2 keeps only drivers passing IsSupportedVendorDriver. Change V
            // before R, since LoadItems reads it.
            this.V = 2;
        }

        #region Properties

        /// <summary>
        /// Chooses which drivers GetAll lists: 0 lists all, 1 lists company-matched files, and 2
        /// lists company-matched files with major version 17 or more. Any other value lists none.
        /// </summary>
        public int V { get; set; }

        #endregion

        #region Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        protected override void OnLoad(System.EventArgs e)
        {
            // Handlers are attached here rather than in the constructor, so R can set control
            // values without running them. That is why R applies the TDS lock on the first flag by
            // hand.
            this.AttachEvents();
            base.OnLoad(e);
        }

        /// <summary>
        /// Each control takes its resource values by key first, and the explicit sizes and
        /// positions that follow override them. The OK button starts disabled until a name is
        /// typed.
        /// </summary>
        void InitializeComponent()
        {
            this.generalGroupBox = new System.Windows.Forms.GroupBox();
            this.mySqlRadioButton = new System.Windows.Forms.RadioButton();
            this.tdsRadioButton = new System.Windows.Forms.RadioButton();
            this.secondOptionCheckBox = new System.Windows.Forms.CheckBox();
            this.optionCheckBox = new System.Windows.Forms.CheckBox();
            this.secondOptionLabel = new System.Windows.Forms.Label();
            this.optionLabel = new System.Windows.Forms.Label();
            this.dataSourceLabel = new System.Windows.Forms.Label();
            this.portNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.portLabel = new System.Windows.Forms.Label();
            this.serviceNameTextBox = new System.Windows.Forms.TextBox();
            this.serviceNameLabel = new System.Windows.Forms.Label();
            this.dataSourceComboBox = new System.Windows.Forms.ComboBox();
            this.accountGroupBox = new System.Windows.Forms.GroupBox();
            this.accountControl = new iHO();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.startupGroupBox = new System.Windows.Forms.GroupBox();
            this.startupTypeComboBox = new System.Windows.Forms.ComboBox();
            this.startupTypeLabel = new System.Windows.Forms.Label();
            this.configureButton = new System.Windows.Forms.Button();
            this.generalGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.portNumericUpDown).BeginInit();
            this.accountGroupBox.SuspendLayout();
            this.startupGroupBox.SuspendLayout();
            this.SuspendLayout();
            //
            // generalGroupBox
            //
            this.resources.ApplyResources(this.generalGroupBox, "M");
            this.generalGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.generalGroupBox.Controls.Add(this.mySqlRadioButton);
            this.generalGroupBox.Controls.Add(this.tdsRadioButton);
            this.generalGroupBox.Controls.Add(this.secondOptionCheckBox);
            this.generalGroupBox.Controls.Add(this.optionCheckBox);
            this.generalGroupBox.Controls.Add(this.secondOptionLabel);
            this.generalGroupBox.Controls.Add(this.optionLabel);
            this.generalGroupBox.Controls.Add(this.dataSourceLabel);
            this.generalGroupBox.Controls.Add(this.portNumericUpDown);
            this.generalGroupBox.Controls.Add(this.portLabel);
            this.generalGroupBox.Controls.Add(this.serviceNameTextBox);
            this.generalGroupBox.Controls.Add(this.configureButton);
            this.generalGroupBox.Controls.Add(this.serviceNameLabel);
            this.generalGroupBox.Controls.Add(this.dataSourceComboBox);
            this.generalGroupBox.Location = new System.Drawing.Point(12, 12);
            this.generalGroupBox.Name = "M";
            this.generalGroupBox.Size = new System.Drawing.Size(420, 160);
            this.generalGroupBox.TabIndex = 0;
            this.generalGroupBox.TabStop = false;
            //
            // mySqlRadioButton
            //
            this.resources.ApplyResources(this.mySqlRadioButton, "d");
            this.mySqlRadioButton.AutoSize = true;
            this.mySqlRadioButton.Location = new System.Drawing.Point(235, 49);
            this.mySqlRadioButton.Name = "d";
            this.mySqlRadioButton.Size = new System.Drawing.Size(60, 17);
            this.mySqlRadioButton.TabIndex = 3;
            this.mySqlRadioButton.TabStop = true;
            this.mySqlRadioButton.UseVisualStyleBackColor = true;
            //
            // tdsRadioButton
            //
            this.resources.ApplyResources(this.tdsRadioButton, "g");
            this.tdsRadioButton.AutoSize = true;
            this.tdsRadioButton.Location = new System.Drawing.Point(127, 49);
            this.tdsRadioButton.Name = "g";
            this.tdsRadioButton.TabIndex = 2;
            this.tdsRadioButton.TabStop = true;
            this.tdsRadioButton.UseVisualStyleBackColor = true;
            this.resources.ApplyResources(this.tdsRadioButton, "g");
            //
            // secondOptionCheckBox
            //
            this.resources.ApplyResources(this.secondOptionCheckBox, "Q");
            this.secondOptionCheckBox.AutoSize = true;
            this.secondOptionCheckBox.Location = new System.Drawing.Point(127, 130);
            this.secondOptionCheckBox.Name = "Q";
            this.secondOptionCheckBox.Size = new System.Drawing.Size(15, 14);
            this.secondOptionCheckBox.TabIndex = 12;
            this.secondOptionCheckBox.UseVisualStyleBackColor = true;
            //
            // optionCheckBox
            //
            this.resources.ApplyResources(this.optionCheckBox, "r");
            this.optionCheckBox.AutoSize = true;
            this.optionCheckBox.Location = new System.Drawing.Point(390, 51);
            this.optionCheckBox.Name = "r";
            this.optionCheckBox.Size = new System.Drawing.Size(15, 14);
            this.optionCheckBox.TabIndex = 5;
            this.optionCheckBox.UseVisualStyleBackColor = true;
            //
            // secondOptionLabel
            //
            this.resources.ApplyResources(this.secondOptionLabel, "O");
            this.secondOptionLabel.AutoSize = true;
            this.secondOptionLabel.Location = new System.Drawing.Point(15, 130);
            this.secondOptionLabel.Name = "O";
            this.secondOptionLabel.Size = new System.Drawing.Size(105, 13);
            this.secondOptionLabel.TabIndex = 11;
            //
            // optionLabel
            //
            this.resources.ApplyResources(this.optionLabel, "F");
            this.optionLabel.AutoSize = true;
            this.optionLabel.Location = new System.Drawing.Point(329, 51);
            this.optionLabel.Name = "F";
            this.optionLabel.Size = new System.Drawing.Size(55, 13);
            this.optionLabel.TabIndex = 4;
            //
            // dataSourceLabel
            //
            this.resources.ApplyResources(this.dataSourceLabel, "u");
            this.dataSourceLabel.AutoSize = true;
            this.dataSourceLabel.Location = new System.Drawing.Point(15, 76);
            this.dataSourceLabel.Name = "u";
            this.dataSourceLabel.Size = new System.Drawing.Size(70, 13);
            this.dataSourceLabel.TabIndex = 6;
            //
            // portNumericUpDown
            //
            this.resources.ApplyResources(this.portNumericUpDown, "i");
            this.portNumericUpDown.Location = new System.Drawing.Point(126, 101);
            this.portNumericUpDown.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.portNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.portNumericUpDown.Name = "i";
            this.portNumericUpDown.Size = new System.Drawing.Size(54, 20);
            this.portNumericUpDown.TabIndex = 10;
            this.portNumericUpDown.Value = new decimal(new int[] { 3306, 0, 0, 0 });
            //
            // portLabel
            //
            this.resources.ApplyResources(this.portLabel, "p");
            this.portLabel.AutoSize = true;
            this.portLabel.Location = new System.Drawing.Point(15, 103);
            this.portLabel.Name = "p";
            this.portLabel.Size = new System.Drawing.Size(29, 13);
            this.portLabel.TabIndex = 9;
            //
            // serviceNameTextBox
            //
            this.resources.ApplyResources(this.serviceNameTextBox, "c");
            this.serviceNameTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.serviceNameTextBox.Location = new System.Drawing.Point(126, 22);
            this.serviceNameTextBox.MaxLength = 32;
            this.serviceNameTextBox.Name = "c";
            this.serviceNameTextBox.Size = new System.Drawing.Size(279, 20);
            this.serviceNameTextBox.TabIndex = 1;
            //
            // serviceNameLabel
            //
            this.resources.ApplyResources(this.serviceNameLabel, "j");
            this.serviceNameLabel.AutoSize = true;
            this.serviceNameLabel.Location = new System.Drawing.Point(15, 25);
            this.serviceNameLabel.Name = "j";
            this.serviceNameLabel.Size = new System.Drawing.Size(77, 13);
            this.serviceNameLabel.TabIndex = 0;
            //
            // dataSourceComboBox
            //
            this.resources.ApplyResources(this.dataSourceComboBox, "X");
            this.dataSourceComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.dataSourceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dataSourceComboBox.FormattingEnabled = true;
            this.dataSourceComboBox.Location = new System.Drawing.Point(126, 73);
            this.dataSourceComboBox.Name = "X";
            this.dataSourceComboBox.Size = new System.Drawing.Size(238, 21);
            this.dataSourceComboBox.TabIndex = 7;
            //
            // accountGroupBox
            //
            this.resources.ApplyResources(this.accountGroupBox, "E");
            this.accountGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.accountGroupBox.Controls.Add(this.accountControl);
            this.accountGroupBox.Location = new System.Drawing.Point(12, 244);
            this.accountGroupBox.Name = "E";
            this.accountGroupBox.Size = new System.Drawing.Size(420, 115);
            this.accountGroupBox.TabIndex = 2;
            this.accountGroupBox.TabStop = false;
            //
            // accountControl
            //
            this.resources.ApplyResources(this.accountControl, "Y");
            this.accountControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.accountControl.Location = new System.Drawing.Point(3, 16);
            this.accountControl.Margin = new System.Windows.Forms.Padding(0);
            this.accountControl.Name = "Y";
            this.accountControl.Size = new System.Drawing.Size(414, 96);
            this.accountControl.TabIndex = 0;
            //
            // cancelButton
            //
            this.resources.ApplyResources(this.cancelButton, "h");
            this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(357, 365);
            this.cancelButton.Name = "h";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.UseVisualStyleBackColor = true;
            //
            // okButton
            //
            this.resources.ApplyResources(this.okButton, "v");
            this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.okButton.Location = new System.Drawing.Point(276, 365);
            this.okButton.Name = "v";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Enabled = false;
            this.okButton.UseVisualStyleBackColor = true;
            //
            // startupGroupBox
            //
            this.resources.ApplyResources(this.startupGroupBox, "k");
            this.startupGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.startupGroupBox.Controls.Add(this.startupTypeComboBox);
            this.startupGroupBox.Controls.Add(this.startupTypeLabel);
            this.startupGroupBox.Location = new System.Drawing.Point(12, 178);
            this.startupGroupBox.Name = "k";
            this.startupGroupBox.Size = new System.Drawing.Size(420, 60);
            this.startupGroupBox.TabIndex = 1;
            this.startupGroupBox.TabStop = false;
            //
            // startupTypeComboBox
            //
            this.resources.ApplyResources(this.startupTypeComboBox, "T");
            this.startupTypeComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.startupTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.startupTypeComboBox.FormattingEnabled = true;
            this.startupTypeComboBox.Location = new System.Drawing.Point(126, 22);
            this.startupTypeComboBox.Name = "T";
            this.startupTypeComboBox.Size = new System.Drawing.Size(279, 21);
            this.startupTypeComboBox.TabIndex = 1;
            //
            // startupTypeLabel
            //
            this.resources.ApplyResources(this.startupTypeLabel, "B");
            this.startupTypeLabel.AutoSize = true;
            this.startupTypeLabel.Location = new System.Drawing.Point(15, 25);
            this.startupTypeLabel.Name = "B";
            this.startupTypeLabel.Size = new System.Drawing.Size(71, 13);
            this.startupTypeLabel.TabIndex = 0;
            //
            // configureButton
            //
            this.resources.ApplyResources(this.configureButton, "Z");
            this.configureButton.Location = new System.Drawing.Point(370, 72);
            this.configureButton.Name = "Z";
            this.configureButton.Size = new System.Drawing.Size(35, 23);
            this.configureButton.TabIndex = 8;
            this.configureButton.UseVisualStyleBackColor = true;
            //
            // iQk
            //
            this.resources.ApplyResources(this, "ServiceForm");
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(444, 397);
            this.Controls.Add(this.startupGroupBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.accountGroupBox);
            this.Controls.Add(this.generalGroupBox);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(460, 370);
            this.Name = "iQk";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.generalGroupBox.ResumeLayout(false);
            this.generalGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)this.portNumericUpDown).EndInit();
            this.accountGroupBox.ResumeLayout(false);
            this.startupGroupBox.ResumeLayout(false);
            this.startupGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the dialog modally with the AddNewService caption. The validator is added to
        /// serviceNameValidating and runs on every OK click.
        /// </summary>
        public System.Windows.Forms.DialogResult x(CancelEventHandler nameValidator)
        {
            this.resources.ApplyResources(this, "AddNewService");
            this.StartPosition = FormStartPosition.CenterParent;
            this.serviceNameValidating += nameValidator;
            System.Windows.Forms.DialogResult ret = this.ShowDialog();
            return ret;
        }

        /// <summary>
        /// Works like x but applies the EditService resource entries.
        /// </summary>
        public System.Windows.Forms.DialogResult J(CancelEventHandler nameValidator)
        {
            this.resources.ApplyResources(this, "EditService");
            this.StartPosition = FormStartPosition.CenterParent;
            this.serviceNameValidating += nameValidator;
            System.Windows.Forms.DialogResult ret = this.ShowDialog();
            return ret;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Loads a saved entry into the controls. It fills the lists through LoadItems first, so it
        /// must run once before the dialog shows.
        /// </summary>
        internal void R(ServerEntry service)
        {
            this.LoadItems();

            this.serviceNameTextBox.Text = service.Name;

            // Only the first mapping is shown. An item is selected when both its name and its
            // DriverType string match, ignoring case. DriverType carries ';DriverName=' only when
            // V is 0, so a mapping saved under one V may find no match under another, leaving the
            // box empty.
            if (service.Mappings.Count > 0)
            {
                MappingEntry source = service.Mappings[0];

                foreach (DataSourceItem item in this.dataSourceComboBox.Items)
                {
                    if (string.Equals(source.Name, item.Name, StringComparison.CurrentCultureIgnoreCase)
                        && string.Equals(source.Source, item.DriverType, StringComparison.CurrentCultureIgnoreCase))
                    {
                        this.dataSourceComboBox.SelectedItem = item;
                        break;
                    }
                }
            }

            // A Mode with no matching item leaves the startup box with no selection.
            foreach (StartupTypeItem startupType in this.startupTypeComboBox.Items)
            {
                if (startupType.Value == service.Mode)
                {
                    this.startupTypeComboBox.SelectedItem = startupType;
                    break;
                }
            }

            // Only the remembered port of the entry's own protocol is replaced; the other keeps
            // its current value.
            if (service.Protocol == "TDS")
            {
                this.tdsPort = service.Port;
            }
            else if (service.Protocol == "MySQL")
            {
                this.mySqlPort = service.Port;
            }

            // NumericUpDown throws for values outside 1 to 65535, so a stored port of 0 stops the
            // load here.
            this.portNumericUpDown.Value = service.Port;

            this.tdsRadioButton.Checked = service.Protocol == "TDS";
            // Any protocol other than TDS, including an empty one, shows as MySQL.
            this.mySqlRadioButton.Checked = service.Protocol != "TDS";
            this.optionCheckBox.Checked = service.FirstFlag;

            // Handlers are not attached yet, so the lock that UpdateProtocol would apply for TDS
            // is set directly here.
            if (this.tdsRadioButton.Checked)
            {
                this.optionCheckBox.Enabled = false;
            }

            this.secondOptionCheckBox.Checked = service.SecondFlag;

            this.accountControl.XR(service.Proxy.Enabled, service.Proxy.Address, service.Proxy.Port, service.Proxy.Mode);

            // The OK state is likewise set directly, from the name alone.
            this.okButton.Enabled = !string.IsNullOrEmpty(this.serviceNameTextBox.Text);

            this.UpdateConfigureButton();

            this.currentService = service;
        }

        /// <summary>
        /// Builds a new ServerEntry from the controls only. Rules always starts empty, and Mappings
        /// holds at most the one selected data source. With no startup type chosen, Mode keeps
        /// ServerEntry's default.
        /// </summary>
        internal ServerEntry UV()
        {
            ServerEntry service = new ServerEntry();
            service.Name = this.serviceNameTextBox.Text;
            service.Mappings = new diu<MappingEntry>();
            service.Rules = new diu<RuleEntry>();

            iQk.DataSourceItem item = this.dataSourceComboBox.SelectedItem as iQk.DataSourceItem;

            if (item != null)
            {
                MappingEntry source = new MappingEntry();
                source.Name = item.Name;
                source.Source = item.DriverType;
                source.Target = item.ConnectionString;
                service.Mappings.Add(source);
            }

            iQk.StartupTypeItem startupType = this.startupTypeComboBox.SelectedItem as iQk.StartupTypeItem;

            if (startupType != null)
            {
                service.Mode = startupType.Value;
            }

            // Anything other than TDS is saved as MySQL, so the radio buttons map to exactly two
            // strings.
            service.Protocol = this.tdsRadioButton.Checked ? "TDS" : "MySQL";
            service.FirstFlag = this.optionCheckBox.Checked;
            service.SecondFlag = this.secondOptionCheckBox.Checked;
            // Host is fixed, and Port and ListenPort both take the one port box value; a box
            // showing 5000 gives 5000 for both.
            service.Host = "localhost";
            service.Port = Convert.ToInt32(this.portNumericUpDown.Value);
            service.ListenPort = Convert.ToInt32(this.portNumericUpDown.Value);
            service.Proxy = new ProxySettings();
            service.Proxy.Enabled = this.accountControl.m();
            service.Proxy.Address = this.accountControl.y();
            service.Proxy.Port = this.accountControl.E();
            service.Proxy.Mode = this.accountControl.K();

            return service;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Highlights the bad field before the box opens (all text in a TextBox, or the
        /// NumericUpDown itself) and focuses it after the box closes. A null control only shows the
        /// message.
        /// </summary>
        static System.Windows.Forms.DialogResult ShowMessage(System.Windows.Forms.Control control, string caption, string text, System.Windows.Forms.MessageBoxButtons buttons, System.Windows.Forms.MessageBoxIcon icon)
        {
            System.Windows.Forms.DialogResult ret;

            if (control is System.Windows.Forms.TextBox)
            {
                ((System.Windows.Forms.TextBox)control).SelectAll();
            }
            else if (control is System.Windows.Forms.NumericUpDown)
            {
                ((System.Windows.Forms.NumericUpDown)control).Select();
            }

            ret = System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon);

            if (control != null)
            {
                control.Focus();
            }

            return ret;
        }

        #endregion

        #region Private Methods

        void AttachEvents()
        {
            this.serviceNameTextBox.TextChanged += this.OnServiceNameChanged;
            this.dataSourceComboBox.SelectedIndexChanged += this.OnDataSourceChanged;
            this.portNumericUpDown.ValueChanged += this.OnPortChanged;
            this.optionCheckBox.CheckedChanged += this.OnOptionChanged;
            this.secondOptionCheckBox.CheckedChanged += this.OnSecondOptionChanged;
            this.mySqlRadioButton.CheckedChanged += this.OnMySqlCheckedChanged;
            this.tdsRadioButton.CheckedChanged += this.OnTdsCheckedChanged;
            this.configureButton.Click += this.OnConfigureClick;
            // accountControl gets Xm and then UpdateOkButton through R, so its changes re-run the
            // OK check.
            this.accountControl.Xm();
            this.accountControl.R(new System.EventHandler(this.UpdateOkButton));
            this.okButton.Click += this.OnOkClick;
            this.cancelButton.Click += this.OnCancelClick;
        }

        /// <summary>
        /// Appends to the lists without clearing them, so each call adds another set. The startup
        /// items are the three shared StartupTypeItem instances that R matches by Value.
        /// </summary>
        void LoadItems()
        {
            foreach (iQk.DataSourceItem item in iQk.DataSourceItem.GetAll(this.V))
            {
                this.dataSourceComboBox.Items.Add(item);
            }

            this.startupTypeComboBox.Items.Add(iQk.StartupTypeItem.Automatic);
            this.startupTypeComboBox.Items.Add(iQk.StartupTypeItem.Manual);
            this.startupTypeComboBox.Items.Add(iQk.StartupTypeItem.Disabled);
            this.accountControl.Xd();
        }

        /// <summary>
        /// The dialog closes with OK only when ValidateInput passes. Otherwise it stays open with
        /// focus on the first bad field.
        /// </summary>
        void OnOkClick(object sender, System.EventArgs e)
        {
            if (this.ValidateInput())
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        void OnCancelClick(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        void OnServiceNameChanged(object sender, System.EventArgs e)
        {
            this.UpdateOkButton(sender, e);
        }

        void OnDataSourceChanged(object sender, System.EventArgs e)
        {
            this.UpdateOkButton(sender, e);
            this.UpdateConfigureButton();
        }

        /// <summary>
        /// Stores the new value in the checked protocol's port slot. When UpdateProtocol sets the
        /// box, this handler runs too and writes back the value just read.
        /// </summary>
        void OnPortChanged(object sender, System.EventArgs e)
        {
            this.UpdateOkButton(sender, e);

            if (this.mySqlRadioButton.Checked)
            {
                this.mySqlPort = this.portNumericUpDown.Value;
            }
            else if (this.tdsRadioButton.Checked)
            {
                this.tdsPort = this.portNumericUpDown.Value;
            }
        }

        void OnOptionChanged(object sender, System.EventArgs e)
        {
            this.UpdateOkButton(sender, e);
        }

        void OnSecondOptionChanged(object sender, System.EventArgs e)
        {
            this.UpdateOkButton(sender, e);
        }

        void OnMySqlCheckedChanged(object sender, System.EventArgs e)
        {
            this.UpdateOkButton(sender, e);
            this.UpdateProtocol();
        }

        /// <summary>
        /// When the choice changes, both radio handlers run, one for the button being cleared and
        /// one for the button being set. UpdateProtocol reads the current Checked states each time.
        /// </summary>
        void OnTdsCheckedChanged(object sender, System.EventArgs e)
        {
            this.UpdateOkButton(sender, e);
            this.UpdateProtocol();
        }

        /// <summary>
        /// Exceptions from Configure, including the ones it rethrows, appear in an error box with
        /// the dialog's caption, and the dialog stays open.
        /// </summary>
        void OnConfigureClick(object sender, System.EventArgs e)
        {
            iQk.DataSourceItem item = this.dataSourceComboBox.SelectedItem as iQk.DataSourceItem;

            if (item != null)
            {
                try
                {
                    item.Configure();
                }
                catch (System.Exception ex)
                {
                    ShowMessage(null, this.Text, ex.Message, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// OK depends only on a non-empty name; the data source and uniqueness checks wait for
        /// ValidateInput.
        /// </summary>
        void UpdateOkButton(object sender, System.EventArgs e)
        {
            this.okButton.Enabled = !string.IsNullOrEmpty(this.serviceNameTextBox.Text);
        }

        /// <summary>
        /// Example: with the flag unchecked under MySQL, picking TDS saves false, forces the flag
        /// checked and disabled, and shows tdsPort. Picking MySQL again re-enables the flag,
        /// restores unchecked and shows mySqlPort. The Enabled check stops a second TDS pass from
        /// saving the forced true.
        /// </summary>
        void UpdateProtocol()
        {
            if (this.tdsRadioButton.Checked)
            {
                if (this.optionCheckBox.Enabled)
                {
                    this.savedOptionChecked = this.optionCheckBox.Checked;
                }

                this.optionCheckBox.Checked = true;
                this.optionCheckBox.Enabled = false;
                this.portNumericUpDown.Value = this.tdsPort;
            }
            else
            {
                this.optionCheckBox.Enabled = true;

                if (this.savedOptionChecked.HasValue)
                {
                    this.optionCheckBox.Checked = this.savedOptionChecked.Value;
                }

                this.portNumericUpDown.Value = this.mySqlPort;
            }
        }

        void UpdateConfigureButton()
        {
            // Configure is possible only while a DataSourceItem is selected.
            this.configureButton.Enabled = this.dataSourceComboBox.SelectedItem is iQk.DataSourceItem;
        }

        /// <summary>
        /// Checks run in this order: name present, name unique, data source chosen. Every failure
        /// adds a '* ' line, but focus goes to the first failing control. For example, an empty
        /// name with no data source gives two lines and focuses the name box. The validator also
        /// runs for an empty name.
        /// </summary>
        bool ValidateInput()
        {
            System.Text.StringBuilder errors = new System.Text.StringBuilder();
            System.Windows.Forms.Control control = null;

            if (string.IsNullOrEmpty(this.serviceNameTextBox.Text))
            {
                errors.Append("* ").AppendLine(ResourceMessages.Format("The service name can't be empty.", new object[] { }));
                control = this.serviceNameTextBox;
            }

            if (this.serviceNameValidating != null)
            {
                System.ComponentModel.CancelEventArgs args = new System.ComponentModel.CancelEventArgs();
                this.serviceNameValidating(this.serviceNameTextBox.Text, args);

                if (args.Cancel)
                {
                    errors.Append("* ").AppendLine(ResourceMessages.Format("The service name {0} exists already.", new object[] { this.serviceNameTextBox.Text }));
                    control = control == null ? this.serviceNameTextBox : control;
                }
            }

            if (this.dataSourceComboBox.SelectedItem == null)
            {
                errors.Append("* ").AppendLine(ResourceMessages.Format("Please select a datasource.", new object[] { }));
                control = control == null ? this.dataSourceComboBox : control;
            }

            bool ret;

            if (control != null)
            {
                ShowMessage(control, this.Text, errors.ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                ret = false;
            }
            else
            {
                ret = true;
            }

            return ret;
        }

        #endregion

        /// <summary>
        /// One ODBC driver entry in the data source list, shown by Name. UV copies Name, DriverType
        /// and ConnectionString into a MappingEntry.
        /// </summary>
        sealed class DataSourceItem
        {
            public string Name;
            public int Id;
            public string DriverType;
            public string ConnectionString;
            public string DriverName;

            /// <summary>
            /// Does nothing for an empty Name. A failure is passed to iHT.H and then rethrown for
            /// OnConfigureClick to display.
            /// </summary>
            public void Configure()
            {
                if (!string.IsNullOrEmpty(this.Name))
                {
                    try
                    {
                        Lvu.V(5, this.DriverName, "DSN=" + this.Name);
                    }
                    catch (System.Exception ex)
                    {
                        iHT.H(ex.Message);
                        throw ex;
                    }
                }
            }

            /// <summary>
            /// Keeps the drivers from Lvu.a(0) that pass the filter. DriverType starts as
            /// 'DriverType=ODBC', adds ';Platform=64' or ';Platform=32' when a() or R() holds, and
            /// adds ';DriverName=' plus t only for filter 0. For example, a 64-bit driver under
            /// filter 0 gives 'DriverType=ODBC;Platform=64;DriverName=' followed by t. The
            /// connection string is 'DSN=' plus U.
            /// </summary>
            public static iQk.DataSourceItem[] GetAll(int filter)
            {
                System.Collections.Generic.IList<Lvv> drivers = Lvu.a(0);

                System.Collections.Generic.List<iQk.DataSourceItem> items = new System.Collections.Generic.List<iQk.DataSourceItem>();

                foreach (Lvv driverInfo in drivers)
                {
                    bool include;

                    switch (filter)
                    {
                        case 0:
                            include = true;
                            break;
                        case 1:
                            include = iQk.DataSourceItem.IsVendorDriver(driverInfo);
                            break;
                        case 2:
                            include = iQk.DataSourceItem.IsSupportedVendorDriver(driverInfo);
                            break;
                        default:
                            include = false;
                            break;
                    }

                    if (include)
                    {
                        string driverType = "DriverType=ODBC";

                        if (driverInfo.a())
                        {
                            driverType += ";Platform=64";
                        }
                        else if (driverInfo.R())
                        {
                            driverType += ";Platform=32";
                        }

                        if (filter == 0)
                        {
                            driverType += ";DriverName=" + driverInfo.t;
                        }

                        iQk.DataSourceItem item = new iQk.DataSourceItem(driverInfo.U, driverInfo.cwl, driverType, "DSN=" + driverInfo.U);
                        item.DriverName = driverInfo.t;
                        items.Add(item);
                    }
                }

                iQk.DataSourceItem[] result = items.ToArray();

                return result;
            }

            /// <summary>
            /// Keeps a driver only if the file at cwk exists and its version resource names one
            /// fixed company, compared ignoring case. Version info that cannot be read goes to
            /// iHT.H and counts as no.
            /// </summary>
            static bool IsVendorDriver(Lvv info)
            {
                bool include;

                if (!System.IO.File.Exists(info.cwk))
                {
                    include = false;
                }
                else
                {
                    try
                    {
                        System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(info.cwk);

                        if (fvi != null && string.Equals(fvi.CompanyName, "EvdeFen Software, Inc.", System.StringComparison.CurrentCultureIgnoreCase))
                        {
                            return true;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        iHT.H(ex.Message);
                    }

                    include = false;
                }

                return include;
            }

            /// <summary>
            /// Applies the same test as IsVendorDriver, plus a file major version of at least 17; a
            /// 16.x file is left out and a 17.0 file is kept.
            /// </summary>
            static bool IsSupportedVendorDriver(Lvv info)
            {
                bool include;

                if (!System.IO.File.Exists(info.cwk))
                {
                    include = false;
                }
                else
                {
                    try
                    {
                        System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(info.cwk);

                        if (fvi != null && string.Equals(fvi.CompanyName, "EvdeFen Software, Inc.", System.StringComparison.CurrentCultureIgnoreCase) && fvi.FileMajorPart >= 17)
                        {
                            return true;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        iHT.H(ex.Message);
                    }

                    include = false;
                }

                return include;
            }

            /// <summary>
            /// The constructor is private, so items come only from GetAll, which sets DriverName
            /// afterwards.
            /// </summary>
            DataSourceItem(string name, int id, string driverType, string connectionString)
            {
                this.Name = name;
                this.Id = id;
                this.DriverType = driverType;
                this.ConnectionString = connectionString;
            }

            public override string ToString()
            {
                string ret = this.Name;

                return ret;
            }
        }

        /// <summary>
        /// A startup choice shown by its text. Value is what R matches against ServerEntry.Mode and
        /// what UV writes back.
        /// </summary>
        sealed class StartupTypeItem
        {
            public int Value;
            private string text;

            private StartupTypeItem(string text, int value)
            {
                this.text = text;
                this.Value = value;
            }

            public override string ToString()
            {
                string ret = this.text;

                return ret;
            }

            /// <summary>
            /// Shared instances whose values 0, 1 and 2 are the numbers stored in Mode.
            /// </summary>
            public static iQk.StartupTypeItem Automatic = new iQk.StartupTypeItem("Automatic", 0);
            public static iQk.StartupTypeItem Manual = new iQk.StartupTypeItem("Manual", 1);
            public static iQk.StartupTypeItem Disabled = new iQk.StartupTypeItem("Disabled", 2);
        }
    }
}
