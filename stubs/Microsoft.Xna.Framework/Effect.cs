// Stand-in for XNA 4.0: effects hand out parameters and techniques by name (made on first lookup) and keep
// the values set on them; nothing is compiled, applied or drawn, and sprite batches draw nothing.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect : GraphicsResource
    {
        /// <summary>
        /// The effect code is ignored, so the collections start empty; XNA's Effect builds its
        /// parameters and techniques from this code.
        /// </summary>
        public Effect(GraphicsDevice graphicsDevice, byte[] effectCode) { }

        public EffectParameterCollection Parameters { get; } = new EffectParameterCollection();
        public EffectTechniqueCollection Techniques { get; } = new EffectTechniqueCollection();
        public EffectTechnique CurrentTechnique { get; set; }
    }

    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice device) : base(device, null) { }
    }

    public sealed class EffectParameter
    {
        private object value;

        public void SetValue(Vector3 value) { this.value = value; }
        public void SetValue(Vector3[] value) { this.value = value; }
        public void SetValue(Vector4 value) { this.value = value; }
        public void SetValue(Matrix value) { this.value = value; }
        public void SetValue(Texture value) { this.value = value; }

        public Matrix GetValueMatrix() { return value is Matrix ? (Matrix)value : new Matrix(); }
        public Vector4 GetValueVector4() { return value is Vector4 ? (Vector4)value : new Vector4(); }
        public Texture2D GetValueTexture2D() { return value as Texture2D; }
    }

    public sealed class EffectParameterCollection
    {
        private readonly Dictionary<string, EffectParameter> items = new Dictionary<string, EffectParameter>();

        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter item;
                // XNA returns null for a name the effect does not declare, so a lookup here never
                // gives null.
                if (!items.TryGetValue(name, out item))
                    items.Add(name, item = new EffectParameter());
                return item;
            }
        }
    }

    public sealed class EffectTechnique
    {
        public EffectPassCollection Passes { get; } = new EffectPassCollection();
    }

    public sealed class EffectTechniqueCollection
    {
        private readonly Dictionary<string, EffectTechnique> items = new Dictionary<string, EffectTechnique>();

        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique item;
                if (!items.TryGetValue(name, out item))
                    items.Add(name, item = new EffectTechnique());
                return item;
            }
        }
    }

    public sealed class EffectPassCollection
    {
        private readonly EffectPass pass = new EffectPass();

        /// <summary>
        /// Every index, negative or out of range, gives the same single pass; XNA's collection
        /// holds the effect's own passes.
        /// </summary>
        public EffectPass this[int index] => pass;
    }

    public sealed class EffectPass
    {
        public void Apply() { }
    }

    public enum SpriteSortMode
    {
        Deferred,
        BackToFront
    }

    public class SpriteBatch : GraphicsResource
    {
        public SpriteBatch(GraphicsDevice graphicsDevice) { }

        public void Begin() { }
        public void Begin(SpriteSortMode sortMode, BlendState blendState) { }
        public void Begin(SpriteSortMode sortMode, BlendState blendState, SamplerState samplerState, DepthStencilState depthStencilState, RasterizerState rasterizerState) { }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color) { }
        public void End() { }
    }
}
