/*
 * Reads an OTLF array of nodes through the LongArrayInstance base, which allocates the elements
 * before the constructor fills them in order. Each OTLFElement holds six integers named for the
 * negative and positive X, Y and Z directions. It also holds three 32-bit words wrapped in
 * PackedQuadRange, PackedPositionSize and PackedBnvRange. The indexer exposes the six integers by
 * position, so callers can loop over directions instead of naming each property.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a OTLF instance.
    /// </summary>
    public class OTLFInstance :
        LongArrayInstance<OTLFElement>
    {
        /// <summary>
        /// Initializes a new instance of the OTLFInstance class.
        /// </summary>
        /// <param name="reader">The reader to read from.</param>
        internal OTLFInstance( FileReader reader ) : base( reader )
        {
            for( int i = 0; i < elements.Length; i++ )
            {
                elements[i] = new OTLFElement( reader );
            }
        }
    }

    /// <summary>
    /// Represents a OTLF element.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class OTLFElement
    {
        private int nx;
        private int px;
        private int py;
        private int ny;
        private int nz;
        private int pz;
        private PackedPositionSize packedPosSize;
        private PackedQuadRange packedQuadList;
        private PackedBnvRange packedBnvList;

        /// <summary>
        /// Initializes a new instance of the OTLFElement class.
        /// </summary>
        /// <param name="reader">The data reader.</param>
        internal OTLFElement( FileReader reader )
        {
            // The stored order is the quad word, then nx, px, ny, py, nz and pz, then the
            // position/size word and the BNV word. The field declarations list py before ny, but
            // this read order is the one that matches the data.
            packedQuadList = new PackedQuadRange( reader.ReadUInt32() );
            nx = reader.ReadInt32();
            px = reader.ReadInt32();
            ny = reader.ReadInt32();
            py = reader.ReadInt32();
            nz = reader.ReadInt32();
            pz = reader.ReadInt32();
            packedPosSize = new PackedPositionSize( reader.ReadUInt32() );
            packedBnvList = new PackedBnvRange( reader.ReadUInt32() );
        }

        /// <summary>
        /// Indexed accessor used for convience.
        /// </summary>
        /// <param name="i">A number from 0 to 5.</param>
        public int this[int i]
        {
            get
            {
                // Indexes run nx, px, ny, py, nz, pz, so even indexes are negative directions, odd
                // ones are positive, and the axis is i / 2. For example, i = 3 gives py on axis 1,
                // and i = 4 gives nz on axis 2.
                switch( i )
                {
                    case 0: return nx;
                    case 1: return px;
                    case 2: return ny;
                    case 3: return py;
                    case 4: return nz;
                    case 5: return pz;
                    default:
                        // Any index outside 0 to 5, including a negative one, throws instead of
                        // returning a default value.
                        throw new IndexOutOfRangeException();
                }
            }
        }

        public PackedPositionSize PositionSize
        {
            get
            {
                return packedPosSize;
            }
        }

        public PackedQuadRange QuadRange
        {
            get
            {
                return packedQuadList;
            }
        }

        public int Nx
        {
            get
            {
                return nx;
            }
        }

        public int Px
        {
            get
            {
                return px;
            }
        }

        public int Py
        {
            get
            {
                return py;
            }
        }

        public int Ny
        {
            get
            {
                return ny;
            }
        }

        public int Nz
        {
            get
            {
                return nz;
            }
        }

        public int Pz
        {
            get
            {
                return pz;
            }
        }

        /// <summary>
        /// Gets the packed BNV range.
        /// </summary>
        public PackedBnvRange BnvRange
        {
            get
            {
                return packedBnvList;
            }
        }
    }
}
