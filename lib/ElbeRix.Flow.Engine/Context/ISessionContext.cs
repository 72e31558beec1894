using System;
using System.Collections.Generic;
using ElbeRix.Flow.Engine.Runtime.Data.SQLite.Platform;
using ElbeRix.Framework.Serialization;

namespace ElbeRix.Flow.Engine.Context
{
    /// <summary>
    /// What a run knows of the session it runs in: user, roles, language, time zone and the
    /// client's formatting and packing services.
    /// </summary>
    public interface ISessionContext
    {
        Formatter Formatter { get; }

        string LanguageCode { get; }

        IUnpackingTypeResolver TypeResolver { get; }

        UserIdentity UserIdentity { get; }

        IEnumerable<string> UserRoles { get; }

        IWorkflowSupplier WorkflowSupplier { get; }

        Writer Writer { get; }

        TimeZoneInfo LocalTimeZone { get; }

        /// <summary>
        /// Null where the client has no SQLite.
        /// </summary>
        ISQLitePlatform SQLitePlatform { get; }
    }
}
