/*
 * Codes that classify HTML validation failures: missing mandatory tags, attributes or values,
 * unbalanced or misplaced tags, charset mismatches and unknown flow variables.
 */
namespace Connector.EdgeService.Html2PdfBuilder.Html2Pdf.Validation
{
    public enum HtmlValidationErrorCode
    {
        MandatoryTagMissing,
        MandatoryAttributeMissing,
        MandatoryAttributeValueMissing,
        MandatoryTagValueMissing,
        TagNotClosed,
        TagNotOpened,
        CharsetMismatch,
        EndTagNotRequired,
        EndTagInvalidHere,
        UnknownFlowVariable
    }
}
