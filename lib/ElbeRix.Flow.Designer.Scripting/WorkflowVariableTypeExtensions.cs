/*
 * Maps a workflow variable to the script type the type checker sees, recursing through the members
 * of records and tables so that nested variables get nested record types.
 */
using System.Linq;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.Scripting
{
    public static partial class WorkflowVariableTypeExtensions
    {
        /// <summary>
        /// The script type of a workflow variable: simple variables map to the primitive types, a
        /// record to a closed record of its members, a table to a sequence of such records (its
        /// rows).
        /// </summary>
        public static Tau ToType(this WorkflowVariable variable)
        {
            // The first matching case wins, so a variable that is both a table and a complex
            // variable becomes a sequence. A null variable or any other kind gives Unknown.
            switch (variable)
            {
                case SimpleVariable simple:
                    return ToType(simple.SimpleType);
                case TableVariable table:
                    // ToDictionary throws when two members share a name.
                    return Tau.Sequence(Tau.Record(table.Members.Values.ToDictionary(m => m.Name, m => m.ToType()), false));
                case ComplexVariable complex:
                    return Tau.Record(complex.Members.Values.ToDictionary(m => m.Name, m => m.ToType()), false);
                default:
                    return Tau.Unknown;
            }
        }

        private static Tau ToType(SimpleType simpleType)
        {
            switch (simpleType)
            {
                // Several simple types collapse into one: String and Text both give Text, and Date
                // and DateTime both give DateTime. As a result, ToVariable turns a String
                // variable's type back into Text.
                case SimpleType.String:
                case SimpleType.Text:
                    return Tau.Text;
                case SimpleType.Number:
                    return Tau.Number;
                case SimpleType.NullableNumber:
                    return Tau.Nullable(Tau.Number);
                case SimpleType.Boolean:
                    return Tau.Boolean;
                case SimpleType.Date:
                case SimpleType.DateTime:
                    return Tau.DateTime;
                case SimpleType.NullableDateTime:
                    return Tau.Nullable(Tau.DateTime);
                case SimpleType.Binary:
                    return Tau.Binary;
                case SimpleType.Any:
                    return Tau.Any;
                // Unlisted simple types give UnknownPrimitive, which ToVariable turns into an
                // Unknown variable.
                default:
                    return Tau.UnknownPrimitive;
            }
        }
    }
}
