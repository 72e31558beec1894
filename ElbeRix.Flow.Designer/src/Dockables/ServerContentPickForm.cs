using System;
using System.Drawing;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Controls;

namespace ElbeRix.Flow.Designer.Forms
{
    /// <summary>
    /// A popup for picking an app: the server content on the left and, once an object is chosen,
    /// its versions on the right. Pick is raised with the chosen version, or with the chosen
    /// object itself when ExcludeVersion is set. It opens with its left edge at AnchorPoint.
    /// </summary>
    public class ServerContentPickForm : Form
    {
        private readonly ServerContentPickerControl contentPicker;
        private readonly VersionPickerControl versionPicker;
        private readonly SplitContainer split;
        private Guid lastActiveVersion;

        public event Action<Guid> Pick;

        public ServerContentPickForm()
            : this(ServerContentPickerControl.ItemFlags.UserWorkflows | ServerContentPickerControl.ItemFlags.Fragments | ServerContentPickerControl.ItemFlags.MachineWorkflows)
        {
        }

        public ServerContentPickForm(ServerContentPickerControl.ItemFlags itemFlags)
        {
            Text = "Pick";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            KeyPreview = true;
            ClientSize = new Size(560, 420);

            contentPicker = new ServerContentPickerControl
            {
                Dock = DockStyle.Fill,
                Items = itemFlags,
                OpenOnSingleClick = true,
                AllowDragAndDrop = false
            };
            versionPicker = new VersionPickerControl { Dock = DockStyle.Fill, OpenOnSingleClick = false };

            split = new SplitContainer { Dock = DockStyle.Fill, Panel2Collapsed = true };
            split.Panel1.Controls.Add(contentPicker);
            split.Panel2.Controls.Add(versionPicker);
            Controls.Add(split);

            contentPicker.OnOpenServerObject += e =>
            {
                if (ExcludeVersion)
                {
                    Pick?.Invoke(e.ObjectIdentifier);
                }
                else
                {
                    ShowVersionPicker(e.ObjectIdentifier, false);
                }
            };
            versionPicker.OnOpenObjectVersion += e => Pick?.Invoke(e.VersionIdentifier);
        }

        public Point AnchorPoint { get; set; }

        /// <summary>
        /// Objects are picked themselves, without choosing one of their versions.
        /// </summary>
        public bool ExcludeVersion { get; set; }

        public bool ExcludeSeeded
        {
            get => contentPicker.ExcludeSeeded;
            set => contentPicker.ExcludeSeeded = value;
        }

        /// <summary>
        /// The version picked before; it is marked when its object's versions are shown.
        /// </summary>
        public void SetLastActiveVersion(Guid versionIdentifier)
        {
            lastActiveVersion = versionIdentifier;
        }

        /// <summary>
        /// Shows the versions of the object beside the content; with acquired, versions taken over
        /// by others can be picked too.
        /// </summary>
        public async void ShowVersionPicker(Guid objectIdentifier, bool acquired)
        {
            versionPicker.CanOpenAcquired = acquired;
            split.Panel2Collapsed = false;
            await versionPicker.ReloadContent(objectIdentifier);
            if (lastActiveVersion != Guid.Empty)
            {
                versionPicker.MarkAsActive(lastActiveVersion);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Location = new Point(AnchorPoint.X, AnchorPoint.Y - Height / 2);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
                return;
            }

            base.OnKeyDown(e);
        }
    }
}
