// Stand-in for Aga.Controls.Tree.NodeControls.ImageScaleMode (Aga.Controls is not served for net48).
namespace Aga.Controls.Tree.NodeControls
{
    public enum ImageScaleMode
    {
        Clip,
        Fit,
        ScaleDown,
        ScaleUp,
        AlwaysScale
    }
}
