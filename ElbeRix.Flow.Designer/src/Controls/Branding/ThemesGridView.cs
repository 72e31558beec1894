/*
 * Shows themes in a two-column grid with the name and Yes/No for active, and keeps a map from
 * theme identifier to row so that messages can find their rows. Reload rebuilds the columns, the
 * rows and the map; after that, Create, Change and Delete messages add, update and remove rows.
 * Each row's Tag holds the SharedTheme it shows. The grid subscribes to theme messages when it is
 * constructed and unsubscribes when its handle is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Communication.DC.Administration.Branding;
using ElbeRix.Framework.DependencyInjection;
using DataGridViewCell = System.Windows.Forms.DataGridViewCell;

namespace ElbeRix.Flow.Designer.Controls.Branding
{
    public class ThemesGridView : ThemesGridViewWorkAround, IMessageListener<SharedTheme>
    {
        private readonly IMessageHandler<SharedTheme> _messageHandler;
        /// <summary>
        /// Filled by AddRow and emptied by Reload; duplicate identifiers in one Reload make
        /// Dictionary.Add throw.
        /// </summary>
        private readonly IDictionary<Guid, DataGridViewRow> themeRows = new Dictionary<Guid, DataGridViewRow>();

        public ThemesGridView()
        {
            _messageHandler = NcDependencyResolver.Instance.Resolve<IMessageHandler<SharedTheme>>();
            _messageHandler.Subscribe(this);
        }
        public void Reload(IEnumerable<SharedTheme> sharedThemes)
        {
            // The columns are recreated on every reload, so the cell indexes 0 for the name and 1
            // for active always match the order in which they are added.
            Columns.Clear();
            Rows.Clear();
            themeRows.Clear();
            Columns.Add(CreateColumn("Name"));
            Columns.Add(CreateColumn("Is active"));

            foreach (var theme in sharedThemes)
                AddRow(theme);

            ClearSelection();
        }

        private void AddRow(SharedTheme theme)
        {
            var rowIndex = Rows.Add();
            var row = Rows[rowIndex];
            SetRowValues(theme, row);
            themeRows.Add(theme.Identifier, row);
        }

        private void ClearRow(DataGridViewRow row)
        {
            Rows.Remove(row);
        }

        private static void SetRowValues(SharedTheme theme, DataGridViewRow row)
        {
            // The Tag keeps the theme object itself, so the theme objects passed to Reload are the
            // ones SetIsActiveToFalseForPreviouslyActiveTheme later changes.
            row.Tag = theme;
            row.Cells[0].Value = theme.Name;
            SetActiveColumn(row, theme.IsActive);
        }

        private static void SetActiveColumn(DataGridViewRow row, bool isActive)
        {
            row.Cells[1].Value = isActive ? "Yes" : "No";
        }

        private static DataGridViewColumn CreateColumn(string columnName)
        {
            return new DataGridViewTextBoxColumn
            {
                Name = columnName,
                HeaderText = columnName,
                SortMode = DataGridViewColumnSortMode.Automatic,
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                ReadOnly = true,
                HeaderCell =
                {
                    Style =
                    {
                        Font = new Font("Segoe UI", 8F, FontStyle.Bold)
                    }
                },
                DefaultCellStyle =
                {
                    Font = new Font("Segoe UI", 8F, FontStyle.Regular)
                }
            };
        }

        #region IMessageListener<SharedTheme>

        public void MessageReceived(SharedTheme messageObject, MessageChangeType messageChangeType)
        {
            switch (messageChangeType)
            {
                case MessageChangeType.Create:
                    // A Create for an identifier that already has a row is ignored, so repeated
                    // messages add no duplicate row.
                    if (!themeRows.ContainsKey(messageObject.Identifier))
                        AddRow(messageObject);
                    break;
                case MessageChangeType.Change:
                    // Other rows are marked inactive first, and then the changed theme's row, if
                    // present, takes the values from the message.
                    if (messageObject.IsActive)
                        SetIsActiveToFalseForPreviouslyActiveTheme(messageObject);
                    if (themeRows.ContainsKey(messageObject.Identifier))
                        SetRowValues(messageObject, themeRows[messageObject.Identifier]);
                    break;
                case MessageChangeType.Delete:
                    if (themeRows.ContainsKey(messageObject.Identifier))
                        ClearRow(themeRows[messageObject.Identifier]);
                    break;
            }
        }

        private void SetIsActiveToFalseForPreviouslyActiveTheme(SharedTheme messageObject)
        {
            // Example: rows A (active) and B, then a Change for B with IsActive true: A's Tag
            // theme gets IsActive false and its cell shows No, B is skipped here and then set to
            // Yes from the message.
            foreach (var previouslyActiveTheme in themeRows.Where(m => m.Key != messageObject.Identifier))
            {
                var theme = (SharedTheme)previouslyActiveTheme.Value.Tag;
                theme.IsActive = false;
                SetActiveColumn(previouslyActiveTheme.Value, theme.IsActive);
            }
        }

        #endregion

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Unsubscribing here stops the message handler from calling a grid whose window is
            // gone.
            _messageHandler.Unsubscribe(this);
            base.OnHandleDestroyed(e);
        }
    }
}
