/*
 * Shows one icon as a clickable tile and reports clicks through callbacks handed in by Bind.
 * Pressing the picture marks the tile selected and calls the select action, and a double-click
 * calls the second action. Hovering tints the picture only while the tile is unselected.
 * SetSelected lets the owner set or clear the mark without any callback. The image is not rendered
 * in Bind but on a later paint, in the background, sized from the picture box width.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.IconPicker;

/// <summary>
/// One icon tile. The selection color always takes precedence over the hover color.
/// </summary>
public class IconControl : UserControl
{
    private static Color HoverColor = Color.FromArgb(233, 235, 240);
    private static Color SelectedColor = Color.FromArgb(196, 209, 242);

    public IconControl()
    {
        InitializeComponent();
        pictureBox.MouseEnter += PictureBox_MouseEnter;
        pictureBox.MouseLeave += PictureBox_MouseLeave;
        // Selection reacts to the press itself rather than to a finished click, so a double-click
        // first selects the tile and then calls the double-click action.
        pictureBox.MouseDown += PictureBox_MouseDown;
        pictureBox.MouseDoubleClick += PictureBox_MouseDoubleClick;
    }

    public IconCodeName IconCodeName { get; private set; }

    private void PictureBox_MouseDoubleClick(object? sender, MouseEventArgs e)
    {
        _doubleClickAction();
    }

    /// <summary>
    /// Once set here, selection is cleared only through SetSelected(false).
    /// </summary>
    private void PictureBox_MouseDown(object? sender, MouseEventArgs e)
    {
        _selected = true;
        _selectAction();
        pictureBox.BackColor = SelectedColor;
    }

    private void PictureBox_MouseLeave(object? sender, EventArgs e)
    {
        // Leaving falls back to white, which is also the control's own background, unless the tile
        // is selected.
        pictureBox.BackColor = _selected ? SelectedColor : Color.White;
    }

    private void PictureBox_MouseEnter(object? sender, EventArgs e)
    {
        pictureBox.BackColor = _selected ? SelectedColor : HoverColor;
    }

    /// <summary>
    /// Returns early when the state is unchanged, which avoids touching the color.
    /// </summary>
    public void SetSelected(bool selected)
    {
        if (_selected == selected) return;
        _selected = selected;
        pictureBox.BackColor = _selected ? SelectedColor : Color.White;
    }

    /// <summary>
    /// The image is rendered lazily on the first paint after Bind, at imageScale times the box
    /// width; a scale of 0.75 on the 56-pixel box gives 42.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
        if (pictureBox.Image == null && _icon != null)
        {
            // The cast truncates toward zero. IconPickerForm binds with a scale of 1.0, so its
            // icons are rendered at the full 56 pixels.
            int size = (int) (_imageScale * pictureBox.Width);
            // Rendering runs on the thread pool. The continuation is scheduled on the UI
            // synchronization context captured here, so the image is assigned on the UI thread.
            Task.Run(() => _icon.Data.Get(size)).ContinueWith(t => pictureBox.Image = t.Result, TaskScheduler.FromCurrentSynchronizationContext());
        }
        base.OnPaint(e);
    }

    /// <summary>
    /// SetSelected only changes color and never invokes the select action, so binding a selected
    /// icon does not raise a selection.
    /// </summary>
    public void Bind(Icon<ImageProvider> icon, float imageScale, bool selected, Action selectAction, Action doubleClickAction)
    {
        _icon = icon;
        _imageScale = imageScale;
        ngOnlyChip.Visible = icon.NgOnly;
        // The actions are assigned after this call, which works only because SetSelected never
        // calls them.
        SetSelected(selected);
        IconCodeName = icon.CodeName;
        _selectAction = selectAction;
        _doubleClickAction = doubleClickAction;
        nameLabel.Text = icon.DisplayName;
    }

    private bool _selected;
    private Icon<ImageProvider> _icon;
    /// <summary>
    /// No-op defaults keep clicks that arrive before Bind from throwing.
    /// </summary>
    private Action _selectAction = () => { };
    private Action _doubleClickAction = () => { };
    private float _imageScale = 1.0f;

    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    private PictureBox pictureBox;
    private Label nameLabel;
    private NgOnlyChipControl ngOnlyChip;

    private void InitializeComponent()
    {
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.ngOnlyChip = new ElbeRix.Flow.Designer.IconPicker.NgOnlyChipControl();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox
            // 
            this.pictureBox.Location = new System.Drawing.Point(13, 15);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(56, 56);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox.TabIndex = 0;
            this.pictureBox.TabStop = false;
            // 
            // nameLabel
            // 
            this.nameLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.nameLabel.Location = new System.Drawing.Point(0, 75);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(82, 28);
            this.nameLabel.TabIndex = 1;
            this.nameLabel.Text = "icon name";
            this.nameLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // ngOnlyChip
            // 
            this.ngOnlyChip.Location = new System.Drawing.Point(58, -2);
            this.ngOnlyChip.Name = "ngOnlyChip";
            this.ngOnlyChip.Size = new System.Drawing.Size(24, 16);
            this.ngOnlyChip.TabIndex = 2;
            this.ngOnlyChip.Text = "ngOnlyChip";
            // 
            // IconControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.ngOnlyChip);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.pictureBox);
            this.Name = "IconControl";
            this.Size = new System.Drawing.Size(82, 105);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);

    }

    #endregion
}
