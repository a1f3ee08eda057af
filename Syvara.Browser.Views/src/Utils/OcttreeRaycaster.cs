/*
 * Estimates which quads of a level are in view by casting a jittered grid of rays from the
 * camera's octree leaf through the view frustum and stamping each quad it reaches with an age of
 * 4. StartFrame is the per-frame entry: it detects camera movement, keeps running Raycast until
 * the camera has been still for 25 frames, and throttles the FrameChanged flag. Raycast walks
 * octree nodes along each ray and stops a ray at the first solid quad it hits; PointInQuad and
 * PointInTriangle decide those hits. Callers read Age and FrameChanged and can narrow the set of
 * occluders through OcclusionFilter.
 */
using System;
using Microsoft.Xna.Framework;
using Syvara.Browser.Views.Xna;
using Syvara.Files;

namespace Syvara.Browser.Views.Utils
{
	internal class OcttreeRaycaster
	{
		/// <summary>
		/// Tolerance for the edge sign tests, so a point lying on an edge counts as inside.
		/// </summary>
		private const float eps = 0.0009765625f;
		private const int rayCount = 20;
		private Vector3 lastCameraPosition;
		private Vector3 lastCameraDirection;
		private int frame;

		private bool frameChanged;
		private int equalFrames;
		private int slowAging;

		private Vector2[] rays; // Additional rays for some additional precision
		private Vector2[] rayOffset; // Offset each frame to achieve aliasing

		private byte[] age;
		private BitVector backface;

		private Vector3[] points;
		private int[] indices;
		private Octtree octtree;
		private AGQGFlags[] quadFlags;
		private Plane[] planes;
		private AKEVInstance akev;

		private Predicate<int> occlusionFilter;

		public OcttreeRaycaster(AKEVInstance akev, Octtree octtree)
		{
			this.akev = akev;
			this.octtree = octtree;

			quadFlags = akev.Quads.Flags;
			planes = akev.Planes;
			points = akev.Points;
			indices = akev.Quads.Points;

			backface = new BitVector(akev.Quads.Count);
			age = new byte[akev.Quads.Count];

			Prepare();
		}

		/// <summary>
		/// Fills rays with a rayCount by rayCount grid of points in normalized frustum coordinates,
		/// spaced 1/19 apart. Each point is nudged by a quarter-step jitter from pattern, keyed on
		/// the other axis; e.g. i = 1, j = 2 gives x = 1/19 + 1/76 and y = 2/19 + 2/76. rayOffset
		/// holds the per-frame shifts, scaled to grid cells.
		/// </summary>
		private void Prepare()
		{
			rays = new Vector2[rayCount * rayCount];

			var step = 1 / (float)(rayCount - 1);
			var stepV = step / 4;
			for (int j = 0; j < rayCount; j++)
			{
				for (int i = 0; i < rayCount; i++)
				{
					var x = i * step + pattern[j % 4] * stepV;
					var y = j * step + pattern[i % 4] * stepV;
					rays[j * rayCount + i] = new Vector2(x, y);
				}
			}

			rayOffset = new Vector2[sourceRayOffset.Length];
			for (int i = 0; i < rayOffset.Length; i++)
			{
				rayOffset[i].X = sourceRayOffset[i].X * step;
				rayOffset[i].Y = sourceRayOffset[i].Y * step;
			}
		}

		public byte[] Age
		{ get { return age; } }

		public bool FrameChanged
		{ get { return frameChanged; } }

		public Predicate<int> OcclusionFilter
		{
			get { return occlusionFilter; }
			set { occlusionFilter = value; }
		}

		public void StartFrame(Camera camera)
		{
			var posDelta = camera.Position - lastCameraPosition;
			var dirDelta = camera.Direction - lastCameraDirection;

			// A change means a move of more than 0.01 in position or 0.0025 in direction. The
			// first call compares against zero vectors.
			frameChanged = posDelta.Length() > 0.01f || dirDelta.Length() > 0.0025f;

			if (frameChanged)
				equalFrames = 0;
			else
				equalFrames++;

			lastCameraPosition = camera.Position;
			lastCameraDirection = camera.Direction;

			// Raycasting continues for 25 still frames after the last change. With 25 offsets,
			// every sub-cell shift gets used before the work stops.
			if (equalFrames <= 25)
				Raycast(camera.Position, camera.GetFrustumCorners());

			// Over changed frames slowAging cycles 1, 2, 3, 4, 5, 0, so FrameChanged reads true on
			// only one changed frame in six.
			if (frameChanged)
			{
				slowAging = (slowAging + 1) % 6;
				if (slowAging != 0)
					frameChanged = false;
			}
		}

