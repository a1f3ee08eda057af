using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a OBOA instance.
    /// </summary>
    public class OBOAInstance :
        ShortArrayInstance<OBOAElement>
    {
        internal OBOAInstance( FileReader reader )
            :
            base( reader )
        {
            for( int i = 0; i < elements.Length; i++ )
            {
                elements[i] = new OBOAElement( reader );
            }
        }
    }

    /// <summary>
    /// Represents a OBOA element.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class OBOAElement
    {
        private InstanceLink<M3GAInstance> m3ga; // always 01
        private InstanceLink<OBANInstance> oban;
        private InstanceLink<ENVPInstance> envp;
        private OBOAFlags flags;
        private int physicsType; // affects logic speed
        private int doorId; // used if this is a door
        private int gunkQuad; // unknown
        private int scriptId;
        private Vector3 position;
        private Quaternion rotation;
        private float scale;
        private Matrix origin; // always Identity matrix
        private string name;
        private string fileName;

        internal OBOAElement( FileReader reader )
        {
            m3ga = reader.ReadInstanceLink<M3GAInstance>();
            oban = reader.ReadInstanceLink<OBANInstance>();
            envp = reader.ReadInstanceLink<ENVPInstance>();
            flags = (OBOAFlags)reader.ReadInt32();
            gunkQuad = reader.ReadInt32();
            doorId = reader.ReadInt32();
            physicsType = reader.ReadInt32();
            scriptId = reader.ReadInt32();
            position = reader.ReadVector3();
            rotation = reader.ReadQuaternion();
            scale = reader.ReadSingle();
            origin = reader.ReadMatrix4x3();
            name = reader.ReadString( 64 );
            fileName = reader.ReadString( 64 );
        }

        public string ObjectName
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Gets the M3GA instance used by this element.
        /// </summary>
        public M3GAInstance Nodes
        {
            get
            {
                return m3ga.Instance;
            }
        }

        /// <summary>
        /// Gets the OBAN instance used by this element.
        /// </summary>
        public OBANInstance Animation
        {
            get
            {
                return oban.Instance;
            }
        }

        /// <summary>
        /// Gets the ENVP instance used by this element.
        /// </summary>
        public ENVPInstance Particles
        {
            get
            {
                return envp.Instance;
            }
        }

        /// <summary>
        /// Gets the name of the MCRS file.
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName;
            }
        }

        /// <summary>
        /// Gets the position of the object.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return position;
            }
        }

        /// <summary>
        /// Gets the rotation of the object.
        /// </summary>
        public Quaternion Rotation
        {
            get
            {
                return rotation;
            }
        }

        /// <summary>
        /// Gets the uniform scale of the object.
        /// </summary>
        public float Scale
        {
            get
            {
                return scale;
            }
        }

        /// <summary>
        /// Gets the origin of the model relative to the object position.
        /// </summary>
        public Matrix Origin
        {
            get
            {
                return origin;
            }
        }

        /// <summary>
        /// Gets the ID of the script attached to this object.
        /// </summary>
        public int ScriptId
        {
            get
            {
                return scriptId;
            }
        }

        /// <summary>
        /// Gets the ID of the door attached to this object.
        /// </summary>
        public int DoorId
        {
            get
            {
                return doorId;
            }
        }

        /// <summary>
        /// Gets the flags of this element.
        /// </summary>
        public OBOAFlags Flags
        {
            get
            {
                return flags;
            }
        }

        /// <summary>
        /// Gets the unknown.
        /// </summary>
        public int GunkQuad
        {
            get
            {
                return gunkQuad;
            }
        }

        /// <summary>
        /// Gets the physics type.
        /// </summary>
        public int PhysicsType
        {
            get
            {
                return physicsType;
            }
        }
    }
}
