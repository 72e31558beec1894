/*
 * Lets a caller fill the add-connector view with available environment connectors and show an
 * error reason.
 */
using System.Collections.Generic;
using ElbeRix.Flow.Communication.DC.Administration;

namespace ElbeRix.Flow.Designer.Presenter.Interfaces
{
    public interface IAddNewConnectorView
    {
        void Init(IEnumerable<SharedConnectorConfiguration> availableEnvironmentConnectors);

        void ShowError(string errorReason);
    }
}
