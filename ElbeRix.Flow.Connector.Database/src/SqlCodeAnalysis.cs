using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Connector.Database.Validation;

namespace ElbeRix.Flow.Connector.Database
{
    /// <summary>
    /// Runs the SQL validator of the database type over a task's SQL. The findings are warnings:
    /// the validator's parser may not know every construct the server accepts.
    /// </summary>
    internal static class SqlCodeAnalysis
    {
        public static IEnumerable<TaskConfigurationError> FindSqlQueryErrors(SqlCodeAnalysisMeta meta)
        {
            if (string.IsNullOrWhiteSpace(meta.Text))
                return Enumerable.Empty<TaskConfigurationError>();

            var validator = new DatabaseCommandSqlValidatorFactory().CreateUtils(meta.Type);
            return validator.ValidateSql(meta.Text, meta.RequireAliases, true)
                .Select(error => new TaskConfigurationError(
                    error.SqlValidationErrorType == SqlValidationErrorType.SyntaxError
                        ? error.ErrorMessage
                        : $"{error.ErrorMessage} (line {error.Line}, column {error.Column})", false))
                .ToList();
        }
    }
}
