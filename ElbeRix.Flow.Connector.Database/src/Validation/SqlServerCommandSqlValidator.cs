/*
 * SQL Server variant: alias trimming also strips single quotes and square brackets, so [Order
 * Total] becomes Order Total, and table tokens raise no errors.
 */
using System.Collections.Generic;
using gudusoft.gsqlparser;

namespace ElbeRix.Flow.Connector.Database.Validation
{
    internal class SqlServerCommandSqlValidator : DatabaseCommandSqlUtils
    {
        public SqlServerCommandSqlValidator(TGSqlParser parser) : base(parser)
        {
        }

        protected override string TrimAlias(string fieldName)
        {
            return base.TrimAlias(fieldName).Trim('\'').Trim('[', ']');
        }

        protected override IEnumerable<DataBaseCommandSqlValidationError> CheckForErrorsOnTableToken(TSourceToken sourceToken)
        {
            yield break;
        }
    }
}
