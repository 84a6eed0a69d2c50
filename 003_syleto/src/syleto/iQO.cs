namespace syleto
{
    using System;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// Picks a certificate: its store type (user or machine store, PFX file), the store (a store
    /// name or a file), the password and the subject ("*" takes the first); or creates a
    /// self-signed one into a PFX file; shows its public key. J() hands the choice back, null when
    /// the store is left empty.
    /// </summary>
    internal class iQO : Form
    {
        private static readonly int[] StoreTypes = { 0, 1, 2 };

        private LNS current;
        private int defaultStoreType;
        private Label storeTypeLabel = new Label();
        private ComboBox storeTypeComboBox = new ComboBox();
        private Label storeLabel = new Label();
        private TextBox storeTextBox = new TextBox();
        private Button browseButton = new Button();
        private Label passwordLabel = new Label();
        private TextBox passwordTextBox = new TextBox();
        private Label subjectLabel = new Label();
        private TextBox subjectTextBox = new TextBox();
        private Button createButton = new Button();
        private Button publicKeyButton = new Button();
        private Button okButton = new Button();
        private Button cancelButton = new Button();

        public iQO(LNS current, int defaultStoreType)
        {
            this.current = current;
            this.defaultStoreType = defaultStoreType;
            this.storeTypeLabel.Text = "Store type:";
            this.storeTypeLabel.Location = new Point(12, 15);
            this.storeTypeLabel.Size = new Size(90, 15);
            this.storeTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.storeTypeComboBox.Location = new Point(110, 12);
            this.storeTypeComboBox.Size = new Size(160, 21);
            foreach (int storeType in StoreTypes)
            {
                this.storeTypeComboBox.Items.Add(ConfigurationStoreBase.FormatStoreType(storeType));
            }
            this.storeLabel.Text = "Store:";
            this.storeLabel.Location = new Point(12, 42);
            this.storeLabel.Size = new Size(90, 15);
            this.storeTextBox.Location = new Point(110, 39);
            this.storeTextBox.Size = new Size(280, 20);
            this.browseButton.Text = "...";
            this.browseButton.Location = new Point(396, 38);
            this.browseButton.Size = new Size(30, 22);
            this.browseButton.Click += this.OnBrowseClick;
            this.passwordLabel.Text = "Password:";
            this.passwordLabel.Location = new Point(12, 69);
            this.passwordLabel.Size = new Size(90, 15);
            this.passwordTextBox.Location = new Point(110, 66);
            this.passwordTextBox.Size = new Size(160, 20);
            this.passwordTextBox.UseSystemPasswordChar = true;
            this.subjectLabel.Text = "Subject:";
            this.subjectLabel.Location = new Point(12, 96);
            this.subjectLabel.Size = new Size(90, 15);
            this.subjectTextBox.Location = new Point(110, 93);
            this.subjectTextBox.Size = new Size(316, 20);
            this.createButton.Text = "Create...";
            this.createButton.Location = new Point(12, 128);
            this.createButton.Size = new Size(90, 23);
            this.createButton.Click += this.OnCreateClick;
            this.publicKeyButton.Text = "Public Key...";
            this.publicKeyButton.Location = new Point(108, 128);
            this.publicKeyButton.Size = new Size(90, 23);
            this.publicKeyButton.Click += this.OnPublicKeyClick;
            this.okButton.Text = "OK";
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(270, 128);
            this.okButton.Size = new Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(351, 128);
            this.cancelButton.Size = new Size(75, 23);
            this.Controls.AddRange(new Control[] { this.storeTypeLabel, this.storeTypeComboBox, this.storeLabel, this.storeTextBox, this.browseButton, this.passwordLabel, this.passwordTextBox, this.subjectLabel, this.subjectTextBox, this.createButton, this.publicKeyButton, this.okButton, this.cancelButton });
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(440, 163);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select Certificate";
        }

        /// <summary>
        /// Shows the current certificate, or the default store type when there is none.
        /// </summary>
        public void S()
        {
            int storeType = this.current != null ? this.current.b() : this.defaultStoreType;
            this.storeTypeComboBox.SelectedIndex = Math.Max(Array.IndexOf(StoreTypes, storeType), 0);
            if (this.current != null)
            {
                this.storeTextBox.Text = Encoding.UTF8.GetString(this.current.y());
                this.passwordTextBox.Text = this.current.T();
                this.subjectTextBox.Text = this.current.Ax();
            }
        }

        /// <summary>
        /// The chosen certificate; null when no store is given.
        /// </summary>
        public LNS J()
        {
            if (string.IsNullOrEmpty(this.storeTextBox.Text))
            {
                return null;
            }
            return new LNS(StoreTypes[Math.Max(this.storeTypeComboBox.SelectedIndex, 0)], this.storeTextBox.Text, this.passwordTextBox.Text, this.subjectTextBox.Text);
        }

        private void OnBrowseClick(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "PFX Files (*.pfx;*.p12)|*.pfx;*.p12|All Files (*.*)|*.*";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.storeTextBox.Text = dialog.FileName;
                    this.storeTypeComboBox.SelectedIndex = Array.IndexOf(StoreTypes, 2);
                }
            }
        }

        /// <summary>
        /// A self-signed certificate made with CreateCertificateForm goes with its key into the
        /// PFX file in the store box (asked for when there is none), under the password given.
        /// </summary>
        private void OnCreateClick(object sender, EventArgs e)
        {
            using (CreateCertificateForm form = new CreateCertificateForm())
            {
                if (form.ShowDialog(this) != DialogResult.OK || form.Certificate == null)
                {
                    return;
                }
                string file = this.storeTextBox.Text;
                if (StoreTypes[Math.Max(this.storeTypeComboBox.SelectedIndex, 0)] != 2 || string.IsNullOrEmpty(file))
                {
                    using (SaveFileDialog dialog = new SaveFileDialog())
                    {
                        dialog.Filter = "PFX Files (*.pfx)|*.pfx|All Files (*.*)|*.*";
                        if (dialog.ShowDialog(this) != DialogResult.OK)
                        {
                            return;
                        }
                        file = dialog.FileName;
                    }
                }
                form.Certificate.Save(file, this.passwordTextBox.Text);
                this.storeTypeComboBox.SelectedIndex = Array.IndexOf(StoreTypes, 2);
                this.storeTextBox.Text = file;
                this.subjectTextBox.Text = form.Certificate.Ax();
            }
        }

        private void OnPublicKeyClick(object sender, EventArgs e)
        {
            try
            {
                using (PublicKeyForm form = new PublicKeyForm(this.J()))
                {
                    form.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A store that does not load keeps the dialog open and says why.
            if (this.DialogResult == DialogResult.OK)
            {
                try
                {
                    this.J();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    e.Cancel = true;
                }
            }
            base.OnFormClosing(e);
        }
    }
}
