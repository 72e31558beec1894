/*
 * Revives or kills monitored objects and gets or sets an opaque view-state object.
 */
namespace ElbeRix.Flow.Designer.Canvas
{
    public interface IMonitoredObjectOwner
    {
        void ReviveObject(IMonitoredObject obj);
        void KillObject(IMonitoredObject obj);
        object GetViewState();
        void SetViewState(object viewState);
    }

}
