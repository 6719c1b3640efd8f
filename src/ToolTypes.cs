/*
 * Defines the four editor tools and the delegate and interface types used to announce which tool
 * is selected.
 */
namespace Buildistic
{
    public enum ToolEnum { PAN, ZOOM, SELECT_AND_MOVE, OBJECT }

    public interface ISelectableTool
    {
        event OnSelectDelegate OnSelect;
        void DeselectTool();
        void SelectTool();
    }

    public delegate void OnSelectDelegate(ToolEnum tool);
    public delegate void OnToolChangedDelegate(ToolEnum curTool);
}
