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
        public List<T> QueryResult { get; set; } = new List<T>();

        public int TotalCount { get; set; }

        /// <summary>
        /// The page this is, counting from 1.
        /// </summary>
        public int PageNumber { get; set; }

        /// <summary>
        /// How many pages the whole result has.
        /// </summary>
        public int PageCount { get; set; }
    }
}
