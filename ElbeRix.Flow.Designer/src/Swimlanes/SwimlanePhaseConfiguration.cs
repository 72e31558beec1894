/*
 * Shows the settings popup for a swimlane phase just below its configuration button and, on save,
 * writes the edited name back to the phase inside one canvas revision.
 */
using System.Drawing;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;
using ElbeRix.Flow.Designer.Forms;
using Elberix.Flow.Studio.Common.Forms;

namespace ElbeRix.Flow.Designer.Swimlanes
{
	public class SwimlanePhaseConfiguration : ISwimlanePhaseConfiguration
	{
		readonly MultiScaleImage multiSacaleImage = new MultiScaleImage("machine-step", 16 );

		public void ConfigurePhase(SwimlanePhase phase)
		{
			if (phase?.Canvas == null)
			{
				return;
			}

			var canvas = phase.Canvas;

			// Bottom-centre of the button in workspace units: X 100, width 20 and bottom 50 give
			// (110, 50). That point is then mapped to canvas coordinates and on to screen
			// coordinates.
			var workspacePoint = new PointF(
				phase.ConfigurationButton.ConfigurationButtonRect.X +
					(phase.ConfigurationButton.ConfigurationButtonRect.Width / 2f),
				phase.ConfigurationButton.ConfigurationButtonRect.Bottom
			);

			var anchorPoint = canvas.PointToScreen(canvas.ScreenPointAtWorkspacePoint(workspacePoint));

			var form = new SwimLanePhaseForm
			{
				AnchorPoint = anchorPoint
			};

			form.Bind(phase.Name);

			form.Save += (sender, args) =>
			{
				canvas.RevisionManager.StartRevision("Configure swimlane phase");
				// A revision is recorded on every save, but only a changed name marks the canvas
				// dirty and repaints it.
				var isDirty = phase.Name != form.PhaseName;
				phase.Name = form.PhaseName;
				if (isDirty)
				{
					canvas.IsDirty = true;
					canvas.Invalidate();
				}
				canvas.RevisionManager.FinishRevision(true);
			};

			CoverForm.Show(Application.OpenForms.OfType<MainForm>().First(),form);
		}

		public Image GetImage()
		{
			return multiSacaleImage.GetImageWithSpecifiedSize( 16 );
		}
	}
}
