/*
 * Exception that carries a collection of SQL validation errors; the base message is left at its
 * default, so the details are found only in that collection.
 */
using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Connector.Database.Validation
{
    public class DatabaseCommandSqlValidationExeption : Exception
    {
        public DatabaseCommandSqlValidationExeption(IEnumerable<DataBaseCommandSqlValidationError> dataBaseCommandSqlValidationErrors)
        {
            DataBaseCommandSqlValidationErrors = dataBaseCommandSqlValidationErrors;
        }

        public IEnumerable<DataBaseCommandSqlValidationError> DataBaseCommandSqlValidationErrors { get; private set; }
    }
}
