/*
 * Plain data for one entry in a DragFount: its text, image, named actions and an enabled flag,
 * which defaults to true.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ElbeRix.Flow.Designer.Controls.DragFount
{
    public class DragFountItem
    {
        public string Text { get; set; }
        public Image Image { get; set; }
        public IReadOnlyDictionary<string, Action> Actions{get; set;}
        public bool Enabled { get; set; } = true;
    }
}
