/*
 * Keeps designer forms on a visible screen. Forms are registered and dropped through
 * IRealignableForm messages of type Create and Delete. A Change message for a form puts it at its
 * saved position, or centers it if it has none, and then checks it. A Change of
 * DesignerDisplaySettings re-checks every registered form against the new screen layout. The
 * workingArea field is overwritten by each check and is used to center forms that have no saved
 * position.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Framework;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Properties;

namespace ElbeRix.Flow.Designer
{
    public class FormRealigner : MessagePassing.IMessageListener<DesignerDisplaySettings>,
        MessagePassing.IMessageListener<IRealignableForm>
    {
        /// <summary>
        /// Holds the forms registered by Create messages; Delete messages remove them again.
        /// </summary>
        private readonly List<IRealignableForm> forms;
        private Rectangle workingArea;

        public FormRealigner(Rectangle startingWorkingArea)
        {
            workingArea = startingWorkingArea;
            forms = new List<IRealignableForm>();
        }

        public virtual void MessageReceived(DesignerDisplaySettings messageObject,
            MessageChangeType messageChangeType)
        {
            // Create and Delete messages for display settings are ignored.
            if (messageChangeType == MessageChangeType.Change)
            {
                foreach (var currentForm in forms)
                {
                    var point = currentForm.FormLocationPoint();
                    CheckAlignmentBoundsAndRealign(messageObject, point, currentForm);
                }
            }
        }

        private void CheckAlignmentBoundsAndRealign(DesignerDisplaySettings messageObject, Point point,
            Designer.Interfaces.IRealignableForm form)
        {
            workingArea = messageObject.workingArea;
            var flag = true;
            // A form counts as visible if its rectangle intersects any screen's bounds, even
            // partly. It is moved only when no screen intersects it.
            foreach (var screen in messageObject.Screens)
                if (screen.Bounds.IntersectsWith(new Rectangle(form.Location, new Size(form.Width, form.Height))))
                {
                    flag = false;
                    break;
                }

            if (flag)
            {
                // The form is centered in the working area but clamped to its top-left corner.
                // Example: with working area X 0 and Width 1000, a form 1200 wide gives (1000 -
                // 1200) / 2 = -100, and Max(0, -100) = 0. The width is then cut to 1000.
                point.X = System.Math.Max(messageObject.workingArea.X,
                    messageObject.workingArea.X + (messageObject.workingArea.Width - form.Width) / 2);
                point.Y = System.Math.Max(messageObject.workingArea.Y,
                    messageObject.workingArea.Y + (messageObject.workingArea.Height - form.Height) / 2);
                form.Location = point;
                if (form.Width > messageObject.workingArea.Width)
                    form.Width = messageObject.workingArea.Width;
                if (form.Height > messageObject.workingArea.Height)
                    form.Height = messageObject.workingArea.Height;
                // Persists the application settings, but only after a realignment has happened.
                Properties.Settings.Default.Save();
            }
        }

        private void SetSavedPosition(Designer.Interfaces.IRealignableForm form)
        {
            // A saved location of Point.Empty, which is (0,0), is treated as no saved position,
            // and the form is centered on the last known working area.
            var point = form.FormLocationPoint() == Point.Empty
                ? CenterWindowToScreen(form)
                : form.FormLocationPoint();
            form.Location = point;
            // The check uses a newly constructed DesignerDisplaySettings, not the most recently
            // received one. Its screens and working area decide the result.
            CheckAlignmentBoundsAndRealign(new DesignerDisplaySettings(), form.FormLocationPoint(), form);
        }

        private Point CenterWindowToScreen(Designer.Interfaces.IRealignableForm form)
        {
            return new Point
            {
                X = System.Math.Max(workingArea.X, workingArea.X + (workingArea.Width - form.Width) / 2),
                Y = System.Math.Max(workingArea.Y, workingArea.Y + (workingArea.Height - form.Height) / 2)
            };
        }

        public void MessageReceived(IRealignableForm messageObject, MessageChangeType messageChangeType)
        {
            // Create only registers the form; it is first positioned on a later Change message.
            if (messageChangeType == MessageChangeType.Create)
            {
                forms.Add(messageObject);
                return;
            }

            if (messageChangeType == MessageChangeType.Change)
            {
                SetSavedPosition(messageObject);
                return;
            }

            if (messageChangeType == MessageChangeType.Delete) forms.Remove(messageObject);
        }
    }
}
