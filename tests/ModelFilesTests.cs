/*
 * Checks readers of model-related records. Textures are decoded per pixel format by loading a 1×1
 * texture on a graphics device and reading the pixel back through a PNG. The other tests cover
 * sound data turned into a WAV file, two animation collections that name each other as parent, and
 * a character class that reaches its variant through a reference.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Syvara.Files;
using Xunit;

namespace Syvara.Tests
{
    public class ModelFilesTests
    {
        /// <summary>
        /// Each row gives the stored pixel, the number of bytes it takes and the ARGB value
        /// expected back. For example, ARGB4444 0xF80F splits into the nibbles F, 8, 0 and F, and
        /// each is widened to FF, 88, 00 and FF.
        /// </summary>
        [Theory]
        [InlineData(TXMPFormat.TEXTURE_ARGB4444, 0xF80Fu, 2, 0xFF8800FFu)]
        [InlineData(TXMPFormat.TEXTURE_RGB555, 0x7E00u, 2, 0xFFFF8400u)]
        [InlineData(TXMPFormat.TEXTURE_ARGB1555, 0x83E0u, 2, 0xFF00FF00u)]
        [InlineData(TXMPFormat.TEXTURE_ARGB1555, 0x03E0u, 2, 0x00000000u)]
        [InlineData(TXMPFormat.TEXTURE_ARGB8888, 0x80FF0000u, 4, 0x80FF0000u)]
        [InlineData(TXMPFormat.TEXTURE_XRGB8888, 0x00123456u, 4, 0xFF123456u)]
        public void TextureLoadDecodesPixelFormat(TXMPFormat format, uint pixel, int size, uint expectedArgb)
        {
            var b = new InstanceFileBuilder();
            int offset = (int)b.Raw.BaseStream.Position;
            // Only the format's size in bytes is written, from the little-endian pixel value.
            b.Raw.Write(BitConverter.GetBytes(pixel), 0, size);
            b.Add(TemplateTag.TXMP, "pixel", w =>
            {
                w.Write(0);
                // A width and a height of 1.
                w.Write((short)1);
                w.Write((short)1);
                w.Write((int)format);
                w.Write(0);
                w.Write(0);
                w.Write(offset);
            });
            var txmp = b.Open().GetInstance<TXMPInstance>("pixel");

            var device = new GraphicsDevice(GraphicsAdapter.DefaultAdapter, GraphicsProfile.HiDef, new PresentationParameters());
            var texture = txmp.Load(device);
            // Load keeps the texture it creates in Texture.
            Assert.Same(texture, txmp.Texture);

            var png = new MemoryStream();
            // The pixel is compared through a PNG and a System.Drawing bitmap, so the expected
            // value is in GetPixel's ARGB order.
            texture.SaveAsPng(png, 1, 1);
            using (var bitmap = new Bitmap(new MemoryStream(png.ToArray())))
                Assert.Equal(expectedArgb, (uint)bitmap.GetPixel(0, 0).ToArgb());
        }

        [Fact]
        public void SoundDataIsWaveFile()
        {
            var b = new InstanceFileBuilder();
            int offset = (int)b.Raw.BaseStream.Position;
            var samples = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
            b.Raw.Write(samples);
            b.Add(TemplateTag.SNDD, "beep", w =>
            {
                // PCM format 1 with 2 channels at 22050 Hz. The rate of 88200 bytes per second is
                // 22050 × 4, and the block size of 4 is 2 channels × 2 bytes of 16 bits.
                w.Write((short)1);
                w.Write((short)2);
                w.Write(22050);
                w.Write(88200);
                w.Write((short)4);
                w.Write((short)16);
                w.Write(30);
                w.Write(samples.Length);
                w.Write(offset);
            });
            var data = b.Open().GetInstance<SNDDInstance>("beep").GetSoundData();

            // A canonical 44-byte WAV header is expected. The RIFF size counts everything after
            // its first 8 bytes, and the fmt chunk is 16 bytes.
            Assert.Equal("RIFF", Encoding.ASCII.GetString(data, 0, 4));
            Assert.Equal(data.Length - 8, BitConverter.ToInt32(data, 4));
            Assert.Equal("WAVEfmt ", Encoding.ASCII.GetString(data, 8, 8));
            Assert.Equal(16, BitConverter.ToInt32(data, 16));
            Assert.Equal(1, BitConverter.ToInt16(data, 20));
            Assert.Equal(2, BitConverter.ToInt16(data, 22));
            Assert.Equal(22050, BitConverter.ToInt32(data, 24));
            Assert.Equal(88200, BitConverter.ToInt32(data, 28));
            Assert.Equal(4, BitConverter.ToInt16(data, 32));
            Assert.Equal(16, BitConverter.ToInt16(data, 34));
            Assert.Equal("data", Encoding.ASCII.GetString(data, 36, 4));
            Assert.Equal(samples.Length, BitConverter.ToInt32(data, 40));
            // The samples follow the header unchanged.
            Assert.Equal(samples, data.Skip(44));
        }

        [Fact]
        public void AnimationCollectionsMayBeEachOthersParent()
        {
            var b = new InstanceFileBuilder();
            // The reference is taken before the record is added, so both records can refer to each
            // other, including the forward reference to the record added after it.
            int first = b.NextReference;
            // first + 0x100 is the reference of the record added after it.
            b.Add(TemplateTag.TRAC, "first", w => WriteCollection(w, first + 0x100));
            b.Add(TemplateTag.TRAC, "second", w => WriteCollection(w, first));
            var file = b.Open();

            var trac = file.GetInstance<TRACInstance>("first");
            Assert.Same(file.GetInstance<TRACInstance>("second"), trac.Parent);
            // The cycle resolves to the same two instance objects, without reading either record
            // twice.
            Assert.Same(trac, trac.Parent.Parent);
        }

        static void WriteCollection(BinaryWriter w, int parent)
        {
            // The parent reference follows 16 bytes of other fields.
            w.Write(new byte[16]);
            w.Write(parent);
            w.Write(0);
        }

        [Fact]
        public void CharacterClassReadsVariantThroughLink()
        {
            var b = new InstanceFileBuilder();
            int variant = b.Add(TemplateTag.ONCV, "konoko", w =>
            {
                // The variant's 64-byte NUL-padded name follows a zero int.
                w.Write(0);
                w.Write(Encoding.ASCII.GetBytes("Konoko".PadRight(64, '\0')));
            });
            b.Add(TemplateTag.ONCC, "konoko_generic", w =>
            {
                // The character class stores the variant's reference first. The rest of its fields
                // are zero, and BodySet reads as null.
                w.Write(variant);
                w.Write(0);
                w.Write(0);
            });

            var oncc = b.Open().GetInstance<ONCCInstance>("konoko_generic");
            Assert.Equal("Konoko", oncc.Variant.VariantName);
            Assert.Null(oncc.BodySet);
        }
    }
}
