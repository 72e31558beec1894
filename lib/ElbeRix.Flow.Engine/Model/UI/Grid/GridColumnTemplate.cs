/*
 * Base of every grid column template: it holds the settings all columns share and leaves making a
 * cell to each kind. CreateColumn turns the template into a runtime GridColumn, with the title
 * resolved in the given language and a factory that calls CreateCell for each new cell.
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
    /// One column of a grid as compiled: its identity, the output field it writes, its title and
    /// look; each kind makes the cells of its column.
    /// </summary>
    public abstract class GridColumnTemplate
    {
        /// <summary>
        /// A null title becomes LocalizedTemplateString.Empty so CreateColumn can resolve it
        /// without a check. The other values are kept as given.
        /// </summary>
        protected GridColumnTemplate(Guid identity, string outputName, LocalizedTemplateString title, Enum size, bool isVisible, Enum sizeMode, string cellColor)
        {
            Identity = identity;
            OutputName = outputName;
            Title = title ?? LocalizedTemplateString.Empty;
            Size = size;
            IsVisible = isVisible;
            SizeMode = sizeMode;
            CellColor = cellColor;
        }

        public Guid Identity { get; }
        public string OutputName { get; }
        public LocalizedTemplateString Title { get; }
        public Enum Size { get; }
        public bool IsVisible { get; }
        public Enum SizeMode { get; }
        public string CellColor { get; }

        public abstract GridCell CreateCell(ITrinketSpace trinkets);

        /// <summary>
        /// The factory lambda holds on to the trinket space passed here, so every cell it makes is
        /// built against that same space.
        /// </summary>
        public GridColumn CreateColumn(string language, ITrinketSpace trinkets) => new GridColumn(Title.Resolve(language, trinkets), () => CreateCell(trinkets), IsVisible);
    }
}
