/*
 * A leaf of the R-tree holding up to CONST.NODE_SIZE elements in data, with size counting the
 * filled slots from index 0 and rect kept as the union of their bounds. insert appends while there
 * is room and returns null; when the leaf is full it splits, keeping some entries and returning a
 * new sibling with the rest, which the caller must place in the tree. delete removes one entry and
 * recomputes the bounds, and find appends every entry that intersects the search rectangle.
 */
using System;
using System.Collections.Generic;

namespace Buildistic.R_Tree
{
	public class RTreeLeaf : GenericNode
	{
		public RElement[] data;

        public RTreeLeaf()
        {
            this.data = new RElement[CONST.NODE_SIZE];
            this.size = 0;
            this.rect = new Rect();
        }

        /// <summary>
        /// Appends to result without clearing it, so one list can gather matches from many nodes.
        /// </summary>
        public override void find(List<RElement> result, Rect r)
		{
			for (int i = 0; i < this.size; i++)
			{
				if (this.data[i].rect.intersectsWith(r))
				{
					result.Add(this.data[i]);
				}
			}
		}
        public override bool delete(RElement obj)
		{
			for (int i = 0; i < this.size; i++)
			{
				// Only the first match is removed; later entries shift left so slots 0 to size-1
				// stay filled and in order.
				if (this.data[i].Equals(obj))
				{
					this.data[i] = null;
					for (int j = i; j < this.size - 1; j++)
					{
						this.data[j] = this.data[j + 1];
					}
					this.size--;
					// With no entries left, rect keeps its old value.
					if (this.size > 0)
					{
						this.rect = this.data[0].rect;
						for (int j = 1; j < this.size; j++)
						{
							this.rect = this.rect.unionWith(this.data[j].rect);
						}
					}
					return true;
				}
			}
			return false;
		}

        public override GenericNode insert(RElement newObj)
		{
			if (this.size < CONST.NODE_SIZE)
			{
				this.data[this.size++] = newObj;
				this.rect = this.rect.unionWith(newObj.rect);
				return null;
			}
			return this.doSplit(newObj);
		}
		protected RTreeLeaf doSplit(RElement newObj)
		{
			// halfsize is the minimum share per node; e.g. with size 4, totalsize is 5 and halfsize
			// is 2.
			int halfsize = (this.size + 1) / 2;
			int totalsize = this.size + 1;
			RElement[] newList = new RElement[totalsize];
			Array.Copy(this.data, newList, this.size);
			newList[this.size] = newObj;
			int first = 0;
			int other = 1;
			// Starting at -1 means any distance of 0 or more replaces it, so when every distance
			// is 0 the pair (0, 1) is kept as the seeds.
			double bestDist = -1.0;
			for (int i = 0; i < totalsize; i++)
			{
				for (int j = i + 1; j < totalsize; j++)
				{
					double dist = newList[i].rect.distanceFrom(newList[j].rect);
					if (dist > bestDist)
					{
						bestDist = dist;
						first = i;
						other = j;
					}
				}
			}
			// The two farthest-apart entries seed the two leaves: the first of the pair goes to
			// the new sibling, the second stays in this leaf.
			RTreeLeaf newSibling = new RTreeLeaf();
			newSibling.data[0] = newList[first];
			newSibling.size = 1;
			newSibling.rect = newSibling.data[0].rect;
			newList[first] = null;
			this.data[0] = newList[other];
			this.size = 1;
			this.rect = this.data[0].rect;
			newList[other] = null;
			for (int j = 0; j < totalsize; j++)
			{
				if (newList[j] != null)
				{
					// Once either leaf holds totalsize - halfsize entries, the rest go to the other one,
					// so neither ends up with fewer than halfsize.
					if (this.size == totalsize - halfsize)
					{
						newSibling.data[newSibling.size++] = newList[j];
						newSibling.rect = newSibling.rect.unionWith(newList[j].rect);
					}
					else
					{
						if (newSibling.size == totalsize - halfsize)
						{
							this.data[this.size++] = newList[j];
							this.rect = this.rect.unionWith(newList[j].rect);
						}
						else
						{
							// Otherwise the entry joins the leaf whose area grows less, with ties
							// staying here; for example, growth 4 here against 6 for the sibling
							// keeps it in this leaf.
							Rect thisExpansion = this.rect.unionWith(newList[j].rect);
							double firstExp = thisExpansion.area() - this.rect.area();
							Rect otherExpansion = newSibling.rect.unionWith(newList[j].rect);
							double secondExp = otherExpansion.area() - newSibling.rect.area();
							if (firstExp > secondExp)
							{
								newSibling.data[newSibling.size++] = newList[j];
								newSibling.rect = otherExpansion;
							}
							else
							{
								this.data[this.size++] = newList[j];
								this.rect = thisExpansion;
							}
						}
					}
				}
			}
			return newSibling;
		}
	}
}
