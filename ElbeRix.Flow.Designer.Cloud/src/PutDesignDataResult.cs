/*
 * Outcome of writing design data: success, failure, concurrency conflict, or missing app.
 */
namespace ElbeRix.Flow.Designer.Cloud
{
    public enum PutDesignDataResult
    {
        Success,
        Failure,
        ConcurrencyError,
        AppDoesNotExist
    }
}
