/*
 * Computes the floor outline of a BNV by clipping its bounding rectangle, seen from above in the
 * XZ plane, through the room BSP tree from the BNV's own node. Each piece that reaches a node with
 * no back child is collected. GetFloorPolygons lifts every vertex onto the BNV's floor plane, or
 * to the bottom of its box when it is not flagged horizontal, while GetFloorPolygons2D returns the
 * pieces flat. The instance fields carry the tree and the results through the recursive
 * CutPolygon.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Syvara.Files;

namespace Syvara.Browser.Views.Utils
{
	class BnvUtils
	{
		/// <summary>
		/// 2D line built from a plane's X and Z terms, used only for vertical planes, whose Y term
		/// can be dropped.
		/// </summary>
		class Line
		{
			float a;
			float c;
			float d;

			public Line(Plane plane)
			{
				a = plane.Normal.X;
				c = plane.Normal.Z;
				d = plane.D;
			}

			public int RelativePosition(Vector2 point)
			{
				// Signed side with a 1e-5 tolerance: for normal (1,0,0) and D = -5, point (7,2)
				// gives 2, so 1.
				var value = a * point.X + c * point.Y + d;
				if (value < -0.00001f)
					return -1;
				if (value > 0.00001f)
					return 1;
				return 0;
			}

			public Vector2 Intersect(Vector2 p0, Vector2 p1)
			{
				if (p0.X == p1.X)
				{
					float x = p0.X;
					float y = (d + a * x) / -c;
					return new Vector2(x, y);
				}
				else if (p0.Y == p1.Y)
				{
					float x = (-c * p0.Y - d) / a;
					float y = p0.Y;
					return new Vector2(x, y);
				}

				// General case solves a x + c (m (x - x0) + y0) + d = 0 for x, then reads y off
				// the segment.
				float m = (p1.Y - p0.Y) / (p1.X - p0.X);

				float _x = (c * m * p0.X - c * p0.Y - d) / (a + c * m);
				float _y = m * (_x - p0.X) + p0.Y;
				return new Vector2(_x, _y);
			}
		}

		List<Vector2[]> result;
		AKBPElement[] nodes;
		Plane[] planes;

		public static List<Vector3[]> GetFloorPolygons(AKEVInstance environment, AKVAElement bnv)
		{
			var result = new List<Vector3[]>();

			var aabb = bnv.BoundingBox;
			var min = new Vector2(aabb.Min.X, aabb.Min.Z);
			var max = new Vector2(aabb.Max.X, aabb.Max.Z);
			var polygon = new Vector2[]
			{
				new Vector2(min.X, min.Y),
				new Vector2(max.X, min.Y),
				new Vector2(max.X, max.Y),
				new Vector2(min.X, max.Y),
			};

			var u = new BnvUtils();
			u.result = new List<Vector2[]>();
			u.nodes = environment.RoomBspTrees;
			u.planes = environment.Planes;
			u.CutPolygon(polygon, environment.RoomBspTrees[bnv.BspNode]);
			foreach (var item in u.result)
			{
				var item2 = new Vector3[item.Length];
				float y;
				for (int i = 0; i < item2.Length; i++)
				{
					var point = item[i];

					// Solves the floor plane equation for height; point.Y holds the Z coordinate,
					// and the 0.05 added below lifts the outline just above the surface.
					if ((bnv.Flags & AKVAFlags.Horizontal) != 0)
					{
						// floor bnv
						y = (-bnv.Floor.D
							- bnv.Floor.Normal.Z * point.Y
							- bnv.Floor.Normal.X * point.X)
							/ bnv.Floor.Normal.Y;
					}
					else
					{
						y = aabb.Min.Y;
					}

					item2[i] = new Vector3(point.X, y + 0.05f, point.Y);
				}

				result.Add(item2);
			}

			return result;
		}

		public static List<Vector2[]> GetFloorPolygons2D(AKEVInstance environment, AKVAElement bnv)
		{
			var result = new List<Vector2[]>();

			var aabb = bnv.BoundingBox;
			var min = new Vector2(aabb.Min.X, aabb.Min.Z);
			var max = new Vector2(aabb.Max.X, aabb.Max.Z);
			var polygon = new Vector2[]
			{
				new Vector2(min.X, min.Y),
				new Vector2(max.X, min.Y),
				new Vector2(max.X, max.Y),
				new Vector2(min.X, max.Y),
			};

			var u = new BnvUtils();
			u.result = new List<Vector2[]>();
			u.nodes = environment.RoomBspTrees;
			u.planes = environment.Planes;
			u.CutPolygon(polygon, environment.RoomBspTrees[bnv.BspNode]);
			foreach (var item in u.result)
				result.Add(item);

			return result;
		}

		void CutPolygon(Vector2[] polygon, AKBPElement node)
		{
			// The side of a parent plane that holds no part of the polygon has nothing to cut.
			if (polygon == null)
				return;

			Vector2[] front = null;
			Vector2[] back = null;

			var plane = planes.GetPlane(node.PlaneIndex);
			// A plane that is not vertical cannot split the top-down outline, so the whole polygon
			// goes down both sides.
			if (Math.Abs(plane.Normal.Y) > 0.001f)
			{
				front = polygon;
				back = polygon;
			}
			else
			{
				var line = new Line(plane);

				int[] pos = new int[polygon.Length];
				int frontCount = 0, backCount = 0;
				for (int i = 0; i < polygon.Length; i++)
				{
					pos[i] = line.RelativePosition(polygon[i]);
					// Vertices on the line count toward both sides, so an outline lying fully on
					// the line ends up in front.
					if (pos[i] >= 0)
						++frontCount;
					if (pos[i] <= 0)
						++backCount;
				}

				if (backCount == polygon.Length)
				{
					front = polygon;
				}
				else if (frontCount == polygon.Length)
				{
					back = polygon;
				}
				else
				{
					var list1 = new List<Vector2>();
					var list2 = new List<Vector2>();
					var extraPoints = new Vector2[2];
					int usedExtraPoints = 0;

					int j = 0;

					Vector2 v0;
					int r0;
					// Starts the walk just after the first vertex off the line; one exists because
					// this branch has vertices on both sides.
					do
					{
						v0 = polygon[j];
						r0 = pos[j];
						++j;
					} while (r0 == 0);

					for (int i = 0; i < polygon.Length; i++)
					{
						var v1 = polygon[(i + j) % polygon.Length];
						var r1 = pos[(i + j) % polygon.Length];

						if (r0 == r1)
						{
							// Fully on the same or on a plane.
							if (r0 < 0)
								list1.Add(v0);
							else
								list2.Add(v0);
						}
						else if (r0 == 0)
						{
							if (r1 < 0)
								list1.Add(v0);
							else
								list2.Add(v0);
						}
						else
						{
							Vector2 v2;
							if (r1 == 0)
								v2 = v1;
							else
								v2 = line.Intersect(v0, v1);

							// A convex outline crosses the line twice; at the second crossing each
							// piece is closed with the first crossing point.
							extraPoints[usedExtraPoints++] = v2;

							if (r0 < 0)
							{
								list1.Add(v0);
								if (usedExtraPoints == 2)
								{
									list1.Add(v2);
									list2.Add(extraPoints[0]);
								}
								if (r1 != 0)
								{
									list2.Add(v2);
								}
							}
							else
							{
								list2.Add(v0);
								if (usedExtraPoints == 2)
								{
									list2.Add(v2);
									list1.Add(extraPoints[0]);
								}
								if (r1 != 0)
								{
									list1.Add(v2);
								}
							}
						}

						v0 = v1;
						r0 = r1;
					}

					front = list1.ToArray();
					back = list2.ToArray();
				}
			}

			// The negative-side piece (front) goes to the back child and the positive-side piece
			// (back) to the front child. With no back child the front piece is kept as output, and
			// with no front child the back piece is dropped.
			if (node.FrontChildIndex != -1)
				CutPolygon(back, nodes[node.FrontChildIndex]);

			if (node.BackChildIndex != -1)
				CutPolygon(front, nodes[node.BackChildIndex]);
			else
				result.Add(front);
		}
	}
}
