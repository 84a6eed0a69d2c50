namespace syleto
{
    using System;
    using System.Data.Common;

    /// <summary>
    /// A result set over an open DbDataReader. Closing it closes the reader.
    /// </summary>
    internal class iHS : Nv
    {
        private readonly DbDataReader reader;

        private CA[] columns;

        public iHS(DbDataReader reader)
        {
            this.reader = reader;
        }

        public override bool rM()
        {
            return this.reader.Read();
        }

        public override void rP()
        {
            this.reader.Close();
        }

        public override object rY(int column)
        {
            object value = this.reader.GetValue(column);
            return value is DBNull ? null : value;
        }

        public override int rk()
        {
            return this.reader.RecordsAffected;
        }

        /// <summary>
        /// Described from the reader's schema table; a statement without a result has no columns.
        /// </summary>
        public override CA[] rt()
        {
            if (this.columns == null)
            {
                this.columns = this.reader.FieldCount == 0 ? new CA[0] : SchemaTableReader.ToResultColumns(this.reader.GetSchemaTable());
            }
            return this.columns;
        }

        public override int rv()
        {
            return this.reader.FieldCount;
        }
    }
}
