/*
 * Reads one weapon record field by field in a fixed file order. The order is laser, crosshair,
 * locked crosshair, tunnel and gauge settings, then a model link, a name and two floats, then a
 * block of 16-bit counts and timings. After that come fixed-size tables of firing modes and
 * particles, and finally the glow and pickup values. ONWCFiringMode and ONWCParticle read their
 * own records from the shared reader, and the weapon constructor decides which ones to keep from
 * counts read earlier. Every read and skip has to stay in order and keep its width, because
 * nothing in the record is located except by position.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace Syvara.Files
{
    public class ONWCInstance : Instance
    {
        private Vector3 laserOrigin;
        private Vector3 laserDirection;
        private float laserLength;
        private Color laserColor;

        private InstanceLink<TXMPInstance> txmpCrosshair;
        private Color crosshairColor;
        private float crosshairScale;

        private InstanceLink<TXMPInstance> txmpLockedCrosshair;
        private Color lockedCrosshairColor;
        private float lockedCrosshairScale;

        private InstanceLink<TXMPInstance> txmpTunnel;
        private Color tunnelColor;
        private float tunnelScale;
        private int tunnelTextureCount;
        private int tunnelTextureSpacing;

        private InstanceLink<TXMPInstance> txmpIcon;
        private InstanceLink<TXMPInstance> txmpEmpty;
        private InstanceLink<TXMPInstance> txmpFull;

        private InstanceLink<M3GMInstance> m3gm;

        private string name;
        private float mouseSensitivity;
        private float recoil;

        private TRAMType recoilTRAMType;
        private TRAMType reloadTRAMType;

        private int afterReloadPause;
        private int capacity;
        private int beforeReloadPause;

        private int flags;
        private ONWCFiringMode[] firingModes;
        private ONWCParticle[] particles;
        private string emptyWeaponSound;

        private InstanceLink<TXMPInstance> glowTexture;
        private InstanceLink<TXMPInstance> ammoGlowTexture;
        private Vector2 glowScale;
        private Vector3 pickupHandleOffset;
        private float hoveringHeight;

        internal ONWCInstance(FileReader reader)
            : base(reader)
        {
            #region laser

            // The laser block is read first: origin, direction and length, then an ARGB color.
            laserOrigin = reader.ReadVector3();
            laserDirection = reader.ReadVector3();
            laserLength = reader.ReadSingle();
            laserColor = reader.ReadColorArgb();

            #endregion
            #region crosshair

            // The crosshair, locked crosshair and tunnel blocks each start with the same shape: a
            // texture link, an ARGB color, then a float scale.
            txmpCrosshair = reader.ReadInstanceLink<TXMPInstance>();
            crosshairColor = reader.ReadColorArgb();
            crosshairScale = reader.ReadSingle();

            #endregion
            #region crosshair locked

            txmpLockedCrosshair = reader.ReadInstanceLink<TXMPInstance>();
            lockedCrosshairColor = reader.ReadColorArgb();
            lockedCrosshairScale = reader.ReadSingle();

            #endregion
            #region tunnel

            txmpTunnel = reader.ReadInstanceLink<TXMPInstance>();
            tunnelColor = reader.ReadColorArgb();
            tunnelScale = reader.ReadSingle();
            // Only the tunnel block adds two 32-bit values after its scale, so its layout differs
            // from the two crosshair blocks.
            tunnelTextureCount = reader.ReadInt32();
            tunnelTextureSpacing = reader.ReadInt32();

            #endregion
            #region gauge

            // The gauge uses three texture links with no color or scale.
            txmpIcon = reader.ReadInstanceLink<TXMPInstance>();
            txmpEmpty = reader.ReadInstanceLink<TXMPInstance>();
            txmpFull = reader.ReadInstanceLink<TXMPInstance>();

            #endregion

            m3gm = reader.ReadInstanceLink<M3GMInstance>();

            name = reader.ReadString(0x20);
            mouseSensitivity = reader.ReadSingle();
            recoil = reader.ReadSingle();

            // Skips a 52-byte block whose contents this class does not interpret; removing the
            // skip would shift every field after it.
            reader.SkipUnknown(52);

            #region runtime-overwritten stuff

            // A two-byte skip comes before the run of 16-bit values, which lines recoilTRAMType up
            // with its offset.
            reader.SkipUnknown(2);

            // The 16-bit value is cast to TRAMType without a range check.
            recoilTRAMType = (TRAMType)reader.ReadInt16();
            reloadTRAMType = (TRAMType)reader.ReadInt16();
            // All these 16-bit values are widened to int; capacity is the one exposed, through the
            // Capacity property.
            afterReloadPause = reader.ReadInt16();
            capacity = reader.ReadInt16();
            // The particle and firing mode counts are read here, before the tables they describe,
            // and they only decide how many table entries are kept.
            int particleCount = reader.ReadInt16();
            int firingModeCount = reader.ReadInt16();
            beforeReloadPause = reader.ReadInt16();

            reader.SkipUnknown(2); // pad
            reader.SkipUnknown(2); // number of sounds in the list

            flags = reader.ReadInt32();

            // The array length is the file's count, which can be smaller than the two records that
            // are always read.
            firingModes = new ONWCFiringMode[firingModeCount];
            // The file always holds two firing mode records, whatever the count. With a count of
            // 1, the first record is stored and the second is read and dropped. Records past index
            // 1 are never read, so with a count above 2 the extra slots stay null.
            for (int i = 0; i < 2 /*skillSetCount*/; i++)
            {
                if (i < firingModes.Length)
                {
                    firingModes[i] = new ONWCFiringMode(reader);
                }
                else
                {
                    // The discarded record is still constructed so that the reader moves past its
                    // bytes.
                    new ONWCFiringMode(reader);
                }
            }
            // The array length comes from particleCount, but the table itself always has 16
            // entries.
            particles = new ONWCParticle[particleCount];
            // Sixteen particle records are always present. With a count of 3, records 0 to 2 are
            // stored and records 3 to 15 are read only to advance the reader.
            for (int i = 0; i < 16 /*MAX_WEAPON_PARTICLES*/; i++)
            {
                if (i < particles.Length)
                {
                    particles[i] = new ONWCParticle(reader);
                }
                else
                {
                    new ONWCParticle(reader);
                }
            }
            // This string is found only after all 16 particle records have been read, which is why
            // the discarded records must still be constructed.
            emptyWeaponSound = reader.ReadString(32);
            reader.SkipUnknown(4); // m_loopingFireSound

            #endregion

            // The glow and pickup values close the record: two texture links, a Vector2 scale, a
            // Vector3 offset and a float height.
            glowTexture = reader.ReadInstanceLink<TXMPInstance>();
            ammoGlowTexture = reader.ReadInstanceLink<TXMPInstance>();
            glowScale = reader.ReadVector2();
            pickupHandleOffset = reader.ReadVector3();
            hoveringHeight = reader.ReadSingle();
        }
        /// <summary>
        /// The Category attributes group these properties under headings in a property grid;
        /// properties without one fall into the default group.
        /// </summary>
        [Category("Laser")]
        public Vector3 LaserDirection
        {
            get { return laserDirection; }
        }
        [Category("Laser")]
        public Vector3 LaserOrigin
        {
            get { return laserOrigin; }
        }
        [Category("Laser")]
        public float LaserLength
        {
            get { return laserLength; }
        }
        [Category("Laser")]
        public Color LaserColor
        {
            get { return laserColor; }
        }
        [Category("Crosshair")]
        public TXMPInstance CrosshairTexture
        {
            get { return txmpCrosshair.Instance; }
        }
        [Category("Crosshair")]
        public Color CrosshairColor
        {
            get { return crosshairColor; }
        }
        [Category("Crosshair")]
        public float CrosshairScale
        {
            get { return crosshairScale; }
        }
        [Category("Crosshair")]
        public TXMPInstance LockedCrosshairTexture
        {
            get { return txmpLockedCrosshair.Instance; }
        }
        [Category("Crosshair")]
        public Color LockedCrosshairColor
        {
            get { return lockedCrosshairColor; }
        }
        [Category("Crosshair")]
        public float LockedCrosshairScale
        {
            get { return lockedCrosshairScale; }
        }
        [Category("Tunnel")]
        public TXMPInstance TunnelTexture
        {
            get { return txmpTunnel.Instance; }
        }
        [Category("Tunnel")]
        public Color TunnelColor
        {
            get { return tunnelColor; }
        }
        [Category("Tunnel")]
        public float TunnelScale
        {
            get { return tunnelScale; }
        }
        [Category("Gauge")]
        public TXMPInstance GaugeIconTexture
        {
            get { return txmpIcon.Instance; }
        }
        [Category("Gauge")]
        public TXMPInstance GaugeEmptyTexture
        {
            get { return txmpEmpty.Instance; }
        }
        [Category("Gauge")]
        public TXMPInstance GaugeFullTexture
        {
            get { return txmpFull.Instance; }
        }
        [Category("Model")]
        public M3GMInstance Model
        {
            get { return m3gm.Instance; }
        }
        public int Capacity
        {
            get { return capacity; }
        }
        public ONWCFiringMode[] FiringModes
        {
            get { return firingModes; }
        }
        public ONWCParticle[] Particles
        {
            get { return particles; }
        }
        public TXMPInstance GlowTexture
        {
            get { return glowTexture.Instance; }
        }
        public TXMPInstance AmmowGlowTexture
        {
            get { return ammoGlowTexture.Instance; }
        }
        public Vector2 GlowScale
        {
            get { return glowScale; }
        }
        public Vector3 PickupHandleOffset
        {
            get { return pickupHandleOffset; }
        }
        public float HoveringHeight
        {
            get { return hoveringHeight; }
        }
    }

    /// <summary>
    /// One firing mode record, read in full even when the weapon discards it. Several values are
    /// read and dropped only to keep the later fields aligned.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ONWCFiringMode
    {
        int unknown1;
        private Matrix transform;
        private Vector3 direction;
        private Vector3 targetingOrigin;
        private float maxInaccuracyAngle;
        private float soundRadius;
        private float minShootingDistance;
        private float maxShootingDistance;
        private int fightTimer;
        private float firespreadLength;
        private float firespreadSize;
        private float firespreadAngle;
        private int skillIndex;

        internal ONWCFiringMode(FileReader reader)
        {
            unknown1 = reader.ReadInt32(); //count
            // A 4x3 matrix is read from the file and held as an XNA Matrix.
            transform = reader.ReadMatrix4x3();
            direction = reader.ReadVector3();
            targetingOrigin = reader.ReadVector3();
            // The value read here is thrown away; the call only advances the reader past it.
            reader.ReadSingle(); // crosshairMin
            maxInaccuracyAngle = reader.ReadSingle();
            reader.ReadSingle(); // andInaccuracyDeltaAngle
            soundRadius = reader.ReadSingle();
            minShootingDistance = reader.ReadSingle();
            maxShootingDistance = reader.ReadSingle();
            // The skill index is stored after a 16-bit pad, so the pad read must come first.
            reader.ReadInt16(); // padding
            skillIndex = reader.ReadInt16();
            fightTimer = reader.ReadInt32(); // autoaimingActivated
            reader.ReadSingle(); // loopingSoundOnRadius
            reader.ReadSingle(); // loopingSoundOffRadius
            firespreadLength = reader.ReadSingle();
            firespreadSize = reader.ReadSingle();
            // The stored angle is in radians and is converted here with MathHelper.ToDegrees, so
            // an input of 0.7854 (about pi/4) gives about 45.
            firespreadAngle = MathHelper.ToDegrees(reader.ReadSingle());
        }
        public int SkillIndex
        {
            get { return skillIndex; }
        }
        public Matrix Transform
        {
            get { return transform; }
        }
        public Vector3 Direction
        {
            get { return direction; }
        }
        public Vector3 TargetingOrigin
        {
            get { return targetingOrigin; }
        }
        public float MaxInaccuracyAngle
        {
            get { return maxInaccuracyAngle; }
        }
        public float SoundRadius
        {
            get { return soundRadius; }
        }
        public float MinShootingDistance
        {
            get { return minShootingDistance; }
        }
        public float MaxShootingDistance
        {
            get { return maxShootingDistance; }
        }
        public int FightTimer
        {
            get { return fightTimer; }
        }
        public float FirespreadLength
        {
            get { return firespreadLength; }
        }
        public float FirespreadSize
        {
            get { return firespreadSize; }
        }
        public float FirespreadAngle
        {
            get { return firespreadAngle; }
        }
    }

    /// <summary>
    /// One particle record of the weapon table, read in full whether or not the weapon keeps it.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ONWCParticle
    {
        private Matrix transform;
        private string particleClass;
        private int ammoDecremnt;
        private int aiDelayBetweenShots;
        private int delayBetweenShots;
        private int firingMode;
        private int delayBeforeFiring;

        internal ONWCParticle(FileReader reader)
        {
            // Fields are read in file order; the two-byte skips keep ammoDecremnt and the 16-bit
            // values after it aligned.
            transform = reader.ReadMatrix4x3();
            particleClass = reader.ReadString(16);
            reader.SkipUnknown(2); // classIndex
            reader.SkipUnknown(2); // padding
            // The 16-bit counts and delays are widened to int when stored.
            ammoDecremnt = reader.ReadInt16();
            aiDelayBetweenShots = reader.ReadInt16();
            delayBetweenShots = reader.ReadInt16();
            reader.SkipUnknown(2); // AIDelayBeforeFiring
            firingMode = reader.ReadInt16();
            delayBeforeFiring = reader.ReadInt16();
        }
        public Matrix Transform
        {
            get { return transform; }
        }
        public string ParticleClass
        {
            get { return particleClass; }
        }
        public int AmmoDecremnt
        {
            get { return ammoDecremnt; }
        }
        public int FiringMode
        {
            get { return firingMode; }
        }
        public int AIDelayBetweenShots
        {
            get { return aiDelayBetweenShots; }
        }
        public int DelayBetweenShots
        {
            get { return delayBetweenShots; }
        }
        public int DelayBeforeFiring
        {
            get { return delayBeforeFiring; }
        }
    }
}
