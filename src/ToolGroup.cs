/*
 * Keeps one current tool among a set keyed by ToolEnum. Each added tool's OnSelect is wired to
 * tool_OnSelect, which deselects the previous tool and raises OnToolChanged; SelectTool does the
 * same when code rather than a click makes the change. The first tool added becomes the current
 * one.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Buildistic
{
    public class ToolGroup
    {
        private event OnToolChangedDelegate onToolChanged;
        SortedDictionary<ToolEnum, ISelectableTool> group;
        ToolEnum curTool;
        public event OnToolChangedDelegate OnToolChanged
        {
            add
            {
                onToolChanged += value;
            }
            remove
            {
                onToolChanged -= value;
            }
        }

        public ToolGroup()
        {
            group = new SortedDictionary<ToolEnum, ISelectableTool>();
        }

        public void addToolButton(ToolStripButton btn, ToolEnum id)
        {
            ToolStripButtonWrapper tool = new ToolStripButtonWrapper(btn, id);
            tool.OnSelect += new OnSelectDelegate(tool_OnSelect);
            // The first tool added starts selected and becomes curTool; every later one starts
            // deselected.
            if (group.Count == 0)
            {
                tool.SelectTool();
                curTool = id;
            }
            else
            {
                tool.DeselectTool();
            }
            // A duplicate id makes group.Add throw, but only after the tool has been wired and its
            // state set.
            group.Add(id, tool);
        }

        public void addTool(ISelectableTool tool, ToolEnum id)
        {
            tool.OnSelect += new OnSelectDelegate(tool_OnSelect);
            if (group.Count == 0)
            {
                tool.SelectTool();
                curTool = id;
            }
            else
            {
                tool.DeselectTool();
            }
            group.Add(id, tool);
        }

        /// <summary>
        /// The tool raising this has already marked itself selected, so only the old tool is
        /// deselected here.
        /// </summary>
        void tool_OnSelect(ToolEnum tool)
        {
            group[curTool].DeselectTool();
            curTool = tool;
            if (onToolChanged != null)
                onToolChanged(curTool);
        }

        public void SelectTool(ToolEnum tool)
        {
            // curTool must be a key in group, so calling this before any tool is added throws
            // KeyNotFoundException; choosing the current tool deselects and reselects it and still
            // raises OnToolChanged.
            group[curTool].DeselectTool();
            curTool = tool;
            group[curTool].SelectTool();
            if (onToolChanged != null)
                onToolChanged(curTool);
        }

        public ToolEnum selected
        {
            get
            {
                return curTool;
            }
        }
    }
}
