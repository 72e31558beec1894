using System.Runtime.Serialization;

namespace Elberix.Flow.Studio.Common.Communication
{
    /// <summary>
    /// What the launcher was started with, passed on when it opens.
    /// </summary>
    [DataContract]
    public class StartParameters
    {
    }
}
