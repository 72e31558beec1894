/*
 * Pairs final command text with the provider parameters bound to it, each wrapped together with a
 * Name for later lookup.
 */
using System.Collections.Generic;
using System.Data;
using ElbeRix.Flow.Connector.Database.Validation;

namespace ElbeRix.Flow.Connector.Database
{
    internal class ParameterizedCommand
    {
        public class ParameterWrapper
        {
            public IDbDataParameter DbParameter { get; set; }
            public string Name { get; set; }

            public override string ToString()
            {
                // A parameter named id with DbType Int32 and Size 0 prints as "id (Int32 [0])".
                return string.Format("{0} ({1} [{2}])", Name, DbParameter.DbType, DbParameter.Size);
            }
        }

        public string CommandText { get; set; }
        public IEnumerable<ParameterWrapper> Parameters { get; set; }
    }
}
