/*
 * Shows one grid row per variable, in the order given, and only the value cells of simple trinkets
 * are editable. Apply pairs each row with the trinket at the same index and turns its text back
 * into a trinket with Parse. It hands the full list to the callback only if every row parses; on
 * the first failure it warns, moves to that cell and applies nothing. Cancel closes the form
 * without calling the callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// Edits the variables a help request's stopped execution holds. Texts, numbers, booleans and
    /// dates can be changed; records, tables and binary data are shown and handed back unchanged.
    /// Apply hands every variable (each name once) to the callback and closes the form.
    /// </summary>
    public partial class HelpRequestEditVariablesForm : Form
    {
        private readonly SharedHelpRequest helpRequest;
        private readonly List<NamedTrinket> trinkets;
        private readonly Action<SharedHelpRequest, IEnumerable<NamedTrinket>> onApply;

        public HelpRequestEditVariablesForm(SharedHelpRequest helpRequest, IEnumerable<NamedTrinket> trinkets,
            Action<SharedHelpRequest, IEnumerable<NamedTrinket>> onApply)
        {
            InitializeComponent();

            this.helpRequest = helpRequest;
            // The list is copied once so that Apply can index the trinkets by row number against
            // the same list the grid was filled from.
            this.trinkets = trinkets.ToList();
            this.onApply = onApply;

            Text = "Edit variables - " + helpRequest.WorkflowName;
            foreach (var trinket in this.trinkets)
            {
                var index = variablesGridView.Rows.Add(trinket.Name, TypeName(trinket.Trinket), ValueText(trinket.Trinket));
                // Records, tables and binary values show a placeholder such as (table) and stay
                // read-only; Parse returns them unchanged whatever their cell holds.
                variablesGridView.Rows[index].Cells[valueColumn.Index].ReadOnly = !(trinket.Trinket is SimpleTrinket);
            }

            applyButton.Click += ApplyButton_Click;
            cancelButton.Click += (sender, e) => Close();
        }

        private void ApplyButton_Click(object sender, EventArgs e)
        {
            // Commits a cell that is still being edited, so text typed into the last cell before
            // clicking Apply is included.
            variablesGridView.EndEdit();

            var edited = new List<NamedTrinket>();
            for (var i = 0; i < trinkets.Count; i++)
            {
                // An empty cell reads as the empty string. Parse turns that into NotANumber for a
                // number and rejects it for a boolean or a date.
                var text = Convert.ToString(variablesGridView.Rows[i].Cells[valueColumn.Index].Value) ?? string.Empty;
                try
                {
                    edited.Add(new NamedTrinket(trinkets[i].Name, Parse(trinkets[i].Trinket, text)));
                }
                catch (FormatException)
                {
                    // The message names the type in lower case, e.g. "The value of 'Total' is not
                    // a valid number."
                    MessageBox.Show(string.Format("The value of '{0}' is not a valid {1}.", trinkets[i].Name, TypeName(trinkets[i].Trinket).ToLowerInvariant()),
                        "Edit variables", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    variablesGridView.CurrentCell = variablesGridView.Rows[i].Cells[valueColumn.Index];
                    return;
                }
            }

            // Unchanged and read-only values are passed as the original trinket objects, in the
            // original order.
            onApply(helpRequest, edited);
            Close();
        }

        /// <summary>
        /// The new trinket for the edited text; an unchanged or not editable value keeps its trinket.
        /// </summary>
        private static Trinket Parse(Trinket original, string text)
        {
            // Comparing with the displayed text means an untouched value is not reparsed. A value
            // whose ToString form would not parse back is therefore kept as is.
            if (!(original is SimpleTrinket) || text == ValueText(original))
                return original;

            switch (original)
            {
                case NumericTrinket _:
                    // Blank or whitespace text gives NotANumber. Otherwise the invariant culture
                    // applies, so "1,234.5" gives 1234.5, while "1.234,5" throws FormatException.
                    return text.Trim().Length == 0
                        ? NumericTrinket.NotANumber()
                        : new NumericTrinket(decimal.Parse(text, NumberStyles.Number, CultureInfo.InvariantCulture));
                case BooleanTrinket _:
                    // Accepts True or False in any letter case; anything else throws
                    // FormatException.
                    return new BooleanTrinket(bool.Parse(text.Trim()));
                case DateTimeTrinket _:
                    // RoundtripKind keeps the kind written in the text, so a trailing Z gives a
                    // UTC value.
                    return new DateTimeTrinket(DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));
                default:
                    // Text, and any other simple trinket, becomes a text trinket that holds the
                    // raw text, spaces included.
                    return new StringTrinket(text);
            }
        }

        private static string ValueText(Trinket trinket)
        {
            return trinket is SimpleTrinket ? trinket.ToString() : "(" + TypeName(trinket).ToLowerInvariant() + ")";
        }

        private static string TypeName(Trinket trinket)
        {
            switch (trinket)
            {
                case StringTrinket _:
                    return "Text";
                case NumericTrinket _:
                    return "Number";
                case BooleanTrinket _:
                    return "Boolean";
                case DateTimeTrinket _:
                    return "Date";
                case RecordTrinket _:
                    return "Record";
                case TableTrinket _:
                    return "Table";
                case BinaryStreamTrinket _:
                    return "Binary";
                default:
                    // Other trinket types show their class name, and a null trinket shows Empty.
                    return trinket?.GetType().Name ?? "Empty";
            }
        }
    }
}
