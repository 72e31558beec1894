/*
 * Shows the import wizard as a dialog. Bind gives the wizard a file selection step bound to both
 * API clients, and the wizard's completed or cancelled event closes the form with OK or Cancel.
 */
using System;
using System.Windows.Forms;
using ElbeRix.Controls.Wizard;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Controls.Import;

namespace ElbeRix.Flow.Designer.Forms
{
   public partial class ImportForm : Form
   {
      public ImportForm()
      {
         InitializeComponent();
      }

      public void Bind(IStudioApiClient client, IConnectorApiClient connectorClient)
      {
         wizard.Bind(new FileSelectionStepControl().Bind(client, connectorClient));
         // Each call to Bind subscribes these handlers again.
         wizard.WizardCancelled += Wizard_WizardCancelled;
         wizard.WizardCompleted += Wizard_WizardCompleted;
      }

      private void Wizard_WizardCompleted(object sender, EventArgs e)
      {
         DialogResult = DialogResult.OK;
         Close();
      }

      private void Wizard_WizardCancelled(object sender, EventArgs e)
      {
         DialogResult = DialogResult.Cancel;
         Close();
      }
   }
}