		private static readonly int[] pattern = { 0, 2, 1, 3 };
		private static readonly Vector2[] sourceRayOffset =
		{
			new Vector2(0, 0),

			new Vector2(0.6f, 0.6f),
			new Vector2(0, 0.6f),
			new Vector2(0.6f, 0),

			new Vector2(0, 0.2f),
			new Vector2(0, 0.4f),
			new Vector2(0, 0.8f),

			new Vector2(0.2f, 0),
			new Vector2(0.2f, 0.2f),
			new Vector2(0.2f, 0.4f),
			new Vector2(0.2f, 0.6f),
			new Vector2(0.2f, 0.8f),

			new Vector2(0.4f, 0),
			new Vector2(0.4f, 0.2f),
			new Vector2(0.4f, 0.4f),
			new Vector2(0.4f, 0.6f),
			new Vector2(0.4f, 0.8f),

			new Vector2(0.6f, 0.2f),
			new Vector2(0.6f, 0.4f),
			new Vector2(0.6f, 0.8f),

			new Vector2(0.8f, 0),
			new Vector2(0.8f, 0.2f),
			new Vector2(0.8f, 0.4f),
			new Vector2(0.8f, 0.6f),
			new Vector2(0.8f, 0.8f),
		};

		private void Raycast(Vector3 position, Vector3[] frustumCorners)
		{
			// A camera outside every octree leaf gets no raycast, and ages stay untouched.
			int leaf = octtree.GetLeaf(position);
			if (leaf == -1)
				return;

			backface.Clear();

			// Indices 0, 1 and 3 give one face's origin corner and its two edges; 4, 5 and 7 give
			// the matching corners of the other face. Each ray joins the same (x, y) point on both
			// faces.
			Vector3 c000 = frustumCorners[0];
			Vector3 c100 = frustumCorners[1];
			Vector3 c010 = frustumCorners[3];
			Vector3 c001 = frustumCorners[4];
			Vector3 c101 = frustumCorners[5];
			Vector3 c011 = frustumCorners[7];

			var dx1 = c100 - c000;
			var dy1 = c010 - c000;
			var dx2 = c101 - c001;
			var dy2 = c011 - c001;

			// Cycles through the offsets, one per raycast.
			var offset = rayOffset[frame++ % rayOffset.Length];

			Ray ray = new Ray();
			for (int rayIdx = 0; rayIdx < rays.Length; rayIdx++)
			{
				var rayOrigin = rays[rayIdx] + offset;
				ray.Position = c000 + dx1 * rayOrigin.X + dy1 * rayOrigin.Y;
				ray.Direction = (c001 + dx2 * rayOrigin.X + dy2 * rayOrigin.Y) - ray.Position;

				bool hit = false;

				foreach (var nodeIndex in octtree.EnumRayNodes(leaf, ray))
				{
					var quadRange = octtree.NodeQuads(nodeIndex);

					foreach (var quadIndex in quadRange)
					{
						if (backface[quadIndex])
							continue;

						var flags = quadFlags[quadIndex];

						var docull = ((flags & (AGQGFlags.ControlVisibility | AGQGFlags.FlagBit9)) != 0);
						var notraycast = ((flags & (AGQGFlags.NotSolid | AGQGFlags.RenderOnlyNotSolid)) != 0);

						if (!notraycast && occlusionFilter != null)
							notraycast = !occlusionFilter(quadIndex);

						// Only quads that are solid, pass the filter, lie outside the camera's own
						// leaf and come before the ray's first hit are tested as occluders. Every
						// other quad in a visited node is only stamped, and a hit stops the ray
						// only after the rest of its node has been stamped.
						var limitedAge = !hit && !notraycast && nodeIndex != leaf;

						if (docull && !limitedAge)
						{
							age[quadIndex] = 4;
							continue;
						}

						var planeIndex = akev.QuadCollision[quadIndex].PlaneIndex;
						// A negative index stands for the stored plane facing the other way.
						// Masking clears the sign bit to get the array index.
						var plane = planes[planeIndex & 0x7fffffff];
						if (planeIndex < 0)
						{
							plane.Normal = -plane.Normal;
							plane.D = -plane.D;
						}

						age[quadIndex] = 4;

						if (!limitedAge)
							continue;

						// Null when the ray does not meet the plane ahead of its start.
						float? intersection = ray.Intersects(plane);
						if (!intersection.HasValue)
							continue;

						var intersectionPoint = ray.Position + (ray.Direction * intersection.Value);

						// A hit only counts inside the node being walked, so a quad spanning
						// several nodes is tested where the ray actually is.
						if (!octtree.NodeContains(nodeIndex, ref intersectionPoint))
							continue;

						// Two flag bits, shifted down, pick which coordinate pair the point test
						// projects onto.
						var projectionPlane = (AGQGProjectionPlane)((int)(flags & (AGQGFlags.UnknownFlag2 | AGQGFlags.UnknownFlag1)) >> 25);

						if ((flags & AGQGFlags.ThreePointPolygon) != 0)
							hit = PointInTriangle(ref intersectionPoint, quadIndex, projectionPlane);
						else
							hit = PointInQuad(ref intersectionPoint, quadIndex, projectionPlane);
					}

					if (hit)
						break;
				}
			}
		}

