/*
 * Extends the base SQL utilities with Oracle checks: a statement-wide scan for certain constants
 * after parsing, a per-table-token check during parsing for references lacking a prefix, and a
 * rewrite of the whole word Location into AcceptedTokens entries before ValidateSql parses.
 */
using System.Collections.Generic;
using System.Linq;
using gudusoft.gsqlparser;

namespace ElbeRix.Flow.Connector.Database.Validation
{
    internal class OracleCommandSqlValidator : DatabaseCommandSqlUtils
    {
        public OracleCommandSqlValidator(TGSqlParser parser) : base(parser)
        {
        }

        /// <summary>
        /// Reports ApplicationOwnerMissing for each constant token whose parent is a simple
        /// expression and whose grandparent is missing or not an expression.
        /// </summary>
        protected override IEnumerable<DataBaseCommandSqlValidationError> AdditionalVendorSpecificValidation(TCustomSqlStatement sqlStatement)
        {
            foreach (TSourceToken token in sqlStatement.SourceTokenList)
            {
                if (token.DBObjType == TDBObjType.otconst &&
                    token.ParentToken != null && token.ParentToken.DBObjType == TDBObjType.otsimpleExpr &&
                    (token.ParentToken.ParentToken == null || token.ParentToken.ParentToken.DBObjType != TDBObjType.otexpr))
                {
                    yield return new DataBaseCommandSqlValidationError(token.XPosition, token.YPosition, token.Offset, "Missing application owner on: " + token.AsText, token.AsText, SqlValidationErrorType.ApplicationOwnerMissing);
                }
            }
        }
        protected override IEnumerable<DataBaseCommandSqlValidationError> CheckForErrorsOnTableToken(TSourceToken sourceToken)
        {
            if (sourceToken.DBObjType == TDBObjType.otphysObjectName)
                yield break;

            // A table token is reported when it has no prefix text, unless it is DUAL in any case
            // or a flow-variable placeholder from the ignore list; physical object name tokens
            // were skipped above.
            if (string.IsNullOrEmpty(sourceToken.PrefixText) && sourceToken.AsText.ToUpper() != "DUAL" && !valuesToIgnoreValidationErrorsOn.Contains(sourceToken.AsText))
            {
                yield return new DataBaseCommandSqlValidationError(sourceToken.XPosition, sourceToken.YPosition, sourceToken.Offset, "Missing application owner on: " + sourceToken.AsText, sourceToken.AsText, SqlValidationErrorType.ApplicationOwnerMissing);
            }
        }

        protected override string ForceParserToAcceptTokens(string sqlToValidate)
        {
            return ForceParserToAcceptToken(sqlToValidate, "Location");
        }
    }
}
