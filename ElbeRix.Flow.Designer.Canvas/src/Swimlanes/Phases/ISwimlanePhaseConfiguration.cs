/*
 * Applies settings to a SwimlanePhase and returns an associated image.
 */
using System.Drawing;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases
{

    public interface ISwimlanePhaseConfiguration
    {
        void ConfigurePhase(SwimlanePhase phase);
        Image GetImage();
    }

}
