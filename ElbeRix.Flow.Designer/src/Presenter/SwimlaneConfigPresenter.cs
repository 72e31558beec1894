/*
 * Holds a SwimlaneConfigModel, created in the constructor, that is shared with the view for the
 * presenter's lifetime. OnLoad fills the model with checked role names and server role domains
 * before binding it. Later calls update or read that same instance.
 */
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Presenter
{
    public class SwimlaneConfigPresenter : ISwimlaneConfigPresenter
    {
        private readonly ISwimlaneConfigView view;
        private readonly SwimlaneConfigModel model;

        public SwimlaneConfigPresenter(ISwimlaneConfigView view)
        {
            this.view = view;
            model = new SwimlaneConfigModel();
        }

        public void OnLoad(IEnumerable<string> roles, List<SharedRoleDomain> sharedRoleDomains)
        {
            model.ReloadCheckedRoles(roles);
            model.ReloadServerRoles(sharedRoleDomains);
            // Binding comes after both reloads, so the view receives an already filled model.
            view.BindModel(model);
        }

        public IEnumerable<string> GetSelectedRoles()
        {
            return model.CheckedNames;
        }

        public void ReloadCheckedRoles(IEnumerable<string> roles)
        {
            model.ReloadCheckedRoles(roles);
        }

        /// <summary>
        /// The selection goes in as SharedRole objects, while GetSelectedRoles returns names from
        /// the model.
        /// </summary>
        public void SetSelectedRoles(IEnumerable<SharedRole> selectedRoles)
        {
            model.SetSelectedRoles(selectedRoles);
        }
    }
}
