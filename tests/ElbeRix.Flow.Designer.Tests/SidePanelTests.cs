using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Controls.DragFount;
using ElbeRix.Flow.Designer.Dockables;
using Xunit;

namespace ElbeRix.Flow.Designer.Tests
{
    /// <summary>
    /// The side panels beside an app's canvas, its link opened while the Welcome tab is open and its
    /// tab clicked: the Steps panel and View > Reset Panel Layout.
    /// </summary>
    public class SidePanelTests
    {
        [Fact]
        public void TheStepUnderThePointerInTheStepsPanelIsTheOneDragged()
        {
            // Rows are drawn one below the other; the pointer on the row drawn as End picks up End.
            Assert.Equal(new[] { "End" }, Run("steps"));
        }

        [Fact]
        public void ARightClickOnABuiltInStepInTheStepsPanelRaisesNoError()
        {
            // Built-in steps such as End have no right-click actions, so no menu is built for them.
            Assert.Equal(new[] { "End: right click handled" }, Run("menu"));
        }

        [Fact]
        public void ResetPanelLayoutPutsStepsAndNavigatorBackOnTheLeft()
        {
            Assert.Equal(new[] { "Steps: DockLeft", "Navigator: DockLeft" }, Run("reset"));
        }

        private static List<string> Run(string scenario) =>
            DesignerHarness.Run<SidePanelRunner>((runner, host) => runner.Run(host, scenario));
    }

    public class SidePanelRunner : DesignerRunner
    {
        public List<string> Run(string cloudHost, string scenario)
        {
            if (StartThenOpenLink(cloudHost))
            {
                try
                {
                    ClickTab(Ui(CanvasTab));
                    if (scenario == "steps")
                        shown.Add(Ui(HoverEndRow));
                    else if (scenario == "menu")
                        shown.Add(Ui(RightClickEndRow));
                    else
                    {
                        Ui(() => Field<ToolStripMenuItem>(mainForm, "resetPanelLayoutToolStripMenuItem").PerformClick());
                        WaitFor(() => false, 2);
                        shown.AddRange(Ui(() => DockPanelOf(mainForm).Contents.OfType<Form>()
                            .Where(c => c is FlowElementsDockable || c is FlowCanvasNavigatorDockable)
                            .Select(c => c.Text + ": " + ((FlowDockContent)c).DockState).ToList()));
                    }
                }
                catch (Exception e) { shown.Add("failed: " + e); }
            }
            return Close();
        }

        /// <summary>Moves the pointer over the middle of the Steps panel's row drawn as End; gives the item hovered.</summary>
        private string HoverEndRow()
        {
            var steps = DockPanelOf(mainForm).Contents.OfType<FlowElementsDockable>().Single();
            var fount = Field<DragFount>(steps, "dragFount");
            var row = fount.Items.ToList().FindIndex(item => item.Text == "End");
            var at = new Point(fount.Width / 2, row * fount.ItemHeight + fount.ItemHeight / 2);
            typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(fount, new object[] { new MouseEventArgs(MouseButtons.None, 0, at.X, at.Y, 0) });
            var hovered = (DragFountItem)typeof(DragFount).GetProperty("MouseOverItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fount);
            return hovered?.Text ?? "nothing";
        }

        /// <summary>Right-clicks the middle of the Steps panel's row drawn as End.</summary>
        private string RightClickEndRow()
        {
            var fount = Field<DragFount>(DockPanelOf(mainForm).Contents.OfType<FlowElementsDockable>().Single(), "dragFount");
            var at = new Point(fount.Width / 2, fount.Items.ToList().FindIndex(item => item.Text == "End") * fount.ItemHeight + fount.ItemHeight / 2);
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(fount, new object[] { new MouseEventArgs(MouseButtons.Right, 1, at.X, at.Y, 0) });
            return "End: right click handled";
        }
    }
}
