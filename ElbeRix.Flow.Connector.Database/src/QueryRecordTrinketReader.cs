/*
 * Exposes the rows of a data reader as trinket records. The constructor rejects readers whose
 * column names are duplicated or absent from the expected field order. Each Read advances the
 * reader and stores every binary column of the new row through the treasurer. The indexers map
 * field names to reader ordinals, return the stored binary trinket or convert the raw value, and
 * must be used only after a successful Read. Dispose closes and releases the reader.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IBM.Data.DB2;
using IBM.Data.DB2.iSeries;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace ElbeRix.Flow.Connector.Database
{
    internal class QueryRecordTrinketReader : ITableTrinketReader, ITableTrinketRecord, IDisposable
    {
        /// <summary>
        /// Records which reader ordinal a stored binary trinket belongs to for the current row.
        /// </summary>
        class FileStorageToken
        {
            public int ColumnOrdinal { get; set; }
            public BinaryStreamTrinket Trinket { get; set; }
        }

        readonly string[] fieldOrder;
        private IDataReader reader;
        private readonly ITreasurer treasurer;
        /// <summary>
        /// Holds the binary trinkets of the current row only; it is rebuilt on every Read.
        /// </summary>
        private readonly List<FileStorageToken> currentFileStorageTokens = new List<FileStorageToken>();

        public QueryRecordTrinketReader(IDataReader reader, IEnumerable<string> fieldOrder, ITreasurer treasurer)
        {
            this.reader = reader;
            this.fieldOrder = fieldOrder.ToArray();
            this.treasurer = treasurer;
            // Surrounding double quotes are stripped, so a column returned as "Name" is compared
            // as Name.
            var readerFields = Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetName(i).Trim('"')).ToArray();
            // Each duplicated name is listed once per occurrence: columns A, B, A give the message
            // suffix "A, A".
            var duplicates = readerFields.Where(f => readerFields.Count(f2 => f2 == f) > 1).ToList();
            if (duplicates.Any())
                throw new Exception("Duplicate fields in query " + duplicates.Aggregate((sum, next) => sum + ", " + next));

            // Every reader column must appear in fieldOrder; entries of fieldOrder that the reader
            // lacks are not checked here.
            if (readerFields.Any(f => !this.fieldOrder.Contains(f)))
            {
                const string notAllowed = ".,:*'^¨!@#¤%&/()=?";
                // Names containing any of the listed characters get the specific message;
                // otherwise the column is taken to lack an alias.
                IEnumerable<string> outParamNameErrors = readerFields.Where(f => f.IndexOfAny(notAllowed.ToCharArray()) > 0);
                if (outParamNameErrors.Count() > 0)
                {
                    throw new Exception("Invalid character in out parameter! " + string.Join(" ", outParamNameErrors));
                }
                else
                {
                    throw new Exception("Query field is missing alias");
                }
            }
        }

        public bool Read()
        {
            // Cleared before advancing, so no token from the previous row survives, including when
            // the reader is exhausted.
            this.currentFileStorageTokens.Clear();
            if (reader.Read())
            {
                for (int i = 0; i < reader.FieldCount; ++i)
                {
                    var value = reader.GetDecimalSafeValue(i);
                    // Binary values are saved through the treasurer eagerly, once per row, so the
                    // indexers hand back the same trinket instead of saving again.
                    if (value is byte[])
                    {
                        var bytes = value as byte[];
                        var writer = new Action<System.IO.Stream>(s => s.Write(bytes, 0, bytes.Length));
                        var trinket = BinaryStreamTrinket.FromTreasure(treasurer.SaveTreasure(writer), treasurer);
                        this.currentFileStorageTokens.Add(new FileStorageToken { Trinket = trinket , ColumnOrdinal = i});
                    }
                }
                return true;
            }
            return false;
        }

        public Trinket this[string fieldName]
        {
            get
            {
                // A name not in fieldOrder gives index -1, and the integer indexer then throws
                // IndexOutOfRangeException.
                return this[Array.IndexOf(this.fieldOrder, fieldName)];
            }
        }

        public Trinket this[int index]
        {
            get {
                // The index is a position in fieldOrder, not a reader ordinal; GetOrdinal
                // translates it.
                string fieldName = fieldOrder[index];
                int ordinal = this.GetOrdinal(fieldName);

                // Binary columns are served from the tokens saved by Read rather than being read
                // again.
                if(this.currentFileStorageTokens.Any(t => t.ColumnOrdinal == ordinal))
                {
                    return this.currentFileStorageTokens.First(t => t.ColumnOrdinal == ordinal).Trinket;
                }
                else
                {
                    var val = reader.GetDecimalSafeValue(ordinal);
                    if ((reader is DB2DataReader) || (reader is iDB2DataReader))
                    {
                        // DB2 char fields are padded with trailing blanks
                        if (val is string)
                        {
                            val = (val as string).TrimEnd();
                        }
                    }
                    // The field type is looked up by the same reader ordinal used for the value.
                    return DatabaseTrinketConvert.GetTrinket(val, reader.GetFieldType(ordinal));
                }
            }
        }

        public IEnumerable<Trinket> Trinkets
        {
            get
            {
                // Values are produced in fieldOrder and read through the name indexer each time
                // the sequence is enumerated.
                return fieldOrder.Select(f => this[f]);
            }
        }

        void IDisposable.Dispose()
        {
            // The reader is set to null after the first call, so disposing twice does nothing
            // more.
            if (reader != null)
            {
                reader.Close();
                reader.Dispose();
                reader = null;
            }
        }

        /// <summary>
        /// For DB2 readers, an all-uppercase name is looked up as is and any other name is wrapped
        /// in double quotes, so NAME stays NAME and Name becomes "Name".
        /// </summary>
        private int GetOrdinal(string fieldName)
        {
            if ((reader is iDB2DataReader) || (reader is DB2DataReader))
            {
                try
                {
                    return reader.GetOrdinal(fieldName.ToUpper() == fieldName ? fieldName : "\"" + fieldName + "\"");
                }
                catch
                {
                    // do nothing
                }
            }
            // Used by non-DB2 readers, and by DB2 readers when the lookup above throws.
            return reader.GetOrdinal(fieldName);
        }
    }
}
