/*
 * Closes docked editor windows whose backing objects are no longer found in the current admin
 * session. CloseDockContentsForDeletedObjects runs three filters over the dock panel's contents:
 * workflow canvases are checked against the session's server objects, menu configuration windows
 * against its menu configurations, and application package windows through the package presenter.
 * The session arrives through ProvideSession and is dropped in SessionEnded, and the two session
 * lookups read it from AdminSession.
 */
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Dockables;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.MenuConfiguration;
using WeifenLuo.WinFormsUI.Docking;

namespace ElbeRix.Flow.Designer.Services
{
    public class FlowDockContentCloseService : ISessionDependentObject
    {
        public DockPanel DockPanel { get; }
        public AdminSession AdminSession { get; private set; }
        public IApplicationPackageConfigurationPresenter ApplicationPackagePresenter { get; }

        public FlowDockContentCloseService(DockPanel dockPanel)
        {
            DockPanel = dockPanel;

            ApplicationPackagePresenter = new ApplicationPackageConfigurationPresenter();
            // Registering lets the session handler push the session in through ProvideSession;
            // until then AdminSession is null and both session lookups report every identifier as
            // missing.
            SessionHandler.Current.RegisterSessionDependentObject(this);
        }

        public void CloseDockContentsForDeletedObjects()
        {
            CloseDeletedFlowServerObjects();
            CloseDeletedMenus();
            CloseDeletedApplicationPackages();
        }

        private void CloseDeletedFlowServerObjects()
        {
            CloseDockContents(DockPanel
                .Contents
                .OfType<FlowCanvasDockable>()
                .Where(canvasDockable =>
                {
                    var workflowEditorTag = canvasDockable.WorkflowEditor.Tag as WorkflowEditorTag;
                    // Canvases whose editor carries no WorkflowEditorTag are never closed, while
                    // tagged ones are closed when their identifier is not found.
                    return workflowEditorTag != null && !FlowServerObjectExistInSession(workflowEditorTag.Identifier);
                }));
        }

        private void CloseDeletedMenus()
        {
            CloseDockContents(DockPanel
                .Contents
                .OfType<FlowMenuConfigurationDockable>()
                .Where(x => !MenuExistInSession((Guid)x.Tag)));
        }

        private void CloseDeletedApplicationPackages()
        {
            CloseDockContents(DockPanel
                .Contents
                .OfType<FlowApplicationPackageConfigurationDockable>()
                .Where(p => !ApplicationPackagePresenter.ApplicationPackageExistInSession(p.ApplicationPackageIdentifier)));
        }

        private static void CloseDockContents(IEnumerable<FlowDockContent> dockContents)
        {
            // The query is materialized first because closing a window can remove it from
            // DockPanel.Contents, which the lazy query is still reading.
            var toBeClosed = dockContents.ToList();
            while (toBeClosed.Any())
            {
                toBeClosed.First().Close();
                toBeClosed.RemoveAt(0);
            }
        }

        private bool FlowServerObjectExistInSession(Guid flowServerObjectIdentifier)
        {
            var workflowAdminSession = AdminSession?.WorkflowAdminSession;
            var serverObjects = workflowAdminSession?.ServerObjects;
            var flowServerObject = serverObjects?
                .FirstOrDefault(s => s.Identifier == flowServerObjectIdentifier);

            // Any null link in the chain (no session, no workflow session, no object list) gives
            // false, so with no session every tagged canvas counts as deleted.
            return flowServerObject != null;
        }

        private bool MenuExistInSession(Guid menuIdentifier)
        {
            var menuConfigurationSession = AdminSession?.MenuConfigurationSession;
            var menuConfigurationList = menuConfigurationSession?.MenuConfigurations;
            var menuConfigurationObject = menuConfigurationList?
                .FirstOrDefault(m => m.Identifier == menuIdentifier);

            // As with server objects, a missing session or list means the menu is treated as
            // deleted.
            return menuConfigurationObject != null;
        }

        public void ProvideSession(AdminSession adminSession)
        {
            AdminSession = adminSession;
        }

        public void SessionEnded(bool hard)
        {
            AdminSession = null;
        }

        /// <summary>
        /// Nothing is held that needs releasing, so unloading is never blocked.
        /// </summary>
        public bool TryUnloadSessionDependencies()
        {
            return true;
        }
    }
}
