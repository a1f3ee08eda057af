/*
 * Exercises the instance file reader on files written by InstanceFileBuilder. The tests cover
 * listing descriptors and finding instances by name, reading short and long array counts, and
 * resolving a level environment record's references to its fourteen parts. They also check two
 * errors: one for an unknown template code, and one for ending a raw read with a different
 * descriptor than the one it began with.
 */
using System;
using System.IO;
using System.Text;
using Syvara.Files;
using Xunit;

namespace Syvara.Tests
{
    public class FileReaderTests
    {
        private static int AddString(InstanceFileBuilder b, string name, string text)
        {
            // A TStr body is 128 bytes of NUL-padded text followed by 24 more bytes.
            return b.Add(TemplateTag.TStr, name, w => { w.Write(Encoding.ASCII.GetBytes(text.PadRight(128, '\0'))); w.Write(new byte[24]); });
        }

        private static Action<BinaryWriter> LongArray(int count, Action<BinaryWriter> elements)
        {
            // In a long array the count is an int after 20 bytes. Counting the 8-byte record
            // header, the elements start at byte 32, the same place as in the short array below,
            // whose short count follows 22 bytes.
            return w => { w.Write(new byte[20]); w.Write(count); elements(w); };
        }

        [Fact]
        public void OpenListsDescriptorsAndFindsInstancesByName()
        {
            var b = new InstanceFileBuilder();
            AddString(b, "first", "one");
            AddString(b, "second", "two");
            // A record added with no name is still listed as a descriptor.
            b.Add(TemplateTag.AGQR, null, LongArray(0, w => { }));
            var file = b.Open();

            Assert.Equal(3, file.Descriptors.Count);
            // Descriptor names carry the tag prefix the builder adds, yet GetInstance finds the
            // record from the bare name "second".
            Assert.Equal("TStrsecond", file.Descriptors[1].Name);
            Assert.Equal(TemplateTag.AGQR, file.Descriptors[2].Tag);
            Assert.Equal(2, file.GetDescriptors(TemplateTag.TStr).Count);
            Assert.Equal("two", file.GetInstance<TStrInstance>("second").Text);
            // A name that is not in the file gives null rather than an exception.
            Assert.Null(file.GetInstance<TStrInstance>("third"));
        }

        [Fact]
        public void ShortAndLongArraysReadTheirCounts()
        {
            var b = new InstanceFileBuilder();
            int one = AddString(b, "a", "x");
            int two = AddString(b, "b", "y");
            // The references are written in the order two, one, so the array's first entry is "y".
            // Entries follow the stored references, not the order in which the records were added.
            b.Add(TemplateTag.StNA, "names", w => { w.Write(new byte[22]); w.Write((short)2); w.Write(two); w.Write(one); });
            b.Add(TemplateTag.AGQR, "quads", LongArray(3, w => { w.Write(7); w.Write(8); w.Write(9); }));
            var file = b.Open();

            var names = file.GetInstance<StNAInstance>("names");
            Assert.Equal(2, names.Count);
            Assert.Equal("y", names[0].Text);
            // An AGQR instance converts to an int array that holds its elements.
            Assert.Equal(new[] { 7, 8, 9 }, (int[])file.GetInstance<AGQRInstance>("quads"));
        }

        [Fact]
        public void LevelEnvironmentLinksItsFourteenParts()
        {
            var b = new InstanceFileBuilder();
            // This order matches the order of the AKEV properties compared below.
            var tags = new[] { TemplateTag.PNTA, TemplateTag.PLEA, TemplateTag.TXCA, TemplateTag.AGQG, TemplateTag.AGQC, TemplateTag.AGDB, TemplateTag.TXMA,
                TemplateTag.IDXA, TemplateTag.ABNA, TemplateTag.AKVA, TemplateTag.AKBA, TemplateTag.AKAA, TemplateTag.AKBP, TemplateTag.AKOT };
            var references = new int[tags.Length];
            for (int i = 0; i < tags.Length; i++)
            {
                if (tags[i] == TemplateTag.PNTA)
                    references[i] = b.Add(tags[i], null, LongArray(2, w => { w.Write(new byte[12]); w.Write(1f); w.Write(2f); w.Write(3f); }));
                else
                    references[i] = b.Add(tags[i], null, w => w.Write(new byte[24]));
            }
            // The AKEV body is the fourteen references, in the same order as the tags.
            b.Add(TemplateTag.AKEV, "level", w => { foreach (int r in references) w.Write(r); });
            var file = b.Open();
            var akev = file.GetInstance<AKEVInstance>("level");

            var parts = new Instance[] { akev.Points, akev.Planes, akev.TexCoords, akev.Quads, akev.QuadCollision, akev.Debug, akev.Textures,
                akev.QuadTextures, akev.AlphaBspTree, akev.Rooms, akev.RoomSides, akev.RoomAdjacencies, akev.RoomBspTrees, akev.Octtree };
            for (int i = 0; i < tags.Length; i++)
                Assert.Same(file.Descriptors[i].Instance, parts[i]);
            Assert.Equal(new Microsoft.Xna.Framework.Vector3(1, 2, 3), akev.Points.BoundingBox.Max);
            Assert.Equal(0, akev.Points.BoundingBox.Min.X);
        }

        [Fact]
        public void UnknownTemplateCodeThrows()
        {
            var b = new InstanceFileBuilder();
            b.Add((TemplateTag)0x12345678, "odd", w => { });
            var descriptor = b.Open().Descriptors[0];
            // Opening the file succeeds; the unknown code throws only when the descriptor's
            // Instance is read.
            Assert.Throws<InvalidDataException>(() => descriptor.Instance);
        }

        [Fact]
        public void EndReadWithAnotherDescriptorThrows()
        {
            var b = new InstanceFileBuilder();
            AddString(b, "a", "x");
            AddString(b, "b", "y");
            var file = b.Open();
            var reader = file.GetRawReader(0);
            reader.BeginRead(file.Descriptors[0]);
            // A read begun for one descriptor can only be ended with that same descriptor.
            Assert.Throws<InvalidOperationException>(() => reader.EndRead(file.Descriptors[1]));
        }
    }
}
