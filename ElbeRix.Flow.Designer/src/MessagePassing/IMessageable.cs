using System;

namespace ElbeRix.Flow.Designer.MessagePassing
{
    /// <summary>
    /// Interface for messageable objects.
    /// </summary>
    public interface IMessageable
    {
        /// <summary>
        /// Message object ID.
        /// </summary>
        Guid Id { get; set; }
    }
}
