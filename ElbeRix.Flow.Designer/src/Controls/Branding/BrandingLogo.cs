/*
 * Shows the current shared logo fetched through the presenter and lets the user upload a PNG, save
 * a bundled default image, or delete the logo. Each of these actions saves or deletes through the
 * presenter and then reloads the view. ProvidePresenter has to be called before the control loads;
 * otherwise ShowLogo returns early and the action buttons stay hidden. Fetch, save and delete
 * calls run through ProgressService.ExecuteWithProgress. ShowLogo refreshes the label, the
 * picture, and the remove button's visibility and Tag, and that Tag holds the logo identifier that
 * RemoveLogoClick reads back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.Administration.Branding;
using ElbeRix.Flow.Designer.Presenter;
using Elberix.Flow.Studio.Common;

namespace ElbeRix.Flow.Designer.Controls.Branding;

public partial class BrandingLogo : UserControl
{
    /// <summary>
    /// Both fields stay null until ProvidePresenter runs, and ShowLogo does nothing while either is
    /// null.
    /// </summary>
    private BasicAdminPresenter _basicAdminPresenter;
    private ProgressService _progressService;
    
    public BrandingLogo()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Creates a new progress service bound to this control, so a repeated call replaces the
    /// earlier one.
    /// </summary>
    public void ProvidePresenter(BasicAdminPresenter basicAdminPresenter)
    {
        _basicAdminPresenter = basicAdminPresenter ?? throw new ArgumentNullException(nameof(basicAdminPresenter));
        _progressService = new ProgressService(this);
    }

    private void ShowControls()
    {
        uploadLogoButton.Visible = true;
        defaultLogoButton.Visible = true;
        removeLogoButton.Visible = true;
        logoUrl.Visible = true;
        logoPictureBox.Visible = true;
        logoLabel.Visible = true;
    }

    /// <summary>
    /// Icons are loaded and the three action buttons are hidden before the fetch. base.OnLoad,
    /// which raises the Load event, runs only after ShowLogo has finished.
    /// </summary>
    protected override async void OnLoad(EventArgs e)
    {
        uploadLogoButton.Image = ImageManager.GetImage("Resources", "upload.png");
        defaultLogoButton.Image = ImageManager.GetImage("Resources", "defaultLogo.png");
        removeLogoButton.Image = ImageManager.GetImage("Resources", "trash.png");
        uploadLogoButton.Visible = false;
        defaultLogoButton.Visible = false;
        removeLogoButton.Visible = false;
        await ShowLogo();
        base.OnLoad(e);
    }

    private async Task ShowLogo()
    {
        try
        {
            if (_basicAdminPresenter == null || _progressService == null)
            {
                return;
            }

            // A null result returns before ShowControls, so the upload and default buttons stay
            // hidden.
            var sharedLogo = await _progressService.ExecuteWithProgress(_basicAdminPresenter.GetLogo()); 
            if (sharedLogo == null)
            {
                // Nothing to show
                return;
            }
            
            ShowControls();
            
            // An empty or null file name counts as no logo and also hides the remove button.
            logoUrl.Text = string.IsNullOrEmpty(sharedLogo.FileName)
                ? "No logo uploaded"
                : "Logo file name: " + sharedLogo.FileName;
            removeLogoButton.Visible = !string.IsNullOrEmpty(sharedLogo.FileName);
            // RemoveLogoClick casts this value back to a Guid when the user deletes.
            removeLogoButton.Tag = sharedLogo.Identifier;
            logoPictureBox.Image = await GetLogoImage();
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "Show logo error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
    }

    /// <summary>
    /// Starts from the bundled placeholder, which is replaced only if GetLogoContent invokes the
    /// callback with a stream. Centering needs both sides smaller than the box: a 100x50 image in
    /// the 240x120 box is centered, while a 300x50 image is zoomed because its width is not
    /// smaller.
    /// </summary>
    private async Task<Image> GetLogoImage()
    {
        var image = ImageManager.GetImage("Resources", "no_image.png");
        await _basicAdminPresenter.GetLogoContent(stream => { image = Image.FromStream(stream); });
        //if image smaller than the picture box, then center image
        if (image.Width < logoPictureBox.Width && image.Height < logoPictureBox.Height)
            logoPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
        else
            logoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
        return image;
    }

    private async Task UploadLogo(OpenFileDialog openFileDialog)
    {
        // Reads the whole chosen file into memory, and its bytes are saved together with the file
        // name without its path.
        using var memory = new MemoryStream();
        using var stream = openFileDialog.OpenFile();
        stream.CopyTo(memory);
        var logo = new SharedLogo
        {
            FileName = openFileDialog.SafeFileName,
            Data = memory.ToArray()
        };
        await _progressService.ExecuteWithProgress(_basicAdminPresenter?.SaveLogo(logo));
        await ShowLogo().ConfigureAwait(false);
    }

    /// <summary>
    /// The filter offers only .png files. Any exception from the dialog, the file read or the save
    /// is shown in a message box.
    /// </summary>
    private async void UploadLogoClick(object sender, EventArgs e)
    {
        try
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = @"Image files (*.png)|*.png" 
            };
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                await UploadLogo(openFileDialog);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "Upload error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
    }

    /// <summary>
    /// Converts the bundled image to PNG bytes under the fixed name default_logo.png. Only the save
    /// and the reload sit inside the try block.
    /// </summary>
    private async void DefaultLogoClick(object sender, EventArgs e)
    {
        using var memory = new MemoryStream();
        var image = ImageManager.GetImage("Resources", "action_bar_logo.png");
        using var stream = ImageToStream(image, ImageFormat.Png);
        stream.CopyTo(memory);
        var logo = new SharedLogo
        {
            FileName = "default_logo.png",
            Data = memory.ToArray()
        };
        try
        {
            await _progressService.ExecuteWithProgress(_basicAdminPresenter?.SaveLogo(logo));
            await ShowLogo().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "Default logo error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
    }

    private void RemoveLogoClick(object sender, EventArgs e)
    {
        var pictureBox = sender as PictureBox;
        if (pictureBox == null)
        {
            return;
        }

        // Reads the identifier that ShowLogo stored from the last loaded logo.
        var identifier = (Guid)pictureBox.Tag;
        DeleteLogo(identifier);
    }
    
    /// <summary>
    /// Nothing is deleted unless the user answers Yes. After deleting, ShowLogo reloads the label,
    /// the remove button and the picture.
    /// </summary>
    private async void DeleteLogo(Guid identifier)
    {
        var dialogResult = MessageBox.Show("Do you really want to delete logo?", "Delete Logo",
            MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        if (dialogResult != DialogResult.Yes)
        {
            return;
        }
        await _progressService.ExecuteWithProgress(_basicAdminPresenter?.DeleteLogo(identifier));
        await ShowLogo();
    }
    
    /// <summary>
    /// Rewinds to position 0 so the caller's CopyTo reads from the start; the caller owns the
    /// stream and disposes it.
    /// </summary>
    private static Stream ImageToStream(Image image, ImageFormat format)
    {
        var stream = new MemoryStream();
        image.Save(stream, format);
        stream.Position = 0;
        return stream;
    }

    /// <summary>
    /// Swaps in the hover icon and attaches the tooltip text, and the matching MouseLeave handler
    /// restores the normal icon. The upload and default buttons follow the same pattern.
    /// </summary>
    private void RemoveLogoMouseOver(object sender, EventArgs e)
    {
        removeLogoButton.Image = ImageManager.GetImage("Resources", "trash_hover.png");
        var toolTip = new ToolTip();
        toolTip.SetToolTip(removeLogoButton, "Remove logo");
    }

    private void RemoveLogoMouseLeave(object sender, EventArgs e)
    {
        removeLogoButton.Image = ImageManager.GetImage("Resources", "trash.png");
    }

    private void UploadLogoMouseOver(object sender, EventArgs e)
    {
        uploadLogoButton.Image = ImageManager.GetImage("Resources", "upload_hover.png");
        var toolTip = new ToolTip();
        toolTip.SetToolTip(uploadLogoButton, "Upload new logo");
    }

    private void UploadLogoMouseLeave(object sender, EventArgs e)
    {
        uploadLogoButton.Image = ImageManager.GetImage("Resources", "upload.png");
    }

    private void DefaultLogoMouseOver(object sender, EventArgs e)
    {
        defaultLogoButton.Image = ImageManager.GetImage("Resources", "defaultLogo_hover.png");
        var toolTip = new ToolTip();
        toolTip.SetToolTip(defaultLogoButton, "Set default logo");
    }

    private void DefaultLogoMouseLeave(object sender, EventArgs e)
    {
        defaultLogoButton.Image = ImageManager.GetImage("Resources", "defaultLogo.png");
    }
}
