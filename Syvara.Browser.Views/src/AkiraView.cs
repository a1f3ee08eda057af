/*
 * Shows a level environment in 3D and lets the user pick things in it. The world quads, their
 * textures and an octree raycaster are built from the stored AKEV; when an ONLV is given, a skybox
 * and animated models are added as well. Each OnDraw first runs StartFrame, which updates the
 * raycaster and finds the camera's room. DrawFrame then draws the opaque quads, the models, the
 * sky, the transparent quads in BSP order, the selection and the overlays. Visibility rests on
 * raycaster.Age together with the show* toggles and the two name filters, which IsQuadVisible
 * applies to drawing, ray occlusion and mouse picking. A mouse click tests a ray against quads,
 * trigger volumes, sounds and flags, and passes the nearest hit to the selection service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Syvara.Files;
using Syvara.Browser.Views.Utils;
using System.IO;
using System.Diagnostics;
using Syvara.Browser.Framework;
using System.Drawing.Design;
using System.ComponentModel;
using Syvara.Browser.Views.Xna;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace Syvara.Browser.Views
{
	class AkiraView : GraphicsView, IInstanceView
	{
		/// <summary>
		/// Tolerance of 1/1024 for plane-side tests and the signed-area tests in PointInQuad and
		/// PointInTriangle, so points lying almost exactly on a plane or an edge fall to one fixed
		/// side.
		/// </summary>
		private const float eps = 1.0f / 1024.0f;

		/// <summary>
		/// Palette indexed by the byte values returned from AKVAElement.GetGrid(), so grid values
		/// must stay within 0..9. DrawBnvGrid draws these colors at half intensity, while
		/// DrawGridWithLines draws them at full intensity.
		/// </summary>
		private static readonly Color[] gridColors = new Color[]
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
			Color.Red
		};

		/// <summary>
		/// Null means no filter. When either filter is set, IsQuadVisible keeps only the quads
		/// whose akev.Debug entry matches it exactly, and DrawFrame leaves out the skybox and all
		/// overlays.
		/// </summary>
		private string fileNameFilter;
		private string objectNameFilter;

		private Random rand = new Random();
		private AKEVInstance akev;
		private ONLVInstance onlv;

		/// <summary>
		/// These arrays are aliases into the loaded AKEV taken in LoadContent. Quad i owns the
		/// entries 4i..4i+3 of pointIndices, and each of those entries indexes into points.
		/// </summary>
		private Vector3[] points;
		private int[] pointIndices;
		private Plane[] planes;
		private AGQGFlags[] quadFlags;
		private AGQGElement[] quads;
		private AGQCElement[] quadCollision;
		private Octtree octtree;
		/// <summary>
		/// Supplies the per-quad Age counters and the FrameChanged flag that decide which non-ghost
		/// quads get drawn.
		/// </summary>
		private OcttreeRaycaster raycaster;
		/// <summary>
		/// One bit per quad, cleared at the start of each transparent pass so that a quad reached
		/// through several BSP nodes is drawn only once.
		/// </summary>
		private BitVector transparentBitVector;

		/// <summary>
		/// Holds four vertices per quad in quad order. quadIndexBuffer draws any quad from it by
		/// using 4 * quadIndex as the base vertex.
		/// </summary>
		private VertexBuffer worldVertexBuffer;
		private TXMPInstance[] worldTextures;
		private IndexBuffer quadIndexBuffer;

		private VertexBuffer skyBoxVertexBuffer;
		private Texture2D[] skyBoxTextures;

		private RasterizerState wireframe;

		private List<Model> corpses;
		private List<Model> furnitureModels;
		private List<Model> objects;
		private List<BinaryObject> particles;

		private OTLFElement selectedNode;
		private Collection<BinaryObject> furniture;
		private Collection<BinaryObject> triggerVolumes;
		private TriggerVolumeObject selectedTriggerVolume;
		private Collection<BinaryObject> sounds;
		private SoundObject selectedSound;
		private Collection<BinaryObject> flags;
		private FlagObject selectedFlag;
		/// <summary>
		/// Index of the picked quad, or -1 when no quad is selected. DrawSelection reads it, and
		/// SelectedQuad exposes it to the property grid.
		/// </summary>
		private int selectedQuadIndex = -1;
		/// <summary>
		/// Cache of grid textures, one per room element, built the first time DrawBnvGrid needs
		/// one. UnloadContent disposes the textures and clears the cache.
		/// </summary>
		private Dictionary<AKVAElement, Texture2D> gridTextures = new Dictionary<AKVAElement, Texture2D>();
		/// <summary>
		/// Set on every frame by FindBnv. It stays null when the camera is in no room, and DrawBnv
		/// skips the highlighting of the current room in that case.
		/// </summary>
		private AKVAElement currentBnv;

		private Texture2D lensFlareTexture;

		/// <summary>
		/// The display toggles that OnKeyDown flips. They are read by IsQuadVisible, by the Draw*
		/// methods and by the HitTest* methods, so an overlay that is hidden cannot be picked
		/// either.
		/// </summary>
		bool showTextures = true;
		bool showFurniture = true;
		bool showVertexColors = true;
		bool showSounds = false;
		bool showFlags = false;
		bool showTriggerVolumes = false;
		bool showGeometry = true;
		bool showDoors = true;
		bool showGhosts = false;
		bool showCollision = false;
		bool showInvisible = false;
		bool showCurrentBnv = false;
		bool showOcttree = false;
		bool showWireframe = false;

		/// <summary>
		/// An object that can be drawn. All of its nodes share one vertex buffer and one index
		/// buffer, and each node holds its own offsets and its own array of transforms.
		/// </summary>
		class Model
		{
			public Syvara.Browser.Views.Xna.Geometry[] nodes;
			public VertexBuffer vertexBuffer;
			public IndexBuffer indexBuffer;
		}

		public AkiraView(IServiceProvider serviceProvider) : base(serviceProvider)
		{
		}

		/// <summary>
		/// Returns false as soon as any active filter or toggle rejects the quad. The same rule is
		/// used as the raycaster's occlusion filter, by both draw passes and by HitTestQuad, so
		/// hidden quads neither block rays nor take clicks. A quad hidden as a door is one whose
		/// ObjectId has the value 3 in its top byte, for example 0x03000012.
		/// </summary>
		private bool IsQuadVisible(int index)
		{
			if (fileNameFilter != null && akev.Debug[index].FileName != fileNameFilter)
				return false;

			if (objectNameFilter != null && akev.Debug[index].ObjectName != objectNameFilter)
				return false;

			if (!showInvisible && (quadFlags[index] & AGQGFlags.Invisible) != 0)
				return false;

			if (!showDoors && (quads[index].ObjectId >> 24) == 3)
				return false;

			if (!showFurniture && (quadFlags[index] & AGQGFlags.HasFurniture) != 0)
				return false;

			if (!showGhosts && (quadFlags[index] & (AGQGFlags.Ghost | AGQGFlags.GhostStab | AGQGFlags.GhostDan | AGQGFlags.GhostFan)) != 0)
				return false;

			// Collision quads are recognised by the exact name of their texture. Quads without a
			// texture are never hidden by this check.
			if (!showCollision && worldTextures[index] != null &&
				worldTextures[index].Name == "TXMPCOLLISION")
				return false;

			return true;
		}

		#region IInstanceView Members

		public string ObjectNameFilter
		{
			get { return objectNameFilter; }
			// The setter redraws only when the value really changes, so assigning the same filter
			// again costs nothing.
			set
			{
				if (objectNameFilter == value)
					return;

				objectNameFilter = value;
				Draw();
			}
		}

		public string FileNameFilter
		{
			get { return fileNameFilter; }
			set
			{
				if (fileNameFilter == value)
					return;

				fileNameFilter = value;
				Draw();
			}
		}

		public Instance Instance
		{
			// Returns the level when one was assigned, and otherwise the bare environment.
			get { return onlv == null ? akev as Instance : onlv; }
			set
			{
				// An ONLV brings its own AKEV, so both fields are filled in. An AKEV sets only
				// akev. A value of any other type leaves both fields as they were, but content is
				// still reloaded.
				if (value is ONLVInstance)
				{
					onlv = (ONLVInstance)value;
					this.akev = onlv.AKEV;
				}
				else if (value is AKEVInstance)
				{
					this.akev = (AKEVInstance)value;
				}

				this.FrameCount = int.MaxValue;
				ReloadContent();
			}
		}

		#endregion

		/// <summary>
		/// Does nothing beyond the base call when no environment is loaded. After that, every other
		/// draw method and hit test may rely on the arrays, the octtree and the raycaster existing.
		/// The loaders after the raycaster run in a fixed order: geometry, textures, sky, models,
		/// then the binary objects, the last of which may move the camera.
		/// </summary>
		protected override void LoadContent()
		{
			base.LoadContent();

			if (akev == null)
				return;

			points = akev.Points;
			pointIndices = akev.Quads.Points;
			planes = akev.Planes;
			quads = akev.Quads;
			quadFlags = akev.Quads.Flags;
			quadCollision = akev.QuadCollision;
			octtree = new Octtree(akev.Octtree);
			raycaster = new OcttreeRaycaster(akev, octtree);
			raycaster.OcclusionFilter = IsQuadVisible;
			// Sized to the quad count, because DrawBspNode indexes it by quad index.
			transparentBitVector = new BitVector(akev.Quads.Count);

			furnitureModels = new List<Model>();
			objects = new List<Model>();
			corpses = new List<Model>();
			particles = new List<BinaryObject>();

			LoadEnvironment();
			LoadTextures();
			LoadSkyBox();
			LoadObjects();
			LoadBinaryObjects();

			// Two triangles (0,1,2) and (0,2,3) fan across a quad's four corners. The draw calls
			// offset them by a base vertex of 4 * quadIndex, so this one small buffer serves every
			// quad.
			quadIndexBuffer = CreateIndexBuffer(new ushort[]
			{
				0, 1, 2,
				0, 2, 3
			});


		}

		/// <summary>
		/// Expands every quad into its own four vertices, so colors and texture coordinates are
		/// stored per corner and not per shared point. For example, quad 5 fills vertices 20..23
		/// from pointIndices[20..23], and the matching Colors and TexCoords slots.
		/// </summary>
		private void LoadEnvironment()
		{
			// load world polygons
			VertexPositionColorTexture[] worldVertices = new VertexPositionColorTexture[quads.Length * 4];

			for (int i = 0; i < quads.Length; i++)
			{
				int vertexIndex = i * 4;
				int pointIndex = i * 4;
				for (int j = 0; j < 4; j++)
				{
					worldVertices[vertexIndex + j].Position = points[pointIndices[pointIndex + j]];
					worldVertices[vertexIndex + j].Color = new Color(akev.Quads.Colors[pointIndex + j].ToVector3());
					worldVertices[vertexIndex + j].TextureCoordinate = akev.TexCoords[akev.Quads.TexCoords[pointIndex + j]];
				}
			}

			worldVertexBuffer = new VertexBuffer(
				GraphicsDevice,
				typeof(VertexPositionColorTexture),
				worldVertices.Length,
				BufferUsage.None);

			worldVertexBuffer.SetData(worldVertices);
		}

		private void LoadTextures()
		{
			// Holds one entry per quad, not per texture. An entry stays null when the quad's
			// texture slot is null, and SetTexture then binds nothing for that quad.
			worldTextures = new TXMPInstance[akev.Quads.Count];
			for (int i = 0; i < worldTextures.Length; i++)
			{
				TXMPInstance texture = akev.Textures[akev.QuadTextures[i]];
				if (texture != null)
				{
					worldTextures[i] = texture;
					texture.Load(GraphicsDevice);
				}
			}
		}

		/// <summary>
		/// Builds a cube of half-size 4096 (1 &lt;&lt; 12) around the origin with four
		/// strip-ordered vertices per face. The buffer is sized for seven slots (28 vertices), but
		/// only the first six faces are filled here. Slot 6 is left for an additively drawn layer
		/// that DrawSkyBox draws only when its texture is set.
		/// </summary>
		private void LoadSkyBox()
		{
			if (onlv == null || onlv.ONSK == null)
				return;

			skyBoxTextures = new Texture2D[7];

			Vector3 min = new Vector3(-1 << 12, -1 << 12, -1 << 12);
			Vector3 max = new Vector3(1 << 12, 1 << 12, 1 << 12);

			VertexPositionTexture[] skyBoxVertices = new VertexPositionTexture[skyBoxTextures.Length * 4];

			// Bottom
			skyBoxVertices[0] = new VertexPositionTexture(new Vector3(max.X, min.Y, max.Z), Vector2.Zero);
			skyBoxVertices[1] = new VertexPositionTexture(new Vector3(min.X, min.Y, max.Z), Vector2.UnitX);
			skyBoxVertices[2] = new VertexPositionTexture(new Vector3(min.X, min.Y, min.Z), Vector2.UnitY);
			skyBoxVertices[3] = new VertexPositionTexture(new Vector3(max.X, min.Y, min.Z), Vector2.One);
			// Only the bottom face is optional. The other five faces load their texture without a
			// null check.
			if (onlv.ONSK.Bottom != null)
				skyBoxTextures[0] = onlv.ONSK.Bottom.Load(GraphicsDevice);

			// Top
			skyBoxVertices[7] = new VertexPositionTexture(new Vector3(min.X, max.Y, min.Z), Vector2.One);
			skyBoxVertices[5] = new VertexPositionTexture(new Vector3(min.X, max.Y, max.Z), Vector2.UnitX);
			skyBoxVertices[6] = new VertexPositionTexture(new Vector3(max.X, max.Y, min.Z), Vector2.UnitY);
			skyBoxVertices[4] = new VertexPositionTexture(new Vector3(max.X, max.Y, max.Z), Vector2.Zero);
			skyBoxTextures[1] = onlv.ONSK.Top.Load(GraphicsDevice);

			// Left
			skyBoxVertices[8] = new VertexPositionTexture(new Vector3(max.X, min.Y, min.Z), Vector2.One);
			skyBoxVertices[9] = new VertexPositionTexture(new Vector3(max.X, min.Y, max.Z), Vector2.UnitY);
			skyBoxVertices[10] = new VertexPositionTexture(new Vector3(max.X, max.Y, min.Z), Vector2.UnitX);
			skyBoxVertices[11] = new VertexPositionTexture(new Vector3(max.X, max.Y, max.Z), Vector2.Zero);
			skyBoxTextures[2] = onlv.ONSK.Left.Load(GraphicsDevice);

			// Right
			skyBoxVertices[12] = new VertexPositionTexture(new Vector3(min.X, min.Y, min.Z), Vector2.UnitY);
			skyBoxVertices[13] = new VertexPositionTexture(new Vector3(min.X, min.Y, max.Z), Vector2.One);
			skyBoxVertices[14] = new VertexPositionTexture(new Vector3(min.X, max.Y, min.Z), Vector2.Zero);
			skyBoxVertices[15] = new VertexPositionTexture(new Vector3(min.X, max.Y, max.Z), Vector2.UnitX);
			skyBoxTextures[3] = onlv.ONSK.Right.Load(GraphicsDevice);

			// Front
			skyBoxVertices[16] = new VertexPositionTexture(new Vector3(min.X, min.Y, min.Z), Vector2.One);
			skyBoxVertices[17] = new VertexPositionTexture(new Vector3(min.X, max.Y, min.Z), Vector2.UnitX);
			skyBoxVertices[18] = new VertexPositionTexture(new Vector3(max.X, min.Y, min.Z), Vector2.UnitY);
			skyBoxVertices[19] = new VertexPositionTexture(new Vector3(max.X, max.Y, min.Z), Vector2.Zero);
			skyBoxTextures[4] = onlv.ONSK.Front.Load(GraphicsDevice);

			// Back
			skyBoxVertices[20] = new VertexPositionTexture(new Vector3(min.X, min.Y, max.Z), Vector2.UnitY);
			skyBoxVertices[21] = new VertexPositionTexture(new Vector3(min.X, max.Y, max.Z), Vector2.Zero);
			skyBoxVertices[22] = new VertexPositionTexture(new Vector3(max.X, min.Y, max.Z), Vector2.One);
			skyBoxVertices[23] = new VertexPositionTexture(new Vector3(max.X, max.Y, max.Z), Vector2.UnitX);
			skyBoxTextures[5] = onlv.ONSK.Back.Load(GraphicsDevice);

			skyBoxVertexBuffer = CreateVertexBuffer(skyBoxVertices);
		}

		/// <summary>
		/// Builds one Model for each object that has nodes and a DoorId of 0. Objects with any
		/// other DoorId are not turned into models here.
		/// </summary>
		private void LoadObjects()
		{
			if (onlv == null)
				return;

			objects = new List<Model>();

			foreach (OBOAElement oas in onlv.OBOA)
			{
				M3GAInstance nodes = oas.Nodes;
				OBANInstance animation = oas.Animation;

				if (nodes == null || oas.DoorId != 0x00)
					continue;

				List<VertexPositionNormalTexture> vertices = new List<VertexPositionNormalTexture>();
				List<ushort> indices = new List<ushort>();

				// Every node of an object appends to the shared vertices and indices lists, so one
				// vertex buffer and one index buffer serve the whole object.
				List<Geometry> geometries = new List<Geometry>();

				for (int i = 0; i < nodes.Count; i++)
				{
					geometries.Add(CreateGeometry(nodes[i], vertices, indices));
				}

				Matrix[] transforms;

				// An object without animation gets a single transform, its Origin. An animated
				// object gets one matrix per animation frame, and DrawModels cycles through them.
				if (animation == null)
				{
					transforms = new Matrix[] { oas.Origin };
				}
				else
				{
					transforms = SampleAnimation(animation);
				}

				foreach (Geometry g in geometries)
					g.Transforms = transforms;

				// Objects that produce no geometry or no vertices are dropped instead of getting
				// empty buffers.
				if (geometries.Count > 0 && vertices.Count > 0)
				{
					Model model = new Model()
					{
						nodes = geometries.ToArray(),
						vertexBuffer = CreateVertexBuffer(vertices.ToArray()),
						indexBuffer = CreateIndexBuffer(indices.ToArray())
					};

					objects.Add(model);
				}
			}
		}

		/// <summary>
		/// Samples the keyframes into one matrix per frame, with Frames[i].Time used as the frame
		/// index. Between two keys at times n and next, the frames n..next-1 are interpolated
		/// linearly. For example, keys at 0 and 4 give frames 0..3 the amounts 0, 0.25, 0.5 and
		/// 0.75, and the next segment or the last key writes frame 4. Every key's Time must be
		/// below Length, or the write goes out of range.
		/// </summary>
		private static Matrix[] SampleAnimation(OBANInstance animation)
		{
			Matrix[] matrices = new Matrix[animation.Length];

			for (int i = 0; i < animation.Frames.Length; i++)
			{
				int n = animation.Frames[i].Time;

				if (i == animation.Frames.Length - 1)
				{
					matrices[n] =
						animation.Scale *
						Matrix.CreateFromQuaternion(animation.Frames[i].Rotation) *
						Matrix.CreateTranslation(animation.Frames[i].Translation);
				}
				else
				{
					int next = animation.Frames[i + 1].Time;

					Vector3 fromT = animation.Frames[i].Translation;
					Vector3 toT = animation.Frames[i + 1].Translation;
					Quaternion fromR = animation.Frames[i].Rotation;
					Quaternion toR = animation.Frames[i + 1].Rotation;

					for (int j = n; j < next; j++)
					{
						float amount = (float)(j - n) / (next - n);

						Quaternion rot = Quaternion.Lerp(fromR, toR, amount);
						Vector3 trans = Vector3.Lerp(fromT, toT, amount);

						// XNA multiplies row vectors, so this applies the scale first, then the
						// rotation and then the translation.
						matrices[j] = animation.Scale * Matrix.CreateFromQuaternion(rot) * Matrix.CreateTranslation(trans);
					}
				}
			}

			return matrices;
		}

		private void LoadBinaryObjects()
		{
			BINAInstance bina;

			// Each object collection is looked up by instance name in the same file. A missing
			// instance leaves the matching field as it was, and that field is null on a first
			// load, which the Draw* and HitTest* methods check for.
			bina = akev.File.GetInstance<BINAInstance>("CJBOFurniture");
			if (bina != null)
				furniture = bina.Collection;

			bina = akev.File.GetInstance<BINAInstance>("CJBOTrigger Volume");
			if (bina != null)
				triggerVolumes = bina.Collection;

			bina = akev.File.GetInstance<BINAInstance>("CJBOFlag");
			if (bina != null)
				flags = bina.Collection;

			bina = akev.File.GetInstance<BINAInstance>("CJBOSound");
			if (bina != null)
				sounds = bina.Collection;
			
			bina = akev.File.GetInstance<BINAInstance>("CJBOCharacter");
			if (bina != null && bina.Collection != null)
			{
				// Places the camera 15 units above the first character on the Player1 team and
				// turns it to that character's heading, with pitch level. Later characters on the
				// same team are ignored.
				foreach (CharacterObject character in bina.Collection)
				{
					if (character.Team == CharacterTeam.Player1)
					{
						Camera.Position = character.Position + new Vector3(0, 15, 0);
						Camera.Yaw = -character.Rotation.Y;
						Camera.Pitch = 0;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Frees the GPU resources that LoadContent and the draw passes created. Animated world
		/// textures also unload each of their frames, and the grid cache is emptied so that
		/// DrawBnvGrid rebuilds it against the next device.
		/// </summary>
		protected override void UnloadContent()
		{
			base.UnloadContent();

			if (worldVertexBuffer != null)
				worldVertexBuffer.Dispose();

			if (quadIndexBuffer != null)
				quadIndexBuffer.Dispose();

			if (skyBoxVertexBuffer != null)
				skyBoxVertexBuffer.Dispose();

			if (objects != null)
			{
				foreach (Model model in objects)
				{
					model.vertexBuffer.Dispose();
					model.indexBuffer.Dispose();
				}
			}

			if (worldTextures != null)
			{
				foreach (TXMPInstance texture in worldTextures)
				{
					if (texture != null)
					{
						texture.Unload();
						if (texture.Animation != null)
						foreach (TXMPInstance frame in texture.Animation)
						{
							if (frame != null)
								frame.Unload();
						}
					}
				}
			}

			if (skyBoxTextures != null)
			{
				foreach (Texture2D texture in skyBoxTextures)
				{
					if (texture != null)
						texture.Dispose();
				}
			}

			foreach (Texture2D texture in gridTextures.Values)
				texture.Dispose();
			gridTextures.Clear();

		}

		protected override void OnDraw()
		{
			base.OnDraw();

			if (akev == null)
				return;

			// The wireframe state is created on first use and kept. Both modes turn culling off,
			// so quads are visible from either side.
			if (showWireframe)
			{
				if (wireframe == null)
				{
					wireframe = new RasterizerState();
					wireframe.CullMode = CullMode.None;
					wireframe.FillMode = FillMode.WireFrame;
				}

				device.RasterizerState = wireframe;
			}
			else
				device.RasterizerState = RasterizerState.CullNone;

			StartFrame();
			DrawFrame();
		}

		/// <summary>
		/// Must run before DrawFrame. The raycaster update sets the Age values and FrameChanged
		/// that both quad passes read, and FindBnv sets currentBnv for DrawBnv and for the next
		/// selection.
		/// </summary>
		private void StartFrame()
		{
			raycaster.StartFrame(Camera);
			FindBnv();
		}

		/// <summary>
		/// The order matters. Opaque quads write depth first, so the sky, drawn after them with
		/// depth test only, shows only where no geometry lies. Transparent quads come last so they
		/// blend over everything behind them. The overlays test depth without writing it, so they
		/// hide behind the world but never hide one another.
		/// </summary>
		private void DrawFrame()
		{
			bool filtered = objectNameFilter != null || fileNameFilter != null;

			if (showGeometry)
			{
				DrawQuadsSolid();
				DrawModels();
				if (!filtered) DrawSkyBox();
				DrawQuadsTransparent();
			}

			DrawSelection();

			if (!filtered)
			{
				device.DepthStencilState = DepthStencilState.DepthRead;

				DrawBnv();
				DrawTriggerVolumes();
				DrawFlags();
				DrawSounds();
			}
		}

		/// <summary>
		/// Draws every quad that passes IsQuadVisible, has a positive raycaster age or a ghost
		/// flag, and is not TransparentNoGlass. Those transparent quads are left to the BSP pass.
		/// </summary>
		private void DrawQuadsSolid()
		{
			device.BlendState = BlendState.Opaque;
			device.DepthStencilState = DepthStencilState.Default;

			device.SetVertexBuffer(worldVertexBuffer);
			device.Indices = quadIndexBuffer;

			effect.CurrentTechnique = showVertexColors ?
				effect.EnvColorTextureTechnique :
				effect.EnvTextureTechnique;
			effect.CurrentTechnique.Passes[0].Apply();

			for (int i = 0; i < quads.Length; i++)
			{
				AGQGFlags flags = quadFlags[i];

				int age = raycaster.Age[i];

				bool visible =
					IsQuadVisible(i) &&
					(age > 0 || (flags & (AGQGFlags.Ghost | AGQGFlags.GhostStab | AGQGFlags.GhostDan | AGQGFlags.GhostFan)) != 0) &&
					(flags & AGQGFlags.TransparentNoGlass) == 0;

				if (visible)
				{
					// On each frame the raycaster marks as changed, the age of each drawn quad
					// drops by one. A non-ghost quad stops being drawn once its age reaches zero.
					if (raycaster.FrameChanged && age > 0)
						raycaster.Age[i] = (byte)(age - 1);

					SetTexture(i);

					// Beam quads are single triangles, drawn unindexed from their first three
					// vertices. All other quads use the shared two-triangle index buffer with base
					// vertex 4i.
					if ((flags & AGQGFlags.Beam) != 0)
						device.DrawPrimitives(PrimitiveType.TriangleList, (i * 4), 1);
					else
						device.DrawIndexedPrimitives(PrimitiveType.TriangleList, (i * 4), 0, 4 * 1, 0, 2);

					DrawPrimitiveCount += 1;
				}
			}
		}

		/// <summary>
		/// Walks the alpha BSP tree from node 0, which must be the root. An empty tree means there
		/// is nothing to blend. Depth is read but not written, so transparent quads do not hide
		/// each other through the depth buffer.
		/// </summary>
		private void DrawQuadsTransparent()
		{
			if (akev.AlphaBspTree.Count == 0)
				return;

			device.BlendState = BlendState.NonPremultiplied;
			device.DepthStencilState = DepthStencilState.DepthRead;

			device.Indices = quadIndexBuffer;
			device.SetVertexBuffer(worldVertexBuffer);

			effect.CurrentTechnique = effect.EnvColorTextureTechnique;
			effect.CurrentTechnique.Passes[0].Apply();

			transparentBitVector.Clear();
			DrawBspNode(akev.AlphaBspTree[0], transparentBitVector);
		}

		/// <summary>
		/// Sets up the device and effect for DrawTransparentQuad. It must run before
		/// DrawTransparentQuad is called, because that method only binds a texture and issues the
		/// draw.
		/// </summary>
		private void BeginDrawTransparentQuads()
		{
			device.BlendState = BlendState.NonPremultiplied;
			device.DepthStencilState = DepthStencilState.DepthRead;

			device.Indices = quadIndexBuffer;
			device.SetVertexBuffer(worldVertexBuffer);

			effect.CurrentTechnique = effect.ColorTextureTechnique;
			effect.Color = Color.White;
			effect.World = Matrix.Identity;
			effect.CurrentTechnique.Passes[0].Apply();
		}

		/// <summary>
		/// Recursive back-to-front traversal: the subtree on the camera's far side is drawn first,
		/// then this node's quad, then the near subtree. The sign bit of PlaneIndex means the plane
		/// is used flipped. For example, 0x80000005 selects planes[5] with both its normal and D
		/// negated. The recursion goes as deep as the tree.
		/// </summary>
		private void DrawBspNode(ABNAElement node, BitVector rendered)
		{
			int planeIndex = node.PlaneIndex;
			Plane plane = planes[planeIndex & 0x7fffffff];

			// Fix normal
			if (planeIndex < 0)
			{
				plane.Normal = -plane.Normal;
				plane.D = -plane.D;
			}

			// A camera within eps of the plane counts as behind it.
			bool inFrontOfPlane = plane.DotCoordinate(Camera.Position) >= eps;

			// The far side first, so that nearer quads blend over farther ones.
			int next = inFrontOfPlane
				? node.BackChildIndex
				: node.FrontChildIndex;

			if (next != -1)
				DrawBspNode(akev.AlphaBspTree[next], rendered);

			int quadIndex = node.QuadIndex;
			int age = raycaster.Age[quadIndex];
			AGQGFlags flags = quadFlags[quadIndex];

			// The same visibility rule as the solid pass, without the TransparentNoGlass test,
			// plus the bit that stops a second draw of a quad shared by several nodes.
			if (IsQuadVisible(quadIndex) &&
				(age > 0 || (flags & (AGQGFlags.Ghost | AGQGFlags.GhostStab | AGQGFlags.GhostDan | AGQGFlags.GhostFan)) != 0) &&
				rendered[quadIndex] == false)
			{
				{
					rendered[quadIndex] = true;
					if (raycaster.FrameChanged && age > 0)
						raycaster.Age[quadIndex] = (byte)(age - 1);

					SetTexture(quadIndex);

					if ((flags & AGQGFlags.Beam) != 0)
						device.DrawPrimitives(PrimitiveType.TriangleList, (quadIndex * 4), 1);
					else
						device.DrawIndexedPrimitives(PrimitiveType.TriangleList, (quadIndex * 4), 0, 4 * 1, 0, 2 * 1);

					DrawPrimitiveCount += 1;
				}
			}

			next = inFrontOfPlane
				? node.FrontChildIndex
				: node.BackChildIndex;

			if (next != -1)
				DrawBspNode(akev.AlphaBspTree[next], rendered);
		}

		/// <summary>
		/// Each node picks its transform by RealTimeFrame modulo its own transform count.
		/// Unanimated objects have one transform, so they always use index 0.
		/// </summary>
		private void DrawModels()
		{
			foreach (Model model in objects)
			{
				device.SetVertexBuffer(model.vertexBuffer);
				device.Indices = model.indexBuffer;

				foreach (Syvara.Browser.Views.Xna.Geometry node in model.nodes)
					node.Draw(
						device,
						effect,
						RealTimeFrame % node.Transforms.Length);
			}
		}

		/// <summary>
		/// The world matrix follows the camera position, so the cube stays centred on the viewer
		/// and never gets closer.
		/// </summary>
		private void DrawSkyBox()
		{
			if (skyBoxTextures == null)
				return;

			device.BlendState = BlendState.Opaque;
			device.DepthStencilState = DepthStencilState.DepthRead;

			device.SetVertexBuffer(skyBoxVertexBuffer);

			effect.CurrentTechnique = effect.TextureTechnique;
			effect.World = Matrix.CreateTranslation(Camera.Position);

			for (int i = 0; i < 6; i++)
			{
				if (skyBoxTextures[i] != null)
				{
					effect.Texture0 = skyBoxTextures[i];
					effect.CurrentTechnique.Passes[0].Apply();
					device.DrawPrimitives(PrimitiveType.TriangleStrip, i * 4, 2);
				}
			}

			// Slot 6 is drawn with additive blending after the six faces so that it brightens
			// them. It is skipped while its texture is null.
			device.BlendState = BlendState.Additive;
			for (int i = 6; i < 7; i++)
			{
				if (skyBoxTextures[i] != null)
				{
					effect.Texture0 = skyBoxTextures[i];
					effect.CurrentTechnique.Passes[0].Apply();
					device.DrawPrimitives(PrimitiveType.TriangleStrip, i * 4, 2);
				}
			}
		}

		private void DrawTriggerVolumes()
		{
			if (triggerVolumes == null || !showTriggerVolumes)
				return;

			device.BlendState = BlendState.NonPremultiplied;

			foreach (TriggerVolumeObject trigger in triggerVolumes)
			{
				// Position is the minimum corner and Size the extent, the same box that
				// HitTestTriggerVolume tests.
				DrawSolidBox(trigger.Position, trigger.Size, new Color(255, 64, 0, 64));
			}

			if (selectedTriggerVolume != null)
			{
				DrawWireframeBox(
					selectedTriggerVolume.Position,
					selectedTriggerVolume.Size,
					Color.LightGreen);
			}
		}

		private void DrawFlags()
		{
			if (flags == null || !showFlags)
				return;

			device.BlendState = BlendState.Opaque;

			foreach (FlagObject flag in flags)
			{
				// Each flag is a 2-unit cube centred on its position, matching the box used in
				// HitTestFlag.
				DrawSolidBox(
					flag.Position - Vector3.One,
					Vector3.One * 2,
					flag.Color);

			}

			if (selectedFlag != null)
			{
				DrawWireframeBox(
					selectedFlag.Position - Vector3.One,
					Vector3.One * 2,
					Color.LightGreen);
			}
		}

		private void DrawSounds()
		{
			if (sounds == null || !showSounds)
				return;

			device.BlendState = BlendState.Opaque;

			foreach (SoundObject sound in sounds)
			{
				DrawSolidBox(
					sound.Position - Vector3.One,
					Vector3.One * 2,
					new Color(0, 255, 255, 64));
			}

			if (selectedSound != null)
			{
				device.BlendState = BlendState.NonPremultiplied;

				// A box sound shows its bounding box extent centred on the sound's position. Any
				// other geometry type shows two wireframe spheres, one for the minimum distance
				// and one for the maximum.
				if (selectedSound.GeometryType == GeometryType.Box)
				{
					Vector3 size = selectedSound.BoundingBox.Max - selectedSound.BoundingBox.Min;

					DrawSolidBox(
						selectedSound.Position - size / 2,
						size,
						new Color(0, 0, 255, 72));

					DrawWireframeBox(
						selectedSound.Position - size / 2,
						size,
						Color.LightGreen);
				}
				else
				{
					DrawWireframeSphere(
						selectedSound.Position,
						selectedSound.MinDistance,
						Color.Blue);

					DrawWireframeSphere(
						selectedSound.Position,
						selectedSound.MaxDistance,
						Color.LightBlue);
				}
			}
		}

		/// <summary>
		/// Checks run in priority order. The NoTexture flag always binds BlueTexture. With textures
		/// hidden, opaque quads get WhiteTexture and TransparentNoGlass quads get
		/// TransparentTexture. A quad without a texture entry binds nothing, so whatever texture is
		/// already bound stays in use.
		/// </summary>
		private void SetTexture(int quadIndex)
		{
			if ((quadFlags[quadIndex] & AGQGFlags.NoTexture) != 0)
			{
				device.Textures[0] = BlueTexture;
				return;
			}

			if (!showTextures)
			{
				if (((quadFlags[quadIndex] & AGQGFlags.TransparentNoGlass) == 0))
					device.Textures[0] = WhiteTexture;
				else
					device.Textures[0] = TransparentTexture;
				return;
			}

			TXMPInstance texture = this.worldTextures[quadIndex];
			if (texture == null)
				return;

			TXANInstance animation = texture.Animation;

			// not animated
			if (animation == null)
			{
				device.Textures[0] = texture.Texture;
				return;
			}

			// The animation advances one frame every Speed real-time frames.
			int frame = RealTimeFrame / animation.Speed;

			int textureFrame;

			// The random mode picks a new frame on every call, so each quad using the texture may
			// show a different frame in the same draw.
			if ((texture.Flags & TXMPFlags.AnimRandom) != 0)
				textureFrame = rand.Next(0, animation.Count);
			else if ((texture.Flags & TXMPFlags.Bidir) != 0)
			{
				// Ping-pong playback with a period of 2*Count-1. For Count = 4 the period is 7,
				// and frame % 7 = 0..6 maps to the frames 0, 1, 2, 3, 3, 2, 1.
				int twice = animation.Count * 2 - 1;
				textureFrame = frame % twice;
				if (textureFrame >= animation.Count)
					textureFrame = twice - textureFrame;
			}
			else
				textureFrame = frame % animation.Count;

			// Frame 0 is the base texture itself, and later frames come from the animation
			// entries.
			if (textureFrame == 0)
				device.Textures[0] = texture.Texture;
			else
				device.Textures[0] = animation[textureFrame].Texture;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			switch (e.KeyData)
			{
				case Keys.D:
					showDoors = !showDoors;
					break;

				case Keys.T:
					showTextures = !showTextures;
					break;

				case Keys.O:
					showOcttree = !showOcttree;
					break;

				case Keys.F:
					showFurniture = !showFurniture;
					break;

				case Keys.P:
					showGhosts = !showGhosts;
					break;

				case Keys.N:
					showCollision = !showCollision;
					break;

				case Keys.I:
					showInvisible = !showInvisible;
					break;

				case Keys.L:
					showVertexColors = !showVertexColors;
					break;

				case Keys.F5:
					showFlags = !showFlags;
					break;

				case Keys.F6:
					showSounds = !showSounds;
					break;

				case Keys.F7:
					showTriggerVolumes = !showTriggerVolumes;
					break;

				case Keys.F8:
					showWireframe = !showWireframe;
					break;

				case Keys.B:
					showCurrentBnv = !showCurrentBnv;
					break;

				case Keys.E:
					showGeometry = !showGeometry;
					break;

				// Keys without a mapping return early, so they cause no redraw and stay unhandled
				// for other handlers.
				default:
					return;
			}

			Draw();
			e.Handled = true;
		}

		/// <summary>
		/// Outlines the picked quad with a closed line strip of five vertices (the first corner
		/// repeated), which gives four segments. When the octtree overlay is on, it also outlines
		/// each octtree leaf listed for the quad.
		/// </summary>
		private void DrawSelection()
		{
			if (selectedQuadIndex == -1)
				return;

			device.BlendState = BlendState.NonPremultiplied;
			device.DepthStencilState = DepthStencilState.Default;

			effect.CurrentTechnique = effect.ColorTechnique;
			effect.World = Matrix.Identity;
			effect.CurrentTechnique.Passes[0].Apply();

			VertexPositionColor[] vertices = new VertexPositionColor[]
			{
				new VertexPositionColor(points[pointIndices[selectedQuadIndex*4+0]], Color.LightGreen),
				new VertexPositionColor(points[pointIndices[selectedQuadIndex*4+1]], Color.LightGreen),
				new VertexPositionColor(points[pointIndices[selectedQuadIndex*4+2]], Color.LightGreen),
				new VertexPositionColor(points[pointIndices[selectedQuadIndex*4+3]], Color.LightGreen),
				new VertexPositionColor(points[pointIndices[selectedQuadIndex*4+0]], Color.LightGreen),
			};

			device.DrawUserPrimitives(PrimitiveType.LineStrip, vertices, 0, 4);

			if (showOcttree)
			{
				BoundingBox quadBox = akev.QuadCollision[selectedQuadIndex].BoundingBox;

				List<PackedPositionSize> boxes;
                if (octtree.quadLeafBoxes.TryGetValue(selectedQuadIndex, out boxes))
				{
					foreach (PackedPositionSize leaf in boxes)
					{
						Vector3 position = new Vector3(leaf.MaxX, leaf.MaxY, leaf.MaxZ);
						Vector3 size = new Vector3(leaf.Size);

						// OTLF nodes seems to be associated with the max
						// corner, not the min (?)
						DrawWireframeBox(position - size, size, Color.Red);
					}
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// Only a plain left click selects. Control-clicks are left to the base class.
			if (e.Button != MouseButtons.Left || (ModifierKeys & Keys.Control) != 0)
				return;

			ISelectionService selection = GetService<ISelectionService>();
			Point location = new Point(e.X, e.Y);

			float quadIntersectionDistance;
			selectedQuadIndex = HitTestQuad(location, out quadIntersectionDistance);

			float triggerVolumeIntersectionDistance;
			selectedTriggerVolume =
				HitTestTriggerVolume(location, out triggerVolumeIntersectionDistance);

			float soundIntersectionDistance;
			selectedSound =
				HitTestSound(location, out soundIntersectionDistance);

			float flagIntersectionDistance;
			selectedFlag =
				HitTestFlag(location, out flagIntersectionDistance);

			// All four hit tests report distances along the same normalised ray, and
			// float.MaxValue when nothing is hit, so they can be compared. A sound wins a tie with
			// a quad, while a flag or trigger volume must be strictly nearer. For example, a flag
			// and a quad both at 10 select the quad. When no quad is hit, any hit object wins.
			if (selectedSound != null && soundIntersectionDistance <= quadIntersectionDistance)
			{
				selectedTriggerVolume = null;
				selectedQuadIndex = -1;
				selectedFlag = null;

				if (selection != null)
					selection.SetSelectedObject(selectedSound);
			}
			else if (selectedFlag != null && flagIntersectionDistance < quadIntersectionDistance)
			{
				selectedTriggerVolume = null;
				selectedQuadIndex = -1;
				selectedSound = null;

				if (selection != null)
					selection.SetSelectedObject(selectedFlag);
			}
			else if (selectedTriggerVolume != null && triggerVolumeIntersectionDistance < quadIntersectionDistance)
			{
				selectedFlag = null;
				selectedQuadIndex = -1;
				selectedSound = null;

				if (selection != null)
					selection.SetSelectedObject(selectedTriggerVolume);
			}
			else
			{
				selectedTriggerVolume = null;
				selectedSound = null;
				selectedFlag = null;

				if (selection != null)
				{
					// A click on empty space clears the selection service's object.
					if (selectedQuadIndex == -1)
						selection.SetSelectedObject(null);
					else
						selection.SetSelectedObject(new SelectedQuad(akev, selectedQuadIndex, selectedNode, currentBnv));
				}
			}

			Draw();
		}

		/// <summary>
		/// Builds a pick ray from the unprojected near point (depth 0) to the far point (depth 1)
		/// and returns the nearest trigger box it enters. Hidden or missing volumes return null
		/// with a distance of float.MaxValue.
		/// </summary>
		private TriggerVolumeObject HitTestTriggerVolume(
			Point location,
			out float nearestIntersection)
		{
			nearestIntersection = float.MaxValue;

			if (triggerVolumes == null || !showTriggerVolumes)
				return null;

			Vector3 point1 = Camera.Unproject(
				device,
				new Vector3(location.X, location.Y, 0));

			Vector3 point2 = Camera.Unproject(
				device,
				new Vector3(location.X, location.Y, 1));

			Vector3 direction = point2 - point1;
			direction.Normalize();

			Ray ray = new Ray(point1, direction);
			TriggerVolumeObject nearestTrigger = null;

			foreach (TriggerVolumeObject trigger in triggerVolumes)
			{
				BoundingBox triggerBoundingBox = new BoundingBox(
					trigger.Position,
					trigger.Position + trigger.Size);

				float? intersection = triggerBoundingBox.Intersects(ray);

				if (intersection.HasValue && intersection.Value < nearestIntersection)
				{
					nearestIntersection = intersection.Value;
					nearestTrigger = trigger;
				}
			}

			return nearestTrigger;
		}

		/// <summary>
		/// Same ray test as HitTestTriggerVolume, against the 2-unit cube drawn for each flag.
		/// </summary>
		private FlagObject HitTestFlag(
			Point location,
			out float nearestIntersection)
		{
			nearestIntersection = float.MaxValue;

			if (flags == null || !showFlags)
				return null;

			Vector3 point1 = Camera.Unproject(
				device,
				new Vector3(location.X, location.Y, 0));

			Vector3 point2 = Camera.Unproject(
				device,
				new Vector3(location.X, location.Y, 1));

			Vector3 direction = point2 - point1;
			direction.Normalize();

			Ray ray = new Ray(point1, direction);
			FlagObject nearestFlag = null;

			foreach (FlagObject flag in flags)
			{
				BoundingBox flagBoundingBox = new BoundingBox(
					flag.Position - Vector3.One,
					flag.Position + Vector3.One);

				float? intersection = flagBoundingBox.Intersects(ray);

				if (intersection.HasValue && intersection.Value < nearestIntersection)
				{
					nearestIntersection = intersection.Value;
					nearestFlag = flag;
				}
			}

			return nearestFlag;
		}

		/// <summary>
		/// Same ray test against the 2-unit cube drawn for each sound, not against its bounding box
		/// or its distance spheres.
		/// </summary>
		private SoundObject HitTestSound(
			Point location,
			out float nearestIntersection)
		{
			nearestIntersection = float.MaxValue;

			if (sounds == null || !showSounds)
				return null;

			Vector3 point1 = Camera.Unproject(
				device,
				new Vector3(location.X, location.Y, 0));

			Vector3 point2 = Camera.Unproject(
				device,
				new Vector3(location.X, location.Y, 1));

			Vector3 direction = point2 - point1;
			direction.Normalize();

			Ray ray = new Ray(point1, direction);
			SoundObject nearestSound = null;

			foreach (SoundObject sound in sounds)
			{
				BoundingBox soundBoundingBox = new BoundingBox(
					sound.Position - Vector3.One,
					sound.Position + Vector3.One);

				float? intersection = soundBoundingBox.Intersects(ray);

				if (intersection.HasValue && intersection.Value < nearestIntersection)
				{
					nearestIntersection = intersection.Value;
					nearestSound = sound;
				}
			}

			return nearestSound;
		}

		/// <summary>
		/// Tests every quad that passes IsQuadVisible, whatever its raycaster age, so a quad can be
		/// picked even when it is not being drawn. The ray meets the quad's plane, and the hit
		/// point is then checked inside the quad in 2D. It also records the octtree leaf that holds
		/// the hit point, and shows that point in the status bar (Vector3.Zero when nothing was
		/// hit).
		/// </summary>
		private int HitTestQuad(Point location, out float nearestIntersection)
		{
			nearestIntersection = float.MaxValue;

			if (akev == null || !showGeometry)
				return -1;

			Vector3 point1 = Camera.Unproject(
				device,
				new Vector3(location.X, location.Y, 0));

			Vector3 point2 = Camera.Unproject(
				device,
				new Vector3(location.X, location.Y, 1));

			Vector3 direction = point2 - point1;
			direction.Normalize();

			Ray ray = new Ray(point1, direction);

			int intersectedQuadIndex = -1;
			Vector3 intersectionPoint = Vector3.Zero;

			for (int i = 0; i < akev.QuadCollision.Count; i++)
			{
				if (IsQuadVisible(i))
				{
					Plane plane = planes.GetPlane(quadCollision[i].PlaneIndex);

					float? intersection = ray.Intersects(plane);

					// The test uses <=, so among quads hit at the same distance the one with the
					// highest index is kept.
					if (intersection != null && intersection.Value <= nearestIntersection)
					{
						Vector3 point = ray.Position + ray.Direction * intersection.Value;

						// The projection plane is stored in the quad's flag bits above bit 25. It
						// names the axis pair in which the quad keeps the most area, which keeps
						// the 2D test well conditioned.
						AGQGProjectionPlane projectionPlane =
							(AGQGProjectionPlane)((int)(quadFlags[i] & AGQGFlags.ProjectionMask) >> 25);

						{
							bool hit;

							if ((quadFlags[i] & AGQGFlags.Beam) != 0)
								hit = PointInTriangle(ref point, i, projectionPlane);
							else
								hit = PointInQuad(ref point, i, projectionPlane);

							if (hit)
							{
								intersectionPoint = point;
								intersectedQuadIndex = i;
								nearestIntersection = intersection.Value;
							}
						}
					}
				}
			}

			if (intersectedQuadIndex != -1)
			{
				// Looks up the leaf with the nearest distance found, so the leaf contains the hit
				// point on the chosen quad.
				int nodeIndex = octtree.GetLeaf(point1 + direction * nearestIntersection);
				if (nodeIndex != -1)
					selectedNode = akev.Octtree.Leafs[nodeIndex];
				else
					selectedNode = null;
			}

			// set status text
			IStatusBarService status = GetService<IStatusBarService>();
			if (status != null)
				status.SetStatusText(intersectionPoint.ToString());

			return intersectedQuadIndex;
		}

		/// <summary>
		/// Moves the four corners so the test point is at the origin, projects them onto the chosen
		/// axis pair, and takes the cross product of each pair of consecutive corners. The point is
		/// inside when all four are beyond eps with the same sign, which holds for convex quads
		/// wound either way. For example, the corners (1,1), (-1,1), (-1,-1) and (1,-1) give 2 for
		/// every pair, so a point at the origin is a hit. Points on an edge miss.
		/// </summary>
		private bool PointInQuad(ref Vector3 point, int i, AGQGProjectionPlane projectionPlane)
		{
			i *= 4;

			Vector3 v0 = points[pointIndices[i + 0]];
			Vector3 v1 = points[pointIndices[i + 1]];
			Vector3 v2 = points[pointIndices[i + 2]];
			Vector3 v3 = points[pointIndices[i + 3]];

			float v0x, v0y, v1x, v1y, v2x, v2y, v3x, v3y;

			switch (projectionPlane)
			{
				case AGQGProjectionPlane.XY:
					v0x = v0.X - point.X;
					v0y = v0.Y - point.Y;
					v1x = v1.X - point.X;
					v1y = v1.Y - point.Y;
					v2x = v2.X - point.X;
					v2y = v2.Y - point.Y;
					v3x = v3.X - point.X;
					v3y = v3.Y - point.Y;
					break;

				case AGQGProjectionPlane.XZ:
					v0x = v0.X - point.X;
					v0y = v0.Z - point.Z;
					v1x = v1.X - point.X;
					v1y = v1.Z - point.Z;
					v2x = v2.X - point.X;
					v2y = v2.Z - point.Z;
					v3x = v3.X - point.X;
					v3y = v3.Z - point.Z;
					break;

				default:
					v0x = v0.Y - point.Y;
					v0y = v0.Z - point.Z;
					v1x = v1.Y - point.Y;
					v1y = v1.Z - point.Z;
					v2x = v2.Y - point.Y;
					v2y = v2.Z - point.Z;
					v3x = v3.Y - point.Y;
					v3y = v3.Z - point.Z;
					break;
			}

			float signedArea01 = v0x * v1y - v1x * v0y;
			float signedArea12 = v1x * v2y - v2x * v1y;
			float signedArea23 = v2x * v3y - v3x * v2y;
			float signedArea30 = v3x * v0y - v0x * v3y;

			return
				(signedArea01 < -eps && signedArea12 < -eps && signedArea23 < -eps && signedArea30 < -eps) ||
				(signedArea01 > eps && signedArea12 > eps && signedArea23 > eps && signedArea30 > eps);
		}

		/// <summary>
		/// The same signed-area test as PointInQuad, on the first three corners only, used for beam
		/// quads.
		/// </summary>
		private bool PointInTriangle(ref Vector3 point, int i, AGQGProjectionPlane projectionPlane)
		{
			i *= 4;

			Vector3 v0 = points[pointIndices[i + 0]];
			Vector3 v1 = points[pointIndices[i + 1]];
			Vector3 v2 = points[pointIndices[i + 2]];

			float v0x, v0y, v1x, v1y, v2x, v2y;

			switch (projectionPlane)
			{
				case AGQGProjectionPlane.XY:
					v0x = v0.X - point.X;
					v0y = v0.Y - point.Y;
					v1x = v1.X - point.X;
					v1y = v1.Y - point.Y;
					v2x = v2.X - point.X;
					v2y = v2.Y - point.Y;
					break;

				case AGQGProjectionPlane.XZ:
					v0x = v0.X - point.X;
					v0y = v0.Z - point.Z;
					v1x = v1.X - point.X;
					v1y = v1.Z - point.Z;
					v2x = v2.X - point.X;
					v2y = v2.Z - point.Z;
					break;

				default:
					v0x = v0.Y - point.Y;
					v0y = v0.Z - point.Z;
					v1x = v1.Y - point.Y;
					v1y = v1.Z - point.Z;
					v2x = v2.Y - point.Y;
					v2y = v2.Z - point.Z;
					break;
			}

			float signedArea01 = v0x * v1y - v1x * v0y;
			float signedArea12 = v1x * v2y - v2x * v1y;
			float signedArea23 = v2x * v0y - v0x * v2y;

			return
				(signedArea01 < -eps && signedArea12 < -eps && signedArea23 < -eps) ||
				(signedArea01 > eps && signedArea12 > eps && signedArea23 > eps);
		}

		/// <summary>
		/// Draws every room faintly, then the current room's floor brighter with its grid again,
		/// which also adds the per-tile overlay. Finally it draws in blue the adjacency quads
		/// listed on each side of the current room.
		/// </summary>
		private void DrawBnv()
		{
			if (!showCurrentBnv) return;

			device.BlendState = BlendState.NonPremultiplied;
			device.Textures[0] = null;

			#region draw all bnv
			foreach (AKVAElement bnv in akev.Rooms)
			{
				foreach (Vector3[] poly in BnvUtils.GetFloorPolygons(akev, bnv))
				{
					DrawPolygon(poly, Color.White * 0.07f);
				}

				// draw grid
				DrawBnvGrid(bnv);
			}
			#endregion

			if (currentBnv != null)
			{
				foreach (Vector3[] poly in BnvUtils.GetFloorPolygons(akev, currentBnv))
				{
					DrawPolygon(poly, Color.White * 0.19f);
				}

				DrawBnvGrid(currentBnv);


				BeginDrawTransparentQuads();

				for (int i = currentBnv.SideListStart; i < currentBnv.SideListEnd; i++)
				{
					AKBAElement side = akev.RoomSides[i];

					for (int j = side.AdjacenyListStart; j < side.AdjacencyListEnd; j++)
					{
						AKAAElement adjacency = akev.RoomAdjacencies[j];
						DrawTransparentQuad(adjacency.QuadIndex);
					}
				}
			}
		}

		private void DrawTransparentQuad(int quadIndex)
		{
			device.Textures[0] = BlueTexture;

			if ((quadFlags[quadIndex] & AGQGFlags.Beam) != 0)
				device.DrawPrimitives(PrimitiveType.TriangleList, quadIndex * 4, 1);
			else
				device.DrawIndexedPrimitives(PrimitiveType.TriangleList, quadIndex * 4, 0, 4, 0, 2);
		}

		/// <summary>
		/// Builds the room's grid texture once and caches it. It has one texel per tile, laid out
		/// row-major by z with index x + z * XGridTiles. The texture is placed over the tile area,
		/// starting Margin tiles in from the room's minimum corner. For example, Min.X = 100,
		/// XGridMargin = 2, GridTileSize = 4 and XGridTiles = 10 give x1 = 108 and x2 = 148.
		/// </summary>
		private void DrawBnvGrid(AKVAElement bnv)
		{
			Texture2D gridTexture;

			if (!gridTextures.TryGetValue(bnv, out gridTexture))
			{

				byte[,] grid = bnv.GetGrid();

				uint[] texels = new uint[bnv.XGridTiles * bnv.ZGridTiles];
				for (int z = 0; z < bnv.ZGridTiles; z++)
				{
					for (int x = 0; x < bnv.XGridTiles; x++)
					{
						// Multiplying by 0.5 scales every channel, alpha included, so the grid is
						// drawn half as strong.
						texels[x + z * bnv.XGridTiles] = (gridColors[grid[x, z]] * 0.5f).PackedValue;
					}
				}

				gridTexture = new Texture2D(
					GraphicsDevice,
					bnv.XGridTiles,
					bnv.ZGridTiles,
					false,
					SurfaceFormat.Color);
				gridTexture.SetData(texels);

				gridTextures.Add(bnv, gridTexture);
			}

			VertexPositionTexture[] vertices = new VertexPositionTexture[4];

			float x1 = bnv.BoundingBox.Min.X + (bnv.XGridMargin * bnv.GridTileSize);
			float z1 = bnv.BoundingBox.Min.Z + (bnv.ZGridMargin * bnv.GridTileSize);
			float x2 = x1 + (bnv.XGridTiles * bnv.GridTileSize);
			float z2 = z1 + (bnv.ZGridTiles * bnv.GridTileSize);


			float expand = 0;

			Vector3[] corners = new Vector3[]
			{
				new Vector3(x1 - expand, 0, z1 - expand),
				new Vector3(x2 + expand, 0, z1 - expand),
				new Vector3(x2 + expand, 0, z2 + expand),
				new Vector3(x1 - expand, 0, z2 + expand),
			};

			for (int i = 0; i < vertices.Length; i++)
			{
				float y;

				// For a horizontal room with a usable floor plane, y comes from solving Normal·p +
				// D = 0 for y at each corner, and otherwise from the room's lowest Y. Either way
				// 0.1 is added so the grid sits just above the floor.
				if ((bnv.Flags & AKVAFlags.Horizontal) != 0 && bnv.Floor.Normal != Vector3.Zero)
					y = (-bnv.Floor.D - bnv.Floor.Normal.Z * corners[i].Z - bnv.Floor.Normal.X * corners[i].X) / bnv.Floor.Normal.Y + 0.1f;
				else
					y = bnv.BoundingBox.Min.Y + 0.1f;

				vertices[i].Position = new Vector3(corners[i].X, y, corners[i].Z);
			}


			float offsetX = 0f;
			float offsetZ = 0f;

			vertices[0].TextureCoordinate = new Vector2(0 + offsetX, 0 + offsetZ);
			vertices[1].TextureCoordinate = new Vector2(1 - offsetX, 0 + offsetZ);
			vertices[2].TextureCoordinate = new Vector2(1 - offsetX, 1 - offsetZ);
			vertices[3].TextureCoordinate = new Vector2(0 + offsetX, 1 - offsetZ);

			// Point sampling with clamping makes each texel show as a sharp tile without bleeding
			// at the edges.
			device.SamplerStates[0] = SamplerState.PointClamp;

			effect.CurrentTechnique = effect.TextureTechnique;
			effect.Texture0 = gridTexture;
			effect.World = Matrix.Identity;
			effect.CurrentTechnique.Passes[0].Apply();


			device.DrawUserIndexedPrimitives(
				PrimitiveType.TriangleList,
				vertices, 0, 4,
				new short[] { 0, 1, 2, 2, 3, 0 }, 0, 2);

			effect.Texture0 = null;
			device.Textures[0] = null;


			if (bnv == currentBnv)
			{
				DrawGridWithLines(bnv);
			}
		}

		/// <summary>
		/// Draws each tile as its own two-triangle square, at full color intensity, for the current
		/// room only. Tiles of value 0 that lie strictly inside the origin-bounded range are
		/// skipped, and their six vertex slots stay zeroed, which gives zero-area triangles. A
		/// negative expand of -0.05 shrinks every side so a small gap shows between tiles.
		/// </summary>
		private void DrawGridWithLines(AKVAElement bnv)
		{
			byte[,] grid = bnv.GetGrid();

			// Create vertices for each tile or marking only
			VertexPositionColor[] vertices = new VertexPositionColor[bnv.XGridTiles * bnv.ZGridTiles * 6];

			float offset = 0.5f;
			float expand = -0.05f;

			Vector3 min = bnv.BoundingBox.Min;
			float tileSize = bnv.GridTileSize;

			for (int x = 0; x < bnv.XGridTiles; x++)
			{
				for (int z = 0; z < bnv.ZGridTiles; z++)
				{
					if (grid[x, z] == 0 &&
						(x > -bnv.XGridOrigin) &&
						(z > -bnv.ZGridOrigin) &&
						(x < bnv.XGridTiles + bnv.XGridOrigin) &&
						(z < bnv.ZGridTiles + bnv.ZGridOrigin))
						continue;

					// Offset from center
					float x1 = min.X + tileSize * (bnv.XGridOrigin + x + offset) - tileSize / 2;
					float z1 = min.Z + tileSize * (bnv.ZGridOrigin + z + offset) - tileSize / 2;
					float x2 = min.X + tileSize * (bnv.XGridOrigin + x + offset) + tileSize / 2;
					float z2 = min.Z + tileSize * (bnv.ZGridOrigin + z + offset) + tileSize / 2;

					Vector3[] corners = new Vector3[]
						{
							new Vector3(x1 - expand, 0, z1 - expand),
							new Vector3(x2 + expand, 0, z1 - expand),
							new Vector3(x2 + expand, 0, z2 + expand),
							new Vector3(x1 - expand, 0, z2 + expand),
						};

					for (int i = 0; i < corners.Length; i++)
					{
						if ((bnv.Flags & AKVAFlags.Horizontal) != 0)
							corners[i].Y =
								(-bnv.Floor.D - bnv.Floor.Normal.Z * corners[i].Z -
								bnv.Floor.Normal.X * corners[i].X) / bnv.Floor.Normal.Y + 0.1f;
						else
							corners[i].Y = bnv.BoundingBox.Min.Y + 0.1f;
					}

					// Every tile owns a fixed block of six vertices, so the array index does not
					// depend on which tiles were skipped.
					int j = (x + z * bnv.XGridTiles) * 6;

					float alpha = 1;

					vertices[j++] = new VertexPositionColor(corners[0], gridColors[grid[x, z]] * alpha);
					vertices[j++] = new VertexPositionColor(corners[1], gridColors[grid[x, z]] * alpha);
					vertices[j++] = new VertexPositionColor(corners[2], gridColors[grid[x, z]] * alpha);

					vertices[j++] = new VertexPositionColor(corners[0], gridColors[grid[x, z]] * alpha);
					vertices[j++] = new VertexPositionColor(corners[2], gridColors[grid[x, z]] * alpha);
					vertices[j++] = new VertexPositionColor(corners[3], gridColors[grid[x, z]] * alpha);
				}
			}

			effect.CurrentTechnique = effect.ColorTechnique;
			effect.World = Matrix.Identity;
			effect.CurrentTechnique.Passes[0].Apply();
			device.DrawUserPrimitives(
				PrimitiveType.TriangleList,
				vertices,
				0,
				vertices.Length / 3);
		}

		/// <summary>
		/// Picks the first room in list order whose bounding box, widened by 8 units in X and Z but
		/// not in Y, contains the camera. Where rooms overlap, the earlier one wins. When no room
		/// contains it, currentBnv stays null.
		/// </summary>
		private void FindBnv()
		{
			currentBnv = null;
			Vector3 position = Camera.Position;

			foreach (AKVAElement room in akev.Rooms)
			{
				BoundingBox box = room.BoundingBox;
				box.Min = box.Min - new Vector3(8, 0, 8);
				box.Max = box.Max + new Vector3(8, 0, 8);

				if (box.Contains(position) == ContainmentType.Contains)
				{
					currentBnv = room;
					break;
				}
			}
		}

		/// <summary>
		/// Descends the room's BSP tree by the side of each plane the point is on. Ending in front
		/// of the last plane means the point is outside the room. A horizontal room also needs the
		/// point's height above the floor plane to lie between 0 and Height, within epsilon. On
		/// success it sets currentBnv and repeats the test for each child through the sibling
		/// chain, so the deepest room that matches is the one left set.
		/// </summary>
		private void FindBnv(int index, Vector3 position)
		{
			AKVAElement bnv = akev.Rooms[index];

			// find leaf
			int bspNode = bnv.BspNode;

			bool inFrontOfPlane = false;
			BoundingBox bounds = bnv.BoundingBox;

			while (bspNode != -1)
			{
				AKBPElement node = akev.RoomBspTrees[bspNode];

				int planeIndex = node.PlaneIndex;
				Plane plane = planes[planeIndex & 0x7fffffff];
				if (planeIndex < 0)
				{
					plane.D = -plane.D;
					plane.Normal = -plane.Normal;
				}

				inFrontOfPlane = plane.DotCoordinate(position) >= eps;

				bspNode = inFrontOfPlane
					? node.FrontChildIndex
					: node.BackChildIndex;
			}

			if (inFrontOfPlane)
			{
				return;
			}

			if ((bnv.Flags & AKVAFlags.Horizontal) != 0)
			{
				float distance = bnv.Floor.DotCoordinate(position);

				const float epsilon = 1.0f / 1024.0f;

				if (distance < -epsilon || bnv.Height - distance < -epsilon)
					return;
			}
			else
			{
				if (position.Y < bounds.Min.Y)
					return;
			}

			currentBnv = bnv;

			// test siblings and descendants
			int child = bnv.ChildIndex;
			while (child != -1)
			{
				FindBnv(child, position);
				child = akev.Rooms[child].SiblingIndex;
			}
		}

		/// <summary>
		/// Draws one line from each room's centre, 10 units above its lowest point, to the bottom
		/// centre of each quad listed on that room's sides.
		/// </summary>
		private void DrawConnections()
		{
			List<VertexPositionColor> vertices = new List<VertexPositionColor>();

			foreach (AKVAElement bnv in akev.Rooms)
			{
				Vector3 a = (bnv.BoundingBox.Min + bnv.BoundingBox.Max) / 2;
				a.Y = bnv.BoundingBox.Min.Y + 10;

				for (int i = bnv.SideListStart; i != bnv.SideListEnd; i++)
				{
					AKBAElement side = akev.RoomSides[i];

					for (int j = side.AdjacenyListStart; j != side.AdjacencyListEnd; j++)
					{
						AKAAElement adjacency = akev.RoomAdjacencies[j];

						BoundingBox quadBox = akev.QuadCollision[adjacency.QuadIndex].BoundingBox;

						Vector3 b = (quadBox.Min + quadBox.Max) / 2;
						b.Y = quadBox.Min.Y;

						vertices.Add(new VertexPositionColor(a, Color.LightGreen));
						vertices.Add(new VertexPositionColor(b, Color.LightBlue));
					}
				}
			}

			effect.CurrentTechnique = effect.ColorTechnique;
			effect.World = Matrix.Identity;
			effect.CurrentTechnique.Passes[0].Apply();

			device.DrawUserPrimitives(PrimitiveType.LineList, vertices.ToArray(), 0, vertices.Count / 2);
		}

		/// <summary>
		/// Read-only view of one quad for a property grid, grouped by Category. The Debug,
		/// collision, geometry and texture entries are captured at construction, while Flags and
		/// Plane are read from the AKEV each time they are asked for.
		/// </summary>
		private class SelectedQuad
		{
			[TypeConverter(typeof(ExpandableObjectConverter))]
			internal class Vertex
			{
				AKEVInstance akev;
				int index;

				public Vertex(AKEVInstance akev, int index)
				{
					this.akev = akev;
					this.index = index;
				}

				public Vector3 Position { get { return akev.Points[akev.Quads.Points[index]]; } }
				public Color Color { get { return akev.Quads.Colors[index]; } }
				public Vector2 TexCoord { get { return akev.TexCoords[akev.Quads.TexCoords[index]]; } }

				public override string ToString()
				{
					return Position.ToString();
				}
			}

			AKEVInstance akev;
			int index;
			AGDBElement agdb;
			AGQGElement agqg;
			TXMPInstance txmp;
			AGQCElement agqc;
			OTLFElement node;
			int[] pointIndices;
			AKVAElement bnv;

			Vertex[] vertex = new Vertex[4];

			public SelectedQuad(AKEVInstance akev, int index, OTLFElement node, AKVAElement bnv)
			{
				this.akev = akev;

				// Without debug data agdb stays null, and ObjectName and FileName then return
				// null.
				if (akev.Debug != null)
					this.agdb = akev.Debug[index];

				this.agqc = akev.QuadCollision[index];
				this.agqg = akev.Quads[index];
				this.txmp = akev.Textures[akev.QuadTextures[index]];

				vertex[0] = new Vertex(akev, index * 4 + 0);
				vertex[1] = new Vertex(akev, index * 4 + 1);
				vertex[2] = new Vertex(akev, index * 4 + 2);
				vertex[3] = new Vertex(akev, index * 4 + 3);

				this.node = node;

				this.index = index;
				this.pointIndices = new int[4];
				this.pointIndices[0] = akev.Quads.Points[index * 4 + 0];
				this.pointIndices[1] = akev.Quads.Points[index * 4 + 1];
				this.pointIndices[2] = akev.Quads.Points[index * 4 + 2];
				this.pointIndices[3] = akev.Quads.Points[index * 4 + 3];

				this.bnv = bnv;
			}

			public AKVAElement BNV { get { return bnv; } }
			public int[] PointIndices { get { return pointIndices; } }

			[Category("Quad")]
			public int Index { get { return index; } }
			[Category("Quad")]
			public AGQGFlags Flags { get { return akev.Quads.Flags[index]; } }
			[Category("Quad")]
			public Plane Plane { get { return akev.Planes.GetPlane(akev.QuadCollision[index].PlaneIndex); } }
			[Category("Octtree")]
			public OTLFElement OcttreLeaf { get { return node; } }

			[Category("Quad")]
			public int PlaneIndex { get { return agqc.PlaneIndex; } }
			[Category("Quad")]
			public BoundingBox BoundingBox { get { return agqc.BoundingBox; } }

			[Category("Quad")]
			public int ObjectId { get { return agqg.ObjectId; } }
			[Category("Debug")]
			public string ObjectName { get { return agdb == null ? null : agdb.ObjectName; } }
			[Category("Debug")]
			public string FileName { get { return agdb == null ? null : agdb.FileName; } }

			[Category("Quad")]
			public TXMPInstance Texture { get { return txmp; } }

			[Category("Quad")]
			public Vertex Vertex0 { get { return vertex[0]; } }
			[Category("Quad")]
			public Vertex Vertex1 { get { return vertex[1]; } }
			[Category("Quad")]
			public Vertex Vertex2 { get { return vertex[2]; } }
			[Category("Quad")]
			public Vertex Vertex3 { get { return vertex[3]; } }
		}
	}
}
