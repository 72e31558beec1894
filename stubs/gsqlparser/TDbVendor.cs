// Replacement for gudusoft.gsqlparser.TDbVendor: the SQL dialect a parser reads.
namespace gudusoft.gsqlparser
{
    public enum TDbVendor
    {
        DbVOracle,
        DbVMssql,
        DbVDB2,
        DbVMysql
    }
}
