using System;
using System.ServiceModel;
using ElbeRix.Framework;

namespace Elberix.Flow.Studio.Common.Communication
{
    /// <summary>
    /// What a designer instance tells the launcher that started it (per user, at ".../Studio").
    /// </summary>
    [ServiceContract]
    public interface ILauncherBroadcast
    {
        /// <summary>
        /// Announces the started instance under its sitting key; the answer names the workflow to
        /// open first, null when the launcher knows no such session.
        /// </summary>
        [OperationContract]
        RegisterResponse Register(Guid id);

        /// <summary>
        /// Asks the launcher to take the instance back after it lost track of it.
        /// </summary>
        [OperationContract]
        RegisterResponse Restore(Guid id, string server, string login, NcAssemblyVersion frameworkAssemblyVersion);

        [OperationContract(IsOneWay = true)]
        void StartupFailed(Guid id, string exMessage);

        [OperationContract(IsOneWay = true)]
        void Crashed(Guid id);

        [OperationContract(IsOneWay = true)]
        void Close(Guid id);

        [OperationContract(IsOneWay = true)]
        void Logout(Guid id);

        [OperationContract(IsOneWay = true)]
        void HideSplash();
    }
}
