/*
 * Options dialog for a version update. Each read-only property returns the live state of one check
 * box or of the commit text box, so callers read them after the dialog closes through OK or
 * Cancel. The defaults are four update boxes checked, publishing unchecked and a preset commit
 * message.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Forms
{
    public partial class VersionUpdateOptionsForm : Form
    {
        public bool UpdateTransitiveDependencies
        {
            get { return updateTransitiveDependenciesCheckBox.Checked; }
        }

        public bool UpdateIncludedWorkflows
        {
            get { return updateIncludedWorkflowsCheckBox.Checked; }
        }

        public bool UpdateLinkedWorkflows
        {
            get { return updateLinkedWorkflowsCheckBox.Checked; }
        }

        public bool UpdateSuitcaseItems
        {
            get { return updateSuitcaseItemsCheckBox.Checked; }
        }

        public bool PublishWorkflows
        {
            get { return publishWorkflowsCheckBox.Checked; }
        }

        public string CommitComment
        {
            get { return commitTextBox.Text; }
        }

        public VersionUpdateOptionsForm()
        {
            InitializeComponent();
        }
    }
}
