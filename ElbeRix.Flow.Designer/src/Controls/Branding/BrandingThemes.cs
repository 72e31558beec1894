/*
 * Lists the shared themes in a grid and lets the user add, delete and activate them; the selected
 * theme, or a new unsaved one from Add, is passed out through OnThemeEdit. ReloadThemes fetches
 * the themes through the presenter under the progress service, sorts them by name and passes them
 * to the grid. Delete and activate only call the presenter; the grid's rows change on Reload or
 * when the grid receives theme messages. The buttons are turned off by a reload and on again by a
 * user selection or by a Change message for the selected theme. When the pointer is over a
 * disabled button, a tooltip explains why it is disabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Communication.DC.Administration.Branding;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Framework.DependencyInjection;
using Elberix.Flow.Studio.Common;

namespace ElbeRix.Flow.Designer.Controls.Branding
{
    public partial class BrandingThemes : UserControl, IMessageListener<SharedTheme>
    {
        /// <summary>
        /// Raised before the buttons are updated, so a handler that throws leaves the buttons in
        /// their previous state and shows the selection error box.
        /// </summary>
        public event Action<SharedTheme> OnThemeEdit;

        private IMessageHandler<SharedTheme> _messageHandler;
        private ToolTip ButtonToolTip { get; } = new ToolTip();
        /// <summary>
        /// Holds the button whose tooltip was shown last, so MouseMove can hide that tooltip once
        /// the pointer leaves or the button is enabled.
        /// </summary>
        private Control CurrentToolTipButton { get; set; }
        private BrandingPresenter BrandingPresenter { get; }
        private ProgressService ProgressService { get; }
        private List<SharedTheme> Themes { get; set; }
        
        public BrandingThemes()
        {
            InitializeComponent();
            BrandingPresenter = new BrandingPresenter();
            ProgressService = new ProgressService(this, 6);
            themesGridView.UserSelectionChanged += DataGridView_UserSelectionChanged;
            // The lambdas await the Task-returning handlers, and those handlers catch their own
            // exceptions and show them in a message box.
            deleteButton.Click += async (s, a) => await deleteButton_Click();
            activateButton.Click += async (s, a) => await activateButton_Click();
            MouseMove += BrandingThemes_MouseMove;

            // Once subscribed, MessageReceived is called for every theme message, including Change
            // messages for themes that are not selected; those are filtered there.
            _messageHandler = NcDependencyResolver.Instance.Resolve<IMessageHandler<SharedTheme>>();
            _messageHandler.Subscribe(this);
        }
        private void BrandingThemes_MouseMove(object sender, MouseEventArgs e)
        {
            // Disabled buttons do not raise their own mouse events, so this control's MouseMove
            // finds the child under the pointer.
            var control = GetChildAtPoint(e.Location);
            if (control == deleteButton && deleteButton != null && !deleteButton.Enabled &&
                themesGridView.SelectedRowDataOrNull != null)
            {
                // Selection turns Delete off when the theme is active or default, so a theme that
                // is not default must be active here; a default theme gets the default message
                // even if it is also active.
                var message = themesGridView.SelectedRowDataOrNull.IsDefault
                    ? "Unable to delete default theme"
                    : "Unable to delete active theme";
                // The tooltip opens 2 pixels below the button's bottom edge and stays for 500 ms.
                ButtonToolTip.Show(message, deleteButton, 0, deleteButton.Height + 2, 500);
                CurrentToolTipButton = deleteButton;
            }
            else if (control == activateButton && activateButton != null && !activateButton.Enabled &&
                     themesGridView.SelectedRowDataOrNull != null)
            {
                ButtonToolTip.Show("Unable to activate active theme", activateButton, 0, activateButton.Height + 2, 500);
                CurrentToolTipButton = activateButton;
            }
            else if (CurrentToolTipButton != null)
                ButtonToolTip.Hide(CurrentToolTipButton);
        }

        public async System.Threading.Tasks.Task ReloadThemes()
        {
            if (ProgressService == null) return;
            Themes = await ProgressService.ExecuteWithProgress(BrandingPresenter.GetThemes());
            // If the presenter returns null, Themes stays null and the method returns without
            // touching the grid or the buttons.
            Themes = Themes?.OrderBy(t => t.Name).ToList();
            if (Themes == null) return;
            // Reload ends with no selected row, so both buttons stay off until the user picks one.
            this.DisableActivateAndDeleteButton();
            themesGridView.Reload(Themes);
        }

        private void DisableActivateAndDeleteButton()
        {
            activateButton.Enabled = deleteButton.Enabled = false;
        }

        /// <summary>
        /// As an async void override it has no caller to pass errors to, so load failures are shown
        /// in a message box here.
        /// </summary>
        protected override async void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                await ReloadThemes();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Load theme exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void DataGridView_UserSelectionChanged()
        {
            try
            {
                if (themesGridView.SelectedRowDataOrNull == null) return;
                OnThemeEdit?.Invoke(themesGridView.SelectedRowDataOrNull);
                // Example: an active, non-default theme turns both buttons off; an inactive
                // default theme turns Delete off and Activate on.
                deleteButton.Enabled = !themesGridView.SelectedRowDataOrNull.IsActive && !themesGridView.SelectedRowDataOrNull.IsDefault;
                activateButton.Enabled = !themesGridView.SelectedRowDataOrNull.IsActive;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Theme list selection changed exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void addBbutton_Click(object sender, EventArgs e)
        {
            try
            {
                // The new theme has Guid.Empty as its identifier and the default theme's colors,
                // and no row is added to the grid here.
                OnThemeEdit?.Invoke(new SharedTheme
                {
                    Name = "My theme",
                    Identifier = Guid.Empty,
                    ColorHexCodes = SharedTheme.DefaultTheme.ColorHexCodes,
                    ColorHexCodeBanner = SharedTheme.DefaultTheme.ColorHexCodeBanner,
                    ColorHexCodeHeader = SharedTheme.DefaultTheme.ColorHexCodeHeader,
                    ColorHexCodeButton = SharedTheme.DefaultTheme.ColorHexCodeButton,
                    IsDefault = false
                });
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Add theme exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private async System.Threading.Tasks.Task deleteButton_Click()
        {
            try
            {
                if(themesGridView.SelectedRowDataOrNull==null)
                    return;
                var dialogResult = MessageBox.Show($"Do you want to delete theme \"{themesGridView.SelectedRowDataOrNull.Name}\" ?", "Delete Theme", MessageBoxButtons.YesNo);
                if (dialogResult == DialogResult.Yes)
                {
                    // The grid is not changed here; the row goes away only when ThemesGridView
                    // receives a Delete message for this theme's identifier.
                    bool? deleteSucceeded = await ProgressService.ExecuteWithProgress(BrandingPresenter.DeleteTheme(themesGridView.SelectedRowDataOrNull));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Delete theme exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private async System.Threading.Tasks.Task activateButton_Click()
        {
            try
            {
                if (themesGridView.SelectedRowDataOrNull == null)
                    return;
                // The Is active column is not updated here; it changes when the grid receives a
                // Change message for the theme.
                bool? success = await ProgressService.ExecuteWithProgress(BrandingPresenter.ActivateTheme(themesGridView.SelectedRowDataOrNull));
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Activate theme exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// A Modified message for the selected row's theme sets the buttons from its new state, by
        /// the same rule as a selection; messages for other themes leave them as they are.
        /// </summary>
        public void MessageReceived(SharedTheme messageObject, MessageChangeType messageChangeType)
        {
            // A null selection makes the right side null, so the comparison is false and the
            // buttons stay as they are.
            if (messageChangeType == MessageChangeType.Change && messageObject.Identifier == themesGridView.SelectedRowDataOrNull?.Identifier)
            {
                deleteButton.Enabled = !messageObject.IsActive && !messageObject.IsDefault;
                activateButton.Enabled = !messageObject.IsActive;
            }
        }
    }

    /// <summary>
    /// Closes GenericGridView over SharedTheme into a non-generic class that ThemesGridView derives
    /// from.
    /// </summary>
    public class ThemesGridViewWorkAround : ElbeRix.Controls.GridControls.GenericGridView<SharedTheme>
    {}
}
