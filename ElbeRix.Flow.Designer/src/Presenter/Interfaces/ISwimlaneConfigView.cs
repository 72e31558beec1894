/*
 * Declares a view that is bound to a SwimlaneConfigModel.
 */
using ElbeRix.Flow.Designer.Model;

namespace ElbeRix.Flow.Designer.Presenter.Interfaces
{
	public interface ISwimlaneConfigView
	{
		void BindModel(SwimlaneConfigModel model);
	}
}
