/*
 * Attribute carrying one text string, fixed by its constructor and readable through Text.
 */
using System;

namespace ElbeRix.Flow.Designer.Canvas {
  public class MonitoredPropertyInfoAttribute : Attribute {
    public MonitoredPropertyInfoAttribute(string text) {
      Text = text;
    }
    public string Text {
      get;
      private set;
    }
  }
}
