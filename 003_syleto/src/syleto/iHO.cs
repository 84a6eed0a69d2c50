namespace syleto
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The log settings of the broker or of one service: logging on or off, the log file, the
    /// level (0 Error .. 3 Debug) and the rotation (0 None .. 3 Monthly). Full, ReadOnly and None
    /// are the access levels a user gets on a service, as the store writes them.
    /// </summary>
    internal class iHO : UserControl
    {
        public const int Full = 31;
        public const int ReadOnly = 24;
        public const int None = 0;

        private CheckBox enableCheckBox = new CheckBox();
        private Label fileLabel = new Label();
        private TextBox fileTextBox = new TextBox();
        private Button browseButton = new Button();
        private Label levelLabel = new Label();
        private ComboBox levelComboBox = new ComboBox();
        private Label rotationLabel = new Label();
        private ComboBox rotationComboBox = new ComboBox();
        private EventHandler changed;

        public iHO()
        {
            this.enableCheckBox.Text = "Enable logging";
            this.enableCheckBox.Location = new Point(6, 4);
            this.enableCheckBox.Size = new Size(200, 20);
            this.fileLabel.Text = "Log file:";
            this.fileLabel.Location = new Point(6, 30);
            this.fileLabel.Size = new Size(70, 20);
            this.fileTextBox.Location = new Point(80, 28);
            this.fileTextBox.Size = new Size(280, 20);
            this.fileTextBox.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            this.browseButton.Text = "...";
            this.browseButton.Location = new Point(366, 27);
            this.browseButton.Size = new Size(30, 22);
            this.browseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.levelLabel.Text = "Log level:";
            this.levelLabel.Location = new Point(6, 58);
            this.levelLabel.Size = new Size(70, 20);
            this.levelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.levelComboBox.Location = new Point(80, 55);
            this.levelComboBox.Size = new Size(110, 21);
            this.rotationLabel.Text = "Rotation:";
            this.rotationLabel.Location = new Point(200, 58);
            this.rotationLabel.Size = new Size(60, 20);
            this.rotationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.rotationComboBox.Location = new Point(264, 55);
            this.rotationComboBox.Size = new Size(110, 21);
            this.Controls.AddRange(new Control[] { this.enableCheckBox, this.fileLabel, this.fileTextBox, this.browseButton, this.levelLabel, this.levelComboBox, this.rotationLabel, this.rotationComboBox });
            this.Size = new Size(400, 84);
        }

        /// <summary>
        /// Fills the level and rotation lists with the names the store writes.
        /// </summary>
        public void Xd()
        {
            this.levelComboBox.Items.Clear();
            this.rotationComboBox.Items.Clear();
            for (int i = 0; i <= 3; i++)
            {
                this.levelComboBox.Items.Add(ConfigurationStoreBase.FormatLogLevel(i));
                this.rotationComboBox.Items.Add(ConfigurationStoreBase.FormatRotation(i));
            }
            this.UpdateControls();
        }

        /// <summary>
        /// Shows the given values; a level or rotation out of range selects nothing.
        /// </summary>
        public void XR(bool enabled, string file, int level, int rotation)
        {
            this.enableCheckBox.Checked = enabled;
            this.fileTextBox.Text = file;
            this.levelComboBox.SelectedIndex = level >= 0 && level < this.levelComboBox.Items.Count ? level : -1;
            this.rotationComboBox.SelectedIndex = rotation >= 0 && rotation < this.rotationComboBox.Items.Count ? rotation : -1;
            this.UpdateControls();
        }

        public bool m()
        {
            return this.enableCheckBox.Checked;
        }

        public string y()
        {
            return this.fileTextBox.Text;
        }

        public int E()
        {
            return Math.Max(this.levelComboBox.SelectedIndex, 0);
        }

        public int K()
        {
            return Math.Max(this.rotationComboBox.SelectedIndex, 0);
        }

        /// <summary>
        /// The handler is told of every change the user makes.
        /// </summary>
        public void R(EventHandler handler)
        {
            this.changed += handler;
        }

        /// <summary>
        /// Attaches the controls' own events; called once the owner has loaded its values.
        /// </summary>
        public void Xm()
        {
            this.enableCheckBox.CheckedChanged += this.OnChanged;
            this.fileTextBox.TextChanged += this.OnChanged;
            this.levelComboBox.SelectedIndexChanged += this.OnChanged;
            this.rotationComboBox.SelectedIndexChanged += this.OnChanged;
            this.browseButton.Click += this.OnBrowseClick;
        }

        private void OnChanged(object sender, EventArgs e)
        {
            this.UpdateControls();
            if (this.changed != null)
            {
                this.changed(this, e);
            }
        }

        private void OnBrowseClick(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.FileName = this.fileTextBox.Text;
                dialog.OverwritePrompt = false;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.fileTextBox.Text = dialog.FileName;
                }
            }
        }

        private void UpdateControls()
        {
            bool enabled = this.enableCheckBox.Checked;
            this.fileTextBox.Enabled = enabled;
            this.browseButton.Enabled = enabled;
            this.levelComboBox.Enabled = enabled;
            this.rotationComboBox.Enabled = enabled;
        }
    }
}
