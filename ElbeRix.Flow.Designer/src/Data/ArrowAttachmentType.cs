/*
 * Kinds of arrow attachment; named route attachment is the only member.
 */
namespace ElbeRix.Flow.Designer.Data
{
    public enum ArrowAttachmentType
    {
        NamedRouteAttachment
    }
}
