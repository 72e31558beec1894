/*
 * Defines two property attributes for designer configuration: one carries a subtask variable-scope
 * flag, and one marks VariableOrExpression properties.
 */
using System;
using System.Linq;
using System.Reflection;

using ElbeRix.Flow.Designer.Util;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer
{
    [AttributeUsage(AttributeTargets.Property)]
    public class UseSubTaskVariableScopeAttribute : System.Attribute
    {
        public UseSubTaskVariableScopeAttribute(Boolean useSubtaskScope)
        {
            UseSubtaskScope = useSubtaskScope;
        }

        public Boolean UseSubtaskScope { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class VariableOrExpressionAttribute : System.Attribute
    {
        /// <summary>
        /// Returns true only when the property's type is exactly VariableOrExpression and the
        /// property also carries this attribute; any other type, or a missing attribute, gives
        /// false.
        /// </summary>
        public static Boolean IsVariableOrExpressionReference(PropertyInfo property)
        {
            return property.PropertyType == typeof(VariableOrExpression) &&
                property.GetCustomAttributes().Any((a) => a is VariableOrExpressionAttribute);
        }
    }
}
