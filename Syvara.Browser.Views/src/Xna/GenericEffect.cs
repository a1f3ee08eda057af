/*
 * Wraps a shader effect stored as an embedded resource and compiled when the effect is created,
 * exposing its parameters and named techniques as typed properties. Create loads the .fx resource
 * named after the class's full name and compiles it through EffectCompiler. The constructor then
 * binds the parameter and technique handles once. Create selects the NormalTexture technique and
 * loads the default lights. Callers set ViewProjection, World, Color or the textures, choose a
 * technique and apply a pass before drawing, as Geometry.Draw does for each mesh.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Syvara.Browser.Views.Xna
{
	class GenericEffect : Effect
	{
		/// <summary>
		/// Handles are looked up by name once. A name absent from the shader leaves a null handle,
		/// which fails only when first used.
		/// </summary>
		private readonly EffectParameter viewProj;
		private readonly EffectParameter world;
		private readonly EffectParameter texture0;
        private readonly EffectParameter texture1;
		private readonly EffectParameter lightAmbient;
		private readonly EffectParameter lightDir;
		private readonly EffectParameter lightDiffuse;
		private readonly EffectParameter color;

        /// <summary>
        /// Technique handles are cached so callers can switch CurrentTechnique without a string
        /// lookup per draw.
        /// </summary>
        private readonly EffectTechnique positionTechnique;
        private readonly EffectTechnique colorTechnique;
        private readonly EffectTechnique textureTechnique;
        private readonly EffectTechnique colorTextureTechnique;
        private readonly EffectTechnique positionNormalTechnique;
        private readonly EffectTechnique normalTextureTechnique;
        private readonly EffectTechnique normalTextureEnvMapTechnique;
        private readonly EffectTechnique envColorTextureTechnique;
        private readonly EffectTechnique envTextureTechnique;

		/// <summary>
		/// Private, so instances come only from Create, which supplies the compiled code.
		/// </summary>
		private GenericEffect(GraphicsDevice device, byte[] code)
			: base(device, code)
		{
			viewProj = Parameters["g_viewProj"];
			world = Parameters["g_world"];
            texture0 = Parameters["g_texture0"];
            texture1 = Parameters["g_texture1"];
			lightAmbient = Parameters["g_lightAmbient"];
			lightDir = Parameters["g_lightDir"];
			lightDiffuse = Parameters["g_lightDiffuse"];
			color = Parameters["g_color"];

            positionTechnique = Techniques["Position"];
            colorTechnique = Techniques["Color"];
            textureTechnique = Techniques["Texture"];
            colorTextureTechnique = Techniques["ColorTexture"];
            positionNormalTechnique = Techniques["PositionNormal"];
            normalTextureTechnique = Techniques["NormalTexture"];
            normalTextureEnvMapTechnique = Techniques["NormalTexture_EnvMap"];
            envColorTextureTechnique = Techniques["EnvColorTexture"];
            envTextureTechnique = Techniques["EnvTexture"];
		}

		public static GenericEffect Create(GraphicsDevice device)
		{
			byte[] code;
			// The resource name is the class's full name plus ".fx". If no resource is embedded
			// under that name, the stream is null and compilation fails.
			using (Stream stream = typeof(GenericEffect).Assembly.GetManifestResourceStream(typeof(GenericEffect).FullName + ".fx"))
			{
				code = EffectCompiler.Compile(stream);
			}

			var effect = new GenericEffect(device, code);
			// Same technique as NormalTextureTechnique, looked up again by name.
			effect.CurrentTechnique=effect.Techniques["NormalTexture"];
			effect.EnableDefaultLighting();
			return effect;
		}

		/// <summary>
		/// Sets one ambient color and three light directions with three matching diffuse colors.
		/// The ambient color is dark, with blue the largest component.
		/// </summary>
		public void EnableDefaultLighting()
		{
            lightAmbient.SetValue(new Vector3(0.053f, 0.098f, 0.181f));

            lightDir.SetValue(new[] { 
                new Vector3(-0.526f, -0.573f, -0.627f),
                new Vector3(0.719f, 0.342f, 0.604f),
                new Vector3(0.454f, -0.766f, 0.454f)});

            lightDiffuse.SetValue(new[] { 
				new Vector3(1f, 0.960f, 0.807f), 
				new Vector3(0.964f, 0.760f, 0.407f), 
				new Vector3(1f, 0.960f, 0.807f)});

			// Commits the new values through the current technique's first pass. A draw using
			// another technique still has to apply its own pass, as Geometry.Draw does.
			CurrentTechnique.Passes[0].Apply();
		}

        /// <summary>
        /// Uses the same three directions as the default lights, but a neutral 0.1 ambient and gray
        /// diffuse intensities falling from 0.7 to 0.5 across the lights.
        /// </summary>
        public void EnableGrayLighting()
        {
            lightAmbient.SetValue(new Vector3(0.1f));

            lightDir.SetValue(new[] { 
                new Vector3(-0.526f, -0.573f, -0.627f),
                new Vector3(0.719f, 0.342f, 0.604f),
                new Vector3(0.454f, -0.766f, 0.454f)});

            lightDiffuse.SetValue(new[] { 
				new Vector3(0.7f), 
				new Vector3(0.6f), 
				new Vector3(0.5f)});

            CurrentTechnique.Passes[0].Apply();
        }

		/// <summary>
		/// The getter reads back whatever the effect parameter currently holds.
		/// </summary>
		public Matrix ViewProjection
		{
			get { return viewProj.GetValueMatrix(); }
			set { viewProj.SetValue(value); }
		}

		public Matrix World
		{
			get { return world.GetValueMatrix(); }
			set { world.SetValue(value); }
		}

		/// <summary>
		/// Stored as a Vector4. The getter rebuilds a Color from it, so components come back as
		/// bytes.
		/// </summary>
		public Color Color
		{
			get { return new Color(color.GetValueVector4()); }
			set { color.SetValue(value.ToVector4()); }
		}

		/// <summary>
		/// Like the other setters, the value reaches the GPU only on the next pass Apply.
		/// </summary>
		public Texture2D Texture0
		{
			get { return texture0.GetValueTexture2D(); }
			set { texture0.SetValue(value); }
		}
        public Texture2D Texture1
        {
            get { return texture1.GetValueTexture2D(); }
            set { texture1.SetValue(value); }
        }


        /// <summary>
        /// Exposed for assignment to CurrentTechnique.
        /// </summary>
        public EffectTechnique PositionTechnique { get { return positionTechnique; } }
        public EffectTechnique ColorTechnique { get { return colorTechnique; } }
        public EffectTechnique TextureTechnique { get { return textureTechnique; } }
        public EffectTechnique ColorTextureTechnique { get { return colorTextureTechnique; } }
        public EffectTechnique PositionNormalTechnique { get { return positionNormalTechnique; } }
        public EffectTechnique NormalTextureTechnique { get { return normalTextureTechnique; } }
        public EffectTechnique NormalTextureEnvMapTechnique { get { return normalTextureEnvMapTechnique; } }
        public EffectTechnique EnvColorTextureTechnique { get { return envColorTextureTechnique; } }
        public EffectTechnique EnvTextureTechnique { get { return envTextureTechnique; } }
    }
}
