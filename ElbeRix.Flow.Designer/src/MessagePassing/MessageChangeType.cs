/*
 * Kinds of change a message reports to listeners: created, changed or deleted.
 */
namespace ElbeRix.Flow.Designer.MessagePassing
{
    public enum MessageChangeType
    {
        Create,
        Change,
        Delete
    }
}
