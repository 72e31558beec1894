/*
 * Manages the phases, each spanning StartX to EndX, in a list that is not kept sorted; the
 * extension methods find neighbours from their X values. Adding a phase on the left or right of a
 * point creates a Left and Right pair when no phase contains the point. Otherwise it inserts a
 * middle phase and shifts existing phases, and sometimes all bounded items, so the outer phases
 * keep MIN_WIDTH from the view edges. Adds and deletes register with the canvas PropertyMonitor
 * when revision aware, but ReviveSwimlanePhase and KillObject change the list without registering.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ElbeRix.Flow.Designer.Canvas.Helpers;
using ElbeRix.Flow.Designer.Canvas.Items;

namespace ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases
{
    public class SwimlanePhaseContainer
    {
        /// <summary>
        /// This is the width given to each new phase and the margin kept between the outer phase
        /// boundaries and the view edges.
        /// </summary>
        public const int MIN_WIDTH = 110;
        
        /// <summary>
        /// The list is not kept sorted; neighbouring phases are found by comparing StartX or EndX.
        /// </summary>
        private readonly List<SwimlanePhase> swimlanesPhases = new List<SwimlanePhase>();
        /// <summary>
        /// Receives revived Left and Right phases and is given the list in
        /// RedoLeftAndRightIfPossible.
        /// </summary>
        private readonly RedoSwimlaneHelper redoHelper = new RedoSwimlaneHelper();

        public SwimlanePhaseContainer(ObjectCanvas canvas)
        {
            Canvas = canvas;
        }

        private ObjectCanvas Canvas { get; }

        public IEnumerable<SwimlanePhase> SwimlanesPhases => swimlanesPhases;

        public void AddSwimlanePhase(SwimlanePhase phase)
        {
            AddAndRegisterSwimlanePhase(phase);
        }

        /// <summary>
        /// With no phases nothing happens, and with exactly two every phase is removed. Otherwise a
        /// Left phase takes its next neighbour's EndX, a Right phase takes its previous neighbour's
        /// StartX, and that neighbour is removed. A middle phase is removed and its next neighbour
        /// takes its StartX. Example: with Left 0-110, Middle 110-300 and Right 300-500, deleting
        /// the Middle makes Right span 110-500, and deleting Left makes it span 0-300 and removes
        /// the Middle.
        /// </summary>
        public void DeleteSwimlanePhase(SwimlanePhase currentPhase)
        {
            switch (swimlanesPhases.Count)
            {
                case 0: return;
                case 2:
                    // The loop always removes index 0, so it ends when the list is empty, and each
                    // removal is registered.
                    while (swimlanesPhases.Count > 0)
                    {
                        RemoveAndUnregisterSwimlane(swimlanesPhases[0]);
                    }
                    break;
                default:
                    var nextPhase = currentPhase as LeftSwimlanePhase;
                    if (nextPhase != null)
                    {
                        SwimlanePhase phase = this.NextSwimlanePhase(currentPhase);
                        currentPhase.EndX = phase.EndX;

                        RemoveAndUnregisterSwimlane(phase);
                        break;
                    }

                    var leftPhase = currentPhase as RightSwimlanePhase;
                    if (leftPhase != null)
                    {
                        SwimlanePhase phase = this.PreviousSwimlanePhase(currentPhase);
                        currentPhase.StartX = phase.StartX;

                        RemoveAndUnregisterSwimlane(phase);
                        break;
                    }

                    var next = this.NextSwimlanePhase(currentPhase);
                    next.StartX = currentPhase.StartX;
                    RemoveAndUnregisterSwimlane(currentPhase);
                    break;
            }
        }

        /// <summary>
        /// Left and Right phases go to the redo helper along with the list. Any other phase is
        /// appended directly, without setting its Canvas or registering its creation.
        /// </summary>
        public void ReviveSwimlanePhase(SwimlanePhase phase)
        {
            switch (phase)
            {
                case LeftSwimlanePhase leftPhase:
                    redoHelper.Left = leftPhase;
                    redoHelper.RedoLeftAndRightIfPossible(swimlanesPhases);
                    break;
                case RightSwimlanePhase rightPhase:
                    redoHelper.Right = rightPhase;
                    redoHelper.RedoLeftAndRightIfPossible(swimlanesPhases);
                    break;
                default:
                    swimlanesPhases.Add(phase);
                    break;
            }
        }

        /// <summary>
        /// Removes the phase without registering the deletion, unlike DeleteSwimlanePhase.
        /// </summary>
        public void KillObject(SwimlanePhase phase)
        {
            swimlanesPhases.Remove(phase);
        }

        /// <summary>
        /// Phases are drawn in list order, not in X order.
        /// </summary>
        public void RenderBackground(Graphics graphics)
        {
            foreach (SwimlanePhase phase in SwimlanesPhases)
            {
                phase.RenderBackground(graphics);
            }
        }

        public void RenderItems(Graphics graphics)
        {
            foreach (SwimlanePhase phase in SwimlanesPhases)
            {
                phase.RenderItems(graphics);
            }
        }

        /// <summary>
        /// Returns the splitter of the first phase in list order whose splitter passes the hit
        /// test, or null when none does.
        /// </summary>
        public CanvasItem SwimlanePhaseSplitterAtPointOrNull(PointF workspacePoint)
        {
            return SwimlanesPhases.FirstOrDefault(s => s.Splitter.HitTest(workspacePoint))?.Splitter;
        }

        public CanvasItem SwimlanePhaseConfigurationButtonAtPointOrNull(PointF workspacePoint)
        {
            return SwimlanesPhases.FirstOrDefault(s => s.ConfigurationButton.HitTest(workspacePoint))?.ConfigurationButton;
        }

        /// <summary>
        /// Does nothing when there are no swimlanes. The point's X selects the phase, and when no
        /// phase contains that X a Left and Right pair is created.
        /// </summary>
        public void AddPhaseOnLeft(PointF screenPoint)
        {
            if (Canvas.SwimlaneContainer.Swimlanes.Any() == false)
            {
                return;
            }

            SwimlanePhase phase = this.SwimlanePhaseAtPointOrNull(screenPoint);
            if (phase == null)
            {
                // Example with ViewLeft 0: the boundary is at 110, and if the leftmost item sits
                // at X 40, every bounded item moves right by 70 so no item lies left of the
                // boundary.
                var centerHeaderX = Canvas.ViewLeft + MIN_WIDTH;
                // An empty canvas yields the default value; no items are moved in that case.
                var min = Canvas.Items.OfType<BoundedItem>().Select(i => i.X).DefaultIfEmpty().Min();
                float delta = min < centerHeaderX
                                  ? centerHeaderX - min
                                  : 0;

                MoveAllItems(delta);
                
                // Both phases get the same X, so they meet there.
                AddAndRegisterSwimlanePhase(new LeftSwimlanePhase(centerHeaderX));
                AddAndRegisterSwimlanePhase(new RightSwimlanePhase(centerHeaderX));

                return;
            }

            if (phase is LeftSwimlanePhase)
            {
                var maxX = Canvas.ViewLeft + MIN_WIDTH;
                var min = phase.BoundedItems.Select(i => i.X)          // Try to moveAllItems as less as possible
                               .Concat(new[] { phase.EndX - MIN_WIDTH })
                               .Min();

                // Example with ViewLeft 0, a Left phase ending at 300 and an item at X 50: min is
                // 50, which is below 110, so delta is 60 and the Left phase then ends at 360. When
                // min is 110 or more, delta is MIN_WIDTH.
                var delta = min < maxX
                                ? maxX - min
                                : MIN_WIDTH;

                SwimlanesPhases.OrderByDescending(p => p.StartX)
                               .ToList() // Avoid changing order while evaluating by making a copy
                               .ForEach(p => p.Move(delta));

                // This reads phase.EndX after the shift, so in the example the new middle phase
                // spans 110 to 360 and the Left phase is cut back to end at 110.
                AddAndRegisterSwimlanePhase(new MidleSwimlanePhase(maxX, phase.EndX));
                phase.EndX = maxX;
                
                return;
            }

            // For a middle or Right phase, every phase ending before it moves left by MIN_WIDTH,
            // which opens a gap of that width just before its StartX for the new middle phase.
            this.PreviousSwimlanePhases(phase)
                .OrderBy(p => p.StartX)
                .ToList()
                .ForEach(p => p.Move(MIN_WIDTH * -1));

            var newPhase = new MidleSwimlanePhase(phase.StartX - MIN_WIDTH, phase.StartX);
            AddAndRegisterSwimlanePhase(newPhase);
            
            // Need to be moved if next phase has been moved to negative value, which needs to be fixed
            if(newPhase.StartX < Canvas.ViewLeft)
            {
                // Example: with ViewLeft 0 and the hit phase starting at 80, the new phase spans
                // -30 to 80, so every phase moves right by 30.
                var newDelta = Canvas.ViewLeft - newPhase.StartX;
                this.SwimlanesPhases
                        .OrderByDescending(p => p.StartX)
                        .ToList()
                        .ForEach(p => p.Move(newDelta));
            }
        }

        /// <summary>
        /// This mirrors AddPhaseOnLeft against the view's right edge, which lies at ViewLeft plus
        /// Width.
        /// </summary>
        public void AddPhaseOnRight(PointF screenPoint)
        {
            if (!Canvas.SwimlaneContainer.Swimlanes.Any())
            {
                return;
            }

            SwimlanePhase phase = this.SwimlanePhaseAtPointOrNull(screenPoint);
            if (phase == null)
            {
                var maxX = Canvas.ViewLeft + Canvas.Width - MIN_WIDTH;
                // Example: ViewLeft 0 and Width 800 put the boundary at 690. An item whose right
                // edge is at 750 gives delta 60 and moves all bounded items left by 60. An empty
                // canvas gives 0 and nothing moves.
                var max = Canvas.Items.OfType<BoundedItem>().Select(i => i.X + i.Width).DefaultIfEmpty().Max();
                var delta = max > maxX ? max - maxX : 0;
                MoveAllItems(-delta);
                
                AddAndRegisterSwimlanePhase(new LeftSwimlanePhase(maxX));
                AddAndRegisterSwimlanePhase(new RightSwimlanePhase(maxX));
                return;
            }

            if (phase is RightSwimlanePhase)
            {
                var minX = Canvas.ViewLeft + Canvas.Width - MIN_WIDTH;
                var max = phase.BoundedItems.Select(i => i.X + i.Width) // Try to moveAllItems as less as possible
                               .Concat(new[] { phase.StartX + MIN_WIDTH })
                               .Max();
                
                // Delta is how far the rightmost item edge, or the point MIN_WIDTH past StartX,
                // lies beyond minX. If neither lies beyond it, the phases shift left by MIN_WIDTH.
                var delta = max > minX
                                ? max - minX
                                : MIN_WIDTH;

                SwimlanesPhases
                        .OrderBy(p => p.StartX)
                        .ToList()
                    .ForEach(p=>p.Move(delta*-1));

                // This uses phase.StartX after the shift, so the new middle phase takes the part
                // of the Right phase that lies left of minX.
                AddAndRegisterSwimlanePhase(new MidleSwimlanePhase(phase.StartX, minX));
                phase.StartX = minX;

                return;
            }

            // For a Left or middle phase, every phase starting after it moves right by MIN_WIDTH,
            // which opens a gap of that width at its EndX.
            this.NextSwimlanePhases(phase).OrderByDescending(p => p.StartX).ToList().ForEach(p => p.Move(MIN_WIDTH));

            var newPhase = new MidleSwimlanePhase(phase.EndX, phase.EndX + MIN_WIDTH);
            AddAndRegisterSwimlanePhase(newPhase);
            // Need to be moved if next phase has been moved over view, which needs to be fixed
            if (newPhase.EndX > Canvas.ViewLeft + Canvas.Width)
            {
                // The value is negative, so every phase moves left until the new phase ends at the
                // view's right edge.
                var delta = Canvas.ViewLeft + Canvas.Width - newPhase.EndX;
                SwimlanesPhases.OrderBy(p => p.StartX).ToList().ForEach(p => p.Move(delta));
            }
        }

        /// <summary>
        /// Every add path except ReviveSwimlanePhase goes through here, so each new phase gets the
        /// canvas and, when the canvas is revision aware, a creation record.
        /// </summary>
        private void AddAndRegisterSwimlanePhase(SwimlanePhase phase)
        {
            swimlanesPhases.Add(phase);
            phase.Canvas = Canvas;

            if (Canvas.IsRevisionAware)
            {
                Canvas.PropertyMonitor.RegisterMonitoredObjectCreation(phase);
            }
        }

        private void RemoveAndUnregisterSwimlane(SwimlanePhase phase)
        {
            swimlanesPhases.Remove(phase);
            if (Canvas.IsRevisionAware)
            {
                Canvas.PropertyMonitor.RegisterMonitoredObjectDeletion(phase);
            }
        }

        /// <summary>
        /// Shifts every bounded item on the canvas horizontally only, using a list copied before
        /// the move.
        /// </summary>
        private void MoveAllItems(float delta)
        {
            MoveItemsHelper.MoveItems(delta, 0, this.Canvas.Items.OfType<BoundedItem>().ToList());
        }
    }
}
