// Stand-in for Oracle.ManagedDataAccess.Client.OracleParameter with its OracleDbType.
using System.Data;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleParameter : DbParameter
    {
        public override DbType DbType { get; set; } = DbType.String;
        /// <summary>
        /// DbType and OracleDbType are kept apart here; on the real parameter, setting one also
        /// changes the other.
        /// </summary>
        public OracleDbType OracleDbType { get; set; } = OracleDbType.Varchar2;
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }

        public override void ResetDbType()
        {
            DbType = DbType.String;
            OracleDbType = OracleDbType.Varchar2;
        }

        public void Dispose()
        {
            Value = null;
        }
    }
}
