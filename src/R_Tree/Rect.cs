/*
 * An axis-aligned rectangle for the R-tree, with isEmpty marking one that has no extent. The
 * four-value constructor sorts the edges so that left <= right and top <= bottom, which keeps
 * area, width and height non-negative. Empty rectangles act as the identity in unions, have zero
 * area and infinite distance, and never intersect or contain anything.
 */
using System;

namespace Buildistic.R_Tree
{
	/// <summary>
	/// Rectangle: all methods needed for The R-Tree implementation.
	/// </summary>
	public class Rect
	{
		public Double left;
		public Double top;
		public Double right;
		public Double bottom;
		public Boolean isEmpty;

		public Rect() 
		{
			this.left     = 0;
			this.right    = 0;
			this.top      = 0;
			this.bottom   = 0;
			this.isEmpty  = true;
		}

		public Rect(Rect r) 
		{
			this.left     = r.left;
			this.right    = r.right;
			this.top      = r.top;
			this.bottom   = r.bottom;
			this.isEmpty  = r.isEmpty;
		}

		/// <summary>
		/// Takes left, right, top, bottom in that order and swaps reversed pairs: (5, 1, 2, 8)
		/// gives left 1, right 5, top 2, bottom 8.
		/// </summary>
		public Rect(Double l, Double r, Double t, Double b) 
		{
			if (l < r) 
			{
				this.left = l;
				this.right = r;
			} 
			else 
			{
				this.left = r;
				this.right = l;
			}
			if (t < b) 
			{
				this.top = t;
				this.bottom = b;
			} 
			else 
			{
				this.top = b;
				this.bottom = t;
			}
			this.isEmpty = false;
		}

		public Rect unionWith(Rect r) 
		{
			if (this.isEmpty)
				return new Rect(r);
			if (r.isEmpty)
				return new Rect(this);

			// Takes the smaller low edges and the larger high edges: (0..2, 0..2) joined with
			// (1..4, -1..1) gives x 0..4 and y -1..2.
			return new Rect(
				this.left < r.left ? this.left : r.left, 
				this.right > r.right ? this.right : r.right,
				this.top < r.top ? this.top : r.top, 
				this.bottom > r.bottom ? this.bottom : r.bottom);
		}

		public Double area() 
		{
			if (isEmpty)
				return 0;
			return (this.right - this.left) * (this.bottom - this.top);
		}

		/// <summary>
		/// Gap between the nearest edges, 0 on any axis where they overlap: x ranges 0..1 and 3..5
		/// with overlapping y give a distance of 2.
		/// </summary>
		public Double distanceFrom(Rect r) 
		{
			if (this.isEmpty || r.isEmpty)
				return Double.PositiveInfinity;

			Double dx = 0, dy = 0;

			if (this.left > r.right)
				dx = this.left - r.right;
			else if (this.right < r.left)
				dx = r.left - this.right;

			if (this.top > r.bottom)
				dy = this.top - r.bottom;
			else if (this.bottom < r.top)
				dy = r.top - this.bottom;

			return Math.Sqrt(dx * dx + dy * dy);
		}

		public Double areaIncrease(Rect r) 
		{
			// A 2x2 rectangle whose union with r is 4x3 grows by 12 - 4 = 8.
			return this.unionWith(r).area() - this.area();
		}

		public Boolean intersectsWith(Rect r)
		{
			if (this.isEmpty || r.isEmpty)
				return false;

			// The comparisons are strict, so rectangles that share only an edge still count as
			// intersecting.
			if (r.top < this.top) 
			{
				if (r.bottom < this.top)
					return false;
			}
			else
			{
				if (this.bottom < r.top)
					return false;
			}

			if (r.left < this.left) 
			{
				if (r.right < this.left)
					return false;
			}
			else
			{
				if (this.right < r.left)
					return false;
			}
			return true;
		}

		public Boolean contains(Rect r) 
		{
			// does this contain r?
			if (this.isEmpty || r.isEmpty)
				return false;

			if (r.left  < this.left)  return false;
			if (r.right > this.right) return false;
			if (r.top   < this.top)   return false;
			if (r.bottom > this.bottom) return false;

			return true;
		}

		public Double width() 
		{
			if (this.isEmpty)
				return 0;
			return this.right - this.left;
		}

		public Double height() 
		{
			if (this.isEmpty)
				return 0;
			return this.bottom - this.top;
		}

		public void move(float dx, float dy)
		{
			this.bottom += dy;
			this.top += dy;
			this.left += dx;
			this.right += dx;
		}
	}
}
