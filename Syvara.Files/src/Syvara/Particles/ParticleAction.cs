/*
 * Reads one particle action record: a type word, one ignored word, eight variable reference slots
 * and eight value slots, keeping only the slots that are defined. The kept references become the
 * action's outputs and the kept values become its parameters. ToString prints them as a call such
 * as "Type(out a, 1.5, Random(0, 1))". When nothing is kept, the shared static empty arrays are
 * used, so neither array property is ever null.
 */
namespace Syvara.Particles
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Syvara.Files;

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ParticleAction
    {
        ParticleActionType type;
        ParticleValue[] parameters;
        ParticleVariableReference[] variables;

        internal ParticleAction(FileReader reader)
        {
            this.type = (ParticleActionType)reader.ReadInt32();

            // Unknown
            reader.ReadInt32();

            // Each reference slot always takes 24 bytes (a 16-byte name plus 8 skipped), so all
            // eight are read even when empty, which keeps the stream aligned for the value slots
            // that follow.
            var variableList = new List<ParticleVariableReference>();

            for (int i = 0; i < 8; i++)
            {
                var variable = new ParticleVariableReference(reader);

                if (variable.IsDefined)
                {
                    variableList.Add(variable);
                }
            }

            // Using the shared EmptyReferences array keeps Variables non-null for ToString without
            // a new allocation per action.
            if (variableList.Count > 0)
            {
                this.variables = variableList.ToArray();
            }
            else
            {
                this.variables = ParticleVariableReference.EmptyReferences;
            }

            var parameterList = new List<ParticleValue>();

            // Each value slot is a 4-byte type word followed by a 24-byte body, so every slot
            // consumes 28 bytes whichever branch runs.
            for (int i = 0; i < 8; i++)
            {
                var type = (ParticleValueType)reader.ReadInt32();

                // Int16 values have 24 bytes of unused data
                if (type == ParticleValueType.Int16)
                {
                    // Skipping here instead of building a ParticleValue is needed because
                    // ParticleValue has no Int16 case and would throw NotSupportedException.
                    reader.SkipUnused(24);
                    continue;
                }

                var parameter = new ParticleValue(type, reader);

                if (parameter.IsDefined)
                {
                    parameterList.Add(parameter);
                }
            }

            if (parameterList.Count > 0)
            {
                this.parameters = parameterList.ToArray();
            }
            else
            {
                this.parameters = ParticleValue.EmptyValues;
            }
        }

        public ParticleActionType Type
        {
            get { return this.type; }
        }

        public ParticleValue[] Parameters
        {
            get { return this.parameters; }
        }

        public ParticleVariableReference[] Variables
        {
            get { return this.variables; }
        }

        public override string ToString()
        {
            var stringBuilder = new System.Text.StringBuilder();

            stringBuilder.AppendFormat("{0}(", this.type);

            for (int i = 0; i < this.variables.Length; i++)
            {
                ParticleVariableReference variable = this.variables[i];

                stringBuilder.AppendFormat("out {0}", variable.Name);

                // A separator follows a variable unless it is the last item overall, so two
                // variables and one parameter give "T(out a, out b, p)".
                if (i < (this.variables.Length - 1) || this.parameters.Length > 0)
                {
                    stringBuilder.Append(", ");
                }
            }

            for (int i = 0; i < this.parameters.Length; i++)
            {
                ParticleValue parameter = this.parameters[i];

                // ValueString returns null for types it has no case for, and appending a null
                // string adds nothing.
                stringBuilder.Append(parameter.ValueString());

                if (i < (this.parameters.Length - 1))
                {
                    stringBuilder.Append(", ");
                }
            }

            stringBuilder.Append(')');

            return stringBuilder.ToString();
        }
    }

    public enum ParticleActionType
    {
    }
}
