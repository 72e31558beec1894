// Stand-in for Oracle.ManagedDataAccess.Client.OracleDbType.
namespace Oracle.ManagedDataAccess.Client
{
    /// <summary>
    /// There are seven members only; the real enum lists many more Oracle types.
    /// </summary>
    public enum OracleDbType
    {
        Blob,
        Clob,
        Date,
        Decimal,
        Int32,
        NVarchar2,
        Varchar2
    }
}
