using System;
using ElbeRix.Flow.Engine.Context;

namespace ElbeRix.Flow.Engine.Runtime.Data
{
    /// <summary>
    /// The values every step of a run can read besides the workflow's variables.
    /// </summary>
    public static class CommonTrinkets
    {
        public const string CurrentUser = "CurrentUser";
        public const string ServerAddress = "ServerAddress";
        public const string ApplicationPackageId = "ApplicationPackageId";

        /// <summary>
        /// The user's login, the server address and the application package (empty text when none).
        /// </summary>
        public static ITrinketSpace Create(IEnvironmentInformationSupplier environment)
        {
            return new TrinketDictionary
            {
                [CurrentUser] = new StringTrinket(environment.Login ?? ""),
                [ServerAddress] = new StringTrinket(environment.ServerAddress ?? ""),
                [ApplicationPackageId] = new StringTrinket(environment.ApplicationPackageId == Guid.Empty ? "" : environment.ApplicationPackageId.ToString()),
            };
        }
    }
}
