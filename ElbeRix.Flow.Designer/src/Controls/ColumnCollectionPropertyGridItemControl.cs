/*
 * Shows a read-only strip of column names with an EDIT button beside it, for use as a property
 * grid row. ColumnNames and EmptyText pass straight through to the inner ColumnListPanel, which
 * does all the drawing. Clicking the button only raises EditButtonClicked, with null event args,
 * and leaves any editing to subscribers.
 */
using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Controls
{
    public partial class ColumnCollectionPropertyGridItemControl : System.Windows.Forms.UserControl
    {
        List<string> columnNames = new List<string>();

        /// <summary>
        /// Initializes a new instance of the ColumnCollectionPropertyGridItemControl class.
        /// </summary>
        public ColumnCollectionPropertyGridItemControl(string emptyText = "No Columns")
        {
            this.InitializeComponent();

            // The panel shows this placeholder whenever the name list is empty.
            this.EmptyText = emptyText;
        }

        /// <summary>
        /// Sets or gets the enumeration of column names.
        /// </summary>
        public IEnumerable<string> ColumnNames
        {
            get
            {
                return this.listPanel.ColumnNames;
            }

            set
            {
                this.listPanel.ColumnNames = value;
            }
        }

        public string EmptyText
        {
            get { return this.listPanel.EmptyText; }
            set { this.listPanel.EmptyText = value; }
        }

        public event EventHandler EditButtonClicked;

        private void editButton_Click(object sender, EventArgs e)
        {
            this.EditButtonClicked?.Invoke(this, null);
        }
    }
}
