using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas.Extensions;
using ElbeRix.Flow.Designer.Canvas.Helpers;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.States;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.Util;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace ElbeRix.Flow.Designer.Canvas
{
    public partial class ObjectCanvas : Control, IEnumerable<CanvasItem>, IMonitoredObjectOwner
    {
        /// <summary>
        /// Fired when <see cref="IsDirty"/> equals <c>false</c> and is set to <c>true</c>.
        /// </summary>
        public event EventHandler BecameDirty;

        /// <summary>
        /// Fired whenever the user creates a change that occupies an entry in the undo queue.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Fired when the user double-clicks on an item.
        /// </summary>
        public event EventHandler<ItemDoubleClickedEventArgs> ItemDoubleClicked;

        /// <summary>
        /// Fired when the user double-clicks on an arrowAttachment.
        /// </summary>
        public event EventHandler<ArrowAttachmentDoubleClickedEventArgs> ArrowAttachmentDoubleClicked;

        /// <summary>
        /// Fired when a sink or target of an arrow is modified.
        /// </summary>
        [System.ComponentModel.Category("ArrowEvents")]
        public event EventHandler<ArrowChangedEventArgs> ArrowChanged;

        /// <summary>
        /// Fired when an <see cref="ArrowItem"/> is created.
        /// </summary>
        [System.ComponentModel.Category("ArrowEvents")]
        public event EventHandler<ArrowChangedEventArgs> ArrowCreated;

        /// <summary>
        /// Fired when a <see cref="ArrowItem"/> was modified.
        /// </summary>
        /// <remarks>
        /// This might sound irrelevant after the arrow was created, but if the user hasn't released the mouse while
        /// adding the arrow, he can change the sink á la <see cref="ArrowChanged"/> or the target with this event.
        /// </remarks>
        [System.ComponentModel.Category("ArrowEvents")]
        public event EventHandler<ArrowModifiedEventArgs> ArrowModified;

        /// <summary>
        /// Fired when the sink or target of an arrow is about to be deleted.
        /// </summary>
        [System.ComponentModel.Category("ArrowEvents")]
        public event EventHandler<BeforeArrowDeleteEventArgs> BeforeArrowDelete;

        /// <summary>
        /// Fired when the sink or target of an arrow was deleted.
        /// </summary>
        [System.ComponentModel.Category("ArrowEvents")]
        public event EventHandler<ArrowDeletedEventArgs> ArrowDeleted;

        /// <summary>
        /// Fires when an arrow segment is about to be moved.
        /// </summary>
        [System.ComponentModel.Category("ArrowEvents")]
        public event EventHandler<BeforeArrowSegmentMoveEventArgs> BeforeArrowSegmentMove;

        /// <summary>
        /// Fired when one or more items where added to the canvas.
        /// </summary>
        [System.ComponentModel.Category("CanvasItemEvents")]
        public event EventHandler<CanvasItemsAddedEventArgs> CanvasItemsAdded;

        /// <summary>
        /// Fired when a CanvasItem was removed from the canvas.
        /// </summary>
        [System.ComponentModel.Category("CanvasItemEvents")]
        public event EventHandler<CanvasItemRemovedEventArgs> CanvasItemRemoved;

        /// <summary>
        /// Fired when a CanvasItem is about to be removed from the <see cref="Items"/> collection.
        /// </summary>
        [System.ComponentModel.Category("CanvasItemEvents")]
        public event EventHandler<BeforeItemDeleteEventArgs> BeforeItemDelete;

        [System.ComponentModel.Category("CanvasItemEvents")]
        public event EventHandler<BeforeItemDeleteEventArgs> AfterItemDelete;

        /// <summary>
        /// Fired when a CanvasItem needs a replacement with a different version.
        /// </summary>
        [System.ComponentModel.Category("CanvasItemEvents")]
        public event EventHandler<CanvasItemReplaceVersionDependencyEventArgs> ReplaceVersionDependency;

        /// <summary>
        /// Fired at the end of the event handler for a menu item clicked in the context menus (both general and item type)
        /// for <see cref="CanvasItem"/>s present in this canvas.
        /// </summary>
        [System.ComponentModel.Category("CanvasItemEvents")]
        public event EventHandler ActionMenuPostAction;

        public event EventHandler<Guid> OpenVersion;

        /// <summary>
        /// Fired when the user performs an undo.
        /// </summary>
        [System.ComponentModel.Category("UndoEvents")]
        public event EventHandler<ChangesUndoneEventArgs> ChangesUndone;

        [System.ComponentModel.Category("UndoEvents")]
        public event EventHandler<BeforeUndoEventArgs> BeforeUndo;

        /// <summary>
        /// Fired when the user performs a redo.
        /// </summary>
        [System.ComponentModel.Category("UndoEvents")]
        public event EventHandler ChangesRedone;

        /// <summary>
        /// Fired when the user performs a right mouse click.
        /// </summary>
        [System.ComponentModel.Category("MenuEvents")]
        public event EventHandler<ItemContextMenuEventArgs> ItemContextMenu;

        /// <summary>
        /// Is fired when no items has been right clicked.
        /// </summary>
        [System.ComponentModel.Category("MenuEvents")]
        public event EventHandler<CanvasContextMenuEventArgs> CanvasContextMenu;

        /// <summary>
        /// Fired when a <see cref="CanvasItem"/> gets selected.
        /// </summary>
        [System.ComponentModel.Category("MouseEvents")]
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Fired when the cursor enters an arrow.
        /// </summary>
        [System.ComponentModel.Category("MouseEvents")]
        public event EventHandler<ArrowEventArgs> ArrowEnter;

        /// <summary>
        /// Fired when the cursor leaves an arrow.
        /// </summary>
        [System.ComponentModel.Category("MouseEvents")]
        public event EventHandler<ArrowEventArgs> ArrowLeave;

        /// <summary>
        /// Fired when the cursor enters a <see cref="BoundedItem"/>.
        /// </summary>
        [System.ComponentModel.Category("MouseEvents")]
        public event EventHandler<BoundedItemEnterEventArgs> BoundedItemEnter;

        /// <summary>
        /// Fired when the cursor leaves a <see cref="BoundedItem"/>.
        /// </summary>
        [System.ComponentModel.Category("MouseEvents")]
        public event EventHandler<BoundedItemLeaveEventArgs> BoundedItemLeave;

        /// <summary>
        /// Fired when the user clicks on a connectable item.
        /// </summary>
        [System.ComponentModel.Category("MouseEvents")]
        public event EventHandler<ConnectableItemClickEventArgs> ConnectableItemClick;

        /// <summary>
        /// Fired when the user presses the Home-button.
        /// </summary>
        [System.ComponentModel.Category("KeyboardEvents")]
        public event EventHandler HomeKeyDown;

        /// <summary>
        /// Fired when the user presses the End-button.
        /// </summary>
        public event EventHandler EndKeyDown;

        /// <summary>
        /// Fired when the user presses the Escape-button.
        /// </summary>
        [System.ComponentModel.Category("KeyboardEvents")]
        public event EventHandler EscapePressed;

        /// <summary>
        /// Fires every time <see cref="ChangesRedone"/> is fired.
        /// </summary>
        private void OnChangesRedone(object sender, EventArgs args)
        {
            ChangesRedone?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="EscapePressed"/> is fired.
        /// </summary>
        private void OnEscapePressed(object sender, EventArgs args)
        {
            EscapePressed?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="CanvasItemRemoved"/> is fired.
        /// </summary>
        private void OnCanvasItemRemoved(object sender, CanvasItemRemovedEventArgs args)
        {
            CanvasItemRemoved?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="CanvasItemsAdded"/> is fired.
        /// </summary>
        private void OnCanvasItemsAdded(object sender, CanvasItemsAddedEventArgs args)
        {
            CanvasItemsAdded?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="HomeKeyDown"/> is fired.
        /// </summary>
        private void OnHomeKeyDown(object sender, EventArgs args)
        {
            HomeKeyDown?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="EndKeyDown"/> is fired.
        /// </summary>
        private void OnEndKeyDown(object sender, EventArgs args)
        {
            EndKeyDown?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="BecameDirty"/> is fired.
        /// </summary>
        private void OnBecameDirty(object sender, EventArgs args)
        {
            BecameDirty?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="ItemDoubleClicked"/> is fired.
        /// </summary>
        private void OnItemDoubleClick(object sender, ItemDoubleClickedEventArgs args)
        {
            ItemDoubleClicked?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="ArrowAttachmentDoubleClicked"/> is fired.
        /// </summary>
        private void OnArrowAttachmentDoubleClick(object sender, ArrowAttachmentDoubleClickedEventArgs args)
        {
            ArrowAttachmentDoubleClicked?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="ArrowChanged"/> is fired.
        /// </summary>
        private void OnArrowChanged(object sender, ArrowChangedEventArgs args)
        {
            ArrowChanged?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="ArrowCreated"/> is fired.
        /// </summary>
        private void OnArrowCreated(object sender, ArrowChangedEventArgs args)
        {
            ArrowCreated?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="ArrowModified"/> is fired.
        /// </summary>
        private void OnArrowModified(object sender, ArrowModifiedEventArgs args)
        {
            ArrowModified?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="BeforeArrowDelete"/> is fired.
        /// </summary>
        private void OnBeforeArrowDelete(object sender, BeforeArrowDeleteEventArgs args)
        {
            BeforeArrowDelete?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="ArrowDeleted"/> is fired.
        /// </summary>
        private void OnArrowDeleted(object sender, ArrowDeletedEventArgs args)
        {
            ArrowDeleted?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="ItemContextMenu"/> is fired.
        /// </summary>
        /// <param name="sender"><see cref="ObjectCanvas"/></param>
        /// <param name="args">The <see cref="ItemContextMenuEventArgs"/></param>
        private void OnItemContextMenu(object sender, ItemContextMenuEventArgs args)
        {
            ItemContextMenu?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time<see cref="CanvasContextMenu"/> is fired.
        /// </summary>
        /// <param name="sender"><see cref="ObjectCanvas"/></param>
        /// <param name="args">The <see cref="CanvasContextMenuEventArgs"/></param>
        private void OnCanvasContextMenu(object sender, CanvasContextMenuEventArgs args)
        {
            CanvasContextMenu?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time<see cref="BoundedItemEnter"/> is fired.
        /// </summary>
        /// <param name="sender"><see cref="ObjectCanvas"/></param>
        /// <param name="args">The <see cref="BoundedItemEnterEventArgs"/></param>
        private void OnBoundedItemEnter(object sender, BoundedItemEnterEventArgs args)
        {
            BoundedItemEnter?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time<see cref="BoundedItemLeave"/> is fired.
        /// </summary>
        /// <param name="sender"><see cref="ObjectCanvas"/></param>
        /// <param name="args">The <see cref="BoundedItemLeaveEventArgs"/></param>
        private void OnBoundedItemLeave(object sender, BoundedItemLeaveEventArgs args)
        {
            BoundedItemLeave?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="ArrowLeave"/> is fired.
        /// </summary>
        private void OnArrowLeave(object sender, ArrowEventArgs args)
        {
            ArrowLeave?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="ArrowEnter"/> is fired.
        /// </summary>
        private void OnArrowEnter(object sender, ArrowEventArgs args)
        {
            ArrowEnter?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="ConnectableItemClick"/> is fired.
        /// </summary>
        /// <param name="sender"><see cref="ObjectCanvas"/></param>
        /// <param name="args"><see cref="ConnectableItemClickEventArgs"/></param>
        private void OnConnectableItemClick(object sender, ConnectableItemClickEventArgs args)
        {
            ConnectableItemClick?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="BeforeUndo"/> is fired.
        /// </summary>
        private void OnBeforeUndo(object sender, BeforeUndoEventArgs args)
        {
            BeforeUndo?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="ChangesUndone"/> is fired.
        /// </summary>
        private void OnChangesUndone(object sender, ChangesUndoneEventArgs args)
        {
            ChangesUndone?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="SelectionChanged"/> is fired.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs args)
        {
            SelectionChanged?.Invoke(sender, args);
        }

        /// <summary>
        /// Fires every time <see cref="BeforeArrowSegmentMove"/> is fired.
        /// </summary>
        private void OnBeforeArrowSegmentMove(object sender, BeforeArrowSegmentMoveEventArgs args)
        {
            BeforeArrowSegmentMove?.Invoke(sender, args);
        }

        /// <summary>
        /// Raises <see cref="OpenVersion"/> for the given version.
        /// </summary>
        public void OnOpenVersion(Guid versionIdentifier)
        {
            OpenVersion?.Invoke(this, versionIdentifier);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The base call paints the solid BackColor first, and the image is then tiled over
            // only the clip rectangle. Without the texture brush a background image would not be
            // repeated across the invalidated area.
            base.OnPaintBackground(e);
            if (BackgroundImage != null)
            {
                // The brush wraps BackgroundImage and is disposed right after filling, so it is
                // never kept between paint calls.
                using (var brush = new TextureBrush(BackgroundImage))
                {
                    e.Graphics.FillRectangle(brush, e.ClipRectangle);
                }
            }
        }

        /// <summary>
        /// Exports all items of the canvas into a PDF document.
        /// </summary>
        /// <param name="fileName">The path of the PDF file to write.</param>
        /// <param name="printFriendly">Whether the output should be rendered print friendly.</param>
        public void RenderAsPdf(string fileName, bool printFriendly)
        {
            var document = new PdfDocument();
            document.Info.Author = "ElbeRix Flow Studio";
            document.Info.Creator = "ElbeRix Flow Studio";
            // The page is sized from the points of all enabled items, so the points are collected
            // once and passed to both NewPage and RenderNewPage to keep the page size and the
            // drawing in step.
            PointF[] points = GetAllPointsFromItems(Items);
            PdfPage page = NewPage(points, document, out bool aborted);
            // When NewPage reports an abort, nothing is rendered, no file is written and no
            // message is shown.
            if (!aborted)
            {
                // The empty string and false are passed through unchanged; this call renders the
                // whole item list onto the single page created above.
                RenderNewPage(page, document, printFriendly, Items, "", false, points);
                document.Save(fileName);
                // This message box is modal and only appears after Save returns, so a failing Save
                // skips it.
                MessageBox.Show("PDF Export completed", "Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private PointF[] GetAllPointsFromItems(CanvasItemList items)
        {
            // Only items that are not disabled contribute points: the corner points of bounded
            // items plus every point of each arrow. Union also drops duplicate points, so a corner
            // shared by two items is counted once.
            return items.OfType<BoundedItem>()
                .Where(b => !b.Disabled)
                .SelectMany(i => i.CornerPoints)
                .Union(items.Where(b => !b.Disabled).OfType<ArrowItem>().SelectMany(arrowItem => arrowItem.Points))
                .ToArray();
        }


        /// <summary>
        /// Starts editing the text inside this <see cref="ResizableItem"/>. This creates a <see cref="MeasuringTextBox"/> and adds it to
        /// the <see cref="ObjectCanvas.Controls"/> list. The original text is hidden so the text being overwritten with the new one
        /// only becomes visible after the user is finished editing.
        /// </summary>
        /// <param name="item">Any <see cref="AnnotationItem"/> that inherits from <see cref="ResizableItem"/>.</param>
        public void StartEditingText(AnnotationItem item)
        {
            // Only one text editor can be open at a time, so any edit still in progress is ended
            // (and committed or rolled back by StopEditingText's own rules) before the new one is
            // created.
            if (State == States.StateInformation.States.EditText)
            {
                StopEditingText();
            }

            var editor = new MeasuringTextBox
            {
                Text = item.Text,
                BackColor = BackColor,
                Font = new Font(item.Font.FontFamily, item.Font.Size*ViewScale),
                BorderStyle = BorderStyle.None,
                Multiline = true,
                TextAlign = HorizontalAlignment.Left
            };

            var smallResizePointSize = item.SmallResizePoint;
            // decrease the width of the item until the border of the item in order to see the border with the mouse cursor.
            editor.Height = (int) (item.Height*ViewScale - smallResizePointSize);
            editor.Width = (int) (item.Width*ViewScale - smallResizePointSize);
            // The maximum size uses the same formula as the height and width, so the editor cannot
            // grow past the scaled item bounds while the user types.
            editor.MaximumSize = new Size(
                (int) (item.Size.Width*ViewScale - smallResizePointSize),
                (int) (item.Size.Height*ViewScale - smallResizePointSize)
                );

            // TextSize is taken from the final size, after the height, width and maximum size have
            // been applied, so that size is recorded as the text area.
            editor.TextSize = editor.Size;
            // Center is set after the size, so the editor is centred on the item's centre
            // converted to screen coordinates.
            editor.Center = ScreenPointAtWorkspacePoint(item.Center);
            
            editor.SizeChanged += (sender, args) => Invalidate(); 
            Controls.Add(editor);
            editor.Focus();

            // The cast requires the canvas to be in StateNone here. It holds whenever the method
            // is called from the None state, or once a previous edit was stopped above, because
            // StopEditingText always leaves StateNone behind.
            var cur = (StateNone)CurrentState;
            CurrentState = new StateEditText(item, editor, cur.MouseDownItem, this);
            Invalidate();
        }

        /// <summary>
        /// Starts editing the text inside this <see cref="ArrowItem"/>. This creates a <see cref="MeasuringTextBox"/> and adds it to
        /// the ObjectCanvas.Controls list. The original text is hidden so the text being overwritten with the new one
        /// only becomes visible after the user is finished editing.
        /// </summary>
        /// <param name="item">The <see cref="ArrowItem"/> that contains the text to be edited.</param>
        public void StartEditingText(ArrowItem item)
        {
            if (State == States.StateInformation.States.EditText)
            {
                StopEditingText();
            }

            PointF textCenter = item.GetTextCenterPoint();
            var editor = new MeasuringTextBox
            {
                Text = item.Text,
                BackColor = BackColor,
                Font = new Font(item.Font.FontFamily, item.Font.Size * (float)Math.Pow(ViewScale, 0.625)),
                BorderStyle = BorderStyle.None
            };

            // The arrow is hidden and made unclickable while its text is being edited.
            // StopEditingText makes both true again when editing ends.
            item.Visible = false;
            item.Clickable = false;

            editor.TextAlign = HorizontalAlignment.Center;
            // The height is measured with word wrap at the same width the editor is then given, 15
            // pixels less than MaxTextLabelSize.Width, so the editor's height fits the wrapped
            // text.
            editor.Height = TextRenderer.MeasureText(
                editor.Text, editor.Font,
                new Size((int)MaxTextLabelSize.Width - 15,
                (int)MaxTextLabelSize.Height),
                TextFormatFlags.WordBreak).Height;
            editor.Width = (int)MaxTextLabelSize.Width - 15;
            // A maximum height of 0 means the height is not limited; only the width is capped.
            editor.MaximumSize = new Size((int)MaxTextLabelSize.Width - 15, 0);
            editor.TextSize = editor.Size;
            editor.Center = ScreenPointAtWorkspacePoint(textCenter);
            // Multiline is set only after the height has been measured, which keeps the measured
            // height and the single-line editor in agreement.
            editor.Multiline = false;

            editor.SizeChanged += (sender, args) => Invalidate();
            Controls.Add(editor);
            editor.Focus();

            // IsTextHidden stops the old text from being painted underneath the editor.
            // StopEditingText clears this flag for arrows.
            item.IsTextHidden = true;

            // An active revision is finished before the editing state begins, so that the text
            // edit is not merged into whatever revision was open.
            if (RevisionManager.IsActive)
            {
                RevisionManager.FinishRevision(true);
            }

            // Only the None and DragArrowSegment states switch to text editing. In any other state
            // the editor is still added, but CurrentState is left unchanged.
            if (CurrentState.State == States.StateInformation.States.None)
            {
                var cur = (StateNone)CurrentState;
                CurrentState = new StateEditText(item, editor, cur.MouseDownItem, this);
            }
            else if (CurrentState.State == States.StateInformation.States.DragArrowSegment)
            {
                var state = (StateDragArrowSegment)CurrentState;
                CurrentState = new StateEditText(item, editor, state.Arrow, this);
            }

            Invalidate();
        }

        private void StartDraggingBoundedItems(BoundedItem mainItem)
        {
            // create the dictionary
            preferredEdges = Items.OfType<ConnectableItem>().Where(x => x is ConnectableItem).ToDictionary(x => x, x =>
            {
                if (x == null)
                    return ConnectableItem.ConnectionEdge.Bottom;
                var label = GetLabelByParentItem(x);
                return label == null ? ConnectableItem.ConnectionEdge.Bottom : x.GetNearestEdge(label.Center);
            });

            MoveItemsHelper helper = new MoveItemsHelper();

            // The aligned joints are computed from the selection before the drag starts, and are
            // then passed to the drag state as arrays.
            if (AutoAlign)
                helper.RecalculateAlignedJoints(selectedItems);

            // The starting location of the main item and the view origin are recorded, so the drag
            // state can work out movement relative to the point where the drag began.
            CurrentState = new StateDragBoundedItems(
                mainItem,
                mainItem.Location.X,
                mainItem.Location.Y,
                selectedItems.GetSelectedArrows().ToArray(),
                helper.AlignedJointsX.ToArray(),
                helper.AlignedJointsY.ToArray(),
                new PointF(ViewLeft, ViewTop),
                this
                );
        }

        /// <summary>
        /// Initialises a <see cref="StateDragArrowAttachmentItem"/> with given source rectangle and item.
        /// </summary>
        /// <param name="attachment"></param>
        private void StartDraggingArrowAttachmentItem(ArrowAttachmentItem attachment)
        {
            CurrentState = new StateDragArrowAttachmentItem(this, attachment);
        }

        /// <summary>
        /// Initialises a <see cref="StateResize"/> object with the given <see cref="ResizableItem"/>.
        /// </summary>
        /// <param name="item">The <see cref="ResizableItem"/> to resize.</param>
        private void StartResizing(ResizableItem item)
        {
            // An ActivePoint of -1 or below means no resize handle is under the cursor, so no
            // resize state is entered.
            if (item.ActivePoint > -1)
            {
                CurrentState = new StateResize(item, this);
            }
        }

        /// <summary>
        /// Adds an <see cref="ArrowItem"/> of a certain type to the canvas.
        /// </summary>
        /// <typeparam name="T">The type of the arrow to add. Must be assignable from <see cref="ArrowItem"/>.</typeparam>
        public void StartArrow<T>() where T : ArrowItem, new()
        {
            // This requires the None state. The arrow starts from the item and location of the
            // last mouse-up.
            var cur = (StateNone)CurrentState;
            StartAddingOutgoingArrow<T>(cur.MouseUpItem as ConnectableItem, cur.MouseUpLocation);
        }

        /// <summary>
        /// Adds an arrow to the canvas, depending on given the location the beginning of the arrow will be set
        /// to the location of the given item.
        /// </summary>
        /// <typeparam name="T">MUST inherit from <see cref="ArrowItem"/>.</typeparam>
        private void StartAddingOutgoingArrow<T>(ConnectableItem item, PointF workspacePoint) where T : ArrowItem, new()
        {
            // The selection is cleared even when there is no item, so the method always ends with
            // nothing selected.
            ClearSelection();

            if (item == null) return;

            // The target point follows the workspace point until StopAddingOutgoingArrow sets a
            // target item.
            var arrow = new T() { SinkItem = item };
            arrow.SetTargetPoint(workspacePoint);
            CurrentState = new StateAddArrow(arrow, null, null, this);
            // HasNonCompleteArrow stays true until one of the Stop methods clears it.
            Add(arrow, false);
            HasNonCompleteArrow = true;
        }

        /// <summary>
        /// Causes the <see cref="StateDragSinkPoint"/> to be left, therefore concluding a DragSinkPoint-operation.
        /// </summary>
        private void StopDraggingSinkPoint()
        {
            var state = (StateDragSinkPoint)CurrentState;
            // The ghost arrow only exists during the drag, so it is removed before the real arrow
            // takes the new sink.
            Remove(state.GhostArrow, false);
            state.Arrow.SinkItem = state.Target;

            var args = new ArrowModifiedEventArgs
            {
                Event = ArrowModifiedEventArgs.ArrowEvent.SinkChanged,
                Arrow = state.Arrow,
                OldSinkItem = state.GhostSink,
                NewSinkItem = state.Arrow.SinkItem,
                OldTargetItem = state.Arrow.TargetItem,
                NewTargetItem = state.Arrow.TargetItem
            };

            // ArrowChanged and ArrowModified receive the same args instance, with ArrowChanged
            // raised first. The target item is unchanged, so the old and new target are the same.
            OnArrowChanged(this, args);
            OnArrowModified(this, args);

            // Alignment runs after the events, so handlers see the arrow before it is realigned.
            if (AutoAlign)
            {
                AlignEverything();
            }

            CurrentState = new StateNone(this);
            Invalidate();
            IsDirty = true;
            HasNonCompleteArrow = false;
        }

        /// <summary>
        /// Causes the <see cref="StateDragTargetPoint"/> to left, therefore concluding a DragTargetPoint-operation.
        /// </summary>
        private void StopDraggingTargetPoint()
        {
            var state = (StateDragTargetPoint)CurrentState;

            Remove(state.GhostArrow, false);

            // Releasing the target point over empty space removes the arrow itself. The events
            // below are still raised, with a null NewTargetItem.
            if (state.Target == null)
            {
                Remove(state.Arrow, false);
            }

            state.Arrow.TargetItem = state.Target;
            // The state's target is cleared after it has been copied to the arrow.
            state.SetTarget(null);

            var args = new ArrowModifiedEventArgs
            {
                Event = ArrowModifiedEventArgs.ArrowEvent.TargetChanged,
                Arrow = state.Arrow,
                OldSinkItem = state.Arrow.SinkItem,
                NewSinkItem = state.Arrow.SinkItem,
                OldTargetItem = state.GhostTarget,
                NewTargetItem = state.Arrow.TargetItem
            };

            OnArrowChanged(this, args);
            OnArrowModified(this, args);

            if (AutoAlign)
            {
                AlignEverything();
            }

            CurrentState = new StateNone(this);
            Invalidate();
            IsDirty = true;
            HasNonCompleteArrow = false;
        }

        /// <summary>
        /// Stops editing the text in the current <see cref="MeasuringTextBox"/>.
        /// </summary>
        /// <param name="rollback">Is set to <c>true</c> if the text change is to be discarded.</param>
        private void StopEditingText(bool rollback = false)
        {
            var state = (StateEditText)CurrentState;
            if (state.Item != null)
            {
                var editor = state.Editor;
                // An empty editor or unchanged text is treated as a rollback, so the item is not
                // changed and IsDirty is not set.
                if (editor.TextLength == 0)
                {
                   rollback = true;
                }

                var itemText = string.Empty;
                // The current text is read per item type. Arrows also have their text made visible
                // again here, whether the edit is rolled back or not.
                switch (state.Item)
                {
                    case TextLabelItem textLabelItem:
                        itemText = textLabelItem.Text;
                        break;
                    case AnnotationItem annotationItem:
                        itemText = annotationItem.Text;
                        break;
                    case ArrowItem arrowItem:
                        itemText = arrowItem.Text;
                        arrowItem.IsTextHidden = false;
                        break;
                }

                // The comparison uses the raw editor text, before trimming. This means text that
                // differs only in whitespace or line breaks still counts as a change.
                if (editor.Text.Equals(itemText, StringComparison.InvariantCulture))
                {
                    rollback = true;
                }

                // The outer whitespace is removed first, and then any remaining carriage returns
                // and line feeds at the ends.
                var editorText = editor.Text.Trim().Trim('\r', '\n');

                var nameGenerator = new SequenceNameGenerator();

                if (!rollback)
                {
                    switch (state.Item)
                    {
                        case TextLabelItem item:
                            // Label text must be unique among all the other labels. A duplicate
                            // leaves the label text unchanged, shows a warning and sets
                            // isNotUniqueMsgBoxShown, but IsDirty is still set below.
                            if (nameGenerator.IsLabelTextUnique(editorText, Items.TextLabels.Where(l => l != state.Item as TextLabelItem).Select(l => l.Text).ToList()))
                            {
                                item.Text = editorText;
                            }
                            else
                            {
                                MessageBox.Show(
                                    "The label name '" + editorText +
                                    "' already exists within your workflow.\nPlease choose a unique label name.",
                                    "Warning", MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                                isNotUniqueMsgBoxShown = true;
                            }
                            break;
                        case ArrowItem arrowItem:
                            arrowItem.Text = editorText;
                            break;
                        default:
                            {
                                ((AnnotationItem) state.Item).Text = editorText;
                                break;
                            }
                    }

                    IsDirty = true;
                }

                // Visibility and clickability are restored whether the edit was committed or
                // rolled back.
                state.Item.Visible = true;
                state.Item.Clickable = true;
                Controls.Remove(editor);
            }

            CurrentState = new StateNone(this);
            Invalidate();
        }

        private void StopDraggingBoundedItems(Point point)
        {
            var state = (StateDragBoundedItems)CurrentState;
            directionLock = DirectionLock.None;
            ArrowItem arrow = ItemAtScreenPoint<ArrowItem>(point);

            // Dropping a connectable item that has no connections onto an arrow inserts the item
            // into that arrow, but only when CanSplitArrow allows it.
            if (arrow != null && GetSelectedItemsAndArrows().Any() && state.MainDraggedItem is ConnectableItem obj)
            {
                if (!obj.Connections.Any())
                {
                    if (obj.CanSplitArrow(arrow))
                    {
                        InsertConnectable(arrow, obj);
                    }
                }
            }

            // Border items of every swimlane are realigned after every drag, even when auto
            // alignment is off.
            foreach (Swimlane swimlane in SwimlaneContainer.Swimlanes)
            {
                swimlane.AlignBorderItems();
            }

            if (AutoAlign)
            {
                AlignEverything();
            }

            CurrentState = new StateNone(this);
        }

        /// <summary>
        /// Causes the <see cref="StateResize"/> to left, therefore concluding a Resize-operation.
        /// </summary>
        private void StopResizing(MouseEventArgs e)
        {
            ClearSelection();

            var state = (StateResize)CurrentState;
            var item = state.Item;
            // The final resize uses the mouse-up position converted to workspace coordinates,
            // together with the handle that was active.
            item.ResizeItem(WorkspacePointAtScreenPoint(e.Location), item.ActivePoint);

            IsDirty = true;
            Invalidate();

            CurrentState = new StateNone(this);
        }

        /// <summary>
        /// Adds a connectableItem as target of the current <see cref="ArrowItem"/> (Sink is already set).
        /// </summary>
        /// <param name="connectableItem"></param>
        /// <param name="rollback"></param>
        private void StopAddingOutgoingArrow(ConnectableItem connectableItem, bool rollback)
        {
            if (rollback)
            {
                // On a rollback the half-drawn arrow is discarded and out-of-bounds scrolling is
                // stopped. No events are raised and IsDirty is not changed.
                ClearCurrentlyDraggedArrow();
                outOfBoundsScrollTimer.Enabled = false;
            }
            else
            {
                var state = ((StateAddArrow)CurrentState);
                // The previous target is kept so that the events can report the old target item.
                var prevTarget = state.Arrow.TargetItem;

                state.Arrow.TargetItem = connectableItem;
                if (AutoAlign)
                {
                    // Here, unlike the drag methods, alignment runs before the events are raised.
                    AlignEverything();
                }
                state.SetTarget(null);

                IsDirty = true;

                var args = new ArrowModifiedEventArgs
                {
                    Event = ArrowModifiedEventArgs.ArrowEvent.TargetChanged,
                    Arrow = state.Arrow,
                    OldSinkItem = state.Arrow.SinkItem,
                    NewSinkItem = state.Arrow.SinkItem,
                    OldTargetItem = prevTarget,
                    NewTargetItem = state.Arrow.TargetItem
                };

                OnArrowChanged(this, args);
                OnArrowModified(this, args);
                Invalidate();
            }

            HasNonCompleteArrow = false;
            CurrentState = new StateNone(this);
        }

        private void StopDraggingArrowSegment()
        {
            // Dragging an arrow segment only realigns the diagram and returns to the None state.
            // It sets no dirty flag and raises no events itself.
            if (AutoAlign)
            {
                AlignEverything();
            }

            CurrentState = new StateNone(this);
        }
    }
}
