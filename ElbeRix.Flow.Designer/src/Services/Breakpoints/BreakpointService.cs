/*
 * Keeps test bench breakpoints for workflow canvas items in one process-wide instance, grouped by
 * workflow or subworkflow identifier and stored as JSON under the user's application data folder.
 * Each group records items both by Guid key and by string identity. Toggling edits whichever list
 * the canvas uses, then rebuilds the other list from the items on the canvas, so a later lookup
 * works in either form. Every change is written to disk at once, passed to a single subscriber as
 * the flat list of keys, and followed by a canvas repaint.
 */
using ElbeRix.Coding.FeatureFlags;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.Controls.WorkflowModel;
using ElbeRix.Framework.Json;
using ElbeRix.Framework.Serialization;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace ElbeRix.Flow.Designer.Services.Breakpoints
{
    public class BreakpointService: IBreakpointService
    {
        /// <summary>
        /// Lock object used only while the singleton is first created.
        /// </summary>
        private static readonly object syncRoot = new object();
        /// <summary>
        /// Marked volatile so the unlocked first read in Instance sees a fully constructed object.
        /// </summary>
        private static volatile BreakpointService instance;
        /// <summary>
        /// Holds one subscriber only; a new subscription replaces the old one.
        /// </summary>
        private Action<List<Guid>> _onNewBreakpoints;

        private string LocalSaveFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElbeRix\\6.0.0\\");
        private string BreakpointsFilePath => Path.Combine(LocalSaveFolder, "TestBenchBreakpoints.json");

        /// <summary>
        /// Replaced wholesale on load; other methods still guard against a null list inside it.
        /// </summary>
        private TestBenchBreakpoints Breakpoints { get; set; } = new TestBenchBreakpoints();

        /// <summary>
        /// Private so that Instance is the only way to get the service; the saved file is read
        /// once, here.
        /// </summary>
        private BreakpointService()
        {
            LoadTestBenchBreakpoints();
        }
        
        /// <summary>
        /// Double-checked locking: the fast path skips the lock once created, and the second null
        /// check inside the lock stops two threads from each building an instance.
        /// </summary>
        public static BreakpointService Instance
        {
            get
            {
                if (instance != null)
                    return instance;

                lock (syncRoot)
                {
                    if (instance == null)
                        instance = new BreakpointService();
                }

                return instance;
            }
        }

        /// <summary>
        /// Visibility depends only on the local feature flag, not on whether any breakpoints exist.
        /// </summary>
        public bool AreBreakpointsVisible()
        {
            return FeatureSet.Local.HasFeature(FlowFeature.BreakpointService);
        }

        /// <summary>
        /// Flips the breakpoint on each selected image item of the canvas's workflow, then syncs,
        /// saves, notifies and repaints.
        /// </summary>
        public void ToggleBreakpoint(ObjectCanvas objectCanvas)
        {
            var editor = objectCanvas.Owner as WorkflowModelControl;
            var soieId = GetFlowServerObjectIdentifier(editor);

            // A canvas whose owner is not a workflow editor resolves to Guid.Empty, and nothing is
            // changed.
            if (soieId == Guid.Empty)
                return;

            var breakPointInfo = GetOrCreateBreakpointInfo(soieId);
            // Decided once for the whole canvas: if any item uses keys, every selected item is
            // toggled by key.
            var areKeysSerialized = AreKeysSerialized(objectCanvas);

            var selectedImageItems = objectCanvas.GetSelectedItemsAndArrows().OfType<ImageItem>().ToList();
            foreach (var selectedItem in selectedImageItems)
            {
                // Included workflow items never get breakpoints and are passed over.
                if (selectedItem is IncludedWorkflowItem)
                    continue; 

                // Toggle rule: a present entry is removed, a missing one is added, so selecting an
                // item twice and toggling clears it.
                if (areKeysSerialized)
                {
                    if (breakPointInfo.ImageItemsKeys.Contains(selectedItem.Key))
                    {
                        breakPointInfo.ImageItemsKeys.Remove(selectedItem.Key);
                    }
                    else
                    {
                        breakPointInfo.ImageItemsKeys.Add(selectedItem.Key);
                    }
                }
                else
                {
                    if (breakPointInfo.ImageItemsIdentities.Contains(selectedItem.Identity))
                    {
                        breakPointInfo.ImageItemsIdentities.Remove(selectedItem.Identity);
                    }
                    else
                    {
                        breakPointInfo.ImageItemsIdentities.Add(selectedItem.Identity);
                    }
                }
            }

            // Must run before saving so the file holds both lists in step with each other.
            SupportSwitchModeBetweenOldAndNewVersions(areKeysSerialized, breakPointInfo, objectCanvas);
            SaveTestBenchBreakpoints();
            // Subscribers get keys from every workflow, not only this one.
            _onNewBreakpoints?.Invoke(GetClientBreakpoints());
            // Forces a repaint so the circles appear or vanish at once.
            objectCanvas.Invalidate();
        }


        /// <summary>
        /// Removes the whole breakpoint group of this canvas's workflow, saves, notifies and
        /// repaints.
        /// </summary>
        public void DeleteAllBreakpoints(ObjectCanvas objectCanvas)
        {
            var editor = objectCanvas.Owner as WorkflowModelControl;
            var soieId = GetFlowServerObjectIdentifier(editor);

            if (soieId == Guid.Empty)
                return;

            // Creating a missing group here is harmless because it is removed on the next line.
            var breakPointInfo = GetOrCreateBreakpointInfo(soieId);

            this.Breakpoints.BreakpointInfos.Remove(breakPointInfo);

            SaveTestBenchBreakpoints();
            _onNewBreakpoints?.Invoke(GetClientBreakpoints());
            objectCanvas.Invalidate();
        }

        /// <summary>
        /// Finds the editor through the item's canvas; an item with no canvas gives a null editor
        /// and therefore false.
        /// </summary>
        public bool ContainsBreakpoint(ImageItem item)
        {
            var editor = item.Canvas?.Owner as WorkflowModelControl;
            return ContainsBreakpoint(item, editor);
        }

        /// <summary>
        /// Unlike ToggleBreakpoint, the list used is chosen per item from its own IsKeySerialized
        /// flag.
        /// </summary>
        public bool ContainsBreakpoint(ImageItem item, WorkflowModelControl editor)
        {
            var soieId = GetFlowServerObjectIdentifier(editor);

            if (soieId == Guid.Empty)
                return false;

            // Read-only lookup, so no group is created here and a missing group returns false.
            var breakPointInfo = this.Breakpoints.BreakpointInfos?.FirstOrDefault(b => b.FlowServerObjectIdentifier == soieId);

            if (breakPointInfo == null)
                return false;

            if (item.IsKeySerialized)
            {
                return breakPointInfo.ImageItemsKeys?.Contains(item.Key) == true;
            }
            else
            {
                return breakPointInfo.ImageItemsIdentities?.Contains(item.Identity) == true;
            }
        }

        /// <summary>
        /// Draws a filled circle at the item's top-left corner, sized from the item's height.
        /// Example: a default item 40 high gives 40 / 3.5 = 11.43, cast to 11 pixels, drawn 3
        /// pixels up and left of the item; a decision item 40 high gives 40 / 5 = 8 pixels with no
        /// offset.
        /// </summary>
        public void RenderBreakpoint(ImageItem item, Graphics graphics, CanvasItem.RenderState state)
        {
            // Saved so the caller's smoothing mode is put back once the circle is drawn.
            var smoothingMode = graphics.SmoothingMode;

            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            var sizeFactor = 3.5;
            var additionalPadding = 3;
            var color = Color.Firebrick;
            // Faint (alpha 50) in the default render state and fully opaque in any other state.
            var alphaChannel = state == CanvasItem.RenderState.Default ? 50 : 255;

            // Items without an image keep the default size factor of 3.5 and padding of 3.
            if (item.Image != null)
            {
                switch (item.Image.Name)
                {
                    case "decision":
                        sizeFactor = 5;
                        additionalPadding = 0;
                        break;
                    case "split":
                        sizeFactor = 5;
                        additionalPadding = 0;
                        break;
                    case "join":
                        sizeFactor = 5;
                        additionalPadding = 0;
                        break;
                    default:
                        sizeFactor = 3.5;
                        additionalPadding = 3;
                        break;
                }
            }

            using (var brush = new SolidBrush(Color.FromArgb(alphaChannel, color)))
            {
                var xPos = (int)(item.Location.X - additionalPadding);
                var yPos = (int)(item.Location.Y - additionalPadding);
                var breakPointSize = (int)(item.Size.Height / sizeFactor);
                var circle = new Rectangle(xPos, yPos, breakPointSize, breakPointSize);
                graphics.FillEllipse(brush, circle);
            }
            graphics.SmoothingMode = smoothingMode;
        }

        /// <summary>
        /// A subworkflow editor uses its own subworkflow identifier, so its breakpoints stay apart
        /// from those of the parent workflow.
        /// </summary>
        private Guid GetFlowServerObjectIdentifier(WorkflowModelControl editor)
        {
            var sub = editor as SubWorkflowModelControl;

            if (sub != null)
                return sub.SubworkflowIdentifier;

            // A null editor yields Guid.Empty, which every caller treats as "no workflow".
            return editor?.WorkflowEditorTag.Identifier ?? Guid.Empty;

        }

        /// <summary>
        /// Returns the group for the identifier, first replacing a null root or list left by
        /// deserialization, and adds an empty group with both lists ready when none exists.
        /// </summary>
        private BreakpointInfo GetOrCreateBreakpointInfo(Guid flowServerObjectIdentifier)
        {
            this.Breakpoints = this.Breakpoints ?? new TestBenchBreakpoints();
            this.Breakpoints.BreakpointInfos = this.Breakpoints.BreakpointInfos ?? new List<BreakpointInfo>();

            var breakPointInfo = this.Breakpoints.BreakpointInfos.FirstOrDefault(b => b.FlowServerObjectIdentifier == flowServerObjectIdentifier);

            if (breakPointInfo != null)
            {
                return breakPointInfo;
            }
            else
            {
                breakPointInfo = new BreakpointInfo();

                breakPointInfo.FlowServerObjectIdentifier = flowServerObjectIdentifier;
                breakPointInfo.ImageItemsIdentities = new List<string>();
                breakPointInfo.ImageItemsKeys = new List<Guid>();

                this.Breakpoints.BreakpointInfos.Add(breakPointInfo);
            }

            return breakPointInfo;
        }

        /// <summary>
        /// Rebuilds the list not in use from the one in use, matching items present on the canvas.
        /// Example: keys {A} with item A of identity "x" on the canvas gives identities ["x"]; an
        /// identity whose item is not on the canvas is dropped.
        /// </summary>
        private void SupportSwitchModeBetweenOldAndNewVersions(bool areKeysSerialized, BreakpointInfo breakPointInfo, ObjectCanvas objectCanvas)
        {
            if (areKeysSerialized)
            {
                breakPointInfo.ImageItemsIdentities.Clear();

                foreach (var item in objectCanvas.OfType<ImageItem>())
                {
                    if (breakPointInfo.ImageItemsKeys.Contains(item.Key))
                    {
                        breakPointInfo.ImageItemsIdentities.Add(item.Identity);
                    }
                    
                }
            }
            else
            {
                breakPointInfo.ImageItemsKeys.Clear();

                foreach (var item in objectCanvas.OfType<ImageItem>())
                {
                    if (breakPointInfo.ImageItemsIdentities.Contains(item.Identity))
                    {
                        breakPointInfo.ImageItemsKeys.Add(item.Key);
                    }
                }
            }
        }

        /// <summary>
        /// True as soon as any image item on the canvas uses key serialization.
        /// </summary>
        private static bool AreKeysSerialized(ObjectCanvas objectCanvas)
        {
            return objectCanvas.Items.OfType<ImageItem>().FirstOrDefault(i => i.IsKeySerialized) != null;
        }

        /// <summary>
        /// Writes the whole breakpoint set, creating the folder when needed.
        /// </summary>
        private void SaveTestBenchBreakpoints()
        {
            if (!Directory.Exists(LocalSaveFolder))
            {
                Directory.CreateDirectory(LocalSaveFolder);
            }

            // Deleting first means the new JSON never ends with leftover bytes from a longer
            // earlier file.
            if (File.Exists(BreakpointsFilePath))
            {
                File.Delete(BreakpointsFilePath);
            }

            using (FileStream fs = File.Open(BreakpointsFilePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write, FileShare.None))
            {
                var jsonDotNetSerializer = new JsonDotNetSerializer();
                jsonDotNetSerializer.Serialize(this.Breakpoints, fs);
                fs.Close();
            }
        }

        /// <summary>
        /// Starts from an empty set so a missing file, or a file that deserializes to null, still
        /// leaves a usable object.
        /// </summary>
        private void LoadTestBenchBreakpoints()
        {
            this.Breakpoints = new TestBenchBreakpoints();

            if (!File.Exists(BreakpointsFilePath))
                return;

            using (FileStream fs = File.Open(BreakpointsFilePath, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, FileShare.None))
            {
                var jsonDotNetSerializer = new JsonDotNetSerializer();
                this.Breakpoints = jsonDotNetSerializer.Deserialize<TestBenchBreakpoints>(fs) ?? new TestBenchBreakpoints();
                fs.Close();
            }
        }

        /// <summary>
        /// Flattens keys across all workflows; identities are not included, so items stored only by
        /// identity are absent from this list.
        /// </summary>
        public List<Guid> GetClientBreakpoints()
        {
            return this.Breakpoints.BreakpointInfos.SelectMany(x => x.ImageItemsKeys).ToList();
        }

        public void SubscribeToClientBreakPointChanges(Action<List<Guid>> onNewBreakPoints)
        {
            _onNewBreakpoints = onNewBreakPoints;   
        }
    }
}
