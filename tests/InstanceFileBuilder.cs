// Writes an instance file (.dat with .raw and .sep) in the layout that InstanceFile.cs describes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Syvara.Files;

namespace Syvara.Tests
{
    internal class InstanceFileBuilder
    {
        /// <summary>
        /// One entry per record: the tag, the stored name (the tag followed by the given name, or
        /// null), and the record bytes including the 8-byte header.
        /// </summary>
        private readonly List<Tuple<TemplateTag, string, byte[]>> records = new List<Tuple<TemplateTag, string, byte[]>>();

        /// <summary>
        /// Tests write raw and sep data straight into these streams and store the offsets in their
        /// records; Save writes the streams out as the .raw and .sep files.
        /// </summary>
        public readonly BinaryWriter Raw = new BinaryWriter(new MemoryStream());
        public readonly BinaryWriter Sep = new BinaryWriter(new MemoryStream());

        /// <summary>The reference a record stores for the next record added.</summary>
        public int NextReference
        {
            // The record's index is shifted left by 8 and the low bit is set. The third record
            // added, at a count of 2, gets 0x201, so consecutive records differ by 0x100.
            get { return (records.Count << 8) | 1; }
        }

        /// <summary>Adds a record; body writes its fields after the 8-byte header. Returns its reference.</summary>
        public int Add(TemplateTag tag, string name, Action<BinaryWriter> body)
        {
            int reference = NextReference;
            var data = new MemoryStream();
            var writer = new BinaryWriter(data);
            // The header is 8 bytes: the record's own reference, then a zero int.
            writer.Write(reference);
            writer.Write(0);
            body(writer);
            records.Add(Tuple.Create(tag, name == null ? null : tag + name, data.ToArray()));
            return reference;
        }

        public string Save()
        {
            string folder = Path.Combine(Path.GetTempPath(), "syvara-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "level0_Test.dat");
            var dat = new MemoryStream();
            var writer = new BinaryWriter(dat);
            writer.Write(records.Count);
            // The .dat file starts with a 4-byte count and a 12-byte directory entry per record,
            // so the names and data start at 4 + 12 × count.
            int offset = 4 + 12 * records.Count;

            foreach (var record in records)
            {
                int nameOffset = record.Item2 == null ? 0 : offset;
                if (record.Item2 != null)
                    offset += record.Item2.Length + 1;
                writer.Write((int)record.Item1);
                writer.Write(offset);
                // An unnamed record stores a name offset of 0.
                writer.Write(nameOffset);
                offset += record.Item3.Length;
            }

            // This pass writes in the same order as the offsets computed above: name, then data,
            // record after record.
            foreach (var record in records)
            {
                if (record.Item2 != null)
                    writer.Write(Encoding.ASCII.GetBytes(record.Item2 + "\0"));
                writer.Write(record.Item3);
            }

            File.WriteAllBytes(path, dat.ToArray());
            File.WriteAllBytes(Path.ChangeExtension(path, ".raw"), ((MemoryStream)Raw.BaseStream).ToArray());
            File.WriteAllBytes(Path.ChangeExtension(path, ".sep"), ((MemoryStream)Sep.BaseStream).ToArray());
            return path;
        }

        public InstanceFile Open()
        {
            string path = Save();
            // A FileManager is rooted at the new folder, and it opens the .dat file it finds
            // there.
            return new FileManager(Path.GetDirectoryName(path)).OpenFile(path);
        }
    }
}
