/*
 * Toolbar offering one button per ObjectFactory.Objs entry, each button's Tag holding its type
 * key. It tracks two separate things: which button is current, which is remembered while the strip
 * is inactive, and whether the strip is the active tool at all. Clicking a button while inactive
 * activates the strip and raises OnSelect with ToolEnum.OBJECT, and every click checks that button
 * and raises StateChanged with its type key. SelectTool and DeselectTool let the owner turn the
 * strip on and off, restoring the remembered button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Buildistic.LevelObjects;

namespace Buildistic
{
    public class ObjectsToolStrip : ToolStrip, ISelectableTool
    {
        public delegate void StateChangedDelegate(string newType);

        private IContainer components;

        private ToolStripButton selObj;

        /// <summary>
        /// True while this strip is the active tool; only DeselectTool clears it.
        /// </summary>
        private bool isSelected;

        private StateChangedDelegate stateChanged;

        private OnSelectDelegate onSelect;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
        }

        public event StateChangedDelegate StateChanged
        {
            add
            {
                stateChanged += value;
            }
            remove
            {
                stateChanged -= value;
            }
        }

        public event OnSelectDelegate OnSelect
        {
            add
            {
                onSelect += value;
            }
            remove
            {
                onSelect -= value;
            }
        }

        public ObjectsToolStrip()
        {
            this.InitializeComponent();
            this.selObj = null;
            this.isSelected = false;
            for (int i = 0; i < ObjectFactory.Objs.Count; i++)
            {
                ObjInfo objInfo = ObjectFactory.Objs[i];
                this.addButton(objInfo.type, objInfo.desc, "Add " + objInfo.desc, objInfo.bmp);
            }
        }

        protected void addButton(object type, string text, string toolTip, Image img)
        {
            ToolStripButton toolStripButton = new ToolStripButton();
            toolStripButton.Text = text;
            toolStripButton.ToolTipText = toolTip;
            toolStripButton.Image = img;
            toolStripButton.Tag = type;
            toolStripButton.Click += new EventHandler(this.btn_Click);
            toolStripButton.ImageAlign = ContentAlignment.MiddleLeft;
            toolStripButton.TextAlign = ContentAlignment.MiddleRight;
            toolStripButton.ImageTransparentColor = Color.White;
            toolStripButton.Margin = new Padding(0, 1, 0, 2);
            toolStripButton.Padding = new Padding(10, 0, 0, 0);
            // The first button added becomes the current one, so SelectTool has a button to check
            // before any click.
            if (this.Items.Count == 0)
            {
                this.selObj = toolStripButton;
            }
            this.Items.Add(toolStripButton);
        }

        public void DeselectTool()
        {
            if (this.selObj != null)
            {
                this.selObj.Checked = false;
            }
            this.isSelected = false;
        }

        public void SelectTool()
        {
            if (this.selObj == null)
            {
                // Falls back to the first item; on a strip with no buttons this index throws.
                this.selObj = (ToolStripButton)this.Items[0];
            }
            this.selObj.Checked = true;
            this.isSelected = true;
        }

        /// <summary>
        /// The previous button is unchecked only while the strip is active; otherwise the strip
        /// becomes active and OnSelect fires once, before StateChanged reports the new type.
        /// </summary>
        private void btn_Click(object sender, EventArgs e)
        {
            ToolStripButton toolStripButton = (ToolStripButton)sender;
            string type = (string)toolStripButton.Tag;
            if (this.isSelected)
            {
                if (this.selObj != null)
                {
                    this.selObj.Checked = false;
                }
            }
            else
            {
                this.isSelected = true;
                if (this.onSelect != null)
                {
                    this.onSelect(ToolEnum.OBJECT);
                }
            }
            this.selObj = toolStripButton;
            this.selObj.Checked = true;
            if (this.stateChanged != null)
            {
                this.stateChanged(type);
            }
        }

        /// <summary>
        /// Type key of the current button, or "" when there is none.
        /// </summary>
        public string selected
        {
            get
            {
                if (this.selObj != null)
                {
                    return (string)this.selObj.Tag;
                }
                return "";
            }
        }
    }
}
