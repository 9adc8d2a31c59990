/*
 * Holds one query value for DataBase: a name, a DbType that decides how the value is written into
 * the SQL text, and the value itself. The other IDataParameter members keep fixed defaults.
 */
using System;
using System.Data;

namespace PrilaDor
{
    public class DataParameter : IDataParameter
    {
        private DbType _DbType;
        public DbType DbType
        {
            get { return _DbType; }
            set { _DbType = value; }
        }

        private string _ParameterName;
        public string ParameterName
        {
            get { return _ParameterName; }
            set { _ParameterName = value; }
        }

        /// <summary>
        /// DataBase rewrites this value in place while formatting a query: null or DBNull becomes
        /// the text "NULL", and a boolean becomes 1 or 0.
        /// </summary>
        private object _Value;
        public object Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        private ParameterDirection _Direction = ParameterDirection.Input;
        public ParameterDirection Direction
        {
            get { return _Direction; }
            set { _Direction = value; }
        }

        /// <summary>
        /// Always true and cannot be set; null values are accepted and end up as the NULL keyword
        /// in the SQL text.
        /// </summary>
        public bool IsNullable
        {
            get { return true; }
        }

        private string _SourceColumn;
        public string SourceColumn
        {
            get { return _SourceColumn; }
            set { _SourceColumn = value; }
        }

        private DataRowVersion _SourceVersion = DataRowVersion.Current;
        public DataRowVersion SourceVersion
        {
            get { return _SourceVersion; }
            set { _SourceVersion = value; }
        }

        /// <summary>
        /// Leaves ParameterName null, so this form gives no column name when an INSERT column list
        /// is built from parameter names.
        /// </summary>
        public DataParameter(DbType Type, object Value)
        {
            DbType = Type;
            this.Value = Value;
        }

        public DataParameter(string Name, DbType Type, object Value)
        {
            ParameterName = Name;
            DbType = Type;
            this.Value = Value;
        }
    }
}
