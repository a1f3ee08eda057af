/*
 * Clips a polygon against a plane and keeps the part on the plane's negative side. A small
 * tolerance band treats points very close to the plane as lying on it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Syvara.Browser.Views.Utils
{
	internal class PolygonUtils
	{
		/// <summary>
		/// Returns the input array itself when no point is on the positive side, which includes a
		/// polygon lying in the plane. Returns null when every point is on or above the plane, and
		/// a new array otherwise. Points on or below the plane are kept, and an intersection is
		/// added at each strict crossing; e.g. indicators -1, -1, 1, 1 give p0, p1, the p1–p2
		/// crossing and the p3–p0 crossing.
		/// </summary>
		public static Vector3[] ClipPolygonToPlane(Vector3[] points, Plane plane)
		{
			var halfSpaceIndicators = new int[points.Length];

			int side = 0;
			int oppositeSide = 0;
			int shift = 0;

			for (int i = 0; i < points.Length; i++)
			{
				halfSpaceIndicators[i] = RelativePosition(points[i], plane);

				if (halfSpaceIndicators[i] >= 0)
					oppositeSide++;
				if (halfSpaceIndicators[i] <= 0)
					side++;
			}

			// Polygon completely in the side of the plane, nothing to clip.
			if (side == points.Length)
				return points;

			// Polygon completely in the opposite side of the plane.
			if (oppositeSide == points.Length)
				return null;

			var clippedPoly = new List<Vector3>();

			for (int i = 0, c = points.Length; i < c; i++)
			{
				int ii = (i + shift) % c;
				int ij = (i + shift + 1) % c;

				int si = halfSpaceIndicators[ii];
				int sj = halfSpaceIndicators[ij];

				if (si <= 0)
				{
					clippedPoly.Add(points[ii]);
					if (si < 0 && sj > 0)
						clippedPoly.Add(Intersect(points[ii], points[ij], plane));
				}
				else if (si > 0 && sj < 0)
				{
					// The arguments are swapped so that the negative-side point is always p0, as
					// in the other crossing.
					clippedPoly.Add(Intersect(points[ij], points[ii], plane));
				}
			}

			return clippedPoly.ToArray();
		}

		/// <summary>
		/// Solves for d, the fraction along p0→p1 where the segment meets the plane. Throws when
		/// the segment is nearly parallel or d is clearly negative, and returns p0 for a tiny
		/// negative d.
		/// </summary>
		private static Vector3 Intersect(Vector3 p0, Vector3 p1, Plane plane)
		{
			var line = (p1 - p0);

			var dot = plane.DotNormal(line);

			if (Math.Abs(dot) < 0.00001f)
			{
				// Algorithm cannot handle this case.
				throw new InvalidOperationException();
			}

			var d = (-plane.D - plane.DotNormal(p0)) / dot;

			if (d < 0)
			{
				if (d < -0.00001f)
				{
					// Algorithm cannot handle this case.
					throw new InvalidOperationException();
				}

				return p0;
			}

			return p0 + line * d;
		}

		private static int RelativePosition(Vector3 point, Plane plane)
		{
			var dot = plane.DotCoordinate(point);

			if (dot < -0.00001f)
				return -1;
			if (dot > 0.00001f)
				return 1;

			return 0;
		}
	}
}