		/// <summary>
		/// Quads store four point indices each, hence i * 4. Each angle is the cross product of two
		/// consecutive corners taken relative to the point, and the point is inside when all four
		/// share a sign within eps, for either winding. For the square (0,0),(1,0),(1,1),(0,1) and
		/// the point (0.5,0.5), angle0 = 0.25 + 0.25 = 0.5 and the other three are also 0.5, so the
		/// point is inside.
		/// </summary>
		private bool PointInQuad(ref Vector3 point, int i, AGQGProjectionPlane projectionPlane)
		{
			i *= 4;

			var p0 = points[indices[i + 0]];
			var p1 = points[indices[i + 1]];
			var p2 = points[indices[i + 2]];
			var p3 = points[indices[i + 3]];

			float x0, y0, x1, y1, x2, y2, x3, y3;
			switch (projectionPlane)
			{
				case AGQGProjectionPlane.ProjectToXPlane:
					x0 = p0.X - point.X;
					y0 = p0.Y - point.Y;
					x1 = p1.X - point.X;
					y1 = p1.Y - point.Y;
					x2 = p2.X - point.X;
					y2 = p2.Y - point.Y;
					x3 = p3.X - point.X;
					y3 = p3.Y - point.Y;
					break;
				case AGQGProjectionPlane.ProjectToYPlane:
					x0 = p0.X - point.X;
					y0 = p0.Z - point.Z;
					x1 = p1.X - point.X;
					y1 = p1.Z - point.Z;
					x2 = p2.X - point.X;
					y2 = p2.Z - point.Z;
					x3 = p3.X - point.X;
					y3 = p3.Z - point.Z;
					break;
				case AGQGProjectionPlane.ProjectToZPlane:
				default:
					x0 = p0.Y - point.Y;
					y0 = p0.Z - point.Z;
					x1 = p1.Y - point.Y;
					y1 = p1.Z - point.Z;
					x2 = p2.Y - point.Y;
					y2 = p2.Z - point.Z;
					x3 = p3.Y - point.Y;
					y3 = p3.Z - point.Z;
					break;
			}
			var angle0 = x0 * y1 - x1 * y0;
			var angle1 = x1 * y2 - x2 * y1;
			var angle2 = x2 * y3 - x3 * y2;
			var angle3 = x3 * y0 - x0 * y3;

			return (angle0 < eps && angle1 < eps && angle2 < eps && angle3 < eps) ||
				   (angle0 > -eps && angle1 > -eps && angle2 > -eps && angle3 > -eps);
		}

		/// <summary>
		/// Triangles use the same four-index stride and read only the first three corners. The test
		/// is the three-edge form of PointInQuad.
		/// </summary>
		private bool PointInTriangle(ref Vector3 point, int i, AGQGProjectionPlane projectionPlane)
		{
			i *= 4;

			var p0 = points[indices[i + 0]];
			var p1 = points[indices[i + 1]];
			var p2 = points[indices[i + 2]];

			float x0, y0, x1, y1, x2, y2;
			switch (projectionPlane)
			{
				case AGQGProjectionPlane.ProjectToXPlane:
					x0 = p0.X - point.X;
					y0 = p0.Y - point.Y;
					x1 = p1.X - point.X;
					y1 = p1.Y - point.Y;
					x2 = p2.X - point.X;
					y2 = p2.Y - point.Y;
					break;
				case AGQGProjectionPlane.ProjectToYPlane:
					x0 = p0.X - point.X;
					y0 = p0.Z - point.Z;
					x1 = p1.X - point.X;
					y1 = p1.Z - point.Z;
					x2 = p2.X - point.X;
					y2 = p2.Z - point.Z;
					break;
				case AGQGProjectionPlane.ProjectToZPlane:
				default:
					x0 = p0.Y - point.Y;
					y0 = p0.Z - point.Z;
					x1 = p1.Y - point.Y;
					y1 = p1.Z - point.Z;
					x2 = p2.Y - point.Y;
					y2 = p2.Z - point.Z;
					break;
			}
			var angle0 = x0 * y1 - x1 * y0;
			var angle1 = x1 * y2 - x2 * y1;
			var angle2 = x2 * y0 - x0 * y2;

			return (angle0 < eps && angle1 < eps && angle2 < eps) ||
				   (angle0 > -eps && angle1 > -eps && angle2 > -eps);
		}
	}
}
