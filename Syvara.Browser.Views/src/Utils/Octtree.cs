/*
 * Spatial index over the level, copied from an AKOT into flat arrays: eight child slots per octree
 * node, six neighbour slots per leaf and four slots per face quadtree node. In these slots a
 * non-negative value is a node to descend into, -1 means nothing, and any other negative value is
 * a leaf index with the sign bit set. GetLeaf and the bounding-box search descend from a root cube
 * centred on the origin with half-size 4096. The ray walk steps from leaf to leaf through the
 * adjacency slots and face quadtrees.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Syvara.Files;

namespace Syvara.Browser.Views.Utils
{
	class Octtree
	{
		#region BoundingBoxLeafEnumerator

		struct BoundingBoxLeafEnumerator
		{
			Octtree octtree;
			BoundingBox bbox;

			List<int> leafs;

			public BoundingBoxLeafEnumerator(Octtree octtree, BoundingBox bbox)
			{
				this.octtree = octtree;
				this.bbox = bbox;
				this.leafs = new List<int>();

				NodeFromBBox(0, Vector3.Zero, 4096);
			}

			void NodeFromBBox(int node, Vector3 center, float size)
			{
				var dbbox = new BoundingBox(center - new Vector3(size), center + new Vector3(size));
				if (!dbbox.Intersects(bbox))
					return;
				while (true)
				{
					// Child offsets are 4 for X, 2 for Y and 1 for Z on the positive side; -4, -2
					// and -1 mark an axis the box straddles, which makes their OR negative.
					int x = -4, y = -2, z = -1;
					if (bbox.Max.X <= center.X)
						x = 0;
					else if (bbox.Min.X >= center.X)
						x = 4;
					if (bbox.Max.Y <= center.Y)
						y = 0;
					else if (bbox.Min.Y >= center.Y)
						y = 2;
					if (bbox.Max.Z <= center.Z)
						z = 0;
					else if (bbox.Min.Z >= center.Z)
						z = 1;

					if ((x | y | z) < 0) // The box straddles a splitting plane, so visit all 8 children
					{
						for (int child = 0; child < 8; ++child)
							VisitChildNode(child, node, center, size);
						break;
					}
					else
					{
						// The box fits in one octant, so descend into it alone and move the centre
						// by half the new size on each axis.
						node = octtree.nodes[node * 8 + x + y + z];
						size /= 2;
						center.X += x == 0 ? -size : size;
						center.Y += y == 0 ? -size : size;
						center.Z += z == 0 ? -size : size;
					}

					if (node < 0)
					{
						if (node != -1)
							leafs.Add(node & int.MaxValue);
						break;
					}
				}
			}

			void VisitChildNode(int child, int node, Vector3 center, float size)
			{
				node = octtree.nodes[node * 8 + child];
				size /= 2;
				center.X += (child & 4) == 0 ? -size : size;
				center.Y += (child & 2) == 0 ? -size : size;
				center.Z += (child & 1) == 0 ? -size : size;

				if (node >= 0)
				{
					NodeFromBBox(node, center, size);
					return;
				}

				// Internal children are tested at the start of NodeFromBBox; leaf and empty
				// children are tested here.
				var cbbox = new BoundingBox(center - new Vector3(size), center + new Vector3(size));
				if (!bbox.Intersects(cbbox))
					return;

				if (node != -1)
					leafs.Add(node & int.MaxValue);
			}

			public List<int> Leafs
			{
				get { return leafs; }
			}
		}

		#endregion

		int[] nodes;
		int[] qnodes;

		int[] adjacency;

		int[] quadList;

		public PackedPositionSize[] posSizes;
		public PackedQuadRange[] quadRanges;

		public Dictionary<int, List<PackedPositionSize>> quadLeafBoxes;

		public Octtree(AKOTInstance akot)
		{
			nodes = new int[akot.Nodes.Count * 8];
			for (int i = 0; i < akot.Nodes.Count; i++)
			{
				for (int j = 0; j < 8; j++)
					nodes[i * 8 + j] = akot.Nodes[i][j];
			}

			adjacency = new int[akot.Leafs.Count * 6];
			posSizes = new PackedPositionSize[akot.Leafs.Count];
			quadRanges = new PackedQuadRange[akot.Leafs.Count];
			for (int i = 0; i < posSizes.Length; i++)
			{
				var item = akot.Leafs[i];
				posSizes[i] = item.PositionSize;
				adjacency[i * 6 + 0] = item.Nx;
				adjacency[i * 6 + 1] = item.Px;
				adjacency[i * 6 + 2] = item.Ny;
				adjacency[i * 6 + 3] = item.Py;
				adjacency[i * 6 + 4] = item.Nz;
				adjacency[i * 6 + 5] = item.Pz;
				quadRanges[i] = item.QuadRange;
			}

			this.qnodes = new int[akot.QuadtreeNodes.Count * 4];
			for (int i = 0; i < akot.QuadtreeNodes.Count; i++)
			{
				var node = akot.QuadtreeNodes[i];
				qnodes[i * 4 + 0] = node.NuNv;
				qnodes[i * 4 + 1] = node.PuNv;
				qnodes[i * 4 + 2] = node.NuPv;
				qnodes[i * 4 + 3] = node.PuPv;
			}

			this.quadList = akot.QuadList;

			this.quadLeafBoxes = new Dictionary<int, List<PackedPositionSize>>();
			for (int i = 0; i < quadRanges.Length; i++)
			{
				var r = quadRanges[i];
				// A quad listed by several leaves collects several boxes.
				for (int j = r.Start; j < r.Start + r.Length; j++)
				{
					var quadIndex = akot.QuadList[j];
					List<PackedPositionSize> list;
					if (!quadLeafBoxes.TryGetValue(quadIndex, out list))
					{
						list = new List<PackedPositionSize>();
						quadLeafBoxes.Add(quadIndex, list);
					}
					list.Add(posSizes[i]);
				}
			}
		}

		public int GetLeaf(Vector3 position)
		{
			// Casts truncate toward zero, so a coordinate of -0.5 becomes 0 and falls into the
			// positive half.
			int px = (int)position.X;
			int py = (int)position.Y;
			int pz = (int)position.Z;
			int node = 0;
			int cx = 0, cy = 0, cz = 0;
			int size = 0x1000;
			while (true)
			{
				// Example: (100, -50, 3000) picks child 4 + 0 + 1 = 5; if that is internal, the
				// next centre is (2048, -2048, 2048).
				int x = px < cx ? 0 : 4;
				int y = py < cy ? 0 : 2;
				int z = pz < cz ? 0 : 1;
				node = this.nodes[node * 8 + x + y + z];
				if (node < -1)
					return node & int.MaxValue;
				else if (node == -1)
					return -1;

				size /= 2;
				cx += px < cx ? -size : size;
				cy += py < cy ? -size : size;
				cz += pz < cz ? -size : size;
			}
		}

		public IEnumerable<int> EnumRayNodes(Ray ray)
		{
			var startNode = GetLeaf(ray.Position);
			var node = startNode;
			while (node != -1)
			{
				yield return node;
				node = GetNextNode(node, ref ray);
			}
		}

		public IEnumerable<int> EnumRayNodes(int startNode, Ray ray)
		{
			int node = startNode;
			while (node != -1)
			{
				yield return node;
				node = GetNextNode(node, ref ray);
			}
		}

		/// <summary>
		/// Finds the leaf a ray enters next. The exit face is the one the ray reaches first,
		/// measured as the ray parameter to the leaf's far face on each axis along the direction of
		/// travel. A negative adjacency entry is the answer; otherwise it names a quadtree over
		/// that face, descended with the point where the ray crosses it.
		/// </summary>
		int GetNextNode(int node, ref Ray ray)
		{
			var ps = posSizes[node];
			var px = ps.MaxX;
			var py = ps.MaxY;
			var pz = ps.MaxZ;
			var size = ps.Size;

			int adjX = ray.Direction.X > 0 ? (int)AdjacencyDirection.Px : (int)AdjacencyDirection.Nx;
			int adjY = ray.Direction.Y > 0 ? (int)AdjacencyDirection.Py : (int)AdjacencyDirection.Ny;
			int adjZ = ray.Direction.Z > 0 ? (int)AdjacencyDirection.Pz : (int)AdjacencyDirection.Nz;

			// PackedPositionSize holds the maximum corner and edge length, so a face on the
			// negative side lies at max - size.
			int aax = adjX == (int)AdjacencyDirection.Px ? px : px - size;
			int aay = adjY == (int)AdjacencyDirection.Py ? py : py - size;
			int aaz = adjZ == (int)AdjacencyDirection.Pz ? pz : pz - size;

			float ax = (aax - ray.Position.X) / ray.Direction.X;
			float ay = (aay - ray.Position.Y) / ray.Direction.Y;
			float az = (aaz - ray.Position.Z) / ray.Direction.Z;

			int exit;
			if (ax <= ay && ax <= az)
				exit = adjX;
			else if (ay <= az)
				exit = adjY;
			else
				exit = adjZ;

			int next = adjacency[node * 6 + exit];
			if (next < 0)
			{
				if (next == -1)
					return -1;

				return next & int.MaxValue;
			}

			size /= 2;

			int centerU, centerV, hitU, hitV;
			switch ((AdjacencyDirection)exit)
			{
			case AdjacencyDirection.Nx:
			case AdjacencyDirection.Px:
				// Face centre in the two axes lying on the face; an X face of a leaf with max Y
				// 512, max Z 256 and size 256 is centred at (384, 128).
				centerU = py - size;
				centerV = pz - size;
				hitU = (int)(ax * ray.Direction.Y + ray.Position.Y);
				hitV = (int)(ax * ray.Direction.Z + ray.Position.Z);
				break;

			case AdjacencyDirection.Ny:
			case AdjacencyDirection.Py:
				centerU = px - size;
				centerV = pz - size;
				hitU = (int)(ay * ray.Direction.X + ray.Position.X);
				hitV = (int)(ay * ray.Direction.Z + ray.Position.Z);
				break;

			case AdjacencyDirection.Nz:
			case AdjacencyDirection.Pz:
			default:
				centerU = px - size;
				centerV = py - size;
				hitU = (int)(az * ray.Direction.X + ray.Position.X);
				hitV = (int)(az * ray.Direction.Y + ray.Position.Y);
				break;
			}

			while (true)
			{
				int quadrant;
				// Bit 0 selects the positive U half and bit 1 the positive V half; a hit exactly
				// on a centre line goes to the positive half.
				if (hitU < centerU) quadrant = 0; else quadrant = 1;
				if (hitV >= centerV) quadrant |= 2;
				next = qnodes[next * 4 + quadrant];
				if (next < 0)
				{
					if (next == -1)
						return -1;

					return next & int.MaxValue;
				}

				size /= 2;
				centerU += (quadrant & 1) == 0 ? -size : size;
				centerV += quadrant < 2 ? -size : size;
			}
		}

		public bool NodeContains(int node, ref Vector3 point)
		{
			int x = (int)point.X;
			int y = (int)point.Y;
			int z = (int)point.Z;

			var ps = posSizes[node];
			int px = ps.MaxX;
			int py = ps.MaxY;
			int pz = ps.MaxZ;
			int size = ps.Size;

			// Bounds are inclusive at both ends after truncation, so a point on a face shared by
			// two leaves is inside both.
			if (x > px || y > py || z > pz)
				return false;

			px -= size;
			py -= size;
			pz -= size;
			if (x < px || y < py || z < pz)
				return false;

			return true;
		}

		public ArrayRange<int> NodeQuads(int node)
		{
			var range = quadRanges[node];
			// The leaf's quad indices, as a slice of the shared quad list without copying it.
			return new ArrayRange<int>(quadList, range.Start, range.End);
		}

		public List<int> GetLeafs(BoundingBox bbox)
		{
			// The constructor performs the whole search; the enumerator only holds the result.
			var enumerator = new BoundingBoxLeafEnumerator(this, bbox);
			return enumerator.Leafs;
		}
	}

	/// <summary>
	/// Order matches the six adjacency slots each leaf stores: negative then positive X, Y and Z.
	/// </summary>
	enum AdjacencyDirection
	{
		Nx, Px, Ny, Py, Nz, Pz
	}
}
