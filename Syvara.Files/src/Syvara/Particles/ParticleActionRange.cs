/*
 * Holds the half-open span [First, Last) of indices that run for one particle event. The caller
 * supplies the event, and the two bounds are read as Int16 values.
 */
namespace Syvara.Particles
{
    using System.ComponentModel;
    using Syvara.Files;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ParticleActionRange
    {
        ParticleEventType particleEvent;
        int first;
        int last;

        internal ParticleActionRange(FileReader reader, ParticleEventType particleEvent)
        {
            this.particleEvent = particleEvent;
            // Both bounds are signed 16-bit values in the file and are widened to int here.
            this.first = reader.ReadInt16();
            this.last = reader.ReadInt16();
        }

        public ParticleEventType Event
        {
            get { return this.particleEvent; }
        }

        public int First
        {
            get { return this.first; }
        }

        public int Last
        {
            get { return this.last; }
        }

        /// <summary>
        /// Last is exclusive: 3 and 3 print "none", 3 and 4 print "(3)", and 3 and 6 print "(3,
        /// 5)", showing the inclusive bounds.
        /// </summary>
        public override string ToString()
        {
            if (this.first == this.last)
            {
                return string.Format("{0}: none", this.particleEvent);
            }

            if (this.first == (this.last - 1))
            {
                return string.Format("{0}: ({1})", this.particleEvent, this.first);
            }

            return string.Format("{0}: ({1}, {2})", this.particleEvent, this.first, this.last - 1);
        }
    }
}
