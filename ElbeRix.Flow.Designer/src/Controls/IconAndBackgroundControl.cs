/*
 * Lets the user pick an icon and a background color from the active branding theme, keeping the
 * two in step. Bind creates the presenter, reloads its theme, fills the palette with the theme
 * colors and then sets the starting index. After that, BackgroundColorIndex is where the index
 * changes, whether a caller sets it or a palette click does. Each change rebinds the icon picker
 * with the new color and raises BackroundColorIndexChanged.
 */
using ElbeRix.Flow.Designer.IconPicker;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Framework.DotNet.Extensions;

using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls
{
    public partial class IconAndBackgroundControl : UserControl
    {
        private BrandingPresenter brandingPresenter;

        /// <summary>
        /// Starts at -1, so Bind with any other index runs the setter's work. Writing this field
        /// directly skips the rebind, palette update and event that the property performs.
        /// </summary>
        public int backgroundColorIndex = -1;
        public string IconStringName
        {
            get => iconPicker.ChosenIcons().ToString();
            set => iconPicker.Bind(IconChoice.FromString(value), ChosenColor);
        }

        /// <summary>
        /// Empty while brandingPresenter is null, otherwise the theme color looked up for
        /// backgroundColorIndex.
        /// </summary>
        private ElbeRix.Framework.Util.IMaybe<Color> ChosenColor => ElbeRix.Framework.Util.Actually.FromNullable(brandingPresenter?.ActiveTheme.ColorForIndexOrFirstOrEmpty(backgroundColorIndex));

        public event EventHandler IconChanged;
        public event Action BackroundColorIndexChanged;
        public override Color BackColor
        {
            get => base.BackColor;
            set
            {
                base.BackColor = value;
                colorPalette.BackColor = value;
            }
        }

        public int BackgroundColorIndex
        {
            get { return backgroundColorIndex; }
            set
            {
                // Re-setting the same index returns here, so no event is raised.
                if (backgroundColorIndex == value)
                    return;
                backgroundColorIndex = value;
                iconPicker.Bind(iconPicker.ChosenIcons(), ChosenColor);
                colorPalette.SetSelectedBoxColor(brandingPresenter.ActiveTheme.ColorForIndexOrFirstOrEmpty(value));
                BackroundColorIndexChanged?.Invoke();
            }
        }

        public IconAndBackgroundControl()
        {
            InitializeComponent();
            if (DesignMode)
                return;

            iconPicker.IconChanged += (sender, args) => IconChanged?.Invoke(sender, args);
            colorPalette.OnColorChanged += ColorPaletteOnOnColorChanged;
        }

        public async Task Bind(int colorIndex)
        {
            brandingPresenter = new BrandingPresenter();
            // The theme is reloaded before its colors are read. A failure is shown in a message
            // box, and Bind goes on with whatever theme the presenter holds.
            await ReloadActiveTheme();
            colorPalette.LoadControl(brandingPresenter.ActiveTheme.GetColors(), false);
            BackgroundColorIndex = colorIndex;
        }

        private void ColorPaletteOnOnColorChanged(object sender, EventArgs eventArgs) =>
            BackgroundColorIndex = brandingPresenter?.ActiveTheme.IndexForColorOrDefault(colorPalette.SelectedBoxColor, 0) ?? 0;

        private async Task ReloadActiveTheme()
        {
            try
            {
                await brandingPresenter.ReloadActiveTheme();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Reload active theme exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
