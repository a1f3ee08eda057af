/*
 * Checks how BINA records are read, whose content lives in the .sep stream. The record itself
 * holds only a length and an offset into that stream, and the first int at that offset picks what
 * the content is. An object list fills Collection and leaves ParticleClass null, a particle class
 * does the reverse, and an object with an unrecognised code makes the read throw.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Syvara.Files;
using Syvara.Particles;
using Xunit;

namespace Syvara.Tests
{
    public class BinaryFilesTests
    {
        // Writes a BINA record whose sep data is the type code followed by what body writes.
        internal static BINAInstance ReadBina(int type, Action<BinaryWriter> body)
        {
            var b = new InstanceFileBuilder();
            // The offset is taken before anything is written, so the record points at the type
            // code. With a fresh builder it is 0.
            int offset = (int)b.Sep.BaseStream.Position;
            b.Sep.Write(type);
            body(b.Sep);
            // The length covers the type code too: a body of 8 bytes gives a length of 12.
            int length = (int)b.Sep.BaseStream.Position - offset;
            b.Add(TemplateTag.BINA, "data", w => { w.Write(length); w.Write(offset); });
            // Open saves the three files and reads them back, so the instance comes from the real
            // reader.
            return b.Open().GetInstance<BINAInstance>("data");
        }

        private static void Text(BinaryWriter w, string s, int length)
        {
            // PadRight does not truncate, so s must be no longer than length to fill exactly that
            // many bytes.
            w.Write(Encoding.ASCII.GetBytes(s.PadRight(length, '\0')));
        }

        // Size word, code and the BinaryObject fields: id, flags, position, rotation.
        internal static void ObjectHeader(BinaryWriter w, int size, int code, int id, float x)
        {
            // In the calls below the size counts the bytes after the size word. For the flag that
            // is 4 for the code, 32 for the header fields, 4 for the colour and 2 for the id,
            // which makes 42.
            w.Write(size);
            w.Write(code);
            w.Write(id);
            w.Write(0);
            // With the x given here, Position reads back as (x, 2, 3).
            w.Write(x); w.Write(2f); w.Write(3f);
            w.Write(0f); w.Write(90f); w.Write(0f);
        }

        [Fact]
        public void ObjectListReadsEachKind()
        {
            var bina = ReadBina(0x4F424A43, w =>
            {
                w.Write(1);
                ObjectHeader(w, 4 + 32 + 63 + 32 + 63 + 4 + 10, 0x43484152, 7, 1f);
                Text(w, "striker", 63);
                Text(w, "hero", 32);
                Text(w, "pistol", 63);
                // A team value of 0 reads back as CharacterTeam.Player1.
                w.Write(0);
                w.Write(new byte[10]);
                ObjectHeader(w, 4 + 32 + 4 + 2, 0x464C4147, 8, 5f);
                // The colour is stored with alpha in the top byte: 0x80 gives alpha 128, and 0xFF
                // gives red 255.
                w.Write(unchecked((int)0x80FF0000));
                w.Write((short)12);
                w.Write(0);
            });

            Assert.Null(bina.ParticleClass);
            Assert.Equal(2, bina.Collection.Count);
            var character = (CharacterObject)bina.Collection[0];
            Assert.Equal(7, character.ObjectId);
            Assert.Equal(new Vector3(1, 2, 3), character.Position);
            Assert.Equal("striker", character.CharacterClass);
            Assert.Equal("pistol", character.WeaponClass);
            Assert.Equal(CharacterTeam.Player1, character.Team);
            var flag = (FlagObject)bina.Collection[1];
            Assert.Equal(new Vector3(5, 2, 3), flag.Position);
            Assert.Equal(new Color(255, 0, 0, 128), flag.Color);
            Assert.Equal(12, flag.FlagId);
        }

        [Fact]
        public void ParticleClassReadsAppearanceEventsVariablesAndActions()
        {
            var bina = ReadBina(0x50415254, w =>
            {
                w.Write((int)ParticleClassFlags1.UVAnimation);
                Text(w, "spark", 64);
                // A value is 28 bytes: its type, a float and 20 bytes of padding. The action's
                // value slots below have the same size.
                w.Write((int)ParticleValueType.Float); w.Write(2f); w.Write(new byte[20]);
                w.Write(1);
                w.Write(1);
                w.Write(2);
                w.Write((short)0); w.Write((short)0);
                w.Write((short)0); w.Write((short)1);
                Text(w, "speed", 16);
                w.Write(0);
                w.Write(0);
                w.Write((int)ParticleValueType.Float); w.Write(4f); w.Write(new byte[20]);
                // The action's code, 7, is the number its ToString puts first.
                w.Write(7);
                w.Write(0);
                Text(w, "speed", 24);
                // The action has eight 24-byte variable slots and eight 28-byte value slots. Only
                // the first of each is filled, which gives the string "7(out speed, 1.5)".
                w.Write(new byte[7 * 24]);
                w.Write((int)ParticleValueType.Float); w.Write(1.5f); w.Write(new byte[20]);
                w.Write(new byte[7 * 28]);
            });

            Assert.Null(bina.Collection);
            var particle = bina.ParticleClass;
            Assert.Equal("spark", particle.Appearance.TextureName);
            Assert.Equal(ParticleClassFlags1.UVAnimation, particle.Flags1);
            Assert.Equal(2f, particle.Appearance.Scale.Value);
            Assert.Equal((ParticleEventType)1, particle.Events[1].Event);
            Assert.Equal(1, particle.Events[1].Last);
            Assert.Equal("speed", particle.Variables.Single().Name);
            Assert.Equal(4f, particle.Variables[0].Value.Value);
            Assert.Equal("7(out speed, 1.5)", particle.Actions.Single().ToString());
        }

        [Fact]
        public void UnknownObjectCodeThrows()
        {
            // Reading an object whose code matches no known kind fails with
            // InvalidOperationException, not with a silently skipped entry.
            Assert.Throws<InvalidOperationException>(() => ReadBina(0x4F424A43, w =>
            {
                w.Write(1);
                ObjectHeader(w, 32, 0x58585858, 1, 0f);
                w.Write(0);
            }));
        }
    }
}
