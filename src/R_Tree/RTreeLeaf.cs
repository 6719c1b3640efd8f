using System;
using System.Collections.Generic;

namespace Buildistic.R_Tree
{
	/// <summary>
	/// Leaf of the R-tree holding up to CONST.NODE_SIZE elements in data[0..size).
	/// </summary>
	public class RTreeLeaf : GenericNode
	{
		public RElement[] data;

        public RTreeLeaf()
        {
            this.data = new RElement[CONST.NODE_SIZE];
            this.size = 0;
            this.rect = new Rect();
        }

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
			// Matching uses Equals; the remaining entries are shifted down to keep data packed.
			for (int i = 0; i < this.size; i++)
			{
				if (this.data[i].Equals(obj))
				{
					this.data[i] = null;
					for (int j = i; j < this.size - 1; j++)
					{
						this.data[j] = this.data[j + 1];
					}
					this.size--;
					// The bounds are recomputed from the remaining entries; an emptied leaf keeps
					// its old rect.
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
		/// <summary>
		/// Splits a full leaf plus newObj: the two farthest-apart elements seed this leaf and the
		/// new one, and the rest go to whichever grows less in area.
		/// </summary>
		protected RTreeLeaf doSplit(RElement newObj)
		{
			// num is the minimum share per node; e.g. with size 4, num2 is 5 and num is 2.
			int num = (this.size + 1) / 2;
			int num2 = this.size + 1;
			RElement[] array = new RElement[num2];
			Array.Copy(this.data, array, this.size);
			array[this.size] = newObj;
			int num3 = 0;
			int num4 = 1;
			double num5 = -1.0;
			// This pair search is quadratic in the node size.
			for (int i = 0; i < num2; i++)
			{
				for (int j = i + 1; j < num2; j++)
				{
					double num6 = array[i].rect.distanceFrom(array[j].rect);
					if (num6 > num5)
					{
						num5 = num6;
						num3 = i;
						num4 = j;
					}
				}
			}
			RTreeLeaf rTreeLeaf = new RTreeLeaf();
			rTreeLeaf.data[0] = array[num3];
			rTreeLeaf.size = 1;
			rTreeLeaf.rect = rTreeLeaf.data[0].rect;
			array[num3] = null;
			this.data[0] = array[num4];
			this.size = 1;
			this.rect = this.data[0].rect;
			array[num4] = null;
			for (int j = 0; j < num2; j++)
			{
				if (array[j] != null)
				{
					// Once either leaf holds num2 - num entries, the rest go to the other one, so
					// neither ends up with fewer than num.
					if (this.size == num2 - num)
					{
						rTreeLeaf.data[rTreeLeaf.size++] = array[j];
						rTreeLeaf.rect = rTreeLeaf.rect.unionWith(array[j].rect);
					}
					else
					{
						if (rTreeLeaf.size == num2 - num)
						{
							this.data[this.size++] = array[j];
							this.rect = this.rect.unionWith(array[j].rect);
						}
						else
						{
							Rect rect = this.rect.unionWith(array[j].rect);
							double num7 = rect.area() - this.rect.area();
							Rect rect2 = rTreeLeaf.rect.unionWith(array[j].rect);
							double num8 = rect2.area() - rTreeLeaf.rect.area();
							// Ties go to this leaf.
							if (num7 > num8)
							{
								rTreeLeaf.data[rTreeLeaf.size++] = array[j];
								rTreeLeaf.rect = rect2;
							}
							else
							{
								this.data[this.size++] = array[j];
								this.rect = rect;
							}
						}
					}
				}
			}
			return rTreeLeaf;
		}
	}
}
