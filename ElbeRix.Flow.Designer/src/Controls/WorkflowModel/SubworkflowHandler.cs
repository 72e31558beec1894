/*
 * Copies and pastes the sub-workflow that belongs to a sub-task instruction of one user task.
 * GetSupplementItems serializes the linked sub-workflow item together with its text label.
 * SetSupplementingItems gives the pasted instruction a new VersionIdentifier and rekeys the
 * deserialized sub-workflow to it. It then adds that item to the canvas with an association arrow
 * to the user task and places it nearby. Instruction and item are linked only by that matching
 * Guid.
 */
using System;
using System.Drawing;
using System.Linq;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Canvas.Swimlanes;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.StepConfiguration.User;

namespace ElbeRix.Flow.Designer.Controls.WorkflowModel
{
    public class SubworkflowHandler
    {
        private readonly ObjectCanvas canvas;
        private readonly UserTaskItem userTaskItem;

        public SubworkflowHandler(ObjectCanvas canvas, UserTaskItem userTaskItem)
        {
            this.canvas = canvas;
            this.userTaskItem = userTaskItem;
        }

        /// <summary>
        /// Returns null unless the instruction is a sub-task with a matching SubworkflowItem on the
        /// canvas; otherwise it returns the serialized item and label.
        /// </summary>
        public object GetSupplementItems(InstructionBase selectedInstruction)
        {
            if (!(selectedInstruction is ISubTaskItem subTaskItem))
            {
                return null;
            }

            var subworkflow = canvas.Items.OfType<SubworkflowItem>().FirstOrDefault(s =>
                s.Configuration.SubworkflowIdentifier == subTaskItem.VersionIdentifier);
            if (subworkflow == null)
            {
                return null;
            }

            var textLabelItem = subworkflow.TextLabelItem;
            return ModelSerializer.SerializeItems(new CanvasItem[] { subworkflow, textLabelItem });
        }

        public void SetSupplementingItems(ISubTaskItem subTaskItem, object supplementingItem)
        {
            // This runs before the null check, so even an instruction pasted without supplementing
            // items gets a new identifier and stops pointing at the source's sub-workflow.
            subTaskItem.VersionIdentifier = Guid.NewGuid();
            if (supplementingItem == null)
            {
                return;
            }

            // Anything other than a string is passed on as null.
            var items = ModelSerializer.DeserializeItems(supplementingItem as string).ToArray();
            var subworkflowItem = items.OfType<SubworkflowItem>().FirstOrDefault();
            if (subworkflowItem == null)
            {
                return;
            }

            var textLabelItem = items.OfType<TextLabelItem>().FirstOrDefault();
            // The pasted item takes the instruction's new identifier, so it does not share one
            // with the copied item.
            subworkflowItem.Configuration.SubworkflowIdentifier = subTaskItem.VersionIdentifier;
            canvas.AddInContext(subworkflowItem);
            var arrow = new AssociationArrow();
            arrow.Points.Add(new Point(0, 0));
            arrow.Points.Add(new Point(0, 0));
            arrow.SinkItem = subworkflowItem;
            arrow.TargetItem = userTaskItem;
            canvas.Add(arrow, false);
            // The new item is already in canvas.Items here, so it counts in the occupancy check.
            subworkflowItem.Center = SuggestedLocationNearItem(userTaskItem, false, canvas.Items);
            canvas.CreateTextLabel(subworkflowItem, textLabelItem.Text);
        }

        /// <summary>
        /// Picks the first free point near item: below by 2.5 heights, or to the right by 2.5
        /// widths when startOnRightSide. If that point is taken, it searches nearby spots and falls
        /// back to the first choice when all of them are taken.
        /// </summary>
        public static PointF SuggestedLocationNearItem(ImageItem item, bool startOnRightSide, CanvasItemList items)
        {
            bool NotOccupied(Point p)
            {
                if (items.Any(x => x.HitTest(p)))
                {
                    return false;
                }

                // Points with a zero or negative coordinate count as occupied.
                return p.X > 0 && p.Y > 0;
            }

            var location = new Point((int)item.Center.X, (int)(item.Center.Y + item.Height * 2.5));
            if (startOnRightSide)
            {
                location = new Point((int)(item.Center.X + item.Width * 2.5), (int)item.Center.Y);
            }

            if (NotOccupied(location))
            {
                return location;
            }

            // Tries three rows (below, level, above) of three columns two widths apart; the middle
            // column uses 2.5 heights and the sides use 2. Example: with center (100,100) and size
            // 60x40, the first try is (-20,180), which is rejected because X is not positive, and
            // the next is (100,200).
            for (int i = 1; i >= -1; i--)
            {
                for (int k = -1; k <= 1; k++)
                {
                    Point upLocation = new Point((int)(item.Center.X + (item.Size.Width * 2 * k)), (int)(item.Center.Y + item.Height * (k == 0 ? 2.5 : 2) * i));
                    if (NotOccupied(upLocation))
                    {
                        return upLocation;
                    }
                }
            }

            return location;
        }
    }
}
