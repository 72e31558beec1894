/*
 * Finds phases by position, because the container's list is not sorted. It finds the phase at an
 * X, the nearest or all phases to the right by StartX, and the nearest or all phases to the left
 * by EndX. The single-result lookups return null when nothing matches, and the list results keep
 * the container's order.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases
{
    public static class SwimlanePhaseContainerExtension
    {
        public static SwimlanePhase SwimlanePhaseAtPointOrNull(this SwimlanePhaseContainer container, PointF location)
        {
            // The range is closed at both ends, so at a boundary shared by two phases the one
            // earlier in the list wins.
            return container.SwimlanesPhases.FirstOrDefault(p => p.StartX <= location.X && location.X <= p.EndX);
        }

        public static SwimlanePhase NextSwimlanePhase(this SwimlanePhaseContainer container, SwimlanePhase phase)
        {
            // Returns the phase with the smallest StartX greater than the given phase's StartX.
            // For example, with phases starting at 0, 110 and 300, the phase at 110 yields the one
            // at 300.
            return container.SwimlanesPhases
                            .Where(p => phase.StartX < p.StartX)
                            .OrderBy(p => p.StartX)
                            .FirstOrDefault();
        }

        public static List<SwimlanePhase> NextSwimlanePhases(this SwimlanePhaseContainer container,
                                                             SwimlanePhase phase)
        {
            // The result is not sorted; callers order it themselves when order matters.
            return container.SwimlanesPhases
                            .Where(p => phase.StartX < p.StartX)
                            .ToList();
        }

        /// <summary>
        /// Orders descending by EndX, so among the phases ending before this one it returns the
        /// nearest.
        /// </summary>
        public static SwimlanePhase PreviousSwimlanePhase(this SwimlanePhaseContainer container, SwimlanePhase phase)
        {
            // Returns null when no phase ends before the given one, as for the leftmost phase.
            return container.SwimlanesPhases
                            .Where(p => p.EndX < phase.EndX)
                            .OrderByDescending(p =>p.EndX)
                            .FirstOrDefault();
        }

        public static List<SwimlanePhase> PreviousSwimlanePhases(this SwimlanePhaseContainer container,
                                                                 SwimlanePhase phase)
        {
            // The comparison is strict, so the given phase itself is left out.
            return container.SwimlanesPhases
                            .Where(p => p.EndX < phase.EndX)
                            .ToList();
        }

        public static List<SwimlanePhase> PreviousOrEqualSwimlanePhases(this SwimlanePhaseContainer container,
                                                                        SwimlanePhase phase)
        {
            // Includes the given phase and any other phase with the same EndX.
            return container.SwimlanesPhases
                            .Where(p => p.EndX <= phase.EndX)
                            .ToList();
        }
    }
}
