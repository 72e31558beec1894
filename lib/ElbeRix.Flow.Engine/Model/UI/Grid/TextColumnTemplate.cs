/*
 * Describes a grid column of texts and makes its cells. The constructor passes the shared
 * settings, including visibility, to GridColumnTemplate and keeps the editing, source, barcode and
 * merge settings here. CreateCell gives each new cell DefaultValue exactly as stored, null
 * included, together with the column's IsEditable flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Extensions;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Runtime.UI;
using ElbeRix.Flow.Engine.Text;
using ElbeRix.Flow.Engine.Runtime.UI.Grid;

namespace ElbeRix.Flow.Engine.Model.UI.Grid
{
    /// <summary>
    /// A grid column of texts, read from SourceColumn (null for a variable collection) or starting at DefaultValue.
    /// </summary>
    public class TextColumnTemplate : GridColumnTemplate
    {
        public TextColumnTemplate(Guid identity, string outputName, LocalizedTemplateString title, bool isEditable, object sourceColumn, string defaultValue, Enum size, bool isVisible, bool editableForNew, Enum sizeMode, string cellColor, bool matchWhenScanningBarcode, ReloadMergeStrategy reloadMergeStrategy)
            : base(identity, outputName, title, size, isVisible, sizeMode, cellColor)
        {
            IsEditable = isEditable;
            SourceColumn = sourceColumn;
            DefaultValue = defaultValue;
            EditableForNew = editableForNew;
            MatchWhenScanningBarcode = matchWhenScanningBarcode;
            ReloadMergeStrategy = reloadMergeStrategy;
        }

        public bool IsEditable { get; }
        public object SourceColumn { get; }
        public string DefaultValue { get; }
        public bool EditableForNew { get; }
        public bool MatchWhenScanningBarcode { get; }
        public ReloadMergeStrategy ReloadMergeStrategy { get; }

        public override GridCell CreateCell(ITrinketSpace trinkets)
        {
            // DefaultValue is a plain string and is copied as written, with no template resolution
            // against the trinket space.
            return new TextCell { Value = DefaultValue, IsEditable = IsEditable };
        }
    }
}
