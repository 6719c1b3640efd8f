namespace Buildistic.R_Tree
{
    /// <summary>
    /// Base class for objects in the R-tree
    /// </summary>
    public abstract class RElement
    {
        /// <summary>
        /// This object's bounding box (in world coords)
        /// </summary>
        public Rect rect;
    }
}
