using System;

namespace ElbeRix.Flow.Communication.DC.ExtendedQuery
{

    /// <summary>
    /// A field to sort a query by, ascending or not.
    /// </summary>
    [Serializable]
    public class SharedOrderByField
    {
        public string Name { get; set; }

        public bool Asc { get; set; }
    }
}
