/*
 * Marks a property with the name of a data set property; the name is taken by the constructor and
 * read-only afterwards.
 */
namespace ElbeRix.Flow.Designer
{
    using System;

    /// <summary>
    /// AllowMultiple keeps its default of false, so a property can carry this attribute at most
    /// once.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DataSetColumnSourceAttribute : Attribute
    {
        #region Public Constructors and Methods

        public DataSetColumnSourceAttribute(string dataSetPropertyName)
        {
            DataSetPropertyName = dataSetPropertyName;
        }

        #endregion

        #region Public Properties

        public string DataSetPropertyName { get; private set; }

        #endregion
    }
}
