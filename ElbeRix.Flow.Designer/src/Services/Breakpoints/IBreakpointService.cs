/*
 * Manages breakpoints on canvas image items. It reports whether breakpoints are visible and
 * toggles or clears them on a canvas. It checks an item with or without a given editor, draws the
 * breakpoint marker, and lets callers subscribe to client breakpoint changes delivered as Guid
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;

namespace ElbeRix.Flow.Designer.Services.Breakpoints
{
    public interface IBreakpointService
    {
        bool AreBreakpointsVisible();

        void ToggleBreakpoint(ObjectCanvas objectCanvas);

        void DeleteAllBreakpoints(ObjectCanvas objectCanvas);

        bool ContainsBreakpoint(ImageItem item);

        bool ContainsBreakpoint(ImageItem item, WorkflowModelControl editor);

        void RenderBreakpoint(ImageItem item, Graphics graphics, CanvasItem.RenderState state);

        void SubscribeToClientBreakPointChanges(Action<List<Guid>> breakpoints);
    }
}
