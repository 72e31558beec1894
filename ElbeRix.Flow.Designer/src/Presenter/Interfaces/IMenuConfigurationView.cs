/*
 * Describes the view a menu configuration screen drives: binding a menu configuration with its
 * languages, refreshing it with or without the title, binding workflow items, toggling the items
 * control and asking yes/no questions.
 */
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.MenuConfiguration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Model;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Presenter.Interfaces
{
    public interface IMenuConfigurationView
    {
        void BindConfiguration(SharedFlowMenuConfiguration sharedFlowMenuConfiguration, IEnumerable<SharedLanguage> languages);
        void UpdateView(SharedFlowMenuConfiguration sharedFlowMenuConfiguration, bool bindTitle);
        void BindWorkflowItems(MenuContentModel model);
        void DisableItemsControl();
        void EnableItemsControl();
        bool ShowYesNo(string message, string caption);
    }
}
