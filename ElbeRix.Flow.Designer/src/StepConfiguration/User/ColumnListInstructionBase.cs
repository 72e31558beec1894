/*
 * Describes a user step that collects grid rows whose columns are text, checkbox, value-list or
 * computed definitions, with a prompt shown above the grid. GetWriteOrderOrThrow sorts the columns
 * so that each computed or value-list column comes after the columns its template names.
 * GetDependencies does the lookup for it, turning template symbols into column indices. The prompt
 * and the column titles are exposed as multilanguage strings. Text search checks the prompt, then
 * each column, then the base instruction, and stops at the first hit.
 */
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.Search;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework;
using ElbeRix.Framework.Json;
using ElbeRix.Framework.Search;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Xml.Serialization;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Engine.Text;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    public abstract class ColumnListInstructionBase : InputInstructionBase, IMultilanguageStringOwner
    {
        [UnlocalizedCategory("Appearance")]
        public DesignerLocalizedString Prompt { get; set; }

        /// <summary>
        /// The position of each column in this list is the index that GetWriteOrderOrThrow and
        /// GetDependencies work with.
        /// </summary>
        [UnlocalizedCategory("Data")]
        [FriendlyName("Columns")]
        public List<GridColumnDefinition> ColumnDefinitions { get; set; }
        /// <summary>
        /// Returns column indices in an order where every column follows the columns it depends on.
        /// Example: with C(computed, uses B), B(computed, uses A), A(text) at indices 0, 1, 2, the
        /// first pass takes only A, giving [2]. The second pass takes B, giving [2,1], and the
        /// third takes C, giving [2,1,0]. Columns with no dependencies keep their relative list
        /// order. Each pass rescans from the front, so the work grows with the square of the column
        /// count.
        /// </summary>
        public IEnumerable<int> GetWriteOrderOrThrow()
        {
            // Dependencies is a deferred query, so it is evaluated again each time a column is
            // checked in a pass.
            var clsList = ColumnDefinitions.Select((c, i) => new {Index = i, Column = c, Dependencies = GetDependencies(i)}).ToList();

            List<int> indices = new List<int>();

            while (true)
            {
                bool foundMatch = false;

                foreach (var cls in clsList)
                {
                    // A column is ready once every column it names has already been placed in
                    // indices. A column that names itself is never ready.
                    if (cls.Dependencies.Any() && !cls.Dependencies.All(i => indices.Contains(i)))
                        continue;

                    indices.Add(cls.Index);
                    // The list is changed while it is being enumerated, so the loop must break
                    // right away and start a fresh pass.
                    clsList.Remove(cls);
                    foundMatch = true;
                    break;
                }

                // This is checked before foundMatch so that an empty column list returns an empty
                // order instead of throwing.
                if (!clsList.Any())
                    break;

                // A full pass placed nothing, so every column still left waits on another column
                // still left. The message lists all of them, joined by ", ".
                if (!foundMatch)
                    throw new Exception($@"Circular reference in Data Grid columns: cannot find order of evaluation for columns {clsList.Select(c => c.Column.Name).Aggregate((sum, next) => $"{sum}, {next}")}");
            }

            return indices;
        }

        /// <summary>
        /// Only computed columns (ValueTemplate) and value-list columns (KeyValueListTemplate) have
        /// dependencies. Every other column type yields none.
        /// </summary>
        private IEnumerable<int> GetDependencies(int colIndex)
        {
            var col = ColumnDefinitions[colIndex];

            IEnumerable<string> dependencies = Enumerable.Empty<string>();

            if (col is ComputedGridColumnDefinition)
            {
                var comp = col as ComputedGridColumnDefinition;
                dependencies = TemplateString.Parse(comp.ValueTemplate).AllSymbols.ToList();
            }
            else if (col is ValueListGridColumnDefinition)
            {
                var valueList = col as ValueListGridColumnDefinition;
                dependencies = TemplateString.Parse(valueList.KeyValueListTemplate).AllSymbols.ToList();
            }

            // Symbols are matched to columns by exact Name. Symbols that name no column are
            // ignored, and a symbol shared by two columns of the same name yields both indices.
            return ColumnDefinitions.Select((c, i) => new { Index = i, Column = c}).Where(c => dependencies.Contains(c.Column.Name)).Select(c => c.Index);
        }

        /// <summary>
        /// Yields the prompt first, then each column title in list order. It is evaluated lazily,
        /// at the time of enumeration.
        /// </summary>
        public IEnumerable<DesignerLocalizedString> AllMultilanguageStrings
        {
            get
            {
                yield return this.Prompt;
                foreach (var column in this.ColumnDefinitions)
                {
                    yield return column.Title;
                }
            }
        }

        /// <summary>
        /// Reuses the existing prompt by setting its languages, or creates a prompt for those
        /// languages if there is none. Column titles are not set up here.
        /// </summary>
        public void InitializeAllMultilanguageStrings(IEnumerable<string> languages)
        {
            if (this.Prompt != null)
                this.Prompt.SetLanguages(languages);
            else
                this.Prompt = new DesignerLocalizedString(languages);
        }

        /// <summary>
        /// Builds a collection from the given variable space and adds one table variable named
        /// localName, whose columns are the column names.
        /// </summary>
        WorkflowVariableCollection CreateRowVariableSpace(string localName, WorkflowVariableCollection variableSpace)
        {
            var columnNames = ColumnDefinitions.Select(c => c.Name);

            return new WorkflowVariableCollection(variableSpace)
            {
                new TableVariable(localName, columnNames)
            };
        }

        /// <summary>
        /// The prompt is checked first, then the columns in list order, and the base instruction
        /// last. A null column list is skipped.
        /// </summary>
        public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
        {
            if (DesignerWorkflowSearch.TryMatchString(this.Prompt, searchTerm, out matchingText))
                return true;

            if (this.ColumnDefinitions != null)
                foreach (GridColumnDefinition gridColumnDefinition in this.ColumnDefinitions)
                {
                    if (gridColumnDefinition.SearchForText(searchTerm, out matchingText))
                        return true;
                }

            return base.SearchForText(searchTerm, out matchingText);
        }

        /// <summary>
        /// The XmlInclude attributes let XmlSerializer read and write the four column subclasses
        /// through this abstract element type.
        /// </summary>
        [Serializable]
        [XmlInclude(typeof (TextGridColumnDefinition))]
        [XmlInclude(typeof (ValueListGridColumnDefinition))]
        [XmlInclude(typeof (ComputedGridColumnDefinition))]
        [XmlInclude(typeof (CheckboxGridColumnDefinition))]
        public abstract class GridColumnDefinition
        {
            [UnlocalizedCategory("\tVariable")]
            [FriendlyName("\tOutput Name")]
            public string Name { get; set; }

            [UnlocalizedCategory("Appearance")]
            [FriendlyName("\tTitle")]
            public DesignerLocalizedString Title { get; set; }

            /// <summary>
            /// Anything that shows a column as text shows its output Name.
            /// </summary>
            public override string ToString()
            {
                return this.Name;
            }

            /// <summary>
            /// Checks the Name first, then the Title. Subclasses check their own fields before
            /// calling this.
            /// </summary>
            public virtual bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
            {
                if (WorkflowSearch.TryMatchString(this.Name, searchTerm, true, out matchingText))
                    return true;

                if (DesignerWorkflowSearch.TryMatchString(this.Title, searchTerm, out matchingText))
                    return true;

                // On no match, the out value is null.
                matchingText = (SearchMatch)null;
                return false;
            }
        }

        [Serializable]
        public class TextGridColumnDefinition : GridColumnDefinition
        {
            [UnlocalizedCategory("Appearance")]
            [FriendlyName("Editable")]
            public bool IsEditable { get; set; }

            [UnlocalizedCategory("Appearance")]
            [FriendlyName("Hidden")]
            public bool Hidden { get; set; }

            [UnlocalizedCategory("Appearance")]
            [FriendlyName("Mandatory")]
            public bool Mandatory { get; set; }

            [UnlocalizedCategory("Appearance")]
            [FriendlyName("Default Value")]
            [EditAsTemplateString]
            public string DefaultValue { get; set; }

            [UnlocalizedCategory("Appearance")]
            [FriendlyName("Value Type")]
            public TextColumnValueType ValueType { get; set; }

            [UnlocalizedCategory("Appearance")]
            [FriendlyName("Format string")]
            public string FormatString { get; set; }

            [UnlocalizedCategory("Behaviour")]
            [FriendlyName("Force Uppercase")]
            public bool ForceUppercase { get; set; }

            /// <summary>
            /// The default value and format string are checked before the name and title from the
            /// base class.
            /// </summary>
            public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
            {
                if (WorkflowSearch.TryMatchString(this.DefaultValue, searchTerm, out matchingText))
                    return true;

                if (WorkflowSearch.TryMatchString(this.FormatString, searchTerm, out matchingText))
                    return true;

                return base.SearchForText(searchTerm, out matchingText);
            }
        }

        [Serializable]
        public class CheckboxGridColumnDefinition : GridColumnDefinition
        {
            [UnlocalizedCategory("Appearance")]
            [FriendlyName("CheckedByDefault")]
            public bool CheckedByDefault { get; set; }
        }

        [Serializable]
        public class ValueListGridColumnDefinition : GridColumnDefinition
        {
            [UnlocalizedCategory("Appearance")]
            [FriendlyName("Template")]
            [EditAsTemplateString]
            public string KeyValueListTemplate { get; set; }

            [UnlocalizedCategory("Appearance")]
            [FriendlyName("Mandatory")]
            public bool Mandatory { get; set; }

            /// <summary>
            /// These two lists are hidden from the property grid, but as public properties they are
            /// still handled by XmlSerializer.
            /// </summary>
            [Browsable(false)]
            public List<string> RowDependencies { get; set; }
            [Browsable(false)]
            public List<string> VariableDependencies { get; set; }

            public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
            {
                if (WorkflowSearch.TryMatchString(this.KeyValueListTemplate, searchTerm, out matchingText))
                    return true;

                return base.SearchForText(searchTerm, out matchingText);
            }
        }

        [Serializable]
        public class ComputedGridColumnDefinition : GridColumnDefinition
        {
            [UnlocalizedCategory("Appearance")]
            [FriendlyName("Template")]
            [EditAsTemplateString]
            public string ValueTemplate { get; set; }

            [UnlocalizedCategory("Appearance")]
            [FriendlyName("Hidden")]
            public bool Hidden { get; set; }

            [UnlocalizedCategory("Appearance")]
            [FriendlyName("Value Type")]
            public TextColumnValueType ValueType { get; set; }

            [UnlocalizedCategory("Appearance")]
            [FriendlyName("Format string")]
            public string FormatString { get; set; }

            public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
            {
                if (WorkflowSearch.TryMatchString(this.ValueTemplate, searchTerm, out matchingText))
                    return true;
                if (WorkflowSearch.TryMatchString(this.FormatString, searchTerm, out matchingText))
                    return true;
                return base.SearchForText(searchTerm, out matchingText);
            }
        }

        /// <summary>
        /// The numeric values are written out explicitly, so reordering the members does not change
        /// them.
        /// </summary>
        public enum TextColumnValueType
        {
            Text = 0,
            Number = 1,
            Currency = 2,
            DateTime = 3,
        }
    }
}
