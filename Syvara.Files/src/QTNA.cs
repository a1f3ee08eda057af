using System;
using System.ComponentModel;
using System.Linq;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a QTNA instance.
    /// </summary>
    public class QTNAInstance :
        LongArrayInstance<QTNAElement>
    {
        internal QTNAInstance( FileReader reader )
            :
            base( reader )
        {
            for( int i = 0; i < elements.Length; i++ )
            {
                elements[i] = new QTNAElement( reader );
            }
        }
    }

    /// <summary>
    /// Represents a node in the QTNA tree.
    /// </summary>
    public class QTNAElement
    {
        private int nupv;
        private int nunv;
        private int pupv;
        private int punv;

        /// <summary>
        /// Initializes a new instance of the QTNAElement class.
        /// </summary>
        /// <param name="reader">The reader to read from.</param>
        internal QTNAElement( FileReader reader )
        {
            nunv = reader.ReadInt32();
            punv = reader.ReadInt32();
            nupv = reader.ReadInt32();
            pupv = reader.ReadInt32();
        }

        /// <summary>
        /// Indexed accessor used for convience.
        /// </summary>
        /// <param name="i">A number from 0 to 3.</param>
        public int this[int i]
        {
            get
            {
                switch( i )
                {
                    case 0: return nunv;
                    case 1: return punv;
                    case 2: return nupv;
                    case 3: return pupv;
                }
                throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets the Orthogonal on the Z-axis, Negative on the X-axis, and Negative on the Y-axis tree index.
        /// </summary>
        [Browsable(false)]
        public int OxNyNz
        {
            get
            {
                return nunv;
            }
        }

        /// <summary>
        /// Gets the Orthogonal on the Z-axis, Negative on the X-axis, and Positive on the Y-axis tree index.
        /// </summary>
        [Browsable(false)]
        public int OxNyPz
        {
            get
            {
                return nupv;
            }
        }

        /// <summary>
        /// Gets the Orthogonal on the Z-axis, Positive on the X-axis, and Negative on the Y-axis tree index.
        /// </summary>
        [Browsable(false)]
        public int OxPyNz
        {
            get
            {
                return punv;
            }
        }

        /// <summary>
        /// Gets the Orthogonal on the Z-axis, Positive on the X-axis, and Positive on the Y-axis tree index.
        /// </summary>
        [Browsable(false)]
        public int OxPyPz
        {
            get
            {
                return pupv;
            }
        }

        /// <summary>
        /// Gets the Orthogonal on the X-axis, Negative on the Z-axis, and Negative on the Y-axis tree index.
        /// </summary>
        [Browsable(false)]
        public int OzNxNy
        {
            get
            {
                return nunv;
            }
        }

        /// <summary>
        /// Gets the Orthogonal on the X-axis, Negative on the Z-axis, and Positive on the Y-axis tree index.
        /// </summary>
        [Browsable(false)]
        public int OzNxPy
        {
            get
            {
                return nupv;
            }
        }

        /// <summary>
        /// Gets the Orthogonal on the X-axis, Positive on the Z-axis, and Negative on the Y-axis tree index.
        /// </summary>
        [Browsable(false)]
        public int OzPxNy
        {
            get
            {
                return punv;
            }
        }

        /// <summary>
        /// Gets the Orthogonal on the X-axis, Positive on the Z-axis, and Positive on the Y-axis tree index.
        /// </summary>
        [Browsable(false)]
        public int OzPxPy
        {
            get
            {
                return pupv;
            }
        }

        /// <summary>
        /// Gets the Orthogonal on the Y-axis, Negative on the X-axis, and Negative on the Z-axis tree index.
        /// </summary>
        [Browsable(false)]
        public int OyNxNz
        {
            get
            {
                return nunv;
            }
        }

        /// <summary>
        /// Gets the Orthogonal on the Y-axis, Negative on the X-axis, and Positive on the Z-axis tree index.
        /// </summary>
        [Browsable(false)]
        public int OyNxPz
        {
            get
            {
                return nupv;
            }
        }

        /// <summary>
        /// Gets the Orthogonal on the Y-axis, Positive on the X-axis, and Negative on the Z-axis tree index.
        /// </summary>
        [Browsable(false)]
        public int OyPxNz
        {
            get
            {
                return punv;
            }
        }

        /// <summary>
        /// Gets the Orthogonal on the Y-axis, Positive on the X-axis, and Positive on the Z-axis tree index.
        /// </summary>
        [Browsable(false)]
        public int OyPxPz
        {
            get
            {
                return pupv;
            }
        }

        /// <summary>
        /// Gets the uv down, xyz positive tree node index.
        /// </summary>
        public int NuPv
        {
            get
            {
                return nupv;
            }
        }

        /// <summary>
        /// Gets the uv down, xyz negative tree node index.
        /// </summary>
        public int NuNv
        {
            get
            {
                return nunv;
            }
        }

        /// <summary>
        /// Gets the uv up, xyz positive tree node index.
        /// </summary>
        public int PuPv
        {
            get
            {
                return pupv;
            }
        }

        /// <summary>
        /// Gets the uv up, xyz negative tree node index.
        /// </summary>
        public int PuNv
        {
            get
            {
                return punv;
            }
        }
    }
}
