/*
 * Describes one SQL validation problem: its line, column and offset, a message, the offending
 * column name and the error type. All of them are set once in the constructor.
 */
namespace ElbeRix.Flow.Connector.Database.Validation
{
    public class DataBaseCommandSqlValidationError
    {
        public DataBaseCommandSqlValidationError(int line, int column, int offset, string errorMessage, string invalidColoumnName, SqlValidationErrorType sqlValidationErrorType)
        {
            Line = line;
            Column = column;
            Offset = offset;
            ErrorMessage = errorMessage;
            InvalidColoumnName = invalidColoumnName;
            SqlValidationErrorType = sqlValidationErrorType;
        }

        public int Line { get; private set; }
        public int Column { get; private set; }
        public int Offset { get; private set; }
        public string ErrorMessage { get; private set; }
        public string InvalidColoumnName { get; private set; }
        public SqlValidationErrorType SqlValidationErrorType { get; private set; }
    }
}
