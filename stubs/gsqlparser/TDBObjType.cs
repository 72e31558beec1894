// Replacement for gudusoft.gsqlparser.TDBObjType: what a source token stands for in the statement.
namespace gudusoft.gsqlparser
{
    public enum TDBObjType
    {
        otnone,
        otspace,
        otkeyword,
        ottable,
        otcolumn,
        otalias,
        otfunction,
        otconst,
        otsimpleExpr,
        otexpr,
        otphysObjectName
    }
}
