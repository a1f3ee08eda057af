/*
 * Base 3D view that turns an instance into vertex and index buffers and draws them. Subclasses
 * override LoadModel and call LoadGeometry for each part, which appends to shared vertex and index
 * lists and records the part. LoadContent then uploads the lists once, and OnDraw binds those
 * buffers and draws each part at the current Frame. UnloadContent empties the lists and releases
 * the buffers, so the next load starts from nothing.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using Syvara.Files;
using Syvara.Files.Binary;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Linq;
using Syvara.Browser.Framework;
using Syvara.Browser.Views.Xna;

namespace Syvara.Browser.Views
{
	class ModelView : GraphicsView, IInstanceView
	{
		private Instance instance;
		private List<Geometry> modelParts;
		private List<VertexPositionNormalTexture> modelVertices;
		private VertexBuffer vertexBuffer;
		/// <summary>
		/// 16-bit indices can address at most 65,536 vertices across all parts together.
		/// </summary>
		private List<ushort> modelIndices;
		private IndexBuffer indexBuffer;
		
		public ModelView(IServiceProvider serviceProvider) : base(serviceProvider)
		{
			modelParts = new List<Geometry>();
			modelVertices = new List<VertexPositionNormalTexture>();
			modelIndices = new List<ushort>();
			ShowGrid = true;
		}
		
		[Browsable(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public Instance Instance {
			get { return instance; }
			set { 
				instance = value;
				ReloadContent();
			}
		}
		
		protected override void LoadContent() 
		{
			base.LoadContent();
			// These defaults apply even with no instance; LoadModel may change FrameCount and the
			// camera afterwards.
			this.Camera.Position = new Vector3(-20, 19, 35);
			this.Camera.Yaw = -146;
			this.Camera.Pitch = -13;
			this.FrameCount = 1;
			if (instance == null) {
				return;
			}
			this.Camera.Position = Vector3.Zero;
			this.Camera.Orbit = 50;
			LoadModel();
   			// A model with no vertices or indices gets no buffers, and OnDraw then draws only the
   			// base content.
   			if (modelVertices.Count == 0 || modelIndices.Count == 0) {
   				return;
   			}
			this.vertexBuffer = CreateVertexBuffer(modelVertices.ToArray());
			this.indexBuffer = CreateIndexBuffer (modelIndices.ToArray());
			// Only a single-frame model requests a repaint here.
			if (FrameCount == 1) {
				Invalidate();
			}
		}
	
		protected virtual void LoadModel() {
			
		}
		
		protected Geometry LoadGeometry(M3GMInstance m3gm)
		{
			Geometry geometry = CreateGeometry(m3gm, modelVertices, modelIndices);
			modelParts.Add(geometry);
			return geometry;
		}
		
		protected override void UnloadContent()
		{
			base.UnloadContent();
			modelParts.Clear();
			modelVertices.Clear();
			modelIndices.Clear();
			if (vertexBuffer != null) {
				vertexBuffer.Dispose();
				vertexBuffer = null;
			}
			if (indexBuffer != null) {
				indexBuffer.Dispose();
				indexBuffer = null;
			}
		}
		
		protected override void OnDraw() 
		{
			base.OnDraw();
			if (vertexBuffer == null) {
				return;
			}
			// Culling is off, so faces show from both sides regardless of their winding.
			device.RasterizerState = RasterizerState.CullNone;
			device.BlendState = BlendState.Opaque;
            device.DepthStencilState = DepthStencilState.Default;
            device.SetVertexBuffer(vertexBuffer);
            device.Indices = indexBuffer;
			effect.EnableDefaultLighting();
			foreach (Geometry part in modelParts) {
				part.Draw(device, effect, Frame);
			}
		}
	}
}
