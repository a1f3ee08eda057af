/*
 * Reads a level record: two 16-bit level numbers widened to int, then a name of length 64, all
 * exposed as read-only properties.
 */
using System.ComponentModel;

namespace Syvara.Files
{
    public class ONLDInstance : Instance
    {
        private int thisLevelNumber;
        private int nextLevelNumber;
        private string name;

        internal ONLDInstance(FileReader reader)
            : base(reader)
        {
            thisLevelNumber = reader.ReadInt16();
            nextLevelNumber = reader.ReadInt16();
            name = reader.ReadString(64);
        }
        /// <summary>
        /// The Level category groups these three properties together when they are shown in a
        /// property grid.
        /// </summary>
        [Category("Level")]
        public int ThisLevelNumber
        {
            get { return thisLevelNumber; }
        }
        [Category("Level")]
        public int NextLevelNumber
        {
            get { return nextLevelNumber; }
        }
        [Category("Level")]
        public string LevelName
        {
            get { return name; }
        }
    }
}
