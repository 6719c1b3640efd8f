/*
 * Base for R-tree nodes: an entry count plus abstract insert, region search and delete.
 */
using System.Collections.Generic;

namespace Buildistic.R_Tree
{
	public abstract class GenericNode : RElement
	{
		public int size;

		public abstract GenericNode insert(RElement obj);

		public abstract void find(List<RElement> result, Rect r);

		public abstract bool delete(RElement obj);
	}
}
