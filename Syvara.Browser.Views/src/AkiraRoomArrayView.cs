/*
 * Shows a file's room volumes as a tree on the left and, once one is picked, renders that room in
 * a 3D pane that fills the rest of the control. Setting Instance rebuilds the tree from the
 * element array by following each element's child and sibling indices. Selecting a node creates
 * the nested graphics view on first use, hands it the first AKEV instance found in the same file,
 * then sets the chosen volume, which reloads its content. The graphics view clips the level's
 * quads not flagged IgnoreIt or InvisibleForCollision to the volume's height range and floor
 * outlines, and uploads them as a lit triangle list. It then draws the volume's floor polygons,
 * grid, bounding box and the quads adjacent to its sides as translucent overlays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Syvara.Files;
using Syvara.Browser.Views.Utils;
using Microsoft.Xna.Framework.Graphics;
using Syvara.Browser.Views.Xna;
using Microsoft.Xna.Framework;
using Syvara.Browser.Framework;

namespace Syvara.Browser.Views
{
    /// <summary>
    /// Displays the BNV (bounding volume) hierarchy as a tree,
    /// and can subsequently show each bounding volume's geometry in a graphics view.
    /// </summary>
    class AkiraRoomArrayView : UserControl, IInstanceView
    {
        IServiceProvider serviceProvider;
        AKVAInstance akva;
        /// <summary>
        /// Stays null until a selection finds an AKEV descriptor in the file; it is then created
        /// once and reused.
        /// </summary>
        AKEVView akevView;
        TreeViewEx tvVolumes;
        Splitter splitter;

        public AkiraRoomArrayView(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;

			splitter = new SplitterEx();
			Controls.Add(splitter);

            tvVolumes = new TreeViewEx();
			tvVolumes.Dock = DockStyle.Left;
			tvVolumes.Width = 200;
            tvVolumes.AfterSelect += new TreeViewEventHandler(tvVolumes_AfterSelect);
			Controls.Add(tvVolumes);
        }

		public Instance Instance
		{
			get { return akva; }
			set
			{
                // A value that is not an AKVAInstance leaves akva null, which leaves the tree
                // empty.
                akva = value as AKVAInstance;
                // The level is looked up again from the new rooms' file at the next selection.
                if (akevView != null)
                    akevView.Instance = null;
				UpdateView();
			}
		}

        void UpdateView()
        {
            // BeginUpdate and EndUpdate suspend repainting while every node is rebuilt.
            tvVolumes.BeginUpdate();
            tvVolumes.Nodes.Clear();

            if (akva != null)
            {
                // Every element gets a top-level node labelled with its BnvId, so an element that
                // is also another element's child appears both at the top and nested under its
                // parent.
                foreach (AKVAElement bnv in akva)
                {
                    TreeNode root = new TreeNode();
                    root.Text = string.Format("BNV {0}", bnv.BnvId);
                    root.Tag = bnv;
                    tvVolumes.Nodes.Add(root);
                    AddChildNodes(root, bnv);
                }
            }

            tvVolumes.EndUpdate();
        }

        /// <summary>
        /// Walks an element's children as a linked list: ChildIndex gives the first child, each
        /// child's SiblingIndex gives the next, and -1 ends the chain; each child then recurses
        /// into its own children. Example: ChildIndex 3, element 3 with SiblingIndex 7 and element
        /// 7 with SiblingIndex -1 give children 3 and 7 in that order.
        /// </summary>
        void AddChildNodes(TreeNode parent, AKVAElement entry)
        {
            int index = entry.ChildIndex;
            while (index != -1)
            {
                TreeNode node = new TreeNode();
                node.Text = akva[index].BnvId.ToString();
                node.Tag = akva[index];
                parent.Nodes.Add(node);
                AddChildNodes(node, akva[index]);
                index = akva[index].SiblingIndex;
            }
        }

        void tvVolumes_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node == null)
                return;

            // A node whose Tag is not an AKVAElement yields null, which is still passed to the
            // view and the selection service.
            AKVAElement bnv = e.Node.Tag as AKVAElement;
            // The AKEV is looked up only while none is loaded, so later selections reuse it; the
            // Instance setter clears it to force a new lookup.
            if (akevView == null || akevView.Instance == null)
            {
                // Only the first AKEV descriptor is used; if the file has none, no graphics view
                // is created and only the selection service is told.
                IList<InstanceDescriptor> candidates = akva.File.GetDescriptors(TemplateTag.AKEV);
                if (candidates.Count > 0)
                {
                    if (akevView == null)
                    {
                        akevView = new AKEVView(serviceProvider);
                        akevView.Dock = DockStyle.Fill;
                        this.Controls.Add(akevView);
                        // BringToFront makes the fill-docked view dock last, so it takes the space
                        // left over by the tree and splitter instead of covering them.
                        akevView.BringToFront();
                    }

                    akevView.Instance = (AKEVInstance)candidates[0].Instance;
                }
            }
            if (akevView != null)
                akevView.BNV = bnv;

            // The selection service is optional; without it the selection only drives this view.
            var ss = GetService<ISelectionService>();
            if (ss != null)
                ss.SetSelectedObject(bnv);
        }

        /// <summary>
        /// The cast is a reference cast, so a service the provider lacks comes back as null rather
        /// than throwing.
        /// </summary>
        private T GetService<T>() where T : class
        {
            return (T)serviceProvider.GetService(typeof(T));
        }

        /// <summary>
        /// LoadContent builds the vertex buffer from the current AKEV and volume, and OnDraw draws
        /// it and the volume overlays through the base view's device and effect.
        /// </summary>
        internal class AKEVView : GraphicsView
        {
            AKEVInstance akev;
            Vector3[] points;
            int[] pointIndices;
            Plane[] planes;
            AGQGFlags[] quadFlags;
            AGQGElement[] quads;
            AGQCElement[] quadCollision;
            VertexDeclaration positionNormalDeclaration;
            VertexBuffer worldVertexBuffer;
            int triangleCount;
            AKVAElement bnv;

            public AKEVView(IServiceProvider serviceProvider)
                : base(serviceProvider)
            {
                rand = new Random();
            }

            private Random rand;

            public AKVAElement BNV
            {
                get { return bnv; }
                set
                {
                    // Reselecting the same volume keeps the loaded geometry instead of clipping
                    // and uploading it again.
                    if (bnv == value)
                        return;
                    bnv = value;
                    ReloadContent();
                }
            }

            public AKEVInstance Instance
            {
                get { return akev; }
                set
                {
                    akev = value;
                    FrameCount = int.MaxValue;
                    ReloadContent();
                }
            }

            const float eps = 1f / 1024f;

            /// <summary>
            /// Caches the AKEV arrays in fields so loading and drawing index them directly;
            /// pointIndices holds four corner slots per quad, and triangles use only the first
            /// three.
            /// </summary>
            protected override void LoadContent()
            {
                base.LoadContent();

                if (akev == null)
                    return;

                // geometry
                points = akev.Points;
                pointIndices = akev.Quads.Points;
                planes = akev.Planes;
                quads = akev.Quads;
                quadFlags = akev.Quads.Flags;
                quadCollision = akev.QuadCollision;

                // Each vertex is a position followed by a normal 12 bytes later, matching how
                // LoadEnvironment interleaves its list.
                positionNormalDeclaration = new VertexDeclaration(
                    new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                    new VertexElement(sizeof(float) * 3, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0)
                );

                LoadEnvironment();
            }

            /// <summary>
            /// Indexed by a grid cell's byte value from GetGrid, so only values 0 to 9 have a
            /// color.
            /// </summary>
            static readonly Color[] gridColors =
            {
                Color.White,
                Color.LightGreen,
                Color.LightBlue,
                Color.LightSkyBlue,
                Color.Green,
                Color.Blue,
                Color.DarkBlue,
                Color.DarkGreen,
                Color.Orange,
                Color.Red,
            };

            /// <summary>
            /// Gathers each quad not flagged IgnoreIt or InvisibleForCollision, clips its three or
            /// four corners to the selected volume and fans each clipped piece into triangles;
            /// nothing is gathered while no volume is set.
            /// </summary>
            private void LoadEnvironment()
            {
                List<Vector3> environmentVertices = new List<Vector3>();
                Vector3 bmin = new Vector3(float.MaxValue);
                Vector3 bmax = new Vector3(float.MinValue);

                for (int i = 0; i < quads.Length; i++)
                {
                    if ((quadFlags[i] & (AGQGFlags.IgnoreIt | AGQGFlags.InvisibleForCollision)) == 0 && bnv != null)
                    {
                        Vector3[] polygon = new Vector3[(quadFlags[i] & AGQGFlags.Triangle) == 0 ? 4 : 3];
                        for (int j = 0; j < polygon.Length; j++)
                        {
                            polygon[j] = points[pointIndices[i * 4 + j]];
                        }

                        List<Vector3[]> polygons = ClipToBnv(polygon);
                        if (polygons.Count == 0)
                            continue;

                        // The normal comes from the unclipped corners, so every piece of a quad
                        // shares that quad's face normal.
                        Vector3 normal = Vector3.Cross(polygon[1] - polygon[0], polygon[2] - polygon[1]);
                        normal.Normalize();

                        foreach (Vector3[] clippedPolygon in polygons)
                        {
                            // Add the vertices (tesselation)
                            for (int j = 1; j < clippedPolygon.Length - 1; j++)
                            {
                                environmentVertices.Add(clippedPolygon[0]);
                                environmentVertices.Add(normal);
                                environmentVertices.Add(clippedPolygon[j]);
                                environmentVertices.Add(normal);
                                environmentVertices.Add(clippedPolygon[j + 1]);
                                environmentVertices.Add(normal);
                            }

                            foreach (Vector3 v in clippedPolygon)
                            {
                                bmin = Vector3.Min(bmin, v);
                                bmax = Vector3.Max(bmax, v);
                            }
                        }
                    }
                }

                // The volume's own box replaces the box of the clipped geometry, so the camera
                // frames the whole room even where little geometry survived clipping.
                if (bnv != null)
                {
                    bmin = bnv.BoundingBox.Min;
                    bmax = bnv.BoundingBox.Max;
                }

                // The camera orbits at 1.3 times the box diagonal around its centre: a box from
                // (0,0,0) to (10,10,10) gives a diagonal of about 17.32, an orbit of about 22.5
                // and a position of (5,5,5).
                Camera.Orbit = (bmax - bmin).Length() * 1.3f;
                Camera.Position = (bmax + bmin) / 2;

                // No buffer is made when nothing survived clipping; triangleCount is then 0 and
                // OnDraw skips the solid pass.
                if (environmentVertices.Count > 0)
                {
                    worldVertexBuffer = new VertexBuffer(GraphicsDevice, positionNormalDeclaration,
                        environmentVertices.Count, BufferUsage.None);
                    worldVertexBuffer.SetData(environmentVertices.ToArray());
                }

                // Six Vector3 entries, three positions and three normals, make one triangle.
                triangleCount = environmentVertices.Count / 6;
            }

            /// <summary>
            /// Returns at most one clipped piece per floor outline of the volume; the list is empty
            /// with no polygon or volume, or when a clip leaves nothing, which ClipPolygonToPlane
            /// reports as null.
            /// </summary>
            List<Vector3[]> ClipToBnv(Vector3[] polygon)
            {
                List<Vector3[]> polygons = new List<Vector3[]>();
                if (polygon == null || bnv == null)
                    return polygons;

                // Two horizontal planes, one at the box's top height facing up and one at its
                // bottom height facing down, bound the polygon to the box's vertical span before
                // the outline clips.
                Plane floor = new Plane(Vector3.Up, -bnv.BoundingBox.Max.Y);
                Plane ceil = new Plane(Vector3.Down, bnv.BoundingBox.Min.Y);

                polygon = PolygonUtils.ClipPolygonToPlane(polygon, floor);
                if (polygon == null)
                    return polygons;

                polygon = PolygonUtils.ClipPolygonToPlane(polygon, ceil);
                if (polygon == null)
                    return polygons;

                foreach (var roomPolygon in BnvUtils.GetFloorPolygons2D(akev, bnv))
                {
                    // Each outline starts from the same height-clipped polygon, so the pieces for
                    // different outlines are clipped independently.
                    Vector3[] poly = polygon;
                    for (int j = 0; j < roomPolygon.Length; j++)
                    {
                        Vector2 v0 = roomPolygon[j];
                        Vector2 v1 = roomPolygon[(j + 1) % roomPolygon.Length];
                        // The plane holds the outline edge from v0 to v1 and a point 100 above v1,
                        // so it is vertical, and the edge's 2D X and Y become world X and Z.
                        Plane clipper = new Plane(new Vector3(v0.X, 0, v0.Y), new Vector3(v1.X, 0, v1.Y), new Vector3(v1.X, 100, v1.Y));
                        clipper.Normal = -clipper.Normal; // Flip the normal, since the points are still in clockwise order
                        clipper.D = -clipper.D;

                        poly = PolygonUtils.ClipPolygonToPlane(poly, clipper);
                        // Once a clip removes everything, the remaining edges are skipped and no
                        // piece is added for this outline.
                        if (poly == null)
                            break;
                    }

                    if (poly != null)
                        polygons.Add(poly);
                }

                return polygons;
            }

            protected override void UnloadContent()
            {
                base.UnloadContent();
                // Zeroing the count keeps OnDraw from drawing a buffer that is about to be
                // disposed.
                triangleCount = 0;
                if (worldVertexBuffer != null)
                    worldVertexBuffer.Dispose();
                if (positionNormalDeclaration != null)
                    positionNormalDeclaration.Dispose();
            }

            /// <summary>
            /// Opaque geometry is drawn first with depth writes, then the translucent overlays; the
            /// depth-read state set last is what the device keeps after drawing.
            /// </summary>
            protected override void OnDraw()
            {
                base.OnDraw();
                if (akev == null)
                    return;

                if (triangleCount > 0)
                    DrawQuadsSolid();

                DrawBnv();

                device.DepthStencilState = DepthStencilState.DepthRead;
            }

            /// <summary>
            /// Vertices are already in world space, so the world transform is identity and the
            /// stored triangles are drawn in a single call with gray lighting.
            /// </summary>
            void DrawQuadsSolid()
            {
                device.BlendState = BlendState.Opaque;
                device.DepthStencilState = DepthStencilState.Default;

                device.SetVertexBuffer(worldVertexBuffer);
                effect.CurrentTechnique = effect.PositionNormalTechnique;
                effect.EnableGrayLighting();
                effect.World = Matrix.Identity;
                effect.CurrentTechnique.Passes[0].Apply();
                device.DrawPrimitives(PrimitiveType.TriangleList, 0, triangleCount);
            }

            void DrawBnv()
            {
                device.BlendState = BlendState.AlphaBlend;
                device.DepthStencilState = DepthStencilState.Default;
                // With culling off, overlay polygons show from above and below; depth-read tests
                // against the solid geometry without writing, so overlapping translucent layers
                // all stay visible.
                device.RasterizerState = RasterizerState.CullNone;

                device.DepthStencilState = DepthStencilState.DepthRead;

                if (bnv != null)
                {
                    var floorPolygons = BnvUtils.GetFloorPolygons(akev, bnv);
                    foreach (var polygon in floorPolygons)
                    {
                        // Floor outlines are drawn in yellow at alpha 64 of 255.
                        DrawPolygon(polygon, new Color(255, 255, 0, 64));
                    }

                    DrawBnvGrid(bnv);
                }
                DrawWireframeBox(bnv.BoundingBox, Color.Pink);

                // Draw the room sides' adjacent quads
                for (int i = bnv.SideListStart; i < bnv.SideListEnd; i++)
                {
                    AKBAElement side = akev.RoomSides[i];
                    for (int j = side.AdjacenyListStart; j < side.AdjacencyListEnd; j++)
                    {
                        AKAAElement qi = akev.RoomAdjacencies[j];
                        Vector3[] verts = new Vector3[4];
                        for (int k = 0; k < 4; k++)
                        {
                            verts[k] = points[pointIndices[qi.QuadIndex * 4 + k]];
                        }

                        DrawPolygon(verts, (Color.Blue * 0.3f));
                    }
                }
            }

            /// <summary>
            /// Builds two triangles per grid cell, corners (0,1,2) and (0,2,3), at slot (x + z *
            /// XGridTiles) * 6, colored by the cell's grid value, and draws all cells in one call.
            /// </summary>
            private void DrawBnvGrid(AKVAElement bnv)
            {
                byte[,] grid = bnv.GetGrid();
                VertexPositionColor[] gridVertices = new VertexPositionColor[bnv.XGridTiles * bnv.ZGridTiles * 6];
                for (int x = 0; x < bnv.XGridTiles; x++)
                {
                    for (int z = 0; z < bnv.ZGridTiles; z++)
                    {
                        // Cell x is centred at Min.X + GridTileSize * (XGridMargin + x) and
                        // reaches half a tile each way; with Min.X 0, tile size 4, margin 1 and x
                        // 0 it runs from 2 to 6.
                        float x0 = (bnv.BoundingBox.Min.X + bnv.GridTileSize * (bnv.XGridMargin + x - 0.5f));
                        float z0 = (bnv.BoundingBox.Min.Z + bnv.GridTileSize * (bnv.ZGridMargin + z - 0.5f));

                        float x1 = (bnv.BoundingBox.Min.X + bnv.GridTileSize * (bnv.XGridMargin + x + 0.5f));
                        float z1 = (bnv.BoundingBox.Min.Z + bnv.GridTileSize * (bnv.ZGridMargin + z + 0.5f));

                        // The negative inset pulls every edge inward by 0.05, so the example cell
                        // is drawn from 2.05 to 5.95 and a gap separates neighbouring cells.
                        float inset = -0.05f;
                        Vector3[] verts = new Vector3[4]
                        {
                            new Vector3(x0 - inset, 0, z0 - inset),
                            new Vector3(x1 + inset, 0, z0 - inset),
                            new Vector3(x1 + inset, 0, z1 + inset),
                            new Vector3(x0 - inset, 0, z1 + inset),
                        };

                        // We can interpolate the Y values from the plane's normal, but that's only valid
                        // for a floor-plane BNV.
                        for (int i = 0; i < verts.Length; i++)
                        {
                            // Solves the floor plane equation N·p + D = 0 for Y at the corner's X
                            // and Z, and the extra 0.1 lifts the cell just above the floor; a zero
                            // normal or a volume without the Horizontal flag falls back to the
                            // box's bottom.
                            if ((bnv.Flags & AKVAFlags.Horizontal) != 0 && bnv.Floor.Normal != Vector3.Zero)
                                verts[i].Y = (-bnv.Floor.D - bnv.Floor.Normal.Z * verts[i].Z - bnv.Floor.Normal.X * verts[i].X) / bnv.Floor.Normal.Y + 0.1f;
                            else
                                verts[i].Y = bnv.BoundingBox.Min.Y + 0.1f;
                        }

                        int t = (x + z * bnv.XGridTiles) * 6;
                        // Multiplying the whole color by a scales RGB as well as alpha, giving the
                        // premultiplied form that BlendState.AlphaBlend expects.
                        float a = 96 / 255f;
                        gridVertices[t++] = new VertexPositionColor(verts[0], gridColors[grid[x, z]] * a);
                        gridVertices[t++] = new VertexPositionColor(verts[1], gridColors[grid[x, z]] * a);
                        gridVertices[t++] = new VertexPositionColor(verts[2], gridColors[grid[x, z]] * a);
                        gridVertices[t++] = new VertexPositionColor(verts[0], gridColors[grid[x, z]] * a);
                        gridVertices[t++] = new VertexPositionColor(verts[2], gridColors[grid[x, z]] * a);
                        gridVertices[t++] = new VertexPositionColor(verts[3], gridColors[grid[x, z]] * a);
                    }
                }

                effect.CurrentTechnique = effect.ColorTechnique;
                effect.World = Matrix.Identity;
                effect.CurrentTechnique.Passes[0].Apply();
                device.DrawUserPrimitives(PrimitiveType.TriangleList, gridVertices, 0, gridVertices.Length / 3);
            }
        }
    }
}
