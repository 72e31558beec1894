namespace ElbeRix.Flow.Designer.Util.PublishSubscribeData
{
    /// <summary>
    /// Published to clear the search box of the admin content.
    /// </summary>
    public class PubSubCleanAdminContentSearch
    {
    }
}
