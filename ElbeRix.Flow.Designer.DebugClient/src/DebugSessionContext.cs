/*
 * Session context for debug executions. The formatter, type resolver, writer and user roles are
 * read from the wrapped flow session on every access. The language code, and the user identity
 * built from the session login, are fixed at construction.
 */
using ElbeRix.Flow.Client;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Runtime.Data.SQLite.Platform;
using ElbeRix.Framework.Serialization;
using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.DebugClient
{
    internal class DebugSessionContext : ISessionContext
    {

        private readonly IFlowSession _session;

        public DebugSessionContext(IFlowSession session, string languageCode)
        {
            _session = session;
            LanguageCode = languageCode;
            UserIdentity = new UserIdentity(session.Login);
        }

        public Formatter Formatter => _session.FlowClient.ClientContext.Formatter;

        public string LanguageCode { get; }

        public IUnpackingTypeResolver TypeResolver => _session.FlowClient.ClientContext.TypeResolver;

        public UserIdentity UserIdentity { get; }

        public IEnumerable<string> UserRoles => _session.AllUserRoles;

        /// <summary>
        /// Reading this property throws NotImplementedException. DebugContextCreator instead hands
        /// each context its workflow supplier as a separate argument.
        /// </summary>
        public IWorkflowSupplier WorkflowSupplier => throw new NotImplementedException();

        public Writer Writer => _session.FlowClient.ClientContext.Writer;

        /// <summary>
        /// Always the local time zone of the machine running the debugger.
        /// </summary>
        public TimeZoneInfo LocalTimeZone => TimeZoneInfo.Local;

        /// <summary>
        /// No SQLite platform is supplied, so readers get null.
        /// </summary>
        public ISQLitePlatform SQLitePlatform => null;
    }
}
