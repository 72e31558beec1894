using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC.ExtendedQuery
{

    /// <summary>
    /// One page of a query's results and how many there are in all.
    /// </summary>
    [Serializable]
    public class SharedExtendedQueryResponse<T>
    {
        public List<T> Items { get; set; } = new List<T>();

        public int TotalCount { get; set; }
    }
}
