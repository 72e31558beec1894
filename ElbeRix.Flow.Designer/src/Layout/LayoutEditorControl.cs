using ElbeRix.Controls;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.Layout.Renderers;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Layout
{
    class FrameMap<T> where T: class
    {
        readonly List<ItemFrame<T>> _items;
        public void Add(T item, Rectangle frame)
        {
            _items.Add(new ItemFrame<T> { Item = item, Frame = frame });
        }

        public T ItemAtPoint(Point p)
        {
            var item = _items.FirstOrDefault(i => i.Frame.Contains(p));
            return item == null ? null : item.Item;
        }

        class ItemFrame<TItem>
        {
            public TItem Item;
            public Rectangle Frame;
        }

        public FrameMap()
        {
            _items = new List<ItemFrame<T>>();
        }
    }

    public class LayoutEditorControl : Control, ElbeRix.Controls.IDragRecognizerDelegate
    {
        LayoutRowContainer _rows = new LayoutRowContainer();
        LayoutSize _layoutSize;
        VisualLayout _visualLayout;
        bool _isEditable = true;
        ILayoutEditorControlDragSource _dragSource;
        ILayoutEditorProblemSource _problemSource;
        string _languageCode;
        TranslationContainer _translationContainer;
        InstructionBase _selectedInstruction;
        DragRecognizer _dragRecognizer;
        InstructionBase _movingInstruction;
        InstructionBase _creatingInstruction;
        CellInsertionPoint _currentInsertion;

        public LayoutEditorControl()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.Selectable, true);
            base.AllowDrop = true;
            LayoutSize = LayoutSize.OneColumn;
        }

        internal void Bind(IEnumerable<IEnumerable<InstructionBase>> instructionRows, ILayoutEditorControlDragSource dragSource, string languageCode, ILayoutEditorProblemSource problemSource, TranslationContainer translationContainer)
        {
            _rows = new LayoutRowContainer();
            _dragSource = dragSource;
            _languageCode = languageCode;
            _problemSource = problemSource;
            _translationContainer = translationContainer;
            foreach (var instructions in instructionRows)
                _rows.Append(instructions);
            InvalidateVisualLayout();
        }

        public event EventHandler LayoutChanged;
        public event EventHandler<MouseEventArgs> RightClicked;

        public bool IsEditable
        {
            get => _isEditable;
            set
            {
                _isEditable = value;
                this.AllowDrop = value;
            }
        }

        public event EventHandler SelectionChanged;

        public static int DropZoneSize => 16;
        public static int DropZoneRadius => DropZoneSize / 2;

        public IEnumerable<string> RendererWatchProperties
        {
            get
            {
                return _visualLayout.RendererWatchProperties;
            }
        }

        [Browsable(false)]
        public LayoutSize LayoutSize
        {
            get { return _layoutSize; }
            set { _layoutSize = value; InvalidateVisualLayout(); }
        }

        public int ColumnCount => (int)LayoutSize;

        public IEnumerable<LayoutRow> Rows => _rows.Rows;

        protected override void OnSizeChanged(EventArgs e)
        {
            InvalidateVisualLayout();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (DesignMode)
                return;
            e.Graphics.Clear(VisualLayoutPaint.FloorColor);
            if (_visualLayout == null || _rows.Count == 0)
            {
                e.Graphics.DrawImageCentered(LayoutEditorResources.draghere, ClientRectangle);
                return;
            }

            var workArea = GetWorkAreaRectangle();
            VisualLayoutPaint.DrawLayoutBoxBackground(
                e.Graphics,
                workArea);
            
            _visualLayout.Render(e.Graphics, workArea, SelectedInstruction, _currentInsertion, _problemSource);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            var workArea = GetWorkAreaRectangle();
            if (!workArea.Contains(e.Location))
            {
                SelectedInstruction = null;
            }
            else
            {
                SelectedInstruction = _visualLayout.CellAtPoint( e.Location.ToLocal( workArea) )?.Instruction;
                if (e.Button == MouseButtons.Left)
                {
                    _dragRecognizer = new DragRecognizer(e.Location, this);
                }
            }
            if (e.Button == MouseButtons.Right)
            {
                RightClicked?.Invoke(this, e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            _dragRecognizer?.MouseMove(e.Location);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _dragRecognizer = null;
        }

        void IDragRecognizerDelegate.DragStarted()
        {
            if (_selectedInstruction == null)
                return;
            _movingInstruction = _selectedInstruction;
            _dragRecognizer = null;
            DoDragDrop("hello", DragDropEffects.Move);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            InstructionBase instruction = null;
            if ((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
            {
                instruction = _creatingInstruction;
                e.Effect = DragDropEffects.Copy;
            }
            else if ((e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move)
            {
                instruction = _movingInstruction;
                e.Effect = DragDropEffects.Move;
            }
            if (instruction == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            var workArea = GetWorkAreaRectangle();
            Point pt = PointToClient(new Point(e.X, e.Y));
            var newInsertion = _visualLayout?.InsertionPointAt(pt.ToLocal(workArea), _movingInstruction, instruction.WantedColumnSpan);
            if (newInsertion != _currentInsertion)
            {
                if (newInsertion != null)
                    Console.WriteLine(newInsertion);
                _currentInsertion = newInsertion;
                Invalidate();
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            if ((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy && e.Data.GetDataPresent(typeof(string)))
            {
                _creatingInstruction = _dragSource.InstructionForDragData((string)e.Data.GetData(typeof(string)));
                e.Effect = DragDropEffects.Copy;
            }
            else if ((e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move )
            {
                e.Effect = DragDropEffects.Move;
            }
            Invalidate();
        }

        protected override void OnDragLeave(EventArgs e)
        {
            _currentInsertion = null;
            Invalidate();
        }
        protected override void OnDragDrop(DragEventArgs e)
        {
            if (e.Effect == DragDropEffects.Move && _movingInstruction != null && _currentInsertion != null)
            {
                var clonedInstruction = DeepClone.Clone<InstructionBase>(_movingInstruction);

                _rows.Insert(clonedInstruction, _currentInsertion);
                _rows.RemoveInstruction(_movingInstruction);
                SelectedInstruction = clonedInstruction;
                _currentInsertion = null;
                _movingInstruction = null;
                InvalidateVisualLayout();
            }
            else if (_creatingInstruction != null)
            {
                if (_creatingInstruction == null || _currentInsertion == null)
                    return;
                var input = _creatingInstruction as InputInstructionBase;
                if (input != null)
                {
                    input.Target = _dragSource.GetUniqueName(input.TargetType);
                }
                _rows.Insert(_creatingInstruction, _currentInsertion);
                InvalidateVisualLayout();
                _currentInsertion = null;
                SelectedInstruction = _creatingInstruction;
                _creatingInstruction = null;
            }
        }

        internal InstructionBase SelectedInstruction
        {
            get
            {
                return _selectedInstruction;
            }

            set
            {
                if (!ReferenceEquals(_selectedInstruction, value))
                {
                    _selectedInstruction = value;
                    Invalidate();
                    SelectionChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private Rectangle GetWorkAreaRectangle()
        {
            return _visualLayout.Size.ToRectangle().CenteredIn(ClientRectangle);
        }

        private int WorkAreaWidth
        {
            get
            {
                switch (LayoutSize)
                {
                    case LayoutSize.OneColumn:
                        return 260;
                    case LayoutSize.TwoColumns:
                        return 360;
                    case LayoutSize.FourColumns:
                        return 460;
                    default: throw new InvalidOperationException();
                }
            }
        }


        public void InsertInstruction(InstructionBase instruction, Point insertionPoint)
        {
            var area = GetWorkAreaRectangle();
            var pt = PointToClient(insertionPoint);
            var newInsertion = _visualLayout?.InsertionPointAt(pt.ToLocal(area), instruction, instruction.WantedColumnSpan);

            if (newInsertion != null)
                _rows.Insert(instruction, newInsertion);
            else
                _rows.Append(instruction.Yield());
            SelectedInstruction = instruction;

            InvalidateVisualLayout();
        }

        public void DeleteSelectedInstruction()
        {
            if (_selectedInstruction == null)
                return;
            _rows.RemoveInstruction(_selectedInstruction);
            this.SelectedInstruction = null;
            InvalidateVisualLayout();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (IsEditable && e.KeyCode == Keys.Delete && _selectedInstruction != null)
            {
                DeleteSelectedInstruction();
            }
            base.OnKeyDown(e);
        }

        void CreateVisualLayout()
        {
            _visualLayout = VisualLayout.Create(Rows, ColumnCount, WorkAreaWidth, new InstructionRendererFactory(_languageCode, _translationContainer));
            LayoutChanged?.Invoke(this, EventArgs.Empty);
        }

        public int WantedHeight => _visualLayout.Size.Height + TopAndBottomPadding * 2;
        int TopAndBottomPadding => 32;

        public void InvalidateVisualLayout()
        {
            if (DesignMode)
                return;
            CreateVisualLayout();
            Invalidate();
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LayoutEditorResources
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LayoutEditorResources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElbeRix.Flow.Designer.Layout.LayoutEditorResources", typeof(LayoutEditorResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap calendar
        {
            get
            {
                object obj = ResourceManager.GetObject("calendar", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap clock
        {
            get
            {
                object obj = ResourceManager.GetObject("clock", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap documents
        {
            get
            {
                object obj = ResourceManager.GetObject("documents", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap draghere
        {
            get
            {
                object obj = ResourceManager.GetObject("draghere", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap error_pattern
        {
            get
            {
                object obj = ResourceManager.GetObject("error_pattern", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap externalapp
        {
            get
            {
                object obj = ResourceManager.GetObject("externalapp", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap grouped
        {
            get
            {
                object obj = ResourceManager.GetObject("grouped", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap link
        {
            get
            {
                object obj = ResourceManager.GetObject("link", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap linked
        {
            get
            {
                object obj = ResourceManager.GetObject("linked", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap list
        {
            get
            {
                object obj = ResourceManager.GetObject("list", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap location
        {
            get
            {
                object obj = ResourceManager.GetObject("location", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap pencil
        {
            get
            {
                object obj = ResourceManager.GetObject("pencil", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap photo
        {
            get
            {
                object obj = ResourceManager.GetObject("photo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap size_large
        {
            get
            {
                object obj = ResourceManager.GetObject("size_large", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap size_medium
        {
            get
            {
                object obj = ResourceManager.GetObject("size_medium", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap size_small
        {
            get
            {
                object obj = ResourceManager.GetObject("size_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
