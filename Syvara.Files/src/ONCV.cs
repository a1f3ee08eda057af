/*
 * Parses three instance kinds from a FileReader, and each constructor reads its fields strictly in
 * file order so the reader ends at the next record. ONCVInstance holds two names and a link to
 * another instance of its own type. ONCPInstance fills a long array of fixed-width ONCPElement
 * records. OFGAInstance reads a count followed by that many OFGAElement records, each holding
 * flags and two links. The TypeConverter attributes let property grids expand these objects in
 * place.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ONCVInstance : Instance
    {
        /// <summary>
        /// Links to another instance of this same type, so variants can chain through Parent.
        /// </summary>
        private InstanceLink<ONCVInstance> oncv;
        private string name;
        private string upgradeToName;

        internal ONCVInstance(FileReader reader)
            : base(reader)
        {
            oncv = reader.ReadInstanceLink<ONCVInstance>();
            name = reader.ReadString(32);
            upgradeToName = reader.ReadString(32);
        }
        public ONCVInstance Parent
        {
            get { return oncv.Instance; }
        }
        public string VariantName
        {
            get { return name; }
        }
        public string UpgradeToVariantName
        {
            get { return upgradeToName; }
        }
    }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ONCPInstance : LongArrayInstance<ONCPElement>
    {
        internal ONCPInstance(FileReader reader)
            : base(reader)
        {
            for (int i = 0; i < elements.Length; i++)
            {
                elements[i] = new ONCPElement(reader);
            }
        }
    }

    public class ONCPElement
    {
        private string name;
        private string typeName;
        private ONCPBodyPart bodyPart;

        internal ONCPElement(FileReader reader)
        {
            name = reader.ReadString(16);
            typeName = reader.ReadString(64);
            // The 16-bit value is cast without a range check, so an undefined number still becomes
            // an ONCPBodyPart value.
            bodyPart = (ONCPBodyPart)reader.ReadUInt16();
            reader.SkipUnknown(6);
        }
        public string Name
        {
            get { return name; }
        }
        public string TypeName
        {
            get { return typeName; }
        }
        public ONCPBodyPart BodyPart
        {
            get { return bodyPart; }
        }
    }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class OFGAInstance : Instance
    {
        private InstanceLink<ENVPInstance> envp;
        private OFGAElement[] elements;

        internal OFGAInstance(FileReader reader)
            : base(reader)
        {
            // Dead bytes come before the link, so this skip must happen first to keep the link and
            // the count aligned.
            reader.SkipDead(16);
            envp = reader.ReadInstanceLink<ENVPInstance>();
            // The element count is read from the file itself; a count of zero gives an empty array
            // and no element reads.
            elements = new OFGAElement[reader.ReadInt32()];
            for (int i = 0; i < elements.Length; i++)
            {
                elements[i] = new OFGAElement(reader);
            }
        }
        public ENVPInstance Particles
        {
            get { return envp.Instance; }
        }
        public OFGAElement[] Parts
        {
            get { return elements; }
        }
    }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class OFGAElement
    {
        private AGQGFlags flags;
        private InstanceLink<OBLSInstance> lightSource;
        private InstanceLink<M3GMInstance> geometry;

        internal OFGAElement(FileReader reader)
        {
            // The geometry link comes before the light source link in the file, which is the
            // reverse of the field order above, so swapping these reads would put each link in the
            // wrong field.
            flags = (AGQGFlags)reader.ReadInt32();
            geometry = reader.ReadInstanceLink<M3GMInstance>();
            lightSource = reader.ReadInstanceLink<OBLSInstance>();
        }
        public AGQGFlags GeometryFlags
        {
            get { return flags; }
        }
        public M3GMInstance Geometry
        {
            get { return geometry.Instance; }
        }
        public OBLSInstance LightSource
        {
            get { return lightSource.Instance; }
        }
    }
}
