namespace ElbeRix.Flow.Designer.Util.PublishSubscribeData.ServerContentNode
{
    /// <summary>
    /// Published when nodes of the server content tree were deleted; subscribers close what
    /// belonged to them.
    /// </summary>
    public class PubSubServerContentNodeDeleted
    {
    }
}
