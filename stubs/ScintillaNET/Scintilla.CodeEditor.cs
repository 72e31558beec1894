// Replacement for ScintillaNET.Scintilla, the members the script editor uses: styles, markers,
// call tips, typed-character, dwell and auto-complete events.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ScintillaNET
{
    public partial class Scintilla
    {
        private StyleCollection styles;
        private MarkerCollection markers;
        private CallTip callTip;
        private SelectionInfo selection;
        private Scrolling scrolling;
        private NativeScintilla nativeInterface;
        private bool hooked;
        private char? typedChar;
        private Timer dwellTimer;
        private Point mousePoint;
        private bool dwelling;

        public StyleCollection Styles => styles ?? (styles = new StyleCollection(this));

        public MarkerCollection Markers => markers ?? (markers = new MarkerCollection());

        public CallTip CallTip => callTip ?? (callTip = new CallTip(this));

        public SelectionInfo Selection => selection ?? (selection = new SelectionInfo(this));

        public Scrolling Scrolling => scrolling ?? (scrolling = new Scrolling(this));

        public NativeScintilla NativeInterface => nativeInterface ?? (nativeInterface = new NativeScintilla());

        public bool IsBraceMatching { get; set; }

        /// <summary>The character at a position, '\0' outside the text.</summary>
        public char CharAt(int position) => position >= 0 && position < TextLength ? Text[position] : '\0';

        /// <summary>The text position at a point, or -1 when the point is not near any text.</summary>
        public int PositionFromPointClose(int x, int y)
        {
            if (TextLength == 0)
                return -1;
            int position = GetCharIndexFromPosition(new Point(x, y));
            var at = GetPositionFromCharIndex(position);
            return Math.Abs(at.X - x) <= Font.Height && y >= at.Y && y <= at.Y + Font.Height + 2 ? position : -1;
        }

        private event EventHandler<CharAddedEventArgs> charAdded;
        private event EventHandler<ScintillaMouseEventArgs> dwellStart;
        private event EventHandler<ScintillaMouseEventArgs> dwellEnd;

        /// <summary>Raised after a typed character went into the text.</summary>
        public event EventHandler<CharAddedEventArgs> CharAdded
        {
            add { EnsureHooks(); charAdded += value; }
            remove { charAdded -= value; }
        }

        /// <summary>Raised when the mouse has rested for the dwell time.</summary>
        public event EventHandler<ScintillaMouseEventArgs> DwellStart
        {
            add { EnsureHooks(); dwellStart += value; }
            remove { dwellStart -= value; }
        }

        /// <summary>Raised when the mouse moves again after a dwell.</summary>
        public event EventHandler<ScintillaMouseEventArgs> DwellEnd
        {
            add { EnsureHooks(); dwellEnd += value; }
            remove { dwellEnd -= value; }
        }

        public event EventHandler<AutoCompleteAcceptedEventArgs> AutoCompleteAccepted;

        internal void OnAutoCompleteAccepted(string text) => AutoCompleteAccepted?.Invoke(this, new AutoCompleteAcceptedEventArgs(text));

        private void EnsureHooks()
        {
            if (hooked)
                return;
            hooked = true;
            KeyPress += (s, e) =>
            {
                // Control characters, Return among them, raise no CharAdded here. Scintilla also
                // reports the line-end character when Return is typed.
                if (!e.Handled && !ReadOnly && !char.IsControl(e.KeyChar))
                    typedChar = e.KeyChar;
            };
            TextChanged += (s, e) =>
            {
                if (typedChar == null)
                    return;
                var ch = typedChar.Value;
                typedChar = null;
                charAdded?.Invoke(this, new CharAddedEventArgs(ch));
            };
            dwellTimer = new Timer();
            dwellTimer.Tick += (s, e) =>
            {
                dwellTimer.Stop();
                dwelling = true;
                dwellStart?.Invoke(this, new ScintillaMouseEventArgs(mousePoint.X, mousePoint.Y, PositionFromPointClose(mousePoint.X, mousePoint.Y)));
            };
            MouseMove += (s, e) =>
            {
                if (e.Location == mousePoint)
                    return;
                mousePoint = e.Location;
                if (dwelling)
                {
                    dwelling = false;
                    dwellEnd?.Invoke(this, new ScintillaMouseEventArgs(e.X, e.Y, PositionFromPointClose(e.X, e.Y)));
                }
                // Dwell events fire even if SetMouseDwellTime is never called, because the default
                // is 500 ms. Scintilla sends no dwell events until a dwell time is set.
                dwellTimer.Interval = Math.Max(1, NativeInterface.MouseDwellTime);
                dwellTimer.Stop();
                dwellTimer.Start();
            };
            MouseLeave += (s, e) => dwellTimer.Stop();
        }
    }
}
