/*
 * Decodes an impact effect table: a header of counts, then impact names, material names, shared
 * particle and sound records, and finally effect entries that refer back to those lists by index.
 * Each ImpactEffect turns its indexes into names, one sound and a run of particles while it is
 * built, so the lists must be fully read before the effects. The classes carry TypeConverter
 * attributes so a property grid can expand them, and ToString gives the text shown for each.
 */
using System;
using Microsoft.Xna.Framework;
using System.ComponentModel;

namespace Syvara.Files
{
    public class ImpactEffects
    {
        private ImpactEffect[] effects;

        /// <summary>
        /// Reads fields strictly in file order. The counts come first and size every array, so the
        /// sections after them must be read in this sequence. Each name takes a 128-byte string
        /// plus 4 unused bytes, and each impact has a further 8 bytes that are skipped.
        /// </summary>
        internal ImpactEffects(FileReader reader)
        {
            reader.ReadInt32();

            string[] impactNames = new string[reader.ReadInt32()];
            string[] materialNames = new string[reader.ReadInt32()];
            ImpactEffectParticle[] particles = new ImpactEffectParticle[reader.ReadInt32()];
            ImpactEffectSound[] sounds = new ImpactEffectSound[reader.ReadInt32()];
            this.effects = new ImpactEffect[reader.ReadInt32()];

            reader.ReadInt32();
            for (int i = 0; i < impactNames.Length; i++)
            {
                impactNames[i] = reader.ReadString(128);
                reader.SkipUnused(4);
            }

            for (int i = 0; i < materialNames.Length; i++)
            {
                materialNames[i] = reader.ReadString(128);
                reader.SkipUnused(4);
            }

            for (int i = 0; i < impactNames.Length; i++)
            {
                reader.SkipUnused(8);
            }

            for (int i = 0; i < particles.Length; i++)
            {
                // Each particle record reads 64 + 4 + 4 + 4 + 4 + 4 = 84 bytes.
                particles[i] = new ImpactEffectParticle(reader);
            }

            for (int i = 0; i < sounds.Length; i++)
            {
                // Each sound record reads 32 + 8 + 2 + 2 + 4 = 48 bytes.
                sounds[i] = new ImpactEffectSound(reader);
            }

            for (int i = 0; i < this.effects.Length; i++)
            {
                // Every effect receives the same shared arrays, so effects that point at the same
                // sound or particle hold the same objects.
                this.effects[i] = new ImpactEffect(reader, impactNames, materialNames, particles, sounds);
            }
        }

        public ImpactEffect[] Effects
        {
            get { return effects; }
        }
    }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ImpactEffectParticle
    {
        private string particleClassName;
        private int orientation;
        private int location;
        private float locationParam;

        public ImpactEffectParticle(FileReader reader)
        {
            this.particleClassName = reader.ReadString(64);
            reader.SkipUnused(4);
            this.orientation = reader.ReadInt32();
            this.location = reader.ReadInt32();
            this.locationParam = reader.ReadSingle();
            reader.SkipUnused(4);
        }

        public string ParticleClassName { get { return this.particleClassName; } }
        public int Orientation { get { return this.orientation; } }
        public int Location { get { return this.location; } }
        public float LocationParam { get { return this.locationParam; } }

        public override string ToString()
        {
            return this.particleClassName;
        }
    }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ImpactEffectSound
    {
        private string soundClassName;
        private bool aiCanHear;
        private int type;
        private float earshotRadius;

        public ImpactEffectSound(FileReader reader)
        {
            this.soundClassName = reader.ReadString(32);
            reader.SkipUnused(8);
            // Any nonzero 16-bit value counts as true.
            this.aiCanHear = reader.ReadInt16() != 0;
            this.type = reader.ReadInt16();
            this.earshotRadius = reader.ReadSingle();
        }

        public string SoundClassName { get { return this.soundClassName; } }
        public bool AICanHear { get { return this.aiCanHear; } }
        public int Type { get { return this.type; } }
        public float EarshotRadius { get { return this.earshotRadius; } }

        public override string ToString()
        {
            return this.soundClassName;
        }
    }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ImpactEffect
    {
        private string impactName;
        private string materialName;
        private ImpactEffectComponent component;
        private ImpactEffectModifier modifier;
        private ImpactEffectParticle[] particles;
        private ImpactEffectSound sound;

        /// <summary>
        /// Each entry reads 20 bytes: five 16-bit fields, two unused bytes, then the sound and
        /// particle indexes. The name indexes must be valid for the arrays passed in, or the lookup
        /// throws IndexOutOfRangeException.
        /// </summary>
        public ImpactEffect(FileReader reader, string[] impactNames, string[] materialNames, ImpactEffectParticle[] particles, ImpactEffectSound[] sounds)
        {
            this.impactName = impactNames[reader.ReadInt16()];
            this.materialName = materialNames[reader.ReadInt16()];
            this.component = (ImpactEffectComponent)reader.ReadInt16();
            this.modifier = (ImpactEffectModifier)reader.ReadInt16();
            int numParticles = reader.ReadInt16();
            reader.SkipUnused(2);
            int soundId = reader.ReadInt32();
            int particleId = reader.ReadInt32();

            // A soundId of -1 means no sound, which leaves Sound null.
            if (soundId != -1)
            {
                this.sound = sounds[soundId];
            }

            // Particles come from a contiguous run starting at particleId; for example, particleId
            // 3 and numParticles 2 copy particles[3] and particles[4]. With a count of zero or
            // less, Particles stays null rather than becoming an empty array.
            if (numParticles > 0)
            {
                this.particles = new ImpactEffectParticle[numParticles];
                // Array.Copy copies references, so the entries are the shared particle objects. It
                // throws if the run goes past the end of particles.
                Array.Copy(particles, particleId, this.particles, 0, this.particles.Length);
            }
        }

        public string ImpactName { get { return this.impactName; } }
        public string MaterialName { get { return this.materialName; } }
        public ImpactEffectComponent Component { get { return this.component; } }
        public ImpactEffectModifier Modifier { get { return this.modifier; } }
        public ImpactEffectSound Sound { get { return this.sound; } }
        public ImpactEffectParticle[] Particles { get { return this.particles; } }

        public override string ToString()
        {
            // Shows, for example, impact A on material B as "A-B(component, modifier)", using the
            // enum names.
            return string.Format("{0}-{1}({2}, {3})", this.impactName, this.materialName, this.component, this.modifier);
        }
    }

    public enum ImpactEffectComponent : short
    {
    }

    public enum ImpactEffectModifier : short
    {
    }
}
