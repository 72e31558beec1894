/*
 * Holds the first import step, where the user picks the archive file, and opens that archive when
 * the user goes on. Typing or browsing updates the path box, and each change raises
 * CanGoNextChanged. CanGoNext holds while the trimmed path names an existing file. Next opens the
 * archive and requires it to hold workflow entries, asks the server who the user is, and builds
 * the target step with the user's organizations. The opened archive is passed on to the following
 * steps, and this control disposes it with itself.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Controls.Wizard;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Helpers;

namespace ElbeRix.Flow.Designer.Controls.Import
{
    /// <summary>
    /// First import step: the archive of exported workflows to import. Going on opens the archive
    /// and asks for the organizations the user belongs to.
    /// </summary>
    public class FileSelectionStepControl : UserControl, IWizardStep
    {
        private readonly Label infoLabel = new Label { Text = "Archive with the exported workflows:", Location = new Point(8, 12), AutoSize = true };
        private readonly TextBox pathTextBox = new TextBox { Location = new Point(8, 34), Width = 420, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
        private readonly Button browseButton = new Button { Text = "Browse...", Location = new Point(436, 33), Width = 80, Anchor = AnchorStyles.Top | AnchorStyles.Right };
        private IStudioApiClient client;
        private IConnectorApiClient connectorClient;
        private ZipArchive archive;

        public FileSelectionStepControl()
        {
            Controls.AddRange(new Control[] { infoLabel, pathTextBox, browseButton });
            // The wizard reads CanGoNext again on every edit, so the file check runs as the path
            // is typed.
            pathTextBox.TextChanged += (s, e) => CanGoNextChanged?.Invoke(this, EventArgs.Empty);
            browseButton.Click += BrowseButton_Click;
        }

        public IWizardStep Bind(IStudioApiClient client, IConnectorApiClient connectorClient)
        {
            this.client = client;
            this.connectorClient = connectorClient;
            return this;
        }

        public Control Control => this;

        public string Title => "Select the archive to import";

        /// <summary>
        /// Leading and trailing spaces are ignored, both here and when the file is opened in Next.
        /// </summary>
        public bool CanGoNext => File.Exists(pathTextBox.Text.Trim());

        public bool IsLast => false;

        public event EventHandler CanGoNextChanged;

        public async Task<IWizardStep> Next()
        {
            // An archive opened by an earlier Next call is released before the path is opened
            // again, so only one stays open.
            archive?.Dispose();
            archive = ArchiveImporter.Open(pathTextBox.Text.Trim());
            // Nothing is caught here; the error goes to whoever calls Next, and the archive stays
            // open until the next call or Dispose.
            if (!ArchiveImporter.GetFlowFileEntries(archive).Any())
                throw new InvalidOperationException("The archive holds no workflows.");
            var whoAmI = await client.WhoAmI();
            // The archive is shared with the next steps, not handed over; this control still
            // disposes it.
            return new TargetSelectionStepControl().Bind(archive, client, connectorClient, whoAmI.Organizations);
        }

        private void BrowseButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "Archives (*.zip)|*.zip|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    pathTextBox.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Disposing this step closes the archive the later steps read, so it has to outlive them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                archive?.Dispose();
            base.Dispose(disposing);
        }
    }
}
