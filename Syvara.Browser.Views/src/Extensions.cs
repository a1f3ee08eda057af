/*
 * Plane helpers: a sign-flagged index selects a stored plane, flipped when flagged, and three
 * planes can be solved for their common point.
 */
using Microsoft.Xna.Framework;

namespace Syvara.Browser.Views
{
	static class Extensions
	{
		public static Plane GetPlane(this Plane[] planes, int index)
		{
			// The sign bit marks a flip, so int.MinValue + 3 selects plane 3 with its normal and D
			// negated.
			var plane = planes[index & int.MaxValue];
			if (index < 0)
			{
				plane.Normal = -plane.Normal;
				plane.D = -plane.D;
			}

			return plane;
		}

		static Vector3 PlaneIntersection(Plane p1, Plane p2, Plane p3)
		{
			return
				(
					-p1.D * Vector3.Cross(p2.Normal, p3.Normal) -
					p2.D * Vector3.Cross(p3.Normal, p1.Normal) -
					p3.D * Vector3.Cross(p1.Normal, p2.Normal)
				) /
				Vector3.Dot(p1.Normal, Vector3.Cross(p2.Normal, p3.Normal));
		}
	}
}
