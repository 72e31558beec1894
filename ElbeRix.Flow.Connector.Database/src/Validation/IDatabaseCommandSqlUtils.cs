/*
 * Contract for validating SQL, pretty printing it and adding generated aliases, optionally with
 * {name} flow variables handled.
 */
using System.Collections.Generic;

namespace ElbeRix.Flow.Connector.Database.Validation
{
    public interface IDatabaseCommandSqlUtils
    {
        IEnumerable<DataBaseCommandSqlValidationError> ValidateSql(string sqlToValidate, bool checkAliases, bool handleFlowVariables);
        string SqlAsPrettyText(string inputSql);
        string GenerateAliases(string sqlToValidate, bool handleFlowVariables);
    }
}
