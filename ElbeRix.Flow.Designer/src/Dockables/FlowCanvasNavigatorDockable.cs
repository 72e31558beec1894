/*
 * Hosts a canvas navigator control that fills a dockable window the user cannot close, and points
 * the navigator at a given object canvas or clears it when the canvas is null.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Controls;

namespace ElbeRix.Flow.Designer.Dockables;

public class FlowCanvasNavigatorDockable : FlowDockContent
{
  #region Data memebers

  private readonly CanvasNavigator canvasNavigator;

  private IContainer components;
  private FlowHelpProvider flowHelpProvider1;

  #endregion

  #region Construction and Destruction

  /// <summary>
  /// Standard constructor
  /// </summary>
  public FlowCanvasNavigatorDockable()
  {
    // InitializeComponent runs first, so the Text it sets is replaced by "Navigator" just below.
    InitializeComponent();

    CloseButtonVisible = false;
    Text = "Navigator";

    canvasNavigator = new CanvasNavigator
    {
      Dock = DockStyle.Fill,
      AutoSize = true
    };

    Controls.Add(canvasNavigator);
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
  /// A null canvas means detach: it goes to Clear rather than being passed on to the navigator.
  /// </summary>
  public void SetCanvas(ObjectCanvas canvas)
  {
    if (canvas != null)
    {
      canvasNavigator.SetCanvas(canvas);
    }
    else
    {
      Clear();
    }
  }

  public void Clear()
  {
    canvasNavigator.Clear();
  }

  #endregion

  #region (4) Overriden Methods

  /// <summary>
  /// Cancelling every close request keeps the window open, and the close button is hidden in the
  /// constructor.
  /// </summary>
  protected override void OnClosing(CancelEventArgs e)
  {
    e.Cancel = true;
  }
  #endregion

  #region Component Designer generated code

  private void InitializeComponent()
  {
    flowHelpProvider1 = new FlowHelpProvider();
    SuspendLayout();
    //
    // FlowCanvasNavigatorDockable
    //
    AutoScaleDimensions = new SizeF(9F, 20F);
    AutoScaleMode = AutoScaleMode.Font;
    ClientSize = new Size(278, 244);
    Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Regular, GraphicsUnit.Point, 238);
    flowHelpProvider1.SetHelpKeyword(this, "flow-studio/applications/navigation");
    Name = "FlowCanvasNavigatorDockable";
    flowHelpProvider1.SetShowHelp(this, true);
    Text = "FlowCanvasNavigatorDockable";
    ResumeLayout(false);
  }

  #endregion
}
