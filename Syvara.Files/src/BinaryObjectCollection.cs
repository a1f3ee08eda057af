/*
 * Reads a version word and then size-prefixed level object records until a size of zero. Each
 * record becomes the BinaryObject subclass chosen by its 32-bit code and is added to this
 * collection. Each subclass constructor reads from the shared reader, and afterwards the stream is
 * set to the record start plus its size, so records of any length stay in step with the next size
 * word. An unrecognised code ends the whole read with an exception.
 */
namespace Syvara.Files
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using Microsoft.Xna.Framework;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class BinaryObjectCollection : Collection<BinaryObject>
    {
        /// <summary>
        /// Kept exactly as read; nothing here checks or branches on it.
        /// </summary>
        int version;

        public int Version
        {
            get { return this.version; }
        }

        internal BinaryObjectCollection(FileReader reader)
        {
            this.version = reader.ReadInt32();

            while (true)
            {
                // A zero size ends the list, and no code word follows it.
                int size = reader.ReadInt32();

                if (size == 0)
                {
                    break;
                }

                // Start is taken after the size word, so size covers the code and body but not
                // itself; size 120 with start 1000 puts the next size word at 1120.
                long start = reader.BaseStream.Position;

                // The subclass constructor, starting with the BinaryObject base, reads on from the
                // byte just after this code.
                ObjectCode code = (ObjectCode)reader.ReadInt32();

                switch (code)
                {
                    case ObjectCode.CHAR:
                        this.Add(new CharacterObject(reader));
                        break;

                    case ObjectCode.CMBT:
                        this.Add(new CombatObject(reader));
                        break;

                    case ObjectCode.CONS:
                        this.Add(new ConsoleObject(reader));
                        break;

                    case ObjectCode.DOOR:
                        this.Add(new DoorObject(reader));
                        break;

                    case ObjectCode.FLAG:
                        this.Add(new FlagObject(reader));
                        break;

                    case ObjectCode.FURN:
                        this.Add(new FurnitureObject(reader));
                        break;

                    case ObjectCode.MELE:
                        this.Add(new MeleeObject(reader));
                        break;

                    case ObjectCode.NEUT:
                        this.Add(new NeutralObject(reader));
                        break;

                    case ObjectCode.PART:
                        this.Add(new ParticleObject(reader));
                        break;

                    case ObjectCode.PATR:
                        this.Add(new PatrolPathObject(reader));
                        break;

                    case ObjectCode.PWRU:
                        this.Add(new PowerupObject(reader));
                        break;

                    case ObjectCode.SNDG:
                        this.Add(new SoundObject(reader));
                        break;

                    case ObjectCode.TRGV:
                        this.Add(new TriggerVolumeObject(reader));
                        break;

                    case ObjectCode.TRIG:
                        this.Add(new TriggerObject(reader));
                        break;

                    case ObjectCode.TURR:
                        this.Add(new TurretObject(reader));
                        break;

                    case ObjectCode.WEAP:
                        this.Add(new WeaponObject(reader));
                        break;

                    default:
                        // An unknown code throws instead of being skipped by its size, so one
                        // unlisted record type stops the entire collection from loading.
                        throw new System.InvalidOperationException("Unknown binary object type");
                }

                // Setting the position absolutely skips any trailing bytes the constructor left
                // unread, and also moves back if it read past the record.
                reader.BaseStream.Position = start + size;
            }
        }

        /// <summary>
        /// These values are compared directly with the Int32 the reader returns for each record's
        /// code word.
        /// </summary>
        enum ObjectCode
        {
            CHAR = 0x43484152,
            CMBT = 0x434D4254,
            CONS = 0x434F4E53,
            DOOR = 0x444F4F52,
            FLAG = 0x464C4147,
            FURN = 0x4655524E,
            MELE = 0x4D454C45,
            NEUT = 0x4E455554,
            PART = 0x50415254,
            PATR = 0x50415452,
            PWRU = 0x50575255,
            SNDG = 0x534E4447,
            TRGV = 0x54524756,
            TRIG = 0x54524947,
            TURR = 0x54555252,
            WEAP = 0x57454150
        }
    }
}
