using System;
using System.Runtime.Serialization;

namespace Elberix.Flow.Studio.Common.Communication
{
    /// <summary>
    /// The launcher's answer to a designer registering with it.
    /// </summary>
    [DataContract]
    public class RegisterResponse
    {
        /// <summary>
        /// The workflow the designer opens once started, if the launcher was asked for one.
        /// </summary>
        [DataMember]
        public Guid? WorkflowId { get; set; }
    }
}
