/*
 * Checks the canvas undo history, which TestCanvas turns on with IsRevisionAware. A deletion is
 * recorded under the text given to DeleteSelectedItems. Undo restores the items with their
 * connections and selection, and redo deletes them again. Undo on an empty history does nothing,
 * and a deletion vetoed through BeforeItemDelete leaves no entry.
 */
using System.Drawing;
using System.Linq;
using ElbeRix.Flow.Designer.Canvas.Items;
using Xunit;

namespace ElbeRix.Flow.Designer.Canvas.Tests
{
    public class CanvasRevisionTests
    {
        [Fact]
        public void DeletedItemComesBackOnUndoAndGoesAgainOnRedo()
        {
            using (var canvas = new TestCanvas())
            {
                var a = TestCanvas.Box(50, 50);
                var b = TestCanvas.Box(250, 50);
                canvas.Add(new CanvasItem[] { a, b });
                var arrow = new TestArrow { SinkItem = a, TargetItem = b };
                canvas.Add(arrow);

                canvas.SelectItem(b, false);
                // Deleting b also takes the arrow that ends at b out of Items.
                canvas.DeleteSelectedItems("Delete step");
                Assert.DoesNotContain(b, canvas.Items);
                Assert.DoesNotContain(arrow, canvas.Items);
                Assert.True(canvas.CanUndo);
                Assert.Equal("Delete step", canvas.UndoText);

                // Undo restores both b and the arrow, reattaches the arrow's end to b and selects
                // b again.
                canvas.Undo();
                Assert.Contains(b, canvas.Items);
                Assert.Same(b, arrow.TargetItem);
                Assert.Equal(new[] { b }, a.NextItems<ConnectableItem>());
                Assert.Equal(new BoundedItem[] { b }, canvas.GetSelectedItems());

                Assert.True(canvas.CanRedo);
                canvas.Redo();
                Assert.DoesNotContain(b, canvas.Items);
                // After redo, a has no connections left, because the arrow went with b again.
                Assert.Empty(a.Connections);
            }
        }

        [Fact]
        public void UndoWithNothingLeftToUndoChangesNothing()
        {
            using (var canvas = new TestCanvas())
            {
                var a = TestCanvas.Box(50, 50);
                canvas.Add(a);
                // The dirty flag is reset after the add, so the final check shows that Undo did
                // not set it.
                canvas.IsDirty = false;
                var undone = false;
                canvas.ChangesUndone += (s, e) => undone = true;

                Assert.False(canvas.CanUndo);
                Assert.Equal(string.Empty, canvas.UndoText);
                canvas.Undo();

                Assert.False(undone);
                Assert.False(canvas.IsDirty);
                Assert.Contains(a, canvas.Items);
            }
        }

        [Fact]
        public void ItemKeptByBeforeItemDeleteStaysAndLeavesNothingToUndo()
        {
            using (var canvas = new TestCanvas())
            {
                var a = TestCanvas.Box(50, 50);
                canvas.Add(a);
                // Every delete request is cancelled, so the deletion changes nothing and records
                // no undo entry.
                canvas.BeforeItemDelete += (s, e) => e.Cancel = true;

                canvas.SelectItem(a, false);
                canvas.DeleteSelectedItems("Delete step");

                Assert.Contains(a, canvas.Items);
                Assert.False(canvas.CanUndo);
            }
        }
    }
}
