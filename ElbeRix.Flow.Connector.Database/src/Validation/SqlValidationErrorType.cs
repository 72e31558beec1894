/*
 * Categories carried by each DataBaseCommandSqlValidationError that the SQL validators return to
 * callers.
 */
namespace ElbeRix.Flow.Connector.Database.Validation
{
    public enum SqlValidationErrorType
    {
        AliasMissing,
        ReservedKeywordUsed,
        ApplicationOwnerMissing,
        SyntaxError,
        Unspecified,
        ProhibitedSqlCodeUsed,
        InadvisableSqlCodeUsed
    }
}
