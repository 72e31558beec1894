using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.Administration.Branding;
using ElbeRix.Flow.Designer.Presenter;

namespace ElbeRix.Flow.Designer.Controls.Branding
{
    /// <summary>
    /// The admin branding page: the logo settings on top and the theme list below them.
    /// </summary>
    public class BrandingControl : UserControl
    {
        private readonly BrandingLogo brandingLogo;
        private readonly BrandingThemes brandingThemes;

        /// <summary>
        /// Raised with the theme to edit: the selected one, or a new unsaved one after Add.
        /// </summary>
        public event Action<SharedTheme> OnThemeEdit;

        public BrandingControl()
        {
            brandingThemes = new BrandingThemes { Dock = DockStyle.Fill };
            brandingLogo = new BrandingLogo { Dock = DockStyle.Top };
            brandingThemes.OnThemeEdit += theme => OnThemeEdit?.Invoke(theme);

            // The fill control is added first so the docked logo keeps its place at the top.
            Controls.Add(brandingThemes);
            Controls.Add(brandingLogo);
        }

        /// <summary>
        /// Hands the presenter to the logo settings; call it before the control is shown.
        /// </summary>
        public void ProvidePresenter(BasicAdminPresenter presenter)
        {
            brandingLogo.ProvidePresenter(presenter);
        }

        public Task Reload()
        {
            return brandingThemes.ReloadThemes();
        }
    }
}
