using System.ServiceModel;

namespace Elberix.Flow.Studio.Common.Communication
{
    /// <summary>
    /// The launcher's own service (per user, at ".../Launcher").
    /// </summary>
    [ServiceContract]
    public interface ILauncherService
    {
        [OperationContract(IsOneWay = true)]
        void LauncherOpened(StartParameters parameters);
    }
}
