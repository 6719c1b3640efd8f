/*
 * Main editor window that lays out a toolbar, a side panel (object strip above a property grid)
 * and the drawing canvas, then publishes those controls through shared Global slots so the level
 * editor and tools can reach them. The constructor must finish InitializeComponent before anything
 * is stored in Global, and it creates the LevelEditor only after the canvas, strip, grid and
 * status label are in place. Button handlers mostly show a dialog and pass the chosen path to
 * Global.levelEditor. Form-level key and wheel input is forwarded to the canvas and level editor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO; // For Path class
using System.Diagnostics; // required for starting ballistic.exe
using System.Drawing;

namespace Buildistic
{
    class frmEditor : Form
    {
        private System.ComponentModel.IContainer components;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel statusBar;
        private ToolStrip toolStrip1;
        private ToolStripButton btnNewLevel;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton btnPlayLevel;
        private ToolStripSeparator toolStripSeparator11;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripButton btnDefaultView;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripButton btnGridOnOff;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripButton btnAddTrack;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripSeparator toolStripSeparator4;
        private SplitContainer splitContainer1;
        private SplitContainer splitContainer2;
        private ToolStrip toolStrip2;
        private PropertyGrid propertyGrid1;
        private ToolStripButton btnLoadLevel;
        private ToolStripButton btnSaveLevel;
        private ToolStripButton btnPanTool;
        private ToolStripButton btnZoomTool;
        private CanvasControl canvasControl1;
        private ToolStripSplitButton btnHelp;
        private ToolStripMenuItem mnuHelp;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem mnuAbout;
        private ObjectsToolStrip objectsToolStrip1;
        private ToolStripButton btnSelectMove;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on the managed dispose path. The base call runs either
            // way so the form's own handle is freed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmEditor));
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.statusBar = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnNewLevel = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.btnAddTrack = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.btnGridOnOff = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.btnDefaultView = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.btnPlayLevel = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.btnLoadLevel = new System.Windows.Forms.ToolStripButton();
            this.btnSaveLevel = new System.Windows.Forms.ToolStripButton();
            this.btnPanTool = new System.Windows.Forms.ToolStripButton();
            this.btnZoomTool = new System.Windows.Forms.ToolStripButton();
            this.canvasControl1 = new Buildistic.CanvasControl();
            this.btnHelp = new System.Windows.Forms.ToolStripSplitButton();
            this.mnuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.objectsToolStrip1 = new Buildistic.ObjectsToolStrip();
            this.btnSelectMove = new System.Windows.Forms.ToolStripButton();
            this.statusStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusBar});
            this.statusStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.statusStrip.Location = new System.Drawing.Point(0, 522);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(756, 23);
            this.statusStrip.TabIndex = 0;
            this.statusStrip.Text = "statusStrip1";
            // 
            // statusBar
            // 
            this.statusBar.Name = "statusBar";
            this.statusBar.Text = "statusBar";
            this.statusBar.TextChanged += new System.EventHandler(this.statusBar_TextChanged);
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnNewLevel,
            this.toolStripSeparator2,
            this.btnLoadLevel,
            this.toolStripSeparator4,
            this.btnSaveLevel,
            this.toolStripSeparator5,
            this.btnAddTrack,
            this.toolStripSeparator7,
            this.btnGridOnOff,
            this.toolStripSeparator6,
            this.btnDefaultView,
            this.toolStripSeparator8,
            this.btnPanTool,
            this.toolStripSeparator9,
            this.btnZoomTool,
            this.toolStripSeparator10,
            this.btnPlayLevel,
            this.toolStripSeparator11,
            this.btnHelp});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(756, 35);
            this.toolStrip1.TabIndex = 9;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnNewLevel
            // 
            this.btnNewLevel.AutoSize = false;
            this.btnNewLevel.Name = "btnNewLevel";
            this.btnNewLevel.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.btnNewLevel.Size = new System.Drawing.Size(50, 32);
            this.btnNewLevel.Text = "New";
            this.btnNewLevel.ToolTipText = "Discard this level and start a new one";
            this.btnNewLevel.Click += new System.EventHandler(this.btnNewLevel_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            // 
            // btnAddTrack
            // 
            this.btnAddTrack.Name = "btnAddTrack";
            this.btnAddTrack.Text = "[+] Add Track";
            this.btnAddTrack.ToolTipText = "Add a track geometry to this level";
            this.btnAddTrack.Click += new System.EventHandler(this.btnAddTrack_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            // 
            // btnGridOnOff
            // 
            this.btnGridOnOff.AutoSize = false;
            this.btnGridOnOff.Name = "btnGridOnOff";
            this.btnGridOnOff.Size = new System.Drawing.Size(50, 32);
            this.btnGridOnOff.Text = "Grid";
            this.btnGridOnOff.ToolTipText = "Toggle Grid";
            this.btnGridOnOff.Click += new System.EventHandler(this.btnGridOnOff_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            // 
            // btnDefaultView
            // 
            this.btnDefaultView.Name = "btnDefaultView";
            this.btnDefaultView.Text = "Restore Default View";
            this.btnDefaultView.ToolTipText = "Default location and zoom level.";
            this.btnDefaultView.Click += new System.EventHandler(this.btnDefaultView_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            // 
            // btnPlayLevel
            // 
            this.btnPlayLevel.Name = "btnPlayLevel";
            this.btnPlayLevel.Text = "Play Level ^";
            this.btnPlayLevel.ToolTipText = "Play this level in Ballistic";
            this.btnPlayLevel.Click += new System.EventHandler(this.btnPlayLevel_Click);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 35);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            this.splitContainer1.Panel1.Controls.Add(this.toolStrip2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.canvasControl1);
            this.splitContainer1.Size = new System.Drawing.Size(756, 487);
            this.splitContainer1.SplitterDistance = 211;
            this.splitContainer1.TabIndex = 10;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 28);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.AutoScroll = true;
            this.splitContainer2.Panel1.Controls.Add(this.objectsToolStrip1);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.propertyGrid1);
            this.splitContainer2.Size = new System.Drawing.Size(211, 459);
            this.splitContainer2.SplitterDistance = 63;
            this.splitContainer2.TabIndex = 2;
            this.splitContainer2.Resize += new System.EventHandler(this.splitContainer2_Resize);
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid1.Location = new System.Drawing.Point(0, 0);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
            this.propertyGrid1.Size = new System.Drawing.Size(211, 392);
            this.propertyGrid1.TabIndex = 0;
            this.propertyGrid1.ToolbarVisible = false;
            // 
            // toolStrip2
            // 
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSelectMove});
            this.toolStrip2.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.toolStrip2.Location = new System.Drawing.Point(0, 0);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(211, 28);
            this.toolStrip2.TabIndex = 1;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // btnLoadLevel
            // 
            this.btnLoadLevel.AutoSize = false;
            this.btnLoadLevel.Image = global::Buildistic.Properties.Resources.Open;
            this.btnLoadLevel.ImageTransparentColor = System.Drawing.SystemColors.Control;
            this.btnLoadLevel.Name = "btnLoadLevel";
            this.btnLoadLevel.Size = new System.Drawing.Size(55, 32);
            this.btnLoadLevel.Text = "Load";
            this.btnLoadLevel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnLoadLevel.ToolTipText = "Load a level file";
            this.btnLoadLevel.Click += new System.EventHandler(this.btnLoadLevel_Click);
            // 
            // btnSaveLevel
            // 
            this.btnSaveLevel.AutoSize = false;
            this.btnSaveLevel.Image = global::Buildistic.Properties.Resources.Save;
            this.btnSaveLevel.ImageTransparentColor = System.Drawing.SystemColors.Control;
            this.btnSaveLevel.Name = "btnSaveLevel";
            this.btnSaveLevel.Size = new System.Drawing.Size(55, 32);
            this.btnSaveLevel.Text = "Save";
            this.btnSaveLevel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnSaveLevel.ToolTipText = "Save this level to file";
            this.btnSaveLevel.Click += new System.EventHandler(this.btnSaveLevel_Click);
            // 
            // btnPanTool
            // 
            this.btnPanTool.AutoSize = false;
            this.btnPanTool.Image = global::Buildistic.Properties.Resources.OpenHand;
            this.btnPanTool.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnPanTool.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnPanTool.Name = "btnPanTool";
            this.btnPanTool.Size = new System.Drawing.Size(60, 32);
            this.btnPanTool.Text = "Pan";
            this.btnPanTool.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnPanTool.ToolTipText = "Pan tool";
            // 
            // btnZoomTool
            // 
            this.btnZoomTool.Image = global::Buildistic.Properties.Resources.ZoomIn;
            this.btnZoomTool.ImageTransparentColor = System.Drawing.SystemColors.Control;
            this.btnZoomTool.Name = "btnZoomTool";
            this.btnZoomTool.Text = "Zoom In/Out";
            this.btnZoomTool.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // canvasControl1
            // 
            this.canvasControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.canvasControl1.Location = new System.Drawing.Point(0, 0);
            this.canvasControl1.Name = "canvasControl1";
            this.canvasControl1.Size = new System.Drawing.Size(541, 487);
            this.canvasControl1.TabIndex = 0;
            // 
            // btnHelp
            // 
            this.btnHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuHelp,
            this.toolStripSeparator1,
            this.mnuAbout});
            this.btnHelp.Image = ((System.Drawing.Image)(resources.GetObject("btnHelp.Image")));
            this.btnHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Text = "Help";
            this.btnHelp.ToolTipText = "Help Menu";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // mnuHelp
            // 
            this.mnuHelp.Name = "mnuHelp";
            this.mnuHelp.Text = "Useful Commands";
            this.mnuHelp.Click += new System.EventHandler(this.mnuHelp_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // mnuAbout
            // 
            this.mnuAbout.Name = "mnuAbout";
            this.mnuAbout.Text = "About";
            this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
            // 
            // objectsToolStrip1
            // 
            this.objectsToolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.objectsToolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.objectsToolStrip1.Location = new System.Drawing.Point(0, 0);
            this.objectsToolStrip1.Name = "objectsToolStrip1";
            this.objectsToolStrip1.Size = new System.Drawing.Size(194, 102);
            this.objectsToolStrip1.TabIndex = 0;
            this.objectsToolStrip1.Text = "objectsToolStrip1";
            // 
            // btnSelectMove
            // 
            this.btnSelectMove.Image = global::Buildistic.Properties.Resources.Arrow;
            this.btnSelectMove.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnSelectMove.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.btnSelectMove.Margin = new System.Windows.Forms.Padding(0);
            this.btnSelectMove.Name = "btnSelectMove";
            this.btnSelectMove.Padding = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.btnSelectMove.Text = "Select / Move";
            this.btnSelectMove.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnSelectMove.ToolTipText = "Select and move objects";
            // 
            // frmEditor
            // 
            this.ClientSize = new System.Drawing.Size(756, 545);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.statusStrip);
            this.KeyPreview = true;
            this.Name = "frmEditor";
            this.Text = "Buildistic - The Ballistic Level Editor";
            this.Load += new System.EventHandler(this.frmEditor_Load);
            this.statusStrip.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel1.PerformLayout();
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.toolStrip2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public frmEditor()
        {
            // Creates every control, so it has to run before any of them is read below.
            InitializeComponent();

            Global.canvas = this.canvasControl1;

            Global.objectsStrip = this.objectsToolStrip1;

            Global.propertyGrid = this.propertyGrid1;

            Global.statusBar = this.statusBar;

            Global.levelEditor = new LevelEditor();

            // The object strip and the three tool buttons are registered with the tool group under
            // their ToolEnum keys, and PAN is selected as the tool the editor starts with.
            Global.toolGroup.addTool(objectsToolStrip1, ToolEnum.OBJECT);

            Global.toolGroup.addToolButton(btnPanTool, ToolEnum.PAN);
            Global.toolGroup.addToolButton(btnSelectMove, ToolEnum.SELECT_AND_MOVE);
            Global.toolGroup.addToolButton(btnZoomTool, ToolEnum.ZOOM);

            Global.toolGroup.SelectTool(ToolEnum.PAN);

            // Toolstrip hack coming up:
            // Currently (2007.07.19) there is no way to set 
            // the default object strip height  to its auto-size height.
            // This leaves an ugly space when objects are added and removed.
            // So i use the code below to set the splitter to shrink to precisely
            // 1 pixel higher than the toolstrip.
            // Below are links to the discussion about this on the MSDN forums.
            // http://forums.microsoft.com/MSDN/ShowPost.aspx?PostID=2127812&SiteID=1
            // http://forums.microsoft.com/MSDN/ShowPost.aspx?PostID=2122945&SiteID=1
            int splitSize = this.objectsToolStrip1.Height + 2;
            // With the designer strip height of 102, the splitter goes to 104. This keeps the
            // objects pane just taller than its strip, and the Resize handler below keeps it that
            // way.
            this.splitContainer2.SplitterDistance = splitSize;

            // The grid starts on, and the label uses the "# Grid #" form that btnGridOnOff_Click
            // shows for the on state, so the two stay in step.
            btnGridOnOff.Text = "# Grid #";
            Global.canvas.showGrid = true;

            Global.Status = "W e l c o m e   t o   B u i l d i s t i c                v " + Application.ProductVersion;

            // Focus on the canvas is what lets key and wheel input arrive there from the start.
            canvasControl1.Select(); // needed to get keypresses and mouse wheel input
        }

        protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
        {
            // The wheel goes to the level editor first. Update then paints any invalidated canvas
            // area at once instead of waiting for the next paint cycle.
            Global.levelEditor.MouseWheel(e);
            Global.canvas.Update();
        }

        private void btnLoadLevel_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.InitialDirectory = Path.Combine(Global.WorkingDir, "Media");
            // Only existing files can be picked. Cancel leaves the current level untouched.
            dlg.CheckFileExists = true;
            dlg.Filter = "Level files (*.lvl)|*.lvl|All files (*.*)|*.*";
            dlg.Title = "Open Level File";

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                Global.levelEditor.loadLevel(dlg.FileName);
            }
        }

        private void btnSaveLevel_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();

            dlg.InitialDirectory = Path.Combine(Global.WorkingDir, "Media");
            // OverwritePrompt asks before replacing a file. DefaultExt adds .lvl when the typed
            // name has no extension.
            dlg.OverwritePrompt = true;
            dlg.Title = "Save level as ...";
            dlg.DefaultExt = ".lvl";
            dlg.Filter = "Level files (*.lvl)|*.lvl|All files (*.*)|*.*";

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                Global.levelEditor.saveLevel(dlg.FileName);
            }
        }

        #region Toolstrip Buttons

        private void btnNewLevel_Click(object sender, EventArgs e)
        {
            DialogResult d = MessageBox.Show("Are you sure you want to DISCARD this level and start on a new level?",
                "New Level?", MessageBoxButtons.OKCancel);

            // Only OK discards the level. Cancel or closing the box keeps it.
            if (d == DialogResult.OK)
            {
                Global.levelEditor.newLevel();
            }
        }
        private void btnAddTrack_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.CheckFileExists = true;
            dlg.InitialDirectory = Path.Combine(Global.WorkingDir, "Media");
            dlg.Title = "Load track file";
            // Either a 3DS model or a text track file can be picked. The path goes to addTrack
            // unchanged.
            dlg.Filter = "3DS model file (*.3DS)|*.3DS|Text track files (*.txt)|*.txt|All files (*.*)|*.*";

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                Global.levelEditor.addTrack(dlg.FileName);
            }
        }

        private void btnPlayLevel_Click(object sender, EventArgs e)
        {
            // The level is written to a fixed file name in the temp folder, so each run overwrites
            // the previous one.
            string levelFile = Path.Combine(Path.GetTempPath(), "buildistic.temp.lvl");

            Global.levelEditor.saveLevel(levelFile); // save to temp drive

            // now start ballistic with this file path.

            Process myPro = new Process();
            myPro.EnableRaisingEvents = false;

            myPro.StartInfo.FileName = Global.BALLISTIC_EXE();

            // The path is wrapped in quotes so a temp path containing spaces reaches the game as
            // one argument.
            myPro.StartInfo.Arguments = "\"" + levelFile + "\"";

            // set working directory to ballistic's directory
            myPro.StartInfo.WorkingDirectory = Path.GetDirectoryName(Global.BALLISTIC_EXE());

            try
            {
                myPro.Start();
            }
            catch (Exception ex)
            {
                // If the start fails, the temp file and process are cleaned up and the method
                // returns before the window is minimized, so the editor stays usable.
                MessageBox.Show("ERROR starting 'Ballistic.exe': " + ex.Message,
                    "Unable to start Ballistic");

                File.Delete(levelFile);
                myPro.Dispose();

                return;
            }

            this.WindowState = FormWindowState.Minimized;

            // WaitForExit blocks the UI thread until the game closes. The editor neither repaints
            // nor takes input meanwhile, and only then is it restored and the temp file deleted.
            myPro.WaitForExit();
            myPro.Dispose();

            this.WindowState = FormWindowState.Normal;
            this.BringToFront();

            File.Delete(levelFile);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // KeyPreview is set, so the form sees keys even while a child control has focus. The
            // canvas gets every key first, then Ctrl+C and Ctrl+V are handed to the level editor's
            // clipboard methods.
            Global.canvas.OnKeyDown(e);
            if (e.Control && e.KeyCode == Keys.C)
            {
                Global.levelEditor.copyToClipboard();
            }
            else if (e.Control && e.KeyCode == Keys.V)
            {
                Global.levelEditor.pasteFromClipboard();
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Releases are forwarded too, matching the presses sent in OnKeyDown.
            Global.canvas.OnKeyUp(e);
        }

        private void btnDefaultView_Click(object sender, EventArgs e)
        {
            // Refresh redraws at once so the recentred view shows immediately.
            Global.canvas.centerView();
            Global.canvas.Refresh();
        }

        #endregion

        private void splitContainer2_Resize(object sender, EventArgs e)
        {
            // helps prevent extra space in the tool strip.  See 
            // comments in constructor.
            int splitSize = this.objectsToolStrip1.Height + 2;
            // The splitter is only shrunk, never grown. With a strip height of 102, a distance of
            // 150 becomes 104, while a distance of 90 is left alone.
            if (this.splitContainer2.SplitterDistance > splitSize)
            {
                this.splitContainer2.SplitterDistance = splitSize;
            }
        }

        private void btnGridOnOff_Click(object sender, EventArgs e)
        {
            // Flips the flag and keeps the button label in step with it, then redraws so the grid
            // appears or vanishes at once.
            Global.canvas.showGrid = !Global.canvas.showGrid;

            if (Global.canvas.showGrid)
            {
                btnGridOnOff.Text = "# Grid #";
            }
            else
            {
                btnGridOnOff.Text = "Grid";
            }

            Global.canvas.Refresh();
        }

        private void statusBar_TextChanged(object sender, EventArgs e)
        {
            // Paints the strip right away, so a new message shows even if the UI thread stays busy
            // before returning to the message loop.
            statusStrip.Update(); // update right away, not at end of paint loop.
        }

        private void frmEditor_Load(object sender, EventArgs e)
        {
            // Mono keeps the overflow positions of the buttons that did not fit the designer
            // height, so the strip is laid out again once the window has its size.
            this.objectsToolStrip1.PerformLayout();
        }

        private void mnuHelp_Click(object sender, EventArgs e)
        {
            frmHelp f = new frmHelp();
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here
            // after the modal call returns.
            f.ShowDialog();
            f.Dispose();
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            // Clicking the main part of the split button opens the same menu as its arrow.
            btnHelp.ShowDropDown();
        }

        private void mnuAbout_Click(object sender, EventArgs e)
        {
            frmAbout f = new frmAbout();
            // Same modal show-then-dispose pattern as the help window.
            f.ShowDialog();
            f.Dispose();
        }
    }
}
