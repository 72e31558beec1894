namespace ElbeRix.Controls.PropertyGrid
{
    /// <summary>
    /// Adapters shown one after the other below a single row.
    /// </summary>
    public class ChainedAdapter : AdapterCollection
    {
        public ChainedAdapter(params IAmazingPropertyGridAdapter[] adapters)
        {
            foreach (var adapter in adapters)
                Add(adapter);
        }
    }
}
