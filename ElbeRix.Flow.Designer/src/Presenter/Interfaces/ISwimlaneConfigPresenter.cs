/*
 * Declares a presenter for choosing swimlane roles, loaded from role names and shared role domains
 * and read back as role names.
 */
using ElbeRix.Flow.Communication.DC.Administration;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Presenter.Interfaces
{
	public interface ISwimlaneConfigPresenter
	{
		void OnLoad(IEnumerable<string> roles, List<SharedRoleDomain> sharedRoleDomains);

		IEnumerable<string> GetSelectedRoles();

		void ReloadCheckedRoles(IEnumerable<string> roles);

		void SetSelectedRoles(IEnumerable<SharedRole> selectedRoles);
	}
}
