/*
 * The swimlane modes, which the canvas providers' GetParentSwimlaneMode resolves per item.
 */
namespace ElbeRix.Flow.Designer.Canvas.Swimlanes
{

    public enum SwimlaneMode
    {
        Online, Offline, Mixed, Machine
    }

}
