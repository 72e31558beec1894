/*
 * Builds a plain-text crash report from an exception, the studio version and, when known, the
 * server version and address. Sending always reports failure. BuildDataReport writes the header
 * lines and then passes the same StringBuilder to WriteExceptionToBuilder, which recurses down the
 * InnerException chain.
 */
using System;
using System.Text;
using ElbeRix.Flow.Communication.DC;

// ReSharper disable once CheckNamespace
namespace ElbeRix.Flow.Designer.Presenter
{
	public class CrashReportPresenter
	{
		public bool SendReport(string comment, string presentedData, string flowHomeAddress)
		{
			return false; // ---> We are not sending crash reports.
		}

		public string BuildDataReport(Type studioAssemblyType, SharedServerInfo latestServerInfoOrNull, Exception exception)
		{
			var sb = new StringBuilder();
			sb.AppendLine($"Timestamp:\t{DateTime.Now}");
			sb.AppendLine($"Studio version:\t{ ElbeRix.Framework.Util.AssemblyUtil.GetAssemblyVersion(studioAssemblyType).VersionInfo}");
			// The server lines are left out entirely when no server info is available.
			if (latestServerInfoOrNull != null)
			{
				sb.AppendLine($"Server version:\t{latestServerInfoOrNull.NcAssemblyVersion.VersionInfo}");
				sb.AppendLine($"Server address:\t{latestServerInfoOrNull.ServerAddress}");
			}

			WriteExceptionToBuilder(exception, sb, false);

			return sb.ToString();
		}

		/// <summary>
		/// Each level writes a blank separator line and then a heading. For example, an exception
		/// with two nested inner exceptions yields one "Exception:" block followed by two "Inner
		/// Exception:" blocks.
		/// </summary>
		private static void WriteExceptionToBuilder(Exception ex, StringBuilder sb, bool isInner)
		{
			sb.AppendLine(string.Empty);
			sb.AppendLine(isInner ? "Inner Exception:" : "Exception:");
			sb.AppendLine(ex.Message);
			sb.AppendLine(ex.StackTrace);
			if (ex.InnerException != null)
			{
				WriteExceptionToBuilder(ex.InnerException, sb, true);
			}
		}
	}
}
