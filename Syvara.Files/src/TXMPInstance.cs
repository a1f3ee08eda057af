/*
 * A texture: its flags, size, pixel format, links to its animation and environment map, and the
 * offset of its pixels in the raw data, rows top to bottom. Load decodes the pixels into a
 * Texture2D, kept in Texture, and loads the animation frames and the environment map with it.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework.Graphics;

namespace Syvara.Files
{
	[Flags]
	public enum TXMPFlags
	{
		Additive = 1,
		AnimRandom = 2,
		Bidir = 4,
	}

	public enum TXMPFormat
	{
		TEXTURE_ARGB4444,
		TEXTURE_RGB555,
		TEXTURE_ARGB1555,
		TEXTURE_ARGB8888,
		TEXTURE_XRGB8888,
	}

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TXMPInstance : Instance
	{
		TXMPFlags flags;
		int width;
		int height;
		TXMPFormat format;
		InstanceLink<TXANInstance> animation;
		InstanceLink<TXMPInstance> environmentMap;
		int dataOffset;
		Texture2D texture;

		internal TXMPInstance(FileReader reader) : base(reader)
		{
			this.flags = (TXMPFlags)reader.ReadInt32();
			this.width = reader.ReadInt16();
			this.height = reader.ReadInt16();
			this.format = (TXMPFormat)reader.ReadInt32();
			this.animation = reader.ReadInstanceLink<TXANInstance>();
			this.environmentMap = reader.ReadInstanceLink<TXMPInstance>();
			this.dataOffset = reader.ReadInt32();
		}

		public TXMPFlags Flags
		{
			get { return this.flags; }
		}

		public int Width
		{
			get { return this.width; }
		}

		public int Height
		{
			get { return this.height; }
		}

		public TXMPFormat Format
		{
			get { return this.format; }
		}

		public TXANInstance Animation
		{
			get { return this.animation.Instance; }
		}

		public TXMPInstance EnvironmentMap
		{
			get { return this.environmentMap.Instance; }
		}

		[Browsable(false)]
		public Texture2D Texture
		{
			get { return this.texture; }
		}

		public Texture2D Load(GraphicsDevice device)
		{
			if (this.texture != null)
				return this.texture;

			// Kept before the frames load, so a frame that is this texture returns at once.
			this.texture = new Texture2D(device, this.width, this.height);
			this.texture.SetData(this.ReadPixels());

			if (this.Animation != null)
			{
				foreach (var frame in this.Animation)
				{
					if (frame != null)
						frame.Load(device);
				}
			}

			if (this.EnvironmentMap != null)
				this.EnvironmentMap.Load(device);

			return this.texture;
		}

		public void Unload()
		{
			// A view may already have disposed the texture; disposing again does nothing.
			if (this.texture != null)
				this.texture.Dispose();

			this.texture = null;
		}

		/// <summary>
		/// Decodes the pixels into packed colours, R in the low byte and A in the high byte.
		/// </summary>
		uint[] ReadPixels()
		{
			var reader = File.GetRawReader(this.dataOffset);
			var result = new uint[this.width * this.height];

			for (int i = 0; i < result.Length; i++)
			{
				uint a, r, g, b;

				switch (this.format)
				{
					case TXMPFormat.TEXTURE_ARGB4444:
						uint v = reader.ReadUInt16();
						a = (v >> 12) * 17;
						r = (v >> 8 & 15) * 17;
						g = (v >> 4 & 15) * 17;
						b = (v & 15) * 17;
						break;
					case TXMPFormat.TEXTURE_RGB555:
					case TXMPFormat.TEXTURE_ARGB1555:
						v = reader.ReadUInt16();
						a = this.format == TXMPFormat.TEXTURE_RGB555 || (v & 0x8000) != 0 ? 255u : 0u;
						r = Expand5(v >> 10);
						g = Expand5(v >> 5);
						b = Expand5(v);
						break;
					default:
						v = reader.ReadUInt32();
						a = this.format == TXMPFormat.TEXTURE_XRGB8888 ? 255u : v >> 24;
						r = v >> 16 & 255;
						g = v >> 8 & 255;
						b = v & 255;
						break;
				}

				result[i] = r | g << 8 | b << 16 | a << 24;
			}

			return result;
		}

		static uint Expand5(uint value)
		{
			value &= 31;
			return value << 3 | value >> 2;
		}
	}
}
