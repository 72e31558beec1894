/*
 * Hosts the custom connector screen as a split view, with the connector list on the left and at
 * most one details editor on the right. The control registers with the current SessionHandler so
 * that ProvideSession and SessionEnded reach it, and it builds the list from whatever presenter it
 * holds at that moment. List events and the editor's Save and Cancel events all clear the right
 * panel. A successful save also asks the list to refresh, so the new or changed connector appears.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.CustomConnectors;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Util;
using Elberix.Flow.Studio.Common;

namespace ElbeRix.Flow.Designer.Controls.CustomConnector
{
    public class CustomConnectorsControl : UserControl, ISessionDependentObject
    {
        private IContainer components;

        private SplitContainer splitContainer;

        private CustomConnectorsPresenter Presenter { get; set; }

        private CustomConnectorsListControl ConnectorsListControl { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public CustomConnectorsControl()
        {
            InitializeComponent();
            SessionHandler.Current.RegisterSessionDependentObject(this);
            // Presenter is still null here unless ProvideSession ran during registration; the
            // list is rebuilt whenever a later session is provided.
            ConnectorsListControl = CreateConnectorsListControl();
            // The list control is built only after registration, so a session provided during
            // registration only sets Presenter, and that presenter is then used here.
            splitContainer.Panel1.Controls.Add(ConnectorsListControl);
        }

        private CustomConnectorsListControl CreateConnectorsListControl()
        {
            var listControl = new CustomConnectorsListControl(Presenter) { Dock = DockStyle.Fill };
            listControl.ShowDetailsClicked += ConnectorsListControl_ShowDetailsClicked;
            listControl.RefreshClicked += ConnectorsListControl_RefreshClicked;
            listControl.DeleteClicked += ConnectorsListControl_DeleteClicked;
            return listControl;
        }

        private void ConnectorsListControl_DeleteClicked()
        {
            ClearConnectorsDetails();
        }

        private void ConnectorsListControl_RefreshClicked()
        {
            ClearConnectorsDetails();
        }

        /// <summary>
        /// Clearing first keeps Panel2 to a single editor, even when details are opened again while
        /// one is already shown.
        /// </summary>
        private void ConnectorsListControl_ShowDetailsClicked(SharedCustomConnector sharedCustomConnector)
        {
            ClearConnectorsDetails();

            var detailsControl = new CustomConnectorsDetailsControl(Presenter, sharedCustomConnector) { Dock = DockStyle.Fill };
            // SaveClicked is a plain Action, so it cannot be awaited; the lambda runs as async
            // void and the editor's handler carries on before the list refresh finishes.
            detailsControl.SaveClicked += async () => await DetailsControl_SaveClicked();
            detailsControl.CancelClicked += ClearConnectorsDetails;
            splitContainer.Panel2.Controls.Add(detailsControl);
        }

        /// <summary>
        /// The editor is removed before the list reloads, so a stale form is never left beside the
        /// refreshed list.
        /// </summary>
        private async Task DetailsControl_SaveClicked()
        {
            ClearConnectorsDetails();
            await ConnectorsListControl.refreshButton_Click();
        }

        private void ClearConnectorsDetails()
        {
            splitContainer.Panel2.Controls.Clear();
        }

        public void ProvideSession(AdminSession adminSession)
        {
            // Replaces the presenter and rebuilds the list control so it uses the new instance.
            Presenter = new CustomConnectorsPresenter(adminSession);
            // The check is null only while the constructor's registration call is still running;
            // in that case the constructor builds the list afterwards.
            if (ConnectorsListControl != null)
            {
                ClearConnectorsDetails();
                splitContainer.Panel1.Controls.Remove(ConnectorsListControl);
                ConnectorsListControl.Dispose();
                ConnectorsListControl = CreateConnectorsListControl();
                splitContainer.Panel1.Controls.Add(ConnectorsListControl);
            }
        }

        /// <summary>
        /// Only this control's reference is cleared; list and details controls that already exist
        /// keep the presenter they were given.
        /// </summary>
        public void SessionEnded(bool hard)
        {
            Presenter = null;
        }

        public bool TryUnloadSessionDependencies()
        {
            // Returns true unconditionally, so this control never stops session dependencies from
            // being unloaded.
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer layout: one split container filling the control, with a white left panel.
        /// </summary>
        private void InitializeComponent()
        {
            splitContainer = new SplitContainer();
            ((ISupportInitialize)splitContainer).BeginInit();
            splitContainer.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer
            // 
            splitContainer.Dock = DockStyle.Fill;
            splitContainer.Location = new System.Drawing.Point(0, 0);
            splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            splitContainer.Panel1.BackColor = System.Drawing.Color.White;
            splitContainer.Size = new System.Drawing.Size(952, 503);
            splitContainer.SplitterDistance = 555;
            splitContainer.TabIndex = 0;
            // 
            // CustomConnectorsControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(splitContainer);
            Name = "CustomConnectorsControl";
            Size = new System.Drawing.Size(952, 503);
            ((ISupportInitialize)splitContainer).EndInit();
            splitContainer.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
