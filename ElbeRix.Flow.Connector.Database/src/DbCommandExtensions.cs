/*
 * Adds each given data parameter to a command's Parameters collection, in the order the sequence
 * yields them.
 */
using System.Collections.Generic;
using System.Data;

namespace ElbeRix.Flow.Connector.Database
{
    internal static class DbCommandExtensions
    {
        public static void AddParameters(this IDbCommand command, IEnumerable<IDbDataParameter> parameters)
        {
            // The sequence is enumerated once; an empty sequence leaves the command unchanged.
            foreach (var parameter in parameters)
            {
                command.Parameters.Add(parameter);
            }
        }
    }
}
