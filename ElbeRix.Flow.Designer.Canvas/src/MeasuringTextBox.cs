/*
 * A TextBox that resizes to fit its text. Setting Text, and each key down or key up, re-measures
 * the content with TextRenderer and sets the control size, bounded by MaximumSize. When the text
 * is centered, the left edge moves by half the width change so the box stays centered. TextSize
 * records the last size applied.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Canvas {
  class MeasuringTextBox : TextBox {
    public MeasuringTextBox() {
      // The measured size of a single space is the floor, so an empty box keeps a visible size.
      MinimumSize = TextRenderer.MeasureText(" ", Font, new Size(10, 10), TextFormatFlags.TextBoxControl);
    }

    public override string Text {
      get {
        return base.Text;
      }
      set {
        base.Text = value;
        ResizeText();
      }
    }

    [DllImport("User32.dll")]
    public static extern Int32 ToAscii(Int32 uVirtKey, Int32 uScanCode, Byte[] lpKeyState, Byte[] lpChar, Int32 uFlags);

    [DllImport("User32.dll")]
    public static extern Int32 GetKeyboardState(Byte[] pbKeyState);


    /// <summary>
    /// Stored here rather than in the base control. A value of 0 in a dimension means no limit to
    /// ResizeText and MeasureText.
    /// </summary>
    public override Size MaximumSize {
      get;
      set;
    }

    public SizeF TextSize {
      get;
      set;
    }


    /// <summary>
    /// Setting Center moves the box without resizing it, using integer halves of the current size.
    /// </summary>
    public Point Center {
      get {
        return new Point(Left + Width / 2, Top + Height / 2);
      }
      set {
        Left = value.X - Width / 2;
        Top = value.Y - Height / 2;
      }
    }

    #region Events
    protected override void OnKeyDown(KeyEventArgs e) {
      ResizeText(e.KeyCode);
      base.OnKeyDown(e);
    }

    protected override void OnKeyUp(KeyEventArgs e) {
      ResizeText(e.KeyCode);
      base.OnKeyUp(e);
    }
    #endregion

    /// <summary>
    /// Translates a virtual key into a character using the current keyboard state, such as Shift.
    /// It returns (char)0 when ToAscii does not yield exactly one character or when the calls are
    /// unavailable.
    /// </summary>
    public static char GetAsciiCharacter(int uVirtKey, int uScanCode) {
      byte[] keyboardState = new byte[256];
      byte[] lpChar = new byte[2];
      try {
        GetKeyboardState(keyboardState);
        if (ToAscii(uVirtKey, uScanCode, keyboardState, lpChar, 0) == 1) {
          return (char)lpChar[0];
        }
      } catch (EntryPointNotFoundException) {
        // Mono has no User32 keyboard calls: no character is known before the key lands.
      }
      return (char)0;
    }

    private void ResizeText(Keys keyCode = Keys.None) {
      if (keyCode == Keys.Escape) {
        return;
      }

      Size oldSize = Size;

      if (MaximumSize.Width != 0) {
        if (Width > MaximumSize.Width) {
          Width = MaximumSize.Width;
        }
      }

      if (MaximumSize.Height != 0) {
        if (Height > MaximumSize.Height) {
          Height = MaximumSize.Height;
        }
      }

      // On key down, the typed character is not yet in Text, so it is appended to the measured
      // string to size the box ahead of the keystroke.
      char ch = GetAsciiCharacter((int)keyCode, (int)keyCode);

      if (ch != 0) {
        // From a key, the size is set only when a printable character is found; Backspace or Delete
        // leave the old size.
        Size = MeasureText(Text + ch.ToString());
      } else if (keyCode == Keys.None) {
        Size = MeasureText(Text);
      }

      if (TextAlign == HorizontalAlignment.Center) {
        // Example: growing from 100 to 120 pixels wide moves Left by -10, which keeps the center
        // in place.
        Left = Left - (Size.Width - oldSize.Width) / 2;
      }

      TextSize = Size;
    }

    private Size MeasureText(string text) {
      var flags = TextFormatFlags.Default;
      if (TextAlign == HorizontalAlignment.Center) {
        flags = TextFormatFlags.HorizontalCenter;
      }
      if (Multiline) {
        flags |= TextFormatFlags.WordBreak;
      }
      // Where MaximumSize is 0, a 100000 bound leaves that dimension effectively open. WordBreak
      // makes the text wrap only in multiline mode.
      return TextRenderer.MeasureText(text, Font, new Size(MaximumSize.Width != 0 ? MaximumSize.Width : 100000, MaximumSize.Height != 0 ? MaximumSize.Height : 100000), TextFormatFlags.TextBoxControl | flags);
    }
  }
}
