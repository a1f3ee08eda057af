using Microsoft.Xna.Framework;

namespace Syvara.Files
{
    /// <summary>
    /// Represents a PLEA instance.
    /// </summary>
    public class PLEAInstance :
        ArrayInstance<Plane>
    {
        internal PLEAInstance( FileReader reader )
            :
            base( reader )
        {
            reader.SkipDead( 20 );
            elements = reader.ReadPlaneArray( reader.ReadInt32() );
        }

        /// <summary>
        /// Gets the plane at the specified index.
        /// </summary>
        /// <param name="index">The signed index of a plane to return.</param>
        /// <returns>The plane, flipped if the index is negative.</returns>
        public Plane GetPlane( int index )
        {
            if( index >= 0 )
                return this[index];
            Plane plane = this[index & 0x7FFFFFFF];
            plane.Normal.X = -plane.Normal.X;
            plane.Normal.Y = -plane.Normal.Y;
            plane.Normal.Z = -plane.Normal.Z;
            plane.D = -plane.D;
            return plane;
        }

        /// <summary>
        /// Gets the plane at the specified index.
        /// </summary>
        /// <param name="index">The signed index of a plane to return.</param>
        /// <param name="result">The plane to write the values to.</param>
        public void GetPlane( int index, out Plane result )
        {
            if( index >= 0 )
                result = this[index];
            else
            {
                Plane plane = this[index & 0x7FFFFFFF];
                result.Normal.X = -plane.Normal.X;
                result.Normal.Y = -plane.Normal.Y;
                result.Normal.Z = -plane.Normal.Z;
                result.D = -plane.D;
            }
        }
    }
}
