/*
 * Base of every record. The constructor takes the file and descriptor that the reader is reading
 * and consumes the record header (see InstanceFile.cs), so a record's own fields start after it.
 */
using System.ComponentModel;

namespace Syvara.Files
{
    public abstract class Instance
    {
        private InstanceFile file;
        private InstanceDescriptor descriptor;

        internal Instance(FileReader reader)
        {
            this.file = reader.InstanceFile;
            this.descriptor = reader.Descriptor;
            reader.SkipDead(8);
        }

        public string Name
        {
            get { return this.descriptor.Name; }
        }

        [Browsable(false)]
        public InstanceFile File
        {
            get { return this.file; }
        }

        [Browsable(false)]
        public InstanceDescriptor Descriptor
        {
            get { return this.descriptor; }
        }
    }
}
