/*
 * An instance file: a .dat file with its records, and beside it a .raw and a .sep file of the same
 * name with the data that the records keep out of line (a missing one reads as empty). All numbers
 * are little-endian.
 *
 * The .dat file:
 *   0   int32 descriptor count N
 *   4   N descriptors of 12 bytes each:
 *         int32 template tag, the value of TemplateTag (the four characters taken big-endian,
 *               so on disk they stand backwards: ABNA as "ANBA")
 *         int32 offset of the record in the .dat file
 *         int32 offset of the record's name in the .dat file, a NUL-terminated ASCII string
 *               beginning with the four tag characters, such as "TXMPwall"; 0 means no name
 *   the names and the records follow, anywhere in the file.
 * A record begins with an 8-byte header (its own reference, then a zero word), followed by the
 * fields its class reads. A stored reference to a record is (descriptor index << 8) | 1; 0 means
 * none. Raw and sep data are reached by byte offsets that the records store.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Syvara.Files
{
    public class InstanceFile
    {
        private FileManager fileManager;
        private string filePath;
        private FileReader reader;
        private byte[] rawData;
        private byte[] sepData;
        private List<InstanceDescriptor> descriptors;

        internal InstanceFile(FileManager fileManager, string filePath)
        {
            this.fileManager = fileManager;
            this.filePath = filePath;
            this.rawData = ReadAllBytes(Path.ChangeExtension(filePath, ".raw"));
            this.sepData = ReadAllBytes(Path.ChangeExtension(filePath, ".sep"));
            this.reader = new FileReader(new MemoryStream(System.IO.File.ReadAllBytes(filePath), false), this);

            int count = this.reader.ReadInt32();
            this.descriptors = new List<InstanceDescriptor>(count);

            for (int i = 0; i < count; i++)
            {
                var tag = (TemplateTag)this.reader.ReadInt32();
                int dataOffset = this.reader.ReadInt32();
                int nameOffset = this.reader.ReadInt32();
                this.descriptors.Add(new InstanceDescriptor(this, i, tag, dataOffset, ReadName(nameOffset)));
            }
        }

        public FileManager FileManager
        {
            get { return this.fileManager; }
        }

        public string FilePath
        {
            get { return this.filePath; }
        }

        public IList<InstanceDescriptor> Descriptors
        {
            get { return this.descriptors; }
        }

        public IList<InstanceDescriptor> GetDescriptors(TemplateTag tag)
        {
            return this.descriptors.FindAll(d => d.Tag == tag);
        }

        /// <summary>
        /// Returns the record of type T whose name, without the tag characters, is name, or null.
        /// </summary>
        public T GetInstance<T>(string name)
            where T : Instance
        {
            foreach (var descriptor in this.descriptors)
            {
                if (descriptor.Template.Type == typeof(T) && descriptor.Name == descriptor.Template.Name + name)
                    return (T)descriptor.Instance;
            }

            return null;
        }

        public FileReader GetRawReader(int offset)
        {
            return CreateReader(this.rawData, offset);
        }

        public FileReader GetSepReader(int offset)
        {
            return CreateReader(this.sepData, offset);
        }

        internal Instance ReadInstance(InstanceDescriptor descriptor)
        {
            this.reader.BeginRead(descriptor);

            try
            {
                return descriptor.Template.ReadInstance(this.reader);
            }
            finally
            {
                this.reader.EndRead(descriptor);
            }
        }

        private FileReader CreateReader(byte[] data, int offset)
        {
            var result = new FileReader(new MemoryStream(data, false), this);
            result.BaseStream.Position = offset;
            return result;
        }

        private string ReadName(int offset)
        {
            if (offset == 0)
                return string.Empty;

            var position = this.reader.BaseStream.Position;
            this.reader.BaseStream.Position = offset;
            var name = new StringBuilder();

            for (char c = this.reader.ReadChar(); c != '\0'; c = this.reader.ReadChar())
                name.Append(c);

            this.reader.BaseStream.Position = position;
            return name.ToString();
        }

        private static byte[] ReadAllBytes(string path)
        {
            return System.IO.File.Exists(path) ? System.IO.File.ReadAllBytes(path) : new byte[0];
        }
    }
}
