/*
 * Shows a horizontal row of header menu items between thin sunken separators, with an active-user
 * panel to their right. Behind them it paints a vertical white-to-light-gray gradient and a bottom
 * line. Clicking any item added through AddItem marks it active and every other item inactive.
 * SetFlowSession passes the session and log-out action on to the user panel.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Client;

#endregion

namespace ElbeRix.Flow.Designer.Controls
{
    public partial class HeaderMenu : UserControl
    {
        public HeaderMenu()
        {
            InitializeComponent();
        }

        public void AddItem(HeaderMenuItem item)
        {
            // A separator goes in only before the second and later items, so the row never starts
            // with one. Separators are Labels, so Item_Click and GetHeaderItems skip them.
            if (menuPanel.Controls.Count > 0)
            {
                menuPanel.Controls.Add(new Label
                {
                    Text = "",
                    BorderStyle = BorderStyle.Fixed3D,
                    AutoSize = false,
                    Width = 2,
                    Dock = DockStyle.Fill,
                    Margin = new Padding(0, 12, 10, 8)
                });
            }
            
            menuPanel.Controls.Add(item);
            // This handler runs alongside the click handler given to the item's constructor.
            item.Click += Item_Click;
        }

        private void Item_Click(object sender, EventArgs e)
        {
            foreach (var item in menuPanel.Controls.OfType<HeaderMenuItem>())
            {
                // The comparison is by reference, so only the clicked item turns active; the
                // IsActive setter also swaps its icon.
                item.IsActive = item == sender;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // By inverse testing, it seems the GUI sometimes calls
            // OnPaint() with a clipping rectangle of width = 0 which
            // i.e. no visible area. In order to avoid some strange
            // internal overflow in the gradient brush we check here
            // if its a valid painting rectangle.
            if (e.ClipRectangle.Width == 0)
                return;

            // An angle of 90 makes the gradient run from white at the top to light gray at the
            // bottom. Its bounds come from the clip rectangle, so it spans only the area being
            // repainted.
            using (var brush = new LinearGradientBrush(
                e.ClipRectangle, Color.White, Color.LightGray, 90f))
            {
                e.Graphics.FillRectangle(brush, e.ClipRectangle);
            }

            // bottom line
            e.Graphics.DrawLine(Pens.DarkGray,
                new Point(e.ClipRectangle.Left, e.ClipRectangle.Bottom - 1),
                new Point(e.ClipRectangle.Right, e.ClipRectangle.Bottom - 1));

            // The base call comes last, so Paint handlers draw on top of the gradient and line.
            base.OnPaint(e);
        }
        
        public void SetFlowSession(IFlowSession flowSession, Action logOutAction)
        {
            activeUserControl.Bind(flowSession, logOutAction);
        }
        
        public List<HeaderMenuItem> GetHeaderItems()
        {
            // Returns only HeaderMenuItem controls, in panel order, leaving out separators.
            return menuPanel.Controls.OfType<HeaderMenuItem>().ToList();
        }
    }
}
