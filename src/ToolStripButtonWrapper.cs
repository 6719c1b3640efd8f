/*
 * Adapts a ToolStripButton to ISelectableTool, using the button's Checked state as the selection
 * and turning a click on an unchecked button into an OnSelect event carrying its ToolEnum.
 */
using System;
using System.Windows.Forms;

namespace Buildistic
{
    class ToolStripButtonWrapper : ISelectableTool
    {
        ToolStripButton btn;
        ToolEnum tool;

        public ToolStripButtonWrapper(ToolStripButton Btn, ToolEnum Tool)
        {
            btn = Btn;
            tool = Tool;
            btn.Click += new EventHandler(btn_Click);
        }

        private event OnSelectDelegate onSelect;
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
        /// <summary>
        /// DeselectTool and SelectTool only set Checked and raise no event, so ToolGroup can call
        /// them without looping back into tool_OnSelect.
        /// </summary>
        public void DeselectTool()
        {
            btn.Checked = false;
        }

        public void SelectTool()
        {
            btn.Checked = true;
        }

        private void btn_Click(object sender, EventArgs e)
        {
            // A click on an already checked button does nothing, so it raises no event; otherwise
            // the button checks itself before telling listeners, which then only need to deselect
            // the previous tool.
            if (!btn.Checked)
            {
                btn.Checked = true;
                if (onSelect != null)
                {
                    onSelect(tool);
                }
            }
        }
    }
}
