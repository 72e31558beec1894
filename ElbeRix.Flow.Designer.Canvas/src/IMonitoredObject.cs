/*
 * Exposes the Monitor attached to an object through PropertyMonitor.
 */
namespace ElbeRix.Flow.Designer.Canvas
{

    public interface IMonitoredObject
    {
        Monitor PropertyMonitor { get; }
    }

}
