// Stand-in for DevAge.Windows.Forms.LineStyle (DevAge is not served for net48).
namespace DevAge.Windows.Forms
{
    public enum LineStyle
    {
        Horizontal,
        Vertical
    }
}
