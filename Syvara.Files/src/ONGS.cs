/*
 * Reads one settings record in a fixed sequence: five leading floats, a count-prefixed table of
 * health shades stored in padded 16-slot arrays, six powerup entries stored in seven-slot arrays,
 * 23 sound names, six difficulty triples, and a count-prefixed list of auto prompts. The
 * constructor reads the parallel arrays first and then pairs them by index into HealthShade and
 * PowerupSettings objects. DifficultyFactors and AutoPrompt read their own fields from the shared
 * reader. Every skip must stay in place, because each later field is found only by its position.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ONGSInstance : Instance
    {
        private float unknown1;
        private float hypoStrength;
        private float unknown2;
        private float unknown3;
        private float unknown4;
        private HealthShade[] healthShades;
        private PowerupSettings[] powerupSettings;
        private string[] sounds;
        private DifficultyFactors[] difficultyFactors;
        private AutoPrompt[] autoPromptSettings;

        internal ONGSInstance(FileReader reader)
            : base(reader)
        {
            // Only the second of these five floats is exposed, but the others are still read so
            // that the health table starts at the right position.
            unknown1 = reader.ReadSingle();
            hypoStrength = reader.ReadSingle();
            unknown2 = reader.ReadSingle();
            unknown3 = reader.ReadSingle();
            unknown4 = reader.ReadSingle();

            // The shade count sizes both the percent reads and the color reads; the file reserves
            // 16 four-byte slots for each array.
            healthShades = new HealthShade[reader.ReadInt32()];
            float[] percents = reader.ReadSingleArray(healthShades.Length);
            // Skips the unused slots of the 16-slot percent array: with 5 shades, 5 floats are
            // read and (16 - 5) * 4 = 44 bytes are skipped.
            reader.SkipUnused((16 - healthShades.Length) * 4);
            Color[] colors = reader.ReadColorRgbArray(healthShades.Length);
            reader.SkipUnused((16 - healthShades.Length) * 4);
            // The percent and the color at the same index form one shade, so both arrays must
            // match the length of healthShades.
            for (int i = 0; i < healthShades.Length; i++)
            {
                healthShades[i] = new HealthShade(percents[i], colors[i]);
            }

            powerupSettings = new PowerupSettings[6];
            // Each name table has seven 128-wide slots; six are read and the seventh is passed
            // over by the SkipUnused(128) that follows.
            string[] geometryNames = reader.ReadStringArray(6, 128);
            reader.SkipUnused(128);
            string[] glowTextureNames = reader.ReadStringArray(6, 128);
            reader.SkipUnused(128);
            // Six min/max pairs follow, and SkipUnused(8) passes over a seventh pair; X becomes
            // Min and Y becomes Max.
            Vector2[] minmax = reader.ReadVector2Array(6);
            reader.SkipUnused(8);
            for (int i = 0; i < powerupSettings.Length; i++)
            {
                powerupSettings[i] = new PowerupSettings(geometryNames[i], glowTextureNames[i], minmax[i].X, minmax[i].Y);
            }

            sounds = reader.ReadStringArray(23, 32);

            // Exactly six triples are read, with no count in the file, and each one takes easy,
            // normal and hard in that order.
            difficultyFactors = new DifficultyFactors[6];
            for (int i = 0; i < difficultyFactors.Length; i++)
            {
                difficultyFactors[i] = new DifficultyFactors(reader);
            }

            // The prompt count comes from the file, and each AutoPrompt reads its own record from
            // the same reader.
            autoPromptSettings = new AutoPrompt[reader.ReadInt32()];
            for (int i = 0; i < autoPromptSettings.Length; i++)
            {
                autoPromptSettings[i] = new AutoPrompt(reader);
            }
        }
        public float HypoStrenth
        {
            get { return hypoStrength; }
        }
        public HealthShade[] HealthShades
        {
            get { return healthShades; }
        }
        public PowerupSettings[] Powerups
        {
            get { return powerupSettings; }
        }
        public string[] Sounds
        {
            get { return sounds; }
        }
        public DifficultyFactors[] DifficultyFactors
        {
            get { return difficultyFactors; }
        }
        public AutoPrompt[] AutoPrompts
        {
            get { return autoPromptSettings; }
        }
    }
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class HealthShade
    {
        private float percent;
        private Color color;

        public HealthShade(float percent, Color color)
        {
            this.percent = percent;
            this.color = color;
        }
        public float Percent
        {
            get { return percent; }
        }
        public Color Color
        {
            get { return color; }
        }
    }
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PowerupSettings
    {
        private string geometryName;
        private string glowTextureName;
        private float min;
        private float max;

        public PowerupSettings(string geometryName, string glowTextureName, float min, float max)
        {
            this.geometryName = geometryName;
            this.glowTextureName = glowTextureName;
            this.min = min;
            this.max = max;
        }
        public string GeometryName
        {
            get { return geometryName; }
        }
        public string GlowTextureName
        {
            get { return glowTextureName; }
        }
        public float Min
        {
            get { return min; }
        }
        public float Max
        {
            get { return max; }
        }
    }
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class DifficultyFactors
    {
        private float easy;
        private float normal;
        private float hard;

        public DifficultyFactors(FileReader reader)
        {
            easy = reader.ReadSingle();
            normal = reader.ReadSingle();
            hard = reader.ReadSingle();
        }
        public float Easy
        {
            get { return easy; }
        }
        public float Normal
        {
            get { return normal; }
        }
        public float Hard
        {
            get { return hard; }
        }
    }
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class AutoPrompt
    {
        private string notes;
        private int firstLevel;
        private int lastLevel;
        private string subtitleName;

        public AutoPrompt(FileReader reader)
        {
            notes = reader.ReadString(32);
            // Both levels are stored as 16-bit values and widened to int.
            firstLevel = reader.ReadInt16();
            lastLevel = reader.ReadInt16();
            subtitleName = reader.ReadString(32);
        }
        public string Notes
        {
            get { return notes; }
        }
        public int FirstLevel
        {
            get { return firstLevel; }
        }
        public int LastLevel
        {
            get { return lastLevel; }
        }
        public string SubtitleName
        {
            get { return subtitleName; }
        }
    }
}
