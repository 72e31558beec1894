/*
 * Carries one read value together with the CLR type of its field; both are set once in the
 * constructor.
 */
using System;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Connector.Database
{
    class DatabaseValue
    {
        public DatabaseValue(object value, Type fieldType)
        {
            Value = value;
            FieldType = fieldType;
        }

        public object Value { get; private set; }
        public Type FieldType { get; private set; }
    }
}
