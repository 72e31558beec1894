/*
 * Shows a toolbox of flow steps that the user drags onto a flow, as serialized item data wrapped
 * in a PasteBucket. It has two views that sit in the same place: an accordion holding a DragFount
 * list, and a row of icon buttons that is used when the dockable is more than twice as wide as it
 * is tall. Size changes switch which view is visible. Setup must run first, because the dragFount
 * it creates is used by BuildMenu and ConvertDragItem. LoadComponents records the requested
 * package, waits for the asset task off the UI thread, then calls BuildMenu back on the UI thread,
 * which drops results for any package other than the last one requested.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Controls.DragFount;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Framework.Util;
using Elberix.Flow.Studio.Common;

namespace ElbeRix.Flow.Designer.Dockables
{
    /// <summary>
    /// Dockable that shows all of the flow components that could be used in flows, server side workflows and as microaction components.
    /// </summary>
    /// <remarks>
    /// <para>The dockable is a drag-fount control, that takes items and can send them through drag drop. One must use the "Setup"
    /// method to configure the control various modes and set some prerequisites.</para>
    /// </remarks>
    public class FlowElementsDockable : FlowDockContent
    {
        /// <summary>
        /// Created only in Setup and null until then, which is why DragFountEnabled checks for
        /// null.
        /// </summary>
        private DragFount dragFount;
        /// <summary>
        /// Created in the constructor only outside design mode; LoadComponents runs its asset
        /// loading through it.
        /// </summary>
        private ProgressService progressService;
        private IContainer components;
        private ElbeRix.Controls.AccordionView accordionView;
        private FlowLayoutPanel horizontalLayoutPanel;
        private ToolTip toolTip;
        private FlowHelpProvider flowHelpProvider1;
        private ElbeRix.Controls.SearchTextBox searchTextBox;

        /// <summary>
        /// Creates a new toolbox dockable
        /// </summary>
        public FlowElementsDockable()
        {
            InitializeComponent();

            // In the Windows Forms designer no handlers are wired and no progress service is
            // created.
            if (!DesignMode)
            {
                DockStateChanged += new EventHandler(FlowServerContentDockable_DockStateChanged);
                SizeChanged += OnSizeChanged;

                horizontalLayoutPanel.DragOver += FlowElementsDockableDragOver;
                progressService = new ProgressService(this, 6);

                // Re-applies the drag fount filter on every keystroke, so clearing the text gives
                // the drag fount an empty filter.
                searchTextBox.TextChanged += (a, b) =>
                {
                    dragFount.SetFilter(searchTextBox.Text);
                };
            }
        }

        /// <summary>
        /// A static list built once and shared by every instance. Each entry's Data is one freshly
        /// created item serialized through ModelSerializer. These entries head every menu and are
        /// the only items shown in the horizontal view.
        /// </summary>
        private static IEnumerable<ElementItemTemplate> _defaultItems = new List<ElementItemTemplate>()
        {
            new()
            {
                ImageName = "user",
                Text = "User Interaction",
                Data = ModelSerializer.SerializeItems([new UserTaskItem()])
            },
            new()
            {
                ImageName = "machine-step",
                Text = "External System",
                Data = ModelSerializer.SerializeItems([new MachineTaskItem()]),
            },
            new()
            {
                ImageName = "rest",
                Text = "HTTP request",
                Data = ModelSerializer.SerializeItems([new RestCallItem()])
            },
            new()
            {
                ImageName = "decision",
                Text = "Decision",
                Data = ModelSerializer.SerializeItems([new DecisionTaskItem()]),
            },
            new()
            {
                ImageName = "assertion",
                Text = "Assertion",
                Data = ModelSerializer.SerializeItems([new AssertTaskItem()]),
            },
            new()
            {
                ImageName = "assignment",
                Text = "Assignment",
                Data = ModelSerializer.SerializeItems([new AssignmentItem()]),
            },
            new()
            {
                ImageName = "table",
                Text = "Table",
                Data = ModelSerializer.SerializeItems([new TableItem()]),
            },
            new()
            {
                ImageName = "event",
                Text = "Event Listener",
                Data = ModelSerializer.SerializeItems([new EventItem()]),
            },
            new()
            {
                ImageName = "checkpoint",
                Text = "Checkpoint",
                Data = ModelSerializer.SerializeItems([new CheckpointItem()]),
            },
            new()
            {
                ImageName = "split",
                Text = "Split",
                Data = ModelSerializer.SerializeItems([new SplitTaskItem()]),
            },            
            new()
            {
                ImageName = "script",
                Text = "Script",
                Data = ModelSerializer.SerializeItems([new ScriptTaskItem()]),
            },
            new()
            {
                ImageName = "annotation",
                Text = "Annotation",
                Data = ModelSerializer.SerializeItems([new Canvas.Items.AnnotationItem()]),
            },
            new()
            {
                ImageName = "end",
                Text = "End",
                Data = ModelSerializer.SerializeItems([new TerminateTaskItem()]),
            },
                        new()
            {
                ImageName = "suitcase",
                Text = "Local Data Resource",
                Data = ModelSerializer.SerializeItems([new SuitcaseItem()]),
            }
        };

        /// <summary>
        /// Returns the shared static list itself, so callers see the same template objects that
        /// every instance uses.
        /// </summary>
        public static IEnumerable<ElementItemTemplate> DefaultItems
        {
            get
            {
                return _defaultItems;
            }
        }

        /// <summary>
        /// Occurs when the user clicks and "open for editing" on a component
        /// </summary>
        public event EventHandler<FlowAppReference> ComponentOpened;

        /// <summary>
        /// Gets a value indicating if the dockable is more than twice as wide as it is tall
        /// </summary>
        private bool HorizontalLayout => Width / 2 > Height;

        /// <summary>
        /// Integer division decides the view: Width 300 and Height 100 gives 150 &gt; 100, so the
        /// buttons show; Width 201 and Height 100 gives 100 &gt; 100, which is false, so the
        /// accordion shows.
        /// </summary>
        void OnSizeChanged(object sender, EventArgs eventArgs)
        {
            accordionView.Visible = !HorizontalLayout;
            horizontalLayoutPanel.Visible = HorizontalLayout;
        }

        /// <summary>
        /// The dockable appears in the taskbar only while it floats in its own window.
        /// </summary>
        private void FlowServerContentDockable_DockStateChanged(object sender, EventArgs e)
        {
            ShowInTaskbar = DockState == global::WeifenLuo.WinFormsUI.Docking.DockState.Float;
        }

        /// <summary>
        /// Sets the icon of the dockable.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!DesignMode)
            {
                // The icon is read from a resource embedded in the assembly that contains
                // MainForm.
                this.Icon = new Icon(typeof(Forms.MainForm).Assembly.GetManifestResourceStream("ElbeRix.Flow.Designer.Flow.ico"));
                this.ShowIcon = true;
            }
        }

        /// <summary>
        /// Loads the assets of the supplied app and rebuilds the menu with them
        /// once they are available.
        /// </summary>
        public async void LoadComponents(FlowAppReference app, Task<IReadOnlyCollection<Asset>> task)
        {
            // Recorded before waiting, so if a later call changes the package, BuildMenu throws
            // away the results of this earlier call.
            _lastPackageId = app.PackageId;

            // The method is async void, so callers cannot await it; errors are caught inside the
            // Task.Run body and do not reach the caller.
            await progressService.ExecuteWithProgress(Task.Run(async () =>
            {
                try
                {
                    var components = await task;
                    // BuildMenu changes controls, so it is marshalled back to the UI thread.
                    this.Invoke((Action)(() => BuildMenu(app, components)));
                }
                catch (Exception error)
                {
                    // Shown from the background thread; the menu is left as it was.
                    System.Windows.Forms.MessageBox.Show($"Error when loading components: {error.Message}");
                    return;
                }
            }));
        }

        /// <summary>
        /// Clears component dragfount
        /// </summary>
        public void ClearComponents()
        {
            // A null app skips BuildMenu's package check and leaves only the default items.
            BuildMenu(null, []);
        }

        /// <summary>
        /// Builds the dock's menu based on the supplied components
        /// </summary>
        private void BuildMenu(FlowAppReference app, IEnumerable<Asset> components)
        {
            // Results for a package other than the last one requested are stale and are ignored.
            if (app != null && !app.PackageId.Equals(_lastPackageId))
            {
                return;
            }

            if (app == null)
            {
                // Without an app, ConvertComponent could not read an OrgId, so any components are
                // discarded.
                components = [];
            }

            var groups = new List<DragFountItem>();

            // Groups assets by whether they have a package; false sorts before true, so
            // organization assets come first. A kind with no assets forms no group and gets no
            // header.
            var componentGroups = components
                .GroupBy(c => c.PackageId != null)
                .OrderBy(g => g.Key)
                .ToList();

            foreach (var defaultItem in DefaultItems)
            {
                groups.Add(ToDragFountItem(defaultItem));
            }

            foreach (var componentGroup in componentGroups)
            {
                // A disabled separator item acting as the group header; toolbox_ItemDrag sets no
                // data for it because it is not a ToolboxDragFountItem.
                groups.Add(new DragFountItem { Enabled = false, Text = componentGroup.Key ? "---Package Assets" : "---Organization Assets" });
                foreach (var component in componentGroup)
                {
                    groups.Add(ToDragFountItem(ConvertComponent(component, app)));
                }
            }

            // Replaces the whole list, including the items set earlier by Setup.
            dragFount.Items.Reset(groups);

            // Only the default steps are rebuilt as buttons; loaded assets appear only in the
            // accordion view.
            horizontalLayoutPanel.Controls.Clear();
            foreach (var defaultItem in DefaultItems)
            {
                horizontalLayoutPanel.Controls.Add(ConvertDragItem(defaultItem));
            }
        }

        private IMaybe<Guid> _lastPackageId;

        /// <summary>
        /// Gets or sets a value indicating if the drag-fount is enabled.
        /// </summary>
        public bool DragFountEnabled
        {
            // Reports false until Setup has created the drag fount.
            get => dragFount?.Enabled ?? false;
            set
            {
                if (dragFount == null)
                {
                    return;
                }

                dragFount.Enabled = value;
                // Repaints so the enabled or disabled look shows at once.
                dragFount.Invalidate();
            }
        }

        /// <summary>
        /// Converts an <see cref="ElementItemTemplate"/> to <see cref="DragFountItem"/>.
        /// </summary>
        DragFountItem ToDragFountItem(ElementItemTemplate item)
        {
            // With an override colour, the SVG icon is recoloured and the colour's string form is
            // passed alongside it; without one, the plain 24-pixel image is used.
            var result = new ToolboxDragFountItem()
            {
                Image = item.OverrideComponentColor == null ? ImageManager.GetImageBySize(item.ImageName, 24) : ImageManager.GetImageBySize(item.ImageName, 24, svg => IncludedWorkflowItem.ChangeComponentIconColor(svg, item.OverrideComponentColor.Value), item.OverrideComponentColor.Value.ToString()),
                Text = item.Text,
                XmlData = item.Data,
                Enabled = item.Enabled,
                Actions = item.Actions
            };

            return result;
        }

        /// <summary>
        /// Sets up the user interface
        /// </summary>
        public void Setup()
        {
            // GDI+ swaps in another family when Segoe UI is missing, which changes Name; in that
            // case the drag fount keeps its default font.
            var smallUIFont = new Font("Segoe UI", 9.0f);

            dragFount = new DragFount();
            dragFount.BackColor = Color.White;

            if (smallUIFont.Name == "Segoe UI")
            {
                dragFount.Font = smallUIFont;
            }

            var dragItems = new List<DragFountItem>();

            foreach (var defaultItem in DefaultItems)
            {
                dragItems.Add(new ToolboxDragFountItem
                {
                    Image = ImageManager.GetImageBySize(defaultItem.ImageName, 24),
                    Text = defaultItem.Text,
                    XmlData = defaultItem.Data
                });

                // Must come after the drag fount is created, because ConvertDragItem sizes each
                // button from dragFount.ItemHeight.
                horizontalLayoutPanel.Controls.Add(ConvertDragItem(defaultItem));
            }

            dragFount.Items.Reset(dragItems);
            dragFount.ItemDrag += toolbox_ItemDrag;
            // The drag fount sits in a single accordion section with an empty header.
            accordionView.Add(string.Empty, dragFount);
            // Applies the initial visibility of the two views without waiting for a resize.
            OnSizeChanged(this, EventArgs.Empty);
        }

        private ElementItemTemplate ConvertComponent(Asset asset, FlowAppReference containingApp)
        {
            // The reference uses the containing app's OrgId and marks the asset as a module or a
            // component. The "Open for Editing" action captures it and hands it to ComponentOpened
            // subscribers.
            var componentRef = new FlowAppReference(true, containingApp.OrgId, Actually.FromNullable(asset.PackageId), asset.Id, asset.HeadVersionId, asset.MainBranchId, asset.IsModule ? FlowAppReference.ItemType.Module : FlowAppReference.ItemType.Component);

            // A module becomes a ModuleItem; any other asset becomes an IncludedWorkflowItem that
            // carries its id, name and colour.
            var data = asset.IsModule ? 
                ModelSerializer.SerializeItems(new[] { new ModuleItem() { Configuration = new ModuleUsageConfiguration() { Name = asset.Name, Id = asset.Id } } }) :
                ModelSerializer.SerializeItems(new[] { new IncludedWorkflowItem()
                {
                    Configuration = new ComponentUsageConfiguration()
                    {
                        ComponentId = asset.Id,
                        ComponentName = asset.Name,
                        ComponentColor = asset.Color
                    }
                } });

            // Unlike the default templates, asset templates carry an override colour and an
            // action.
            return new ElementItemTemplate()
            {
                ImageName = asset.IsModule ? "module" : "component",
                Text = asset.Name,
                Enabled = true,
                OverrideComponentColor = asset.Color,
                Actions = new Dictionary<string, Action>() { { "Open for Editing", () => ComponentOpened?.Invoke(this, componentRef) } },
                Data = data
            };
        }

        /// <summary>
        /// Converts an <see cref="ElementItemTemplate"/> to button, that represents that item when in horizontal layout.
        /// </summary>
        Button ConvertDragItem(ElementItemTemplate item)
        {
            // A square button as tall as a drag fount row. Its Tag holds the PasteBucket that
            // starts a drag, and its border colour is fully transparent.
            var result = new ElementButton
            {
                Image = ImageManager.GetImageBySize(item.ImageName, 24),
                Width = this.dragFount.ItemHeight,
                Height = this.dragFount.ItemHeight,
                Tag = new PasteBucket() { XmlData = item.Data },
                BackColor = Color.White,
                Margin = new Padding(0),
                FlatStyle = FlatStyle.Flat,
                TabStop = false,
                FlatAppearance = { BorderSize = 0, MouseOverBackColor = Color.Silver, MouseDownBackColor = Color.LightGray, BorderColor = System.Drawing.Color.FromArgb(0, 255, 255, 255) },
            };

            toolTip.SetToolTip(result, item.Text);
            // Any mouse button pressed on the button starts a drag at once; a plain click does
            // nothing more.
            result.MouseDown += ConvertDragItemOnMouseDown;
            return result;
        }

        /// <summary>
        /// Starts a drag within a button.
        /// </summary>
        void ConvertDragItemOnMouseDown(object sender, MouseEventArgs e)
        {
            var e_sender = (Button)sender;

            // Offers only a copy, so the toolbox entry stays in place.
            e_sender.DoDragDrop(e_sender.Tag, DragDropEffects.Copy);
        }

        private void FlowElementsDockableDragOver(object sender, DragEventArgs e)
        {
            // The Copy effect is set only when the drag data object is itself a PasteBucket; in
            // every other case the effect stays unchanged.
            if (e.Data is PasteBucket bucket)
            {
                e.Effect = DragDropEffects.Copy;
            };
        }

        /// <summary>
        /// Used to drag from a drag font.
        /// </summary>
        void toolbox_ItemDrag(object sender, DragFountItemDragEventArgs e)
        {
            // Only toolbox items carry data; header separators leave e.Data unset.
            if (e.Item is ToolboxDragFountItem item)
            {
                var data = item.XmlData;
                e.Data = new PasteBucket() { XmlData = data };
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing is always cancelled, so this instance and its loaded menu stay alive.
            e.Cancel = true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A drag fount entry that also holds the serialized item data to drag.
        /// </summary>
        private class ToolboxDragFountItem : DragFountItem
        {
            public string XmlData { get; set; }
        }

        /// <summary>
        /// A button that never draws the dotted focus rectangle.
        /// </summary>
        private class ElementButton : Button
        {
            protected override bool ShowFocusCues => false;
        }

        /// <summary>
        /// The accordion and the horizontal panel share the same location and size below the search
        /// box; OnSizeChanged's visibility toggle decides which one the user sees.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            accordionView = new ElbeRix.Controls.AccordionView();
            this.horizontalLayoutPanel = new FlowLayoutPanel();
            this.toolTip = new ToolTip(components);
            this.flowHelpProvider1 = new FlowHelpProvider();
            this.searchTextBox = new ElbeRix.Controls.SearchTextBox();
            SuspendLayout();
            // 
            // accordionView
            // 

            accordionView.AutoScroll = true;
            accordionView.BackColor = Color.White;
            accordionView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            accordionView.HeaderBorderColor = Color.FromArgb(0x40, 0x40, 0x40);
            accordionView.HeaderBorderSides = ElbeRix.Controls.GradientFillPanel.BorderSidesEnum.None;
            accordionView.HeaderFont = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            accordionView.HeaderForeColor = Color.Black;
            accordionView.HeaderGradientAngle = 90F;
            accordionView.HeaderGradientEndColor = Color.Silver;
            accordionView.HeaderGradientStartColor = Color.LightGray;
            accordionView.HeaderPadding = new Padding(0);
            accordionView.Location = new Point(0, 27);
            accordionView.Margin = new Padding(2);
            accordionView.Name = "accordionView";

            accordionView.ShowSelection = false;
            accordionView.Size = new Size(134, 455);
            accordionView.TabIndex = 1;

            this.horizontalLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.horizontalLayoutPanel.BackColor = System.Drawing.Color.White;

            this.horizontalLayoutPanel.Location = new System.Drawing.Point(0, 27);
            this.horizontalLayoutPanel.Margin = new Padding(0);
            this.horizontalLayoutPanel.Name = "horizontalLayoutPanel";
            this.horizontalLayoutPanel.Size = new System.Drawing.Size(134, 455);
            this.horizontalLayoutPanel.TabIndex = 2;
            // 
            // searchTextBox
            // 
            this.searchTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right)));
            this.searchTextBox.BackColor = Color.White;
            this.searchTextBox.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.searchTextBox.Location = new Point(0, 0);
            this.searchTextBox.Name = "searchTextBox";
            this.searchTextBox.Size = new Size(134, 24);
            this.searchTextBox.TabIndex = 3;
            // 
            // FlowElementsDockable
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(134, 482);
            Controls.Add(this.searchTextBox);
            Controls.Add(this.horizontalLayoutPanel);
            Controls.Add(accordionView);

            Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.flowHelpProvider1.SetHelpKeyword(this, "flow-studio/applications/elements");
            Name = "FlowElementsDockable";
            this.flowHelpProvider1.SetShowHelp(this, true);
            ShowInTaskbar = false;
            Text = "Steps";
            ResumeLayout(false);
        }
    }

    /// <summary>
    /// The shared description of one toolbox entry, used both for the built-in steps and for
    /// converted assets.
    /// </summary>
    public class ElementItemTemplate
    {
        public string ImageName { get; set; }

        public string Text { get; set; }

        public string Data { get; set; }

        /// <summary>
        /// True by default; the built-in templates never change it.
        /// </summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Named menu actions; null for the built-in steps, and a single "Open for Editing" entry
        /// for assets.
        /// </summary>
        public IReadOnlyDictionary<string, Action> Actions { get; set; }

        /// <summary>
        /// When null, the icon is drawn in its own colours.
        /// </summary>
        public Color? OverrideComponentColor { get; set; }
    }
}
