/*
 * View contract that receives an application metadata model to bind.
 */
using ElbeRix.Flow.Designer.Model;

namespace ElbeRix.Flow.Designer.Presenter.Interfaces
{
    public interface IApplicationMetaDataView
    {
        void BindModel(ApplicationMetaDataModel model);
    }
}
