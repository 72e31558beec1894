/*
 * Declares a view that binds a FlowObjectVersionModel tree, shows or clears messages, and redraws.
 */
using ElbeRix.Flow.Designer.Model;

namespace ElbeRix.Flow.Designer.Presenter.Interfaces
{
	public interface IVersionView
	{
		void BindTree(FlowObjectVersionModel model);

		void ShowNoActiveMessage();

		void ClearMessage();

		void Redraw();
	}
}
