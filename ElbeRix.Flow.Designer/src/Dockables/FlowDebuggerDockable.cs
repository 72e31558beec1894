/*
 * Shows one debugger tab per debug execution listener, keyed by the listener's GUID in a
 * dictionary that tracks the tab pages. A listener's tab can be added or refreshed, hidden and
 * shown again while it stays registered, or removed. Removing the last registered tab closes the
 * window. While long work runs, a white "Please wait..." panel covers the tabs and the control box
 * is disabled. A user-initiated close raises DebuggerDockableClosing for subscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Elberix.Flow.Studio.Common;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Debugging;

namespace ElbeRix.Flow.Designer.Dockables;

public class FlowDebuggerDockable : FlowDockContent
{
  #region Data memebers

  private readonly ProgressService progressService;
  /// <summary>
  /// Maps each listener GUID to its tab page and listener. Hidden tabs stay here even though they
  /// are not in the tab control, so this count can exceed the number of visible pages.
  /// </summary>
  private readonly Dictionary<Guid, TabData> tabs = new Dictionary<Guid, TabData>();

  /// <summary>
  /// Raised with null event args when the form closes with reason UserClosing.
  /// </summary>
  internal EventHandler<StopDebugEventArgs> DebuggerDockableClosing;

  private IContainer components;
  private TabControl tabControl1;
  private FlowHelpProvider flowHelpProvider1;
  private Panel progressPanel;
  private Label label1;

  #endregion

  #region Construction and Destruction

  /// <summary>
  /// Standard constructor
  /// </summary>
  public FlowDebuggerDockable()
  {
    InitializeComponent();

    progressService = new ProgressService(this, 6);
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && components != null)
    {
      components.Dispose();
    }

    base.Dispose(disposing);
  }

  #endregion

  #region Methods

  /// <summary>
  /// Adds debug tab
  /// </summary>
  /// <param name="listener">Debug listener object</param>
  /// <param name="displayName">Tab display name</param>
  /// <param name="backColor">Tab color</param>
  public void AddTab(DebugExecutionListener listener, string displayName = null, Color? backColor = null)
  {
    // For a known GUID, the existing tab's content is swapped for the listener's current debugger
    // control. Calling tabs.Add again would throw on the repeated key.
    var existingTabData = GetTabDataOrNull(listener);
    if (existingTabData != null)
    {
      existingTabData.Tab.Controls.Clear();
      existingTabData.Tab.Controls.Add(listener.DebuggerControl);
      tabControl1.SelectedTab = existingTabData.Tab;
    }
    else
    {
      // The page is named by the GUID text. Without a display name, the caption falls back to the
      // debugger control's Name.
      var tabPage = new TabPage
      {
        Name = listener.ListenerGuid.ToString(),
        Text = displayName ?? listener.DebuggerControl.Name
      };

      if (backColor.HasValue)
      {
        tabPage.BackColor = backColor.Value;
      }

      tabPage.Controls.Add(listener.DebuggerControl);
      tabControl1.TabPages.Add(tabPage);
      tabControl1.SelectedTab = tabPage;
      tabs.Add(listener.ListenerGuid, new TabData(tabPage, listener));
    }
  }

  public void RemoveTab(DebugExecutionListener listener)
  {
    var tabData = GetTabDataOrNull(listener);
    if (tabData != null)
    {
      tabControl1.TabPages.Remove(tabData.Tab);
      tabs.Remove(listener.ListenerGuid);
    }

    // This runs even when the listener was unknown, so such a call still closes an empty window.
    // Hidden tabs count as registered and keep the window open.
    if (!tabs.Any())
    {
      Close();
    }
  }

  public void RemoveExecution(DebugExecutionListener listener)
  {
    var tab = GetTabDataOrNull(listener);
    if (tab == null)
    {
      return;
    }

    // Only the listener reference is dropped. The tab page and its dictionary entry remain under
    // the GUID.
    tab.Listener = null;
  }

  public void CloseTabs(IList<DebugExecutionListener> tracks)
  {
    foreach (var track in tracks)
    {
      RemoveTab(track);
    }

    // This also closes the window when registered tabs remain but all of them are hidden, leaving
    // no visible page.
    if (!tabs.Any() || tabControl1.TabPages.Count == 0)
    {
      Close();
    }
  }

  /// <summary>
  /// Hides debug tab with the listener.
  /// The listener is still registered.
  /// </summary>
  /// <param name="listener">Listener</param>
  public void HideTab(DebugExecutionListener listener)
  {
    var tabData = GetTabDataOrNull(listener);
    if (tabData == null)
    {
      return;
    }

    // The page is kept in tabs so ShowTab can re-add the same page later.
    tabControl1.TabPages.Remove(tabData.Tab);
    tabData.IsHidden = true;
  }

  /// <summary>
  /// Shows debug tab with the listener.
  /// </summary>
  /// <param name="listener">Listener</param>
  public void ShowTab(DebugExecutionListener listener)
  {
    var tabData = GetTabDataOrNull(listener);
    if (tabData == null)
    {
      return;
    }

    // TabPages.Add appends, so a re-shown tab goes to the end of the strip, not back to its former
    // position.
    tabControl1.TabPages.Add(tabData.Tab);
    tabControl1.SelectedTab = tabData.Tab;
    tabData.IsHidden = false;
  }

  public void StartProgress()
  {
    ControlBox = false;
    // The panel fills the form like the tab control, so bringing it to the front hides the tabs
    // until StopProgress hides it again.
    progressPanel.BringToFront();
    progressPanel.Visible = true;
    progressService.ShowProgress();
  }

  public void StopProgress()
  {
    progressService.HideProgress();
    ControlBox = true;
    progressPanel.Visible = false;
  }

  #endregion

  #region Event Handling Methods

  private void FlowDebuggerDockableFormClosing(object sender, FormClosingEventArgs e)
  {
    // Other close reasons return without raising the event.
    if (e.CloseReason != CloseReason.UserClosing)
    {
      return;
    }

    DebuggerDockableClosing?.Invoke(this, null);
  }

  #endregion

  #region (4) Private Helper Methods

  private TabData GetTabDataOrNull(DebugExecutionListener listener)
  {
    // The lookup is by GUID, so another listener instance with the same GUID finds the same tab.
    return tabs.ContainsKey(listener.ListenerGuid) ? tabs[listener.ListenerGuid] : null;
  }

  #endregion

  #region Component Designer generated code

  private void InitializeComponent()
  {
    tabControl1 = new TabControl();
    flowHelpProvider1 = new FlowHelpProvider();
    progressPanel = new Panel();
    label1 = new Label();
    progressPanel.SuspendLayout();
    SuspendLayout();
    //
    // tabControl1
    //
    tabControl1.Dock = DockStyle.Fill;
    tabControl1.Location = new Point(0, 0);
    tabControl1.Name = "tabControl1";
    tabControl1.SelectedIndex = 0;
    tabControl1.Size = new Size(284, 261);
    tabControl1.TabIndex = 0;
    //
    // progressPanel
    //
    progressPanel.BackColor = Color.White;
    progressPanel.Controls.Add(label1);
    progressPanel.Dock = DockStyle.Fill;
    progressPanel.Location = new Point(0, 0);
    progressPanel.Name = "progressPanel";
    progressPanel.Size = new Size(284, 261);
    progressPanel.TabIndex = 1;
    progressPanel.Visible = false;
    //
    // label1
    //
    label1.Anchor = AnchorStyles.None;
    label1.AutoSize = true;
    label1.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 238);
    label1.Location = new Point(104, 117);
    label1.Name = "label1";
    label1.Size = new Size(81, 17);
    label1.TabIndex = 0;
    label1.Text = "Please wait...";
    //
    // FlowDebuggerDockable
    //
    AutoScaleDimensions = new SizeF(6F, 13F);
    AutoScaleMode = AutoScaleMode.Font;
    ClientSize = new Size(284, 261);
    Controls.Add(tabControl1);
    Controls.Add(progressPanel);
    Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 238);
    flowHelpProvider1.SetHelpKeyword(this, "flow-studio/applications/test-bench");
    Name = "FlowDebuggerDockable";
    flowHelpProvider1.SetShowHelp(this, true);
    ShowIcon = false;
    Text = "Test Bench";
    FormClosing += FlowDebuggerDockableFormClosing;
    progressPanel.ResumeLayout(false);
    progressPanel.PerformLayout();
    ResumeLayout(false);
  }

  #endregion
}
