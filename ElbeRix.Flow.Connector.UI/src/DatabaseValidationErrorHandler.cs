/*
 * Navigates a fixed list of SQL validation errors by cursor position, so an editor can find the
 * error under the caret or step to the nearest one after or before it. Positions are compared by
 * line first, then by column. Each Can* method runs the same filter as its Get* partner, so true
 * means the matching Get* returns an error and false means it returns null.
 */
using ElbeRix.Flow.Connector.Database.Validation;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Connector.UI
{
	public class DatabaseValidationErrorHandler
	{
		public DatabaseValidationErrorHandler(List<DataBaseCommandSqlValidationError> dataBaseCommandSqlValidationErrors) 
		{
			DataBaseCommandSqlValidationErrors = dataBaseCommandSqlValidationErrors;
		}
		public List<DataBaseCommandSqlValidationError> DataBaseCommandSqlValidationErrors { get; private set; }

		/// <summary>
		/// An error covers Column through Column plus the name length, with both ends inclusive.
		/// For example, Column 5 with a 3-character name matches columns 5 to 8. The first hit in
		/// list order wins.
		/// </summary>
		public DataBaseCommandSqlValidationError GetCurrentFrom(int line, int coloumn) 
		{
			foreach (DataBaseCommandSqlValidationError error in DataBaseCommandSqlValidationErrors.Where(error => error.Line == line))
			{
				var errorStart = error.Column;
				var errorEnd = errorStart + error.InvalidColoumnName.Length;
				if (errorStart <= coloumn && errorEnd >= coloumn)
				{
					return error;
				}
			}
			return null;
		}
		public bool CanGetNextFrom(int line, int coloumn)
		{
			return DataBaseCommandSqlValidationErrors.Any() && GetNextMatchingErrors(line, coloumn).Count > 0;
		}
		public DataBaseCommandSqlValidationError GetNextFrom(int line, int coloumn)
		{
			if (DataBaseCommandSqlValidationErrors.Any())
			{
				var matchingErrors = GetNextMatchingErrors(line, coloumn);
				if (matchingErrors.Any())
				{
					// Sorting by line and then column picks the nearest error after the cursor:
					// from (3,10), errors at (3,12) and (4,1) yield (3,12).
					return matchingErrors.OrderBy(error => error.Line).ThenBy(error => error.Column).First();
				}
			}
			return null;
		}
		/// <summary>
		/// Keeps errors later on the same line (column strictly greater) or on any later line, so
		/// an error starting exactly at the cursor is excluded.
		/// </summary>
		private List<DataBaseCommandSqlValidationError> GetNextMatchingErrors(int line, int coloumn)
		{
			var returnedErrors = new List<DataBaseCommandSqlValidationError>();
			var filteredErrors = DataBaseCommandSqlValidationErrors.Where(error => error.Line >= line);
			foreach (DataBaseCommandSqlValidationError error in filteredErrors)
			{
				if (error.Column > coloumn)
				{
					returnedErrors.Add(error);
				}
				else if (error.Line > line)
				{
					returnedErrors.Add(error);
				}
			}
			return returnedErrors;
		}
		public bool CanGetPreviousFrom(int line, int coloumn)
		{
			return DataBaseCommandSqlValidationErrors.Any() && GetPrevMatchingErrors(line, coloumn).Count > 0;
		}
		public DataBaseCommandSqlValidationError GetPreviousFrom(int line, int coloumn)
		{
			if (DataBaseCommandSqlValidationErrors.Any())
			{
				var matchingErrors = GetPrevMatchingErrors(line, coloumn);
				if (matchingErrors.Any())
				{
					return matchingErrors.OrderByDescending(error => error.Line).ThenByDescending(error => error.Column).First();
				}
			}
			return null;
		}
		/// <summary>
		/// Mirrors the next-error filter: earlier columns on the same line, or any earlier line.
		/// </summary>
		private List<DataBaseCommandSqlValidationError> GetPrevMatchingErrors(int line, int coloumn)
		{
			var returnedErrors = new List<DataBaseCommandSqlValidationError>();
			var filteredErrors = DataBaseCommandSqlValidationErrors.Where(error => error.Line <= line);
			foreach (DataBaseCommandSqlValidationError error in filteredErrors)
			{
				if (error.Column < coloumn)
				{
					returnedErrors.Add(error);
				}
				else if (error.Line < line)
				{
					returnedErrors.Add(error);
				}
			}
			return returnedErrors;
		}
	}
}
