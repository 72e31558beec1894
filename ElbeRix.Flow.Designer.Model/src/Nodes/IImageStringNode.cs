/*
 * Exposes an icon string; both menu item node types implement it.
 */
namespace ElbeRix.Flow.Designer.Model.Nodes
{
    public  interface IImageStringNode
    {
        string ImageString { get; }
    }
}
