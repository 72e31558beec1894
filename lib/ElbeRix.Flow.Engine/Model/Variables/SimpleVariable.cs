/*
 * Describes a one-value variable by its SimpleType and a read-only flag. Type folds the simple
 * types into coarser VariableType kinds, and the static helpers build variables of common types.
 */
using System;

namespace ElbeRix.Flow.Engine.Model.Variables
{
    /// <summary>
    /// A variable holding one value (text, number, boolean, date or binary data).
    /// </summary>
    [Serializable]
    public class SimpleVariable : WorkflowVariable
    {
        /// <summary>
        /// isReadOnly defaults to true, so every static helper below makes a read-only variable.
        /// </summary>
        public SimpleVariable(string name, SimpleType simpleType, bool isReadOnly = true) : base(name)
        {
            SimpleType = simpleType;
            IsReadOnly = isReadOnly;
        }

        public SimpleType SimpleType { get; }

        public bool IsReadOnly { get; }

        public override VariableType Type
        {
            get
            {
                // String and Text give Text. Date, DateTime and NullableDateTime give DateTime.
                // Number, NullableNumber, Binary and Unknown fall to Simple; for example,
                // SimpleType.Unknown yields VariableType.Simple, not Unknown.
                switch (SimpleType)
                {
                    case SimpleType.String:
                    case SimpleType.Text:
                        return VariableType.Text;
                    case SimpleType.Boolean:
                        return VariableType.Boolean;
                    case SimpleType.Date:
                    case SimpleType.DateTime:
                    case SimpleType.NullableDateTime:
                        return VariableType.DateTime;
                    case SimpleType.Any:
                        return VariableType.Any;
                    default:
                        return VariableType.Simple;
                }
            }
        }

        /// <summary>
        /// True whatever the SimpleType, so ContainsSimpleVariable also accepts a variable of type
        /// Unknown.
        /// </summary>
        public override bool IsSimple() => true;

        /// <summary>
        /// Keeps both the simple type and the read-only flag; only the name changes.
        /// </summary>
        public override WorkflowVariable CloneAndRename(string newName) => new SimpleVariable(newName, SimpleType, IsReadOnly);

        /// <summary>
        /// Each helper passes only name and type, so the result takes the default read-only flag.
        /// </summary>
        public static SimpleVariable Text(string name) => new SimpleVariable(name, SimpleType.Text);

        public static SimpleVariable Unknown(string name) => new SimpleVariable(name, SimpleType.Unknown);

        public static SimpleVariable Binary(string name) => new SimpleVariable(name, SimpleType.Binary);

        public static SimpleVariable Number(string name) => new SimpleVariable(name, SimpleType.Number);

        public static SimpleVariable NullableNumber(string name) => new SimpleVariable(name, SimpleType.NullableNumber);

        public static SimpleVariable Boolean(string name) => new SimpleVariable(name, SimpleType.Boolean);

        public static SimpleVariable DateTime(string name) => new SimpleVariable(name, SimpleType.DateTime);

        public static SimpleVariable NullableDateTime(string name) => new SimpleVariable(name, SimpleType.NullableDateTime);
    }
}
