/*
 * Empty abstract base that only derived classes in this assembly can construct.
 */
namespace ElbeRix.Flow.Designer.Model
{
    internal abstract class DesignerViewModelBase
    {
        protected DesignerViewModelBase()
        {
        }
    }
}
