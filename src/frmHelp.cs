/*
 * Shows the canvas and key commands as fixed, read-only text that fills the window and scrolls
 * vertically. The one Close button answers both Enter and Escape.
 */
using System;
using System.Windows.Forms;

namespace Buildistic
{
    /// <summary>
    /// Help > Useful Commands: the mouse and key commands that the canvas and the editor handle.
    /// </summary>
    class frmHelp : Form
    {
        private TextBox txtCommands;
        private Button btnClose;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtCommands = new System.Windows.Forms.TextBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtCommands
            // 
            this.txtCommands.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtCommands.Multiline = true;
            this.txtCommands.Name = "txtCommands";
            this.txtCommands.ReadOnly = true;
            this.txtCommands.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtCommands.TabStop = false;
            this.txtCommands.Text = "Pan tool:  left drag moves the view.\r\n" +
                "Zoom tool:  left click zooms in, right click zooms out, about the cursor.\r\n" +
                "Mouse wheel:  zooms in or out about the cursor, with any tool.\r\n" +
                "Middle drag:  moves the view, with any tool.\r\n" +
                "\r\n" +
                "Object strip (placing objects):\r\n" +
                "  Left click places the chosen object; keep the button down to drag it.\r\n" +
                "  Shift + left click places it without selecting it.\r\n" +
                "  Right click while placing cancels the new object.\r\n" +
                "  Right click otherwise switches to Select / Move.\r\n" +
                "\r\n" +
                "Select / Move:\r\n" +
                "  Left click selects the topmost object; Shift + click adds to the selection.\r\n" +
                "  Drag moves the selection; a drag on empty space selects what it covers.\r\n" +
                "  Right click during a move puts the objects back.\r\n" +
                "  Right click otherwise switches to placing objects.\r\n" +
                "\r\n" +
                "Delete:  deletes the selected objects.\r\n" +
                "Ctrl + C:  copies the selected objects.\r\n" +
                "Ctrl + V:  pastes them around the mouse.";
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(460, 28);
            this.btnClose.Text = "Close";
            // 
            // frmHelp
            // 
            this.AcceptButton = this.btnClose;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(460, 340);
            this.Controls.Add(this.txtCommands);
            this.Controls.Add(this.btnClose);
            this.Name = "frmHelp";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Useful Commands";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public frmHelp()
        {
            InitializeComponent();
        }
    }
}
