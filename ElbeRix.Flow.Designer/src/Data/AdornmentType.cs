/*
 * Transaction adornment kinds; NoBacking is zero and is the default value.
 */
namespace ElbeRix.Flow.Designer.Data
{
    public enum AdornmentType
    {
        NoBacking = 0,
        StartTransaction,
        EndTransaction,
        BetweenTransactions,
        InTransaction,
    }
}
