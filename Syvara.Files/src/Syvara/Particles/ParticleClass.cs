/*
 * Reads a particle class: its flags, its appearance, then the counts of its variables, actions and
 * events, one action range per event (event i covers actions First to Last), the variables and
 * the actions.
 */
namespace Syvara.Particles
{
    using System;
    using System.ComponentModel;
    using Syvara.Files;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ParticleClass
    {
        ParticleClassFlags1 flags1;
        ParticleAppearance appearance;
        ParticleVariable[] variables;
        ParticleAction[] actions;
        ParticleActionRange[] events;

        internal ParticleClass(FileReader reader)
        {
            this.flags1 = (ParticleClassFlags1)reader.ReadInt32();
            this.appearance = new ParticleAppearance(reader);
            this.variables = new ParticleVariable[reader.ReadInt32()];
            this.actions = new ParticleAction[reader.ReadInt32()];
            this.events = new ParticleActionRange[reader.ReadInt32()];

            for (int i = 0; i < this.events.Length; i++)
            {
                this.events[i] = new ParticleActionRange(reader, (ParticleEventType)i);
            }

            for (int i = 0; i < this.variables.Length; i++)
            {
                this.variables[i] = new ParticleVariable(reader);
            }

            for (int i = 0; i < this.actions.Length; i++)
            {
                this.actions[i] = new ParticleAction(reader);
            }
        }

        public ParticleClassFlags1 Flags1 { get { return this.flags1; } }

        public ParticleAppearance Appearance { get { return this.appearance; } }

        public ParticleVariable[] Variables { get { return this.variables; } }

        public ParticleAction[] Actions { get { return this.actions; } }

        public ParticleActionRange[] Events { get { return this.events; } }
    }

    /// <summary>
    /// A 64-byte texture name and the particle's scale as a ParticleValue.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ParticleAppearance
    {
        string textureName;
        ParticleValue scale;

        internal ParticleAppearance(FileReader reader)
        {
            this.textureName = reader.ReadString(64);
            this.scale = new ParticleValue(reader);
        }

        public string TextureName { get { return this.textureName; } }

        public ParticleValue Scale { get { return this.scale; } }
    }

    [Flags]
    public enum ParticleClassFlags1
    {
        UVAnimation = 1
    }

    public enum ParticleEventType
    {
    }
}
