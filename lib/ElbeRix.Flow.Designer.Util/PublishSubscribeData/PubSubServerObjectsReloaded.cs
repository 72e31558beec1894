using System;

namespace ElbeRix.Flow.Designer.Util.PublishSubscribeData
{
    /// <summary>
    /// Published when a server object was reloaded in the server content tree, naming the object;
    /// editors showing it refresh.
    /// </summary>
    public class PubSubServerObjectsReloaded
    {
        public PubSubServerObjectsReloaded(Guid identifier)
        {
            Identifier = identifier;
        }

        public Guid Identifier { get; }
    }
}
