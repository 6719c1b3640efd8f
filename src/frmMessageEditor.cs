/*
 * Lets the user add and remove entries in a message list that the caller assigns before showing
 * the dialog, and changes that list directly. Every add or remove is done to the list and to the
 * list box together, so entry i of one is always entry i of the other; Remove relies on that.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Buildistic
{
    /// <summary>
    /// Edits an object's message list in place: MessageListEditor sets messages before ShowDialog
    /// and hands the same list back to the property grid.
    /// </summary>
    class frmMessageEditor : Form
    {
        /// <summary>
        /// Must be set to a non-null list before the form loads. Entries are edited in place, so
        /// the caller's own list holds the result when the dialog closes.
        /// </summary>
        public List<Message> messages;

        private ListBox lstMessages;
        private Label lblEvent;
        private Label lblTarget;
        private Label lblContent;
        private TextBox txtEvent;
        private TextBox txtTarget;
        private TextBox txtContent;
        private Button btnAdd;
        private Button btnRemove;
        private Button btnOK;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lstMessages = new System.Windows.Forms.ListBox();
            this.lblEvent = new System.Windows.Forms.Label();
            this.lblTarget = new System.Windows.Forms.Label();
            this.lblContent = new System.Windows.Forms.Label();
            this.txtEvent = new System.Windows.Forms.TextBox();
            this.txtTarget = new System.Windows.Forms.TextBox();
            this.txtContent = new System.Windows.Forms.TextBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lstMessages
            // 
            this.lstMessages.Location = new System.Drawing.Point(12, 12);
            this.lstMessages.Name = "lstMessages";
            this.lstMessages.Size = new System.Drawing.Size(456, 134);
            this.lstMessages.TabIndex = 0;
            // 
            // lblEvent
            // 
            this.lblEvent.Location = new System.Drawing.Point(12, 158);
            this.lblEvent.Name = "lblEvent";
            this.lblEvent.Size = new System.Drawing.Size(60, 20);
            this.lblEvent.Text = "Event";
            // 
            // lblTarget
            // 
            this.lblTarget.Location = new System.Drawing.Point(12, 186);
            this.lblTarget.Name = "lblTarget";
            this.lblTarget.Size = new System.Drawing.Size(60, 20);
            this.lblTarget.Text = "Target";
            // 
            // lblContent
            // 
            this.lblContent.Location = new System.Drawing.Point(12, 214);
            this.lblContent.Name = "lblContent";
            this.lblContent.Size = new System.Drawing.Size(60, 20);
            this.lblContent.Text = "Content";
            // 
            // txtEvent
            // 
            this.txtEvent.Location = new System.Drawing.Point(78, 155);
            this.txtEvent.Name = "txtEvent";
            this.txtEvent.Size = new System.Drawing.Size(300, 20);
            this.txtEvent.TabIndex = 1;
            // 
            // txtTarget
            // 
            this.txtTarget.Location = new System.Drawing.Point(78, 183);
            this.txtTarget.Name = "txtTarget";
            this.txtTarget.Size = new System.Drawing.Size(300, 20);
            this.txtTarget.TabIndex = 2;
            // 
            // txtContent
            // 
            this.txtContent.Location = new System.Drawing.Point(78, 211);
            this.txtContent.Name = "txtContent";
            this.txtContent.Size = new System.Drawing.Size(300, 20);
            this.txtContent.TabIndex = 3;
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(393, 153);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 25);
            this.btnAdd.TabIndex = 4;
            this.btnAdd.Text = "Add";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new System.Drawing.Point(393, 184);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(75, 25);
            this.btnRemove.TabIndex = 5;
            this.btnRemove.Text = "Remove";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(393, 245);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "OK";
            // 
            // frmMessageEditor
            // 
            this.AcceptButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(480, 282);
            this.Controls.Add(this.lstMessages);
            this.Controls.Add(this.lblEvent);
            this.Controls.Add(this.lblTarget);
            this.Controls.Add(this.lblContent);
            this.Controls.Add(this.txtEvent);
            this.Controls.Add(this.txtTarget);
            this.Controls.Add(this.txtContent);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMessageEditor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Messages";
            this.Load += new System.EventHandler(this.frmMessageEditor_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public frmMessageEditor()
        {
            InitializeComponent();
        }

        private void frmMessageEditor_Load(object sender, EventArgs e)
        {
            // messages is set by the caller after construction, so the list is filled here.
            foreach (Message m in messages)
            {
                lstMessages.Items.Add(m);
            }
        }

        /// <summary>
        /// The three fields are copied as typed, with no check, and the text boxes keep their text
        /// afterwards.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            Message m = new Message();
            m.sEvent = txtEvent.Text;
            m.sTargetObj = txtTarget.Text;
            m.sContent = txtContent.Text;

            messages.Add(m);
            lstMessages.Items.Add(m);
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when no entry is selected, so Remove then does nothing.
            int i = lstMessages.SelectedIndex;
            if (i >= 0)
            {
                messages.RemoveAt(i);
                lstMessages.Items.RemoveAt(i);
            }
        }
    }
}
