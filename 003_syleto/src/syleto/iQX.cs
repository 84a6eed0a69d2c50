/*
 * Shows a modal dialog for adding or editing a user name, a password and a checkbox setting, along
 * with a list of per-service rules whose limit is picked by clicking one of three radio-style
 * columns. A caller fills the controls with SetCaptions, opens the dialog with Add or Edit, and
 * after OK reads the results back through GetUser and GetPermissions. The CancelEventHandler
 * passed to Add or Edit runs during Apply with the typed name as sender, and setting Cancel
 * rejects that name. Event handlers are attached in OnLoad, so values set before the dialog loads
 * do not fire them.
 */
namespace syleto
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;

    // user details form with per-service permissions
    internal class iQX : Form
    {
        # region Protected Methods

        // clean up resources.
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never creates components, so in practice only the base disposal
            // runs here.
            if (disposing && components != null) { components.Dispose(); }
            base.Dispose(disposing);
        }

        // initialize form components
        private void InitializeComponent()
        {
            this.lblPassword = new Label();
            this.txtUsername = new TextBox();
            this.lblUsername = new Label();
            this.btnCancel = new Button();
            this.btnApply = new Button();
            this.txtPassword = new TextBox();
            this.chkDisable = new CheckBox();
            this.lblAccess = new Label();
            this.lstPermissions = new PermissionListView();
            this.clmnName = new ColumnHeader();
            this.clmnFull = new ColumnHeader();
            this.clmnReadonly = new ColumnHeader();
            this.clmnNone = new ColumnHeader();
            this.lblWarning = new Label();
            this.SuspendLayout();
            // 
            // lblPassword
            // 
            resourceManager.ApplyResources(this.lblPassword, "t");
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new Point(12, 41);
            this.lblPassword.Name = "t";
            this.lblPassword.Size = new Size(56, 13);
            this.lblPassword.TabIndex = 2;
            // 
            // txtUsername
            // 
            resourceManager.ApplyResources(this.txtUsername, "d");
            this.txtUsername.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.txtUsername.Location = new Point(74, 12);
            this.txtUsername.Name = "d";
            this.txtUsername.Size = new Size(357, 20);
            this.txtUsername.TabIndex = 0;
            // 
            // lblUsername
            // 
            resourceManager.ApplyResources(this.lblUsername, "C");
            this.lblUsername.AutoSize = true;
            this.lblUsername.Location = new Point(12, 15);
            this.lblUsername.Name = "C";
            this.lblUsername.Size = new Size(32, 13);
            this.lblUsername.TabIndex = 0;
            // 
            // btnCancel
            // 
            resourceManager.ApplyResources(this.btnCancel, "f");
            this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(357, 299);
            this.btnCancel.Name = "f";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnApply
            // 
            resourceManager.ApplyResources(this.btnApply, "H");
            this.btnApply.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.btnApply.Location = new Point(276, 299);
            this.btnApply.Name = "H";
            this.btnApply.Size = new Size(75, 23);
            this.btnApply.TabIndex = 4;
            this.btnApply.Enabled = false;
            this.btnApply.UseVisualStyleBackColor = true;
            // 
            // txtPassword
            // 
            resourceManager.ApplyResources(this.txtPassword, "R");
            this.txtPassword.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.txtPassword.Location = new Point(74, 38);
            this.txtPassword.Name = "R";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new Size(357, 20);
            this.txtPassword.TabIndex = 1;
            // 
            // chkDisable
            // 
            resourceManager.ApplyResources(this.chkDisable, "K");
            this.chkDisable.AutoSize = true;
            this.chkDisable.Location = new Point(345, 66);
            this.chkDisable.Name = "K";
            this.chkDisable.Size = new Size(86, 17);
            this.chkDisable.TabIndex = 2;
            this.chkDisable.UseVisualStyleBackColor = true;
            // 
            // lblAccess
            // 
            resourceManager.ApplyResources(this.lblAccess, "n");
            this.lblAccess.AutoSize = true;
            this.lblAccess.Location = new Point(12, 67);
            this.lblAccess.Name = "n";
            this.lblAccess.Size = new Size(91, 13);
            this.lblAccess.TabIndex = 2;
            // 
            // lblWarning
            // 
            resourceManager.ApplyResources(this.lblWarning, "a");
            this.lblWarning.AutoSize = true;
            this.lblWarning.BackColor = SystemColors.Window;
            this.lblWarning.FlatStyle = FlatStyle.Flat;
            this.lblWarning.Location = new Point(163, 180);
            this.lblWarning.Name = "a";
            this.lblWarning.Size = new Size(102, 13);
            this.lblWarning.TabIndex = 6;
            // 
            // lstPermissions
            // 
            resourceManager.ApplyResources(this.lstPermissions, "p");
            this.lstPermissions.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.lstPermissions.BackColor = SystemColors.Window;
            this.lstPermissions.Columns.AddRange(new ColumnHeader[] {
            this.clmnName,
            this.clmnFull,
            this.clmnReadonly,
            this.clmnNone});
            this.lstPermissions.FullRowSelect = true;
            this.lstPermissions.Location = new Point(15, 89);
            this.lstPermissions.MultiSelect = false;
            this.lstPermissions.Name = "p";
            this.lstPermissions.OwnerDraw = true;
            this.lstPermissions.Size = new Size(416, 204);
            this.lstPermissions.TabIndex = 3;
            this.lstPermissions.UseCompatibleStateImageBehavior = false;
            this.lstPermissions.View = View.Details;
            // 
            // clmnName
            // 
            resourceManager.ApplyResources(this.clmnName, "ServiceName");
            this.clmnName.Width = 168;
            // 
            // clmnFull
            // 
            resourceManager.ApplyResources(this.clmnFull, "Full");
            this.clmnFull.TextAlign = HorizontalAlignment.Center;
            this.clmnFull.Width = 53;
            // 
            // clmnReadonly
            // 
            resourceManager.ApplyResources(this.clmnReadonly, "Readonly");
            this.clmnReadonly.TextAlign = HorizontalAlignment.Center;
            this.clmnReadonly.Width = 71;
            // 
            // clmnNone
            // 
            resourceManager.ApplyResources(this.clmnNone, "None");
            this.clmnNone.TextAlign = HorizontalAlignment.Center;
            this.clmnNone.Width = 63;
            // 
            // iQX
            // 
            resourceManager.ApplyResources(this, "UserForm");
            this.AcceptButton = this.btnApply;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(444, 331);
            this.Controls.Add(this.lblWarning);
            this.Controls.Add(this.lstPermissions);
            this.Controls.Add(this.chkDisable);
            this.Controls.Add(this.lblAccess);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.txtUsername);
            this.Controls.Add(this.lblUsername);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(450, 360);
            this.Name = "iQX";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        # endregion Private Methods

        // default constructor.
        public iQX()
        {
            // Builds and lays out every control; no handlers are attached until OnLoad.
            this.InitializeComponent();
        }

        // add a new user form
        public DialogResult Add(CancelEventHandler doesUserExist)
        {
            // Applies the resources stored under "AddNewUser" to the form, so any form properties
            // found there replace the ones applied under "UserForm".
            this.resourceManager.ApplyResources(this, "AddNewUser");
            this.StartPosition = FormStartPosition.CenterParent;
            // += adds to any handler already attached, so calling Add or Edit twice on one form
            // makes HandleOKClick run both handlers.
            this.addExists += doesUserExist;
            // OK comes back only through OnApply after validation passes; Cancel or closing the
            // window gives another result.
            return ShowDialog();
        }

        // edit user details
        public DialogResult Edit(CancelEventHandler doesUserExist)
        {
            // Same flow as Add, but with the resources stored under "EditUser".
            this.resourceManager.ApplyResources(this, "EditUser");
            this.StartPosition = FormStartPosition.CenterParent;
            this.addExists += doesUserExist;
            return ShowDialog();
        }

        // retrieve the user details
        internal UserEntry GetUser()
        {
            // Enabled is read straight from chkDisable.Checked, the same field SetCaptions writes
            // it to.
            return new UserEntry
            {
                Name = txtUsername.Text,
                Password = txtPassword.Text,
                Enabled = chkDisable.Checked
            };
        }

        // get the selected permissions
        internal RuleEntry[] GetPermissions()
        {
            List<RuleEntry> list = new List<RuleEntry>();
            foreach (ListViewItem item in lstPermissions.Items)
            {
                // Each row's Tag must hold an RuleEntry, as set by SetCaptions; any other Tag makes this
                // cast throw.
                RuleEntry old = (RuleEntry)item.Tag;
                // A new entry is built for each row: Pattern takes the current text of the name
                // box, whatever the Tag held, and Filter and the Limit chosen in the list are
                // copied over.
                RuleEntry newPermission = new RuleEntry();
                newPermission.Pattern = txtUsername.Text;
                newPermission.Filter = old.Filter;
                newPermission.Limit = old.Limit;

                list.Add(newPermission);
            }
            return list.ToArray();
        }

        // set the control values.
        internal void SetCaptions(UserEntry user, RuleEntry[] permissions)
        {
            txtUsername.Text = user.Name;
            txtPassword.Text = user.Password;
            chkDisable.Checked = user.Enabled;

            // Rows are appended without clearing the list, so calling SetCaptions twice duplicates
            // them. The first cell shows the Filter, and the other three stay empty because
            // OnDrawSubItem paints them from the Tag's Limit.
            foreach (RuleEntry permission in permissions)
            {
                ListViewItem item = new ListViewItem(new string[] { permission.Filter, string.Empty, string.Empty, string.Empty });
                item.Tag = permission;
                lstPermissions.Items.Add(item);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Runs before the handlers are attached, so the initial state reflects the values
            // SetCaptions set. The visibility of lblWarning is computed only here.
            HandleButtonEnabling();
            AddMarshallCallbacks();
            base.OnLoad(e);
        }

        private static DialogResult Message(Control inCtl, string inCaption, string inMsg, MessageBoxButtons inBtn, MessageBoxIcon inIcon)
        {
            // Selects the text of a TextBox before the message appears, then returns focus to the
            // control, so the user can type over the bad value.
            if (inCtl is TextBox)
            {
                ((TextBox)inCtl).SelectAll();
            }
            else if (inCtl is NumericUpDown)
            {
                ((NumericUpDown)inCtl).Select();
            }

            DialogResult dr = MessageBox.Show(inMsg,
                                              inCaption, inBtn, inIcon);

            if (inCtl != null)
            {
                inCtl.Focus();
            }

            return dr;
        }

        // add event handlers
        private void AddMarshallCallbacks()
        {
            this.txtUsername.TextChanged += new System.EventHandler(this.OnUserChanged);
            this.txtPassword.TextChanged += new System.EventHandler(this.OnUserChanged);
            this.chkDisable.CheckedChanged += new System.EventHandler(this.OnDisableChanged);
            this.btnApply.Click += new System.EventHandler(this.OnApply);
            this.btnCancel.Click += new System.EventHandler(this.OnCancel);
        }

        // handle username textbox event - enable apply button
        private void OnUserChanged(object sender, EventArgs e)
        {
            // Apply is enabled only while the name is non-empty, and it is checked again after
            // every name or password edit.
            this.btnApply.Enabled = txtUsername.Text.Length > 0;
            OnChanged(sender, e);
        }

        // handle disable checkbox event - disable/enable service list.
        private void OnDisableChanged(object sender, EventArgs e)
        {
            // Checking the box disables the rule list, so limits cannot be changed by clicking;
            // Refresh then repaints the radio marks in their new state.
            if (chkDisable.Checked)
            {
                lstPermissions.Enabled = false;
            }
            else
            {
                lstPermissions.Enabled = true;
            }

            lstPermissions.Refresh();
            OnChanged(sender, e);
        }

        // other events - handles values changed implicitily.
        private void OnChanged(object sender, EventArgs e)
        {
        }

        // handle apply button event
        private void OnApply(object sender, EventArgs e)
        {
            if (HandleOKClick())
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        // cancel button event
        private void OnCancel(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        // handle validation on add or edit
        private bool HandleOKClick()
        {
            // Both checks always run and add one "* " line each to sb. The message box focuses the
            // first failing control, which is txtUsername in both cases.
            StringBuilder sb = new StringBuilder();
            Control failingControl = null;

            // user validation - the user name must not be empty.
            if (string.IsNullOrEmpty(txtUsername.Text))
            {
                sb.Append("* ").AppendLine(ResourceMessages.Format("User can't be empty."));
                failingControl = txtUsername;
            }

            // user validation - if the user already exists.
            if (addExists != null)
            {
                CancelEventArgs cancelEvent = new CancelEventArgs();
                // The typed name is passed as sender even when it is empty, so an empty name that
                // is also rejected produces two message lines.
                addExists(txtUsername.Text, cancelEvent);

                if (cancelEvent.Cancel)
                {
                    sb.Append("* ").AppendLine(ResourceMessages.Format("The user {0} exists already.", txtUsername.Text));
                    // Keeps an earlier failing control rather than replacing it.
                    failingControl = failingControl == null ? txtUsername : failingControl;
                }
            }
            if (failingControl != null)
            {
                Message(failingControl, this.Text, sb.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            return true;

        }

        // handle the enabling of controls per the current state
        private void HandleButtonEnabling()
        {
            this.btnApply.Enabled = txtUsername.Text.Length > 0;
            lstPermissions.Enabled = !chkDisable.Checked;
            // The warning label is shown only when there are no rule rows.
            lblWarning.Visible = lstPermissions.Items.Count == 0;
        }

        # region Private Fields

        // permissions list
        private sealed class PermissionListView : ListView
        {
            public PermissionListView()
            {
                OwnerDraw = true;
                Click += new EventHandler(OnPermissionClick);
            }

            private void OnPermissionClick(object sender, EventArgs e)
            {
                // Click carries no position, so the current mouse position is converted to client
                // coordinates and hit-tested to find the row and the cell.
                Point p = PointToClient(Control.MousePosition);
                ListViewHitTestInfo hi = HitTest(p);
                if (hi != null && hi.Item != null && hi.SubItem != null)
                {
                    ListViewItem item = hi.Item;
                    RuleEntry current = (RuleEntry)item.Tag;
                    // The column is the cell's position within its row: 1 sets Full, 2 ReadOnly
                    // and 3 None, while 0, the name cell, changes nothing. Each change is followed
                    // by a repaint.
                    int columnIndex = hi.Item.SubItems.IndexOf(hi.SubItem);
                    if (columnIndex > -1)
                    {
                        switch (columnIndex)
                        {
                            case 1:
                                current.Limit = iHO.Full;
                                Refresh();
                                break;
                            case 2:
                                current.Limit = iHO.ReadOnly;
                                Refresh();
                                break;
                            case 3:
                                current.Limit = iHO.None;
                                Refresh();
                                break;
                        }
                    }
                }
            }

            // we dont handle this here.
            protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
            {
                // Column headers keep the default look; only the cells are custom-drawn.
                e.DrawDefault = true;
                base.OnDrawColumnHeader(e);
            }

            // handle list drawing
            protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
            {
                Color brushColor;
                // A selected row gets the highlight fill first, and its text is then drawn in the
                // highlight text color.
                if (e.Item.Selected)
                {
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                    brushColor = SystemColors.HighlightText;
                }
                else
                {
                    brushColor = e.Item.ForeColor;
                }

                if (e.ColumnIndex == 0)
                {
                    // Only column 0 shows text, the rule's Filter, drawn with the color chosen
                    // above.
                    DrawText(e.Graphics,
                             e.Bounds,
                             TextFormatFlags.Default,
                             e.SubItem.Text,
                             e.SubItem.Font,
                             brushColor);
                }
                else
                {
                    bool full = false;
                    bool readonly_ = false;
                    bool none = false;

                    ListViewItem item = e.Item;
                    // Exactly one flag is set from Limit, and any value other than Full or
                    // ReadOnly counts as None. Each cell in columns 1 to 3 then draws a checked
                    // flat radio mark when its flag matches, and an empty one otherwise.
                    if (item != null)
                    {
                        RuleEntry cp = (RuleEntry)item.Tag;
                        if (cp.Limit == iHO.Full)
                        {
                            full = true;
                        }
                        else if (cp.Limit == iHO.ReadOnly)
                        {
                            readonly_ = true;
                        }
                        else
                        {
                            none = true;
                        }
                    }
                    if (e.ColumnIndex == 1 && full)
                    {
                        ControlPaint.DrawRadioButton(e.Graphics, e.Bounds, ButtonState.Checked | ButtonState.Flat);
                    }
                    else if (e.ColumnIndex == 2 && readonly_)
                    {
                        ControlPaint.DrawRadioButton(e.Graphics, e.Bounds, ButtonState.Checked | ButtonState.Flat);
                    }
                    else if (e.ColumnIndex == 3 && none)
                    {
                        ControlPaint.DrawRadioButton(e.Graphics, e.Bounds, ButtonState.Checked | ButtonState.Flat);
                    }
                    else
                    {
                         ControlPaint.DrawRadioButton(e.Graphics, e.Bounds, ButtonState.Flat);
                    }
                }
            }

            // we dont handle this here.
            protected override void OnDrawItem(DrawListViewItemEventArgs e)
            {
                base.OnDrawItem(e);
            }

            protected void DrawText(Graphics g, Rectangle r, TextFormatFlags align, string text, Font font, Color color)
            {
                // Shifts the text one pixel right and narrows it by four, so bounds at X 0 with
                // width 168 become X 1 with width 164.
                Rectangle rect = r;
                rect.X += 1;
                rect.Width -= 4;
                TextRenderer.DrawText(g, text, font, rect, color, align);
            }
        }

        /// <summary>
        /// A field initializer, so it already exists when the constructor calls
        /// InitializeComponent; Add and Edit reuse it.
        /// </summary>
        private ComponentResourceManager resourceManager = new ComponentResourceManager(typeof(iQX));
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblUsername;
        private TextBox txtUsername;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.Button btnCancel;
        private TextBox txtPassword;
        private CheckBox chkDisable;
        private PermissionListView lstPermissions;
        private ColumnHeader clmnName;
        private ColumnHeader clmnFull;
        private ColumnHeader clmnReadonly;
        private ColumnHeader clmnNone;
        private System.Windows.Forms.Label lblAccess;
        private Button btnApply;
        private Label lblWarning;
        /// <summary>
        /// Handlers that check whether a name already exists, added by Add or Edit and invoked in
        /// HandleOKClick.
        /// </summary>
        private CancelEventHandler addExists;
        # endregion Private Fields
    }
}
