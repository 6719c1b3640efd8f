/*
 * A spatial index of RElement objects whose root starts as a leaf and grows upward. Insert, delete
 * and find go straight to the root, and when the root splits, insert puts a new two-child node on
 * top. CONST.NODE_SIZE is a shared, writable value.
 */
using System.Collections.Generic;

namespace Buildistic.R_Tree
{
    public static class CONST
    {
        public static int NODE_SIZE = 8;
    };

    public class RTree
    {
        public RTree()
        {
            root = new RTreeLeaf();
        }
        
        public Rect extent()
        {
            return root.rect;
        }

        public bool delete(RElement obj)
        {
            return root.delete(obj);
        }

        public void find(List<RElement> result, Rect r)
        {
            root.find(result, r);
        }

        public void insert(RElement obj)
        {
            // A non-null result means the root split: the old root and its new sibling become the
            // two children of a new root, so the tree gains one level.
            GenericNode sibling = root.insert(obj);
            if (sibling != null)
            {
                RTreeNode tmp = new RTreeNode();
                tmp.children[0] = root;
                tmp.children[1] = sibling;
                tmp.size = 2;
                root = tmp;
            }
        }

        protected GenericNode root;
    }
}
