/*
 * A read-only value that is covariant in T, so IMonitoredProperty<Derived> converts to
 * IMonitoredProperty<Base>.
 */
namespace ElbeRix.Flow.Designer.Canvas
{

    public interface IMonitoredProperty<out T>
    {
        T Value { get; }
    }

}
