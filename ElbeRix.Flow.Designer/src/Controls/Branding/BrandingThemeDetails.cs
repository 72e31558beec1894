/*
 * Provides an editing panel for a branding theme: its name, its banner, header and button colors,
 * and a list of workflow colors. Reload keeps the passed theme as the start object and builds an
 * editable copy, then fills the property grid with one row per value. Each editor writes into the
 * copy and calls CheckDetailsChanged, which compares the copy with the start to enable Save and
 * Revert. Save hands the copy and the new flag to BrandingPresenter, then makes the copy the new
 * start. The control also listens for theme messages: it syncs the active flag of the shown theme,
 * and clears the grid when a theme is created or the shown theme is deleted.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Controls.ColorPallete;
using ElbeRix.Controls.Designable;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Controls.PropertyGrid.Model;
using ElbeRix.Flow.Communication.DC.Administration.Branding;
using ElbeRix.Flow.Designer.Controls.Admin.Details;
using ElbeRix.Flow.Designer.MessagePassing;

using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Framework.DependencyInjection;

namespace ElbeRix.Flow.Designer.Controls.Branding
{
    // This class was generated to work-around a bug in the Visual Studio designer where the
    // ElbeRix.Flow.Designer.Controls.Admin.Details.AdminDetailsBase class can not be found.

    public class BrandingThemeDetailsWorkaround : AdminDetailsBase
    {
        public BrandingThemeDetailsWorkaround()
        {
            // Intentionally left blank.
        }
    }

    /// <summary>
    /// The grid, the change check and Save all read the start and current themes that Reload sets;
    /// the control stays subscribed to theme messages from construction until its window handle is
    /// destroyed.
    /// </summary>
    public class BrandingThemeDetails : BrandingThemeDetailsWorkaround, IMessageListener<SharedTheme>
    {
        #region Fields

        /// <summary>
        /// Resolved in the constructor and kept, so the same instance can later remove this
        /// control's subscription.
        /// </summary>
        private IMessageHandler<SharedTheme> MessageHandler;

        private IContainer components;
        private AmazingPropertyGrid amazingPropertyGrid;
        private DesignableButton buttonSave;
        private DesignableButton buttonRevert;

        #endregion

        #region Constructors/Destructors

        public BrandingThemeDetails()
        {
            InitializeComponent();

            BrandingPresenter = new BrandingPresenter();

            IsChanged = false;

            buttonSave.Design = CommonDesigns.ButtonDesign;
            buttonRevert.Design = CommonDesigns.ButtonDesign;

            // Nothing can be saved or reverted until a theme is loaded and is either new or
            // differs from its start.
            buttonSave.Enabled = buttonRevert.Enabled = false;

            // Save is wired here through an async lambda so the presenter call can be awaited;
            // Revert is wired in InitializeComponent.
            buttonSave.Click += async (o, a) => await buttonSave_Click();

            MessageHandler = NcDependencyResolver.Instance.Resolve<IMessageHandler<SharedTheme>>();
            MessageHandler.Subscribe(this);

            // Unsubscribing when the handle goes away stops messages from reaching a control that
            // no longer has a window.
            HandleDestroyed += (a, b) => { Unsubscribe(); };
        }

        protected void Unsubscribe()
        {
            MessageHandler.Unsubscribe(this);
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

        #region Public methods

        /// <summary>
        /// Null only empties the grid and keeps the stored themes. Otherwise the order matters: the
        /// identifier must be set before UpdateThemes copies it. Right after the copy, the change
        /// check finds no difference, so for a theme with an empty identifier IsChanged is false
        /// but IsNew is true, and both buttons are enabled. Any exception is shown in a message
        /// box.
        /// </summary>
        public void Reload(SharedTheme sharedTheme)
        {
            try
            {
                if (sharedTheme == null)
                {
                    amazingPropertyGrid.PropertyGridAdapter = null;
                    return;
                }

                // A theme with an empty identifier is treated as unsaved; it is given a fresh
                // identifier here, so Save must pass IsNew rather than re-test the identifier.
                // Reverting reloads the same start object, so an unsaved theme stays new.
                IsNew = (sharedTheme.Identifier == Guid.Empty) || (IsNew && sharedTheme == StartSharedTheme);

                if (IsNew)
                    sharedTheme.Identifier = Guid.NewGuid();

                UpdateThemes(sharedTheme);
                CheckDetailsChanged();
                ReloadDetailsGrid();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"Reload theme details exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        #endregion

        #region Event handlers

        private void buttonRevert_Click(object sender, EventArgs e)
        {
            Revert(false);
        }

        private async Task buttonSave_Click()
        {
            await Save();
        }

        #endregion

        #region Private methods

        private void ReloadDetailsGrid()
        {
            // The old rows are detached before the new collection is built.
            amazingPropertyGrid.PropertyGridAdapter = null;

            var nameEditor = new TextBoxContainer
            {
                Text = CurrentSharedTheme.Name
            };

            // The default theme's name cannot be edited, and its color editors receive the same
            // IsDefault flag.
            nameEditor.TextBox.Enabled = !CurrentSharedTheme.IsDefault;
            // Each keystroke writes the name into the copy and rechecks it, so typing the start
            // name back in disables Save again unless the theme is new.
            nameEditor.TextBox.TextChanged += (a, b) => 
            {
                CurrentSharedTheme.Name = nameEditor.TextBox.Text;
                CheckDetailsChanged();
            };

            // Rows come in a fixed order: Name, Banner, Header, Button, then the workflow colors.
            // The fixed color editors get index 0, which their handlers ignore because they write
            // to named properties.
            var cs = new AdapterCollection()
            {
                new IAmazingPropertyGridAdapter[]{new PropertyGridModel(
                    new IPropertyGridItem[]
                    {
                        new PropertyGridModelItem
                        {
                            Name = "Name",
                            Control = nameEditor
                        }
                    }) }
                ,
                new IAmazingPropertyGridAdapter[]{new PropertyGridModel(
                    new IPropertyGridItem[]
                    {
                        new PropertyGridModelItem
                        {
                            Name = "Banner",
                            Control = ColorBanner(CurrentSharedTheme.ColorHexCodeBanner, 0)
                        }
                    })},
                    new IAmazingPropertyGridAdapter[]{new PropertyGridModel(
                    new IPropertyGridItem[]
                    {
                        new PropertyGridModelItem
                        {
                            Name = "Header",
                            Control = ColorHeader(CurrentSharedTheme.ColorHexCodeHeader, 0)
                        }
                    })},
                    new IAmazingPropertyGridAdapter[]{new PropertyGridModel(
                    new IPropertyGridItem[]
                    {
                        new PropertyGridModelItem
                        {
                            Name = "Button",
                            Control = ColorButton(CurrentSharedTheme.ColorHexCodeButton, 0)
                        }
                    })}

            };

            var index = 0;
            foreach (var hexCode in CurrentSharedTheme.ColorHexCodes)
            {
                cs.Add(new IAmazingPropertyGridAdapter[]
                {
                    new PropertyGridModel(new IPropertyGridItem[]
                    {
                        new PropertyGridModelItem
                        {
                            // Name is evaluated before Control, so the first color is labeled
                            // Workflow Color 1 and calls ColorItems(hexCode, 0), after which index
                            // is 1.
                            Name = $@"Workflow Color {index + 1}",
                            Control = ColorItems(hexCode, index++)
                        }
                    })
                });
            }

            amazingPropertyGrid.PropertyGridAdapter = cs;

            amazingPropertyGrid.Focus();
        }

        /// <summary>
        /// Called from message handling. It empties the grid and disables the buttons, but keeps
        /// the stored themes.
        /// </summary>
        private void ClearDetailsGrid()
        {
            amazingPropertyGrid.PropertyGridAdapter = null;
            buttonSave.Enabled = buttonRevert.Enabled = false;
            amazingPropertyGrid.Focus();
        }

        /// <summary>
        /// The four color factories share one pattern. Each shows the value, or a fallback when the
        /// value is null, passes the default flag, and on each change writes the hex code into one
        /// property of the copy and rechecks it. The fallback is only displayed; the copy's
        /// property stays null until a color is picked.
        /// </summary>
        private Control ColorButton(string color, int index)
        {
            var s = new ColorDetail(index);
            s.Bind(color ?? "#00AAE5", CurrentSharedTheme.IsDefault);
            s.ColorHexCodesChanged += hexCode =>
            {
                CurrentSharedTheme.ColorHexCodeButton = hexCode.ToString();
                CheckDetailsChanged();
            };
            return s;
        }
        private Control ColorItems(string color, int index)
        {
            var s = new ColorDetail(index);
            s.Bind(color ?? "#00AAE5", CurrentSharedTheme.IsDefault);
            s.ColorHexCodesChanged += hexCode =>
            {
                // The handler captures the index parameter, not the loop counter, so each editor
                // writes to its own slot in the copied list.
                CurrentSharedTheme.ColorHexCodes[index] = hexCode.ToString();
                CheckDetailsChanged();
            };
            return s;
        }
        private Control ColorHeader(string color, int index)
        {
            var s = new ColorDetail(index);
            s.Bind(color ?? "#666666", CurrentSharedTheme.IsDefault);
            s.ColorHexCodesChanged += hexCode =>
            {
                CurrentSharedTheme.ColorHexCodeHeader = hexCode.ToString();
                CheckDetailsChanged();
            };
            return s;
        }
        private Control ColorBanner(string color, int index)
        {
            var s = new ColorDetail(index);
            s.Bind(color ?? "#FFFFFF", CurrentSharedTheme.IsDefault);
            s.ColorHexCodesChanged += hexCode =>
            {
                CurrentSharedTheme.ColorHexCodeBanner = hexCode.ToString();
                CheckDetailsChanged();
            };
            return s;
        }
        private void CheckDetailsChanged()
        {
            IsChanged = IsThemeChanged();
            // Save and Revert are enabled together, and a new theme can always be saved or
            // reverted even without edits.
            buttonRevert.Enabled = buttonSave.Enabled = (IsChanged || IsNew);
        }

        /// <summary>
        /// The name is compared first. The workflow colors are then compared slot by slot with the
        /// indexed Where, which expects the copy's list to be as long as the start's, as
        /// UpdateThemes makes it. The identifier, IsDefault and IsActive are not compared.
        /// </summary>
        private bool IsThemeChanged()
        {
            var hasNameChanged = (StartSharedTheme.Name != CurrentSharedTheme.Name);
            if (hasNameChanged)
                return true;
            return StartSharedTheme.ColorHexCodes.Where((t, colorIndex) => t != CurrentSharedTheme.ColorHexCodes[colorIndex]).Any()
                || StartSharedTheme.ColorHexCodeBanner != CurrentSharedTheme.ColorHexCodeBanner
                || StartSharedTheme.ColorHexCodeHeader != CurrentSharedTheme.ColorHexCodeHeader
                || StartSharedTheme.ColorHexCodeButton != CurrentSharedTheme.ColorHexCodeButton;
        }
        /// <summary>
        /// The start keeps the caller's object itself, which Reload compares by reference. The copy
        /// gets its own list of workflow colors, so edits to it leave the start's list untouched.
        /// </summary>
        private void UpdateThemes(SharedTheme sharedTheme)
        {
            StartSharedTheme = sharedTheme;
            CurrentSharedTheme = new SharedTheme
            {
                Name = sharedTheme.Name,
                Identifier = sharedTheme.Identifier,
                ColorHexCodes = sharedTheme.ColorHexCodes.Select(c => c).ToList(),
                ColorHexCodeBanner = sharedTheme.ColorHexCodeBanner,
                ColorHexCodeHeader = sharedTheme.ColorHexCodeHeader,
                ColorHexCodeButton = sharedTheme.ColorHexCodeButton,
                IsDefault = sharedTheme.IsDefault,
                IsActive = sharedTheme.IsActive
            };
        }

        #endregion

        #region AdminDetailsBase members

        /// <summary>
        /// Only a null or empty name returns false without saving. An exception from the presenter
        /// is shown in a message box instead.
        /// </summary>
        protected override async Task<bool> Save()
        {
            try
            {
                if (string.IsNullOrEmpty(CurrentSharedTheme.Name))
                {
                    MessageBox.Show(@"Theme name can not be empty", @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                await BrandingPresenter.SaveTheme(CurrentSharedTheme, IsNew);

                // After the presenter call returns, the flags are cleared and both buttons stay
                // disabled until the next edit.
                IsNew = false;
                IsChanged = false;
                // The saved values become the start that later edits are compared with and that
                // Revert restores.
                UpdateThemes(CurrentSharedTheme);

                buttonRevert.Enabled = buttonSave.Enabled = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"Save theme exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return true;
        }

        protected override void Revert(bool silent)
        {
            // Reloading the start theme rebuilds the copy and the grid; a reverted new theme
            // stays new although its identifier is no longer empty, so Save still creates it.
            Reload(StartSharedTheme);
        }

        public void MessageReceived(SharedTheme messageObject, MessageChangeType messageChangeType)
        {
            switch (messageChangeType)
            {
                case MessageChangeType.Change:

                    // Only a change to the theme shown here matters, and only its active flag is
                    // taken. Setting it on both the start and the copy keeps them in step, so the
                    // next save sends the current value.
                    if (CurrentSharedTheme == null || messageObject.Identifier != CurrentSharedTheme.Identifier) return;

                    CurrentSharedTheme.IsActive = StartSharedTheme.IsActive = messageObject.IsActive;

                    break;

                case MessageChangeType.Create:
                    // Any creation clears the grid, whichever theme is shown.
                    ClearDetailsGrid();
                    break;

                case MessageChangeType.Delete:
                    {
                        // Deleting a theme other than the shown one is ignored.
                        if (CurrentSharedTheme == null || messageObject.Identifier != CurrentSharedTheme.Identifier) break;

                        ClearDetailsGrid();
                    }
                    break;
            }
        }

        #endregion

        #region Properties

        private BrandingPresenter BrandingPresenter { get; }

        /// <summary>
        /// Holds the object last passed to Reload, or the copy last saved. Edits are compared
        /// against it, and Revert reloads it.
        /// </summary>
        private SharedTheme StartSharedTheme { get; set; }

        /// <summary>
        /// The editable copy that every editor writes to and that Save sends.
        /// </summary>
        private SharedTheme CurrentSharedTheme { get; set; }

        /// <summary>
        /// Passed to the presenter on save, and keeps Save enabled when there are no edits.
        /// </summary>
        private bool IsNew { get; set; }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Places Revert at the top left and Save anchored top right, with the grid below. The grid
        /// is anchored on all sides so it stretches with the control. Only the Revert click is
        /// wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonSave = new DesignableButton();
            this.buttonRevert = new DesignableButton();
            this.amazingPropertyGrid = new AmazingPropertyGrid();
            this.SuspendLayout();
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.buttonSave.FlatAppearance.BorderSize = 0;
            this.buttonSave.FlatStyle = FlatStyle.Flat;
            this.buttonSave.Font = new Font("Segoe UI", 8.75F);
            this.buttonSave.Location = new Point(342, 6);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new Size(75, 34);
            this.buttonSave.TabIndex = 1;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            // 
            // buttonRevert
            // 
            this.buttonRevert.FlatStyle = FlatStyle.Flat;
            this.buttonRevert.Font = new Font("Segoe UI", 8.75F);
            this.buttonRevert.Location = new Point(12, 6);
            this.buttonRevert.Name = "buttonRevert";
            this.buttonRevert.Size = new Size(75, 34);
            this.buttonRevert.TabIndex = 0;
            this.buttonRevert.Text = "Revert";
            this.buttonRevert.UseVisualStyleBackColor = true;
            this.buttonRevert.Click += new EventHandler(this.buttonRevert_Click);
            // 
            // amazingPropertyGrid
            // 
            this.amazingPropertyGrid.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.amazingPropertyGrid.AutoScroll = true;
            this.amazingPropertyGrid.BorderStyle = BorderStyle.FixedSingle;
            this.amazingPropertyGrid.CategoryComparer = null;
            this.amazingPropertyGrid.FlowDirection = FlowDirection.TopDown;
            this.amazingPropertyGrid.Location = new Point(9, 43);
            this.amazingPropertyGrid.Margin = new Padding(0);
            this.amazingPropertyGrid.MinLabelWidth = 80;
            this.amazingPropertyGrid.Name = "amazingPropertyGrid";
            this.amazingPropertyGrid.PropertyGridAdapter = null;
            this.amazingPropertyGrid.Size = new Size(411, 376);
            this.amazingPropertyGrid.TabIndex = 0;
            this.amazingPropertyGrid.WrapContents = false;
            // 
            // BrandingThemeDetails
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonRevert);
            this.Controls.Add(this.amazingPropertyGrid);
            this.Name = "BrandingThemeDetails";
            this.Size = new Size(429, 422);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
