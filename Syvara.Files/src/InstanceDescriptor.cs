/*
 * One entry of an instance file's descriptor table. The record it describes is read on first use
 * of Instance and kept.
 */
using System.ComponentModel;

namespace Syvara.Files
{
    public class InstanceDescriptor
    {
        private InstanceFile file;
        private int index;
        private Template template;
        private string name;
        private int dataOffset;
        private Instance instance;

        internal InstanceDescriptor(InstanceFile file, int index, TemplateTag tag, int dataOffset, string name)
        {
            this.file = file;
            // This is the descriptor's position in the file's table, the number that stored
            // references carry shifted left by 8.
            this.index = index;
            // Tag is answered from this template, not from the value passed in.
            this.template = Template.GetTemplate(tag);
            this.dataOffset = dataOffset;
            this.name = name;
        }

        public int Index
        {
            get { return this.index; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public TemplateTag Tag
        {
            get { return this.template.Tag; }
        }

        [Browsable(false)]
        public Template Template
        {
            get { return this.template; }
        }

        public int DataOffset
        {
            get { return this.dataOffset; }
        }

        [Browsable(false)]
        public Instance Instance
        {
            get
            {
                // A null field means the record has not been read yet. The first access asks the
                // file to parse it, and later accesses return that same object. If parsing throws,
                // nothing is stored and the next access tries again.
                if (this.instance == null)
                    this.instance = this.file.ReadInstance(this);

                return this.instance;
            }
        }
    }
}
