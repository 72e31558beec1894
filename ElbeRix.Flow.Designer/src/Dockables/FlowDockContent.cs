using System;
using WeifenLuo.WinFormsUI.Docking;

namespace ElbeRix.Flow.Designer.Dockables;

public class FlowDockContent : DockContent
{
  protected FlowDockContent()
  {
    DockStateChanged += FlowServerContentDockable_DockStateChanged;
  }

  // Prevent user from docking to canvas by disabling double click.
  // Nasty fix, but added with an effort to not have to develop our own docking library.
  private void FlowServerContentDockable_DockStateChanged(object sender, EventArgs e)
  {
    // FloatPane is null while docked. The check runs on every state change because each float may
    // use a new FloatWindow.
    if (FloatPane?.FloatWindow != null)
    {
      FloatPane.FloatWindow.DoubleClickTitleBarToDock = false;
    }
  }

  protected override void Dispose(bool disposing)
  {
    base.Dispose(disposing);

    if (disposing)
    {
      // The handler is detached after base disposal, and only on explicit dispose.
      DockStateChanged -= FlowServerContentDockable_DockStateChanged;
    }
  }
}
