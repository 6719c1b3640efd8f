using System;
using System.Collections.Generic;


/* The concept is simple - every node needs to know the smallest rectangle that is needed
 * to contain that rectangle and all its children.  Search begins at the root
 * evaluating if the search rectangle intersects the parent rectangle.  If it is
 * does then check the children recursively.  Only failing children fail and 
 * are pruned from the search.  At the lowest level there are leaf nodes which
 * contain information.  If they are reached successfully they are set as
 * success by the search functor.
 * 
 * Insertion is a bit more complex.  If a leaf node is included the object can be
 * checked to see if it fits within the leaf.  If not, then the node is split
 * by creating a new node (sibling node) and splitting the members (creating
 * spatially related groups of memebers).  This requires promotion of either the 
 * parent node or one of the new nodes.  If a node is promoted beyond the structure
 * of the previous instantiation then a new root node is created.
 */

namespace Buildistic
{
    namespace R_Tree
    {
        //======================================================
        //======================================================
        public class RTreeNode : GenericNode
        {
            /// <summary>
            /// Fixed capacity CONST.NODE_SIZE; only the first size entries are valid, and insert
            /// calls doSplit when a full node gains another child.
            /// </summary>
            public GenericNode[] children;

	        //======================================================
	        public RTreeNode()
	        {
                // Children are filled in order and kept packed at the front of the array.
                children = new GenericNode[CONST.NODE_SIZE];
                size = 0;
                // Starts with an empty Rect; insert grows it with unionWith.
                rect = new Rect();
	        }
            //======================================================
            public override void find(List<RElement> result, Rect r)
            {
                // Branches whose box does not touch the query are skipped; only boxes that
                // intersect it are searched.
                for (int i = 0; i < size; i++)
                {
                    if (children[i].rect.intersectsWith(r))
                    {
                        children[i].find(result, r);
                    }
                }
            }
            //======================================================
            public override bool delete(RElement obj)
            {
                for (int i = 0; i < size; i++)
                {
                    // Only children whose box contains the whole object can hold it, so the search
                    // for it stops there.
                    if (children[i].rect.contains(obj.rect))
                    {
                        if (children[i].delete(obj))
                        {
                            if (children[i].size == 0)
                            {
                                // The empty child is dropped and the later ones shift down, so the
                                // array stays packed.
                                children[i] = null;
                                for (int j = i; j < size - 1; j++)
                                    children[j] = children[j + 1];
                                size--;
                            }
                            if (size > 0)
                            {
                                // The box is rebuilt from the remaining children so it can shrink
                                // after a delete. An emptied node keeps its old box, but its
                                // parent removes it.
                                rect = children[0].rect;
                                for (int j = 1; j < size; j++)
                                    rect = rect.unionWith(children[j].rect);
                            }
                            return true;
                        }
                    }
                }
                return false;
            }
            //======================================================
            public override GenericNode insert(RElement newObj)
            {
                /**
                * We need to see if node is a leaf node or index
                * node.  This indifferent use of member functions
                * indicates how to manage things once all the 
                * relevant functions are defined in node objects.
                * Clearly the 
                * members need to know about all their children -
                * any of them - but the behavior for the non-leaf
                * only calls member functions which delegate.  The difference
                * is that a leaf cannot split when the out of space, it must
                * inform its parent to split.
                */
                GenericNode afterSplit = null;
                // A node with no children gets a leaf first, so inserting always goes down to a
                // leaf.
                if (size == 0)
                {
                    children[0] = new RTreeLeaf();
                    size++;
                }
                if (size == 1)
                {
                    // With one child there is nothing to choose between, so the area test is
                    // skipped.
                    afterSplit = children[0].insert(newObj);
                }
                else
                {
                    /**
                    * Search through all the childen for the one which will be
                    * least expanded by adding this object.
                    */
                    int bestChoice = 0;
                    // On equal growth the lower index wins, since only a strictly smaller growth
                    // replaces the choice.
                    double bestExpansion = children[0].rect.areaIncrease(newObj.rect);
                    for (int i = 1; i < size; i++)
                    {
                        double exp = children[i].rect.areaIncrease(newObj.rect);
                        if (exp < bestExpansion)
                        {
                            bestExpansion = exp;
                            bestChoice = i;
                        }
                    }
                    /**
                    * The return from the insert of all children is either
                    * null ( if the child has been successful in inserting 
                    * the object) or a pointer to a new sibling of that node
                    * which must be added here.
                    */
                    afterSplit = children[bestChoice].insert(newObj);
                }
                if (afterSplit == null)
                {
                    // Growing the box with the new object's box keeps every ancestor's box
                    // covering all of its descendants.
                    rect = rect.unionWith(newObj.rect);
                }
                else if (size < CONST.NODE_SIZE)
                {
                    // The sibling from a child's split fits here, so the split goes no higher.
                    children[size++] = afterSplit;
                    rect = rect.unionWith(newObj.rect);
                }
                else
                {
                    // A full node splits too and returns its new sibling to its own parent. At the
                    // root, a non-null return means the caller must build a new root.
                    return doSplit(afterSplit);
                }
                return null;
            }
            //======================================================
            protected RTreeNode doSplit(GenericNode newChild)
            {
                /**
                * Since there is one extra node here to account
                * for, we make one where we will copy the child nodes
                * so we can use a standard split algorithm.
                */

                int halfsize = (size + 1) / 2;
                int totalsize = (size + 1);
                GenericNode[] newList = new GenericNode[totalsize];
                Array.Copy(children, newList, size);
                newList[size] = newChild;

                // Starting below any real distance means the first pair always wins, so first and
                // other are always two different entries.
                double bestDist = -1;
                int first = 0;
                int other = 1;
                int i, j;
                double dist;
                for (i = 0; i < totalsize; i++)
                {
                    for (j = i + 1; j < totalsize; j++)
                    {
                        dist = newList[i].rect.distanceFrom(newList[j].rect);
                        if (dist > bestDist)
                        {
                            bestDist = dist;
                            first = i;
                            other = j;
                        }
                    }
                }
                /**
                * We now have found the most spatially discontiguous
                * nodes in the total ensemble made up of (this) plus the
                * new sibling we must include.  We will place these into the
                * child nodes before the rest.
                *
                * First the new node.
                */
                RTreeNode newSibling = new RTreeNode();
                // The two farthest-apart entries seed the two groups, so the groups start as far
                // apart as possible.
                newSibling.children[0] = newList[first];
                newSibling.size = 1;
                newSibling.rect = newSibling.children[0].rect;
                // Seeds are set to null so the distribution loop skips them.
                newList[first] = null;

                /**
                * Now put the other in place of this node.  We're going
                * to reconstruct here.
                */
                children[0] = newList[other];
                size = 1;
                // This node's box is rebuilt from its new seed, dropping the old box.
                rect = children[0].rect;
                newList[other] = null;

                /**
                * Now we need to place each node into either the 
                * original one or the new sibling depending on which
                * "expands" by the least amount.  The second expansion
                * is the new node.
                */
                for (i = 0; i < totalsize; i++)
                {
                    if (newList[i] != null)
                    {
                        /**
                        * Don't forget to check if the new node is full  
                        * (or this one).   In that case the node can only
                        * be placed in the old one and have to move on.
                        */
                        if (size == totalsize - halfsize)
                        {
                            newSibling.children[newSibling.size++] = newList[i];
                            newSibling.rect = newSibling.rect.unionWith(newList[i].rect);
                        }
                        else if (newSibling.size == totalsize - halfsize)
                        {
                            children[size++] = newList[i];
                            rect = rect.unionWith(newList[i].rect);
                        }
                        else 
                        {
                            /**
                            * Find out which one expands by the least.
                            */
                            Rect thisExpansion = rect.unionWith(newList[i].rect);
                            double firstExp = thisExpansion.area() - rect.area(); 
                            Rect otherExpansion = newSibling.rect.unionWith(newList[i].rect);
                            double secondExp = otherExpansion.area() - newSibling.rect.area();
                            // On a tie the entry stays in this node.
                            if (firstExp > secondExp)
                            {
                                newSibling.children[newSibling.size++] = newList[i];
                                newSibling.rect = otherExpansion;
                            }
                            else
                            {
                                children[size++] = newList[i];
                                rect = thisExpansion;
                            }
                        }

                    }
                }
                // The caller stores the sibling as a new child next to this node, or splits again
                // if it is full too.
                return newSibling;
            }
        }
    }
}
