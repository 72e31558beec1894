using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.States;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Canvas.Swimlanes.Phases;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.Canvas
{
    public partial class ObjectCanvas
    {
        #region Private Constants

        /// <summary>
        /// Defines minimaldistance between item's outline and connection arrow point - if the connection point is
        /// so close that the distance to the outline is smaller than this constant, then the arrow is connected to
        /// the outline rectangle itself.
        /// </summary>
        private const float SNAP_DISTANCE = 20;

        /// <summary>
        /// If the two surfaces are under-test are under this certain proximity, 
        /// throw this magical code inside and make the code close.
        /// </summary>
        private const int CLOSE_PROXIMITY_DISTANCE = 20;

        /// <summary>
        /// defines the distance to scroll by when arrow keys are pressed.
        /// </summary>
        private const float ARROW_KEY_SCROLL_DELTA = 18.0F;

        /// <summary>
        /// defines the value of the movement (in pixels) above which drag and drop should occur.
        /// </summary>
        private const int MIN_DRAG_DISTANCE = 4;

        /// <summary>
        /// defines a scale multiplier that applies (positive) for zoom-in and (negative) for zoom-out
        /// </summary>
        private const float ZOOM_DELTA = 0.5F;
        /// <summary>
        /// Zoom is clamped to this range; the steps of ZOOM_DELTA between these bounds give five
        /// levels, 0.5, 1.0, 1.5, 2.0 and 2.5.
        /// </summary>
        private const float MIN_ZOOM_SCALE = 0.5F;
        private const float MAX_ZOOM_SCALE = 2.5F;

        /// <summary>
        /// defines the threshold where directional coefficient (the cotangent of hypotenuse of the direction vector)
        /// above (and below) which dragging the arrow in that given direction is allowed in the given axis.
        /// </summary>
        private const float DIRECTIONAL_COEFFICIENT_THRESHOLD = 0.2F;

        /// <summary>
        /// Milliseconds the left button must stay down on empty space before autoScrollTimer
        /// switches the canvas into coordinate-system dragging.
        /// </summary>
        private const int AUTO_SCROLL_DELAY = 500;

        #endregion

        #region Fields and Properties

        private readonly CanvasItemList items = new CanvasItemList();

        /// <summary>
        ///     Returns the interactive items on the canvas.
        /// </summary>
        public CanvasItemList Items => items;

        private readonly Timer autoScrollTimer = new Timer();

        /// <summary>
        ///     Specifies the point where the left mouse button was clicked.
        /// </summary>
        public Point MouseDownPoint { get; private set; }

        /// <summary>
        ///     specifies whether the debug (rendering) should appear - specific to non-optimized builds.
        /// </summary>
        public bool ShowDebug { get; set; }

        /// <summary>
        ///     Defines the current scale of the view
        /// </summary>
        public float ViewScale { get; set; }

        /// <summary>
        ///     Defines the (X) coordinate of the left-most point of the view within the item-space.
        /// </summary>
        public float ViewLeft { get; set; }

        /// <summary>
        ///     Defines the (Y) coordinate of the top-most point of the view within the item-space.
        /// </summary>
        public float ViewTop { get; set; }

        public bool AutoAlign { get; set; }

        /// <summary>
        /// Defines whether the diagram contains arrows the source or target of which is null.
        /// </summary>
        public bool HasNonCompleteArrow { get; set; }

        /// <summary>
        /// Defines whether revision functionality is available.
        /// </summary>
        public bool IsRevisionAware { get; set; }

        /// <summary>
        /// Defines swimlane mode of a parent <see cref="ObjectCanvas"/> (in case of embedded diagram).
        /// </summary>
        public SwimlaneMode? ParentSwimlaneMode { get; set; }

        /// <summary>
        /// Undo is offered only when no interaction is in progress, or while panning, so that a
        /// revision is never rolled back in the middle of a drag, resize or text edit.
        /// </summary>
        public bool CanUndo => RevisionManager.CanUndo && 
            (State == StateInformation.States.None || State == StateInformation.States.DragCoordinateSystem);

        /// <summary>
        /// Empty rather than null, so that menu captions can bind to it directly.
        /// </summary>
        public string UndoText => CanUndo ? RevisionManager.LastUndoRevisionText ?? string.Empty : string.Empty;

        /// <summary>
        /// Same state restriction as CanUndo; redoing during an interaction would clash with the
        /// revision being recorded.
        /// </summary>
        public bool CanRedo => RevisionManager.CanRedo && 
            (State == StateInformation.States.None || State == StateInformation.States.DragCoordinateSystem);

        public string RedoText => CanRedo ? RevisionManager.LastRedoRevisionText ?? string.Empty : string.Empty;
        
        private bool NeedsIntersectionRefresh { get; set; }

        public bool IsDirty
        {
            get { return isDirty; }
            set
            {
                // Scroll bounds are rebuilt from the item corners and arrow points on every
                // assignment, even false, so that saving or loading refreshes them; an empty
                // diagram keeps its old bounds.
                if (AllPoints.Any())
                    CreateScrollingBounds();
                var oldValue = isDirty;
                isDirty = value;
                // OnBecameDirty fires only on a false-to-true transition, while Changed below
                // fires on every assignment of true.
                if (value && isDirty != oldValue)
                    OnBecameDirty(this, new System.EventArgs());

                if (value)
                {
                    Changed?.Invoke(this, System.EventArgs.Empty);
                }
            }
        }

        public StateInformation.States State => CurrentState.State;

        /// <summary>
        /// Idle requires both the resting state and no revision being recorded, since a revision
        /// can stay open after the state has already returned to none.
        /// </summary>
        public bool IsIdle => CurrentState is StateNone && !RevisionManager.IsActive;

        public bool IsDraggingItems { get; private set; }

        public bool CanDetatchSelectedItems => State.In(StateInformation.States.None,
                StateInformation.States.DragBoundedItems) && CanDetatchSelection();

        private bool isEditable = true;

        public bool IsEditable
        {
            get { return isEditable; }
            set
            {
                isEditable = value;
                Invalidate();
            }
        }

        public bool IsEditingText => State == StateInformation.States.EditText;

        public bool IsAddingArrow => State == StateInformation.States.AddArrow;

        /// <summary>
        /// Valid only while IsEditingText is true; in any other state the cast throws
        /// InvalidCastException.
        /// </summary>
        public TextBox GetTextBox => ((StateEditText) CurrentState).Editor;

        public bool InEditMode => !inNavigationMode;

        public PointF CurrentWorkspaceMousePosition => WorkspacePointAtScreenPoint(CurrentState.MouseLocation);

        public bool InNavigationMode => inNavigationMode;

        public static SizeF MaxTextLabelSize { get; set; }

        internal Monitor PropertyMonitor { get; set; }

        public RevisionManager RevisionManager { get; set; }

        public SwimlaneContainer SwimlaneContainer { get; set; }
        public SwimlanePhaseContainer SwimlanePhaseContainer { get; set; }
        public ISwimlanePhaseConfiguration SwimlanePhaseConfiguration { get; set; }

        public StateInformation CurrentState { get; private set; }

        private SwimlaneDragging SwimlaneDrag { get; }
        private SwimlanePhaseDragging SwimlanePhaseDrag { get; }

        /// <summary>
        /// Hit-test priority: action-menu buttons first, then arrow attachments, then arrows, then
        /// all remaining items, so that thin or small items on top win over the shapes beneath
        /// them.
        /// </summary>
        private System.Collections.Generic.IEnumerable<CanvasItem> ItemsInHitTestOrder
        {
            get
            {
                // When no action menu is shown, the empty array keeps the chain valid.
                return (actionMenuConfiguration?.Buttons.OfType<CanvasItem>() ?? new CanvasItem[] { })
                    .Concat(items.OfType<ArrowItem>().Where(i => i.Attachments != null)
                        .SelectMany(i => i.Attachments))
                    .Concat(items.Where(i => i is ArrowItem))
                    .Concat(items.Where(i => !(i is ArrowItem)));
            }
        }

        /// <summary>
        /// Compares the visible screen area, converted to workspace units, with the bounding box of
        /// all items; this is used to stop panning from leaving the view empty.
        /// </summary>
        private bool IsAnyObjectWithinView => ScreenToWorkspaceRectangle(noScrollScreenArea).IntersectsWith(itemsBoundingBox);

        private System.Collections.Generic.IEnumerable<PointF> AllPoints
        {
            get
            {
                return Enumerable.Empty<PointF>()
                    .Concat(Items.BoundedItems.SelectMany(i => i.CornerPoints))
                    .Concat(Items.Arrows.SelectMany(arrowItem => arrowItem.Points));
            }
        }

        public System.Func<ArrowItem, System.Collections.Generic.IEnumerable<ArrowItemAdornment>> ArrowAdornmentSelector { get; set; }
        public System.Func<BoundedItem, System.Collections.Generic.IEnumerable<BoundedItemAdornment>> BoundedItemAdornmentSelector { get; set; }

        public new Image BackgroundImage { get; set; }

        public CanvasItem this[int index] => items[index];

        #endregion

        #region Private Fields and Properties

        /// <summary>
        /// Enumerates through this canvas's own enumerator, which yields the items in list order.
        /// </summary>
        private System.Collections.Generic.IEnumerable<ArrowItem> Arrows => this.OfType<ArrowItem>();

        private const string REVISION_TEXT_DETACH = "Detach Item(s)";

        #endregion
    }
}
