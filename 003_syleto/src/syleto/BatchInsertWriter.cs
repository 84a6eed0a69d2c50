/*
 * Collects rows for a batched insert and sends them through a DbDataAdapter. The first we call
 * builds the adapter's insert command text and parameters from the statement. It also adds a
 * matching column to the private DataTable for each parameter. Every later call adds one row whose
 * values come from the CQ by parameter position. As hands the whole table to the adapter's Update,
 * and AD empties the table, its columns and the insert command so that the next statement rebuilds
 * them.
 */
namespace syleto
{
    using System;
    using System.Data;
    using System.Data.Common;

    internal sealed class BatchInsertWriter : Xb
    {
        private readonly DbDataAdapter adapter;
        /// <summary>
        /// Buffer of pending rows. Its columns mirror the insert command's SourceColumn names,
        /// which Update uses to bind each row's values to the parameters.
        /// </summary>
        private readonly DataTable rows;

        public BatchInsertWriter(DbDataAdapter adapter)
        {
            this.adapter = adapter;
            this.rows = new DataTable();
        }

        /// <summary>
        /// Passes a newly created CQ as the values.
        /// </summary>
        public void LG(Qy statement)
        {
            this.we(statement, new CQ());
        }

        public void we(Qy statement, CQ values)
        {
            DbCommand command = null;
            // Any of the three statement parts selects the adapter's insert command. If none is
            // set, command stays null and the call adds nothing.
            if (statement.ii() != null)
            {
                command = this.adapter.InsertCommand;
            }
            else if (statement.iX() != null)
            {
                command = this.adapter.InsertCommand;
            }
            else if (statement.iU() != null)
            {
                command = this.adapter.InsertCommand;
            }

            if (null == command) { }
            else
            {
                // Parameters are built only once, while the command is still empty after
                // construction or after AD, so later rows reuse the same command and columns.
                if (command.Parameters.Count == 0)
                {
                    AJ writer = AJ.J();
                    command.CommandText = writer.eM(statement.E());
                    GC<GO> columns = statement.E().Iv();
                    for (int index = 0; index < columns.Count; ++index)
                    {
                        CH value = values.i(index);
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = value.y();
                        parameter.SourceColumn = columns.i(index).V();
                        command.Parameters.Add(parameter);
                        this.rows.Columns.Add(columns.i(index).V());
                    }

                    if (statement.E().Ik() != null)
                    {
                        // Filter values from Ik become extra parameters and columns after the
                        // inserted ones, so they follow the value parameters in position order.
                        AddFilterParameters(command, this.rows.Columns, statement.E().Ik());
                    }
                }

                DataRow row = this.rows.NewRow();
                // Values are matched to parameters by index, so the CQ must hold one value per
                // parameter, including any filter parameters appended above.
                for (int index = 0; index < command.Parameters.Count; ++index)
                {
                    row[command.Parameters[index].SourceColumn] = values.i(index).R();
                }
                this.rows.Rows.Add(row);
            }
        }

        public void AD()
        {
            this.rows.Clear();
            this.rows.Columns.Clear();
            this.adapter.InsertCommand.CommandText = null;
            this.adapter.InsertCommand.Parameters.Clear();
        }

        public int[] As()
        {
            // Update runs the insert command for each added row, grouped by the adapter's
            // UpdateBatchSize when one is set. The rows stay in the table until AD clears them.
            this.adapter.Update(this.rows);
            int[] counts = new int[this.rows.Rows.Count];
            return counts;
        }

        public int LD(int index)
        {
            int count = 0;
            return count;
        }

        public Exception Ls(int index)
        {
            Exception error = null;
            return error;
        }

        public int AM()
        {
            int count = this.rows.Rows.Count;
            return count;
        }

        private static void AddFilterParameters(DbCommand command, DataColumnCollection columns, Gp condition)
        {
            if (condition is Hy)
            {
                Hy comparison = (Hy)condition;
                Sf operand = (Sf)comparison.E();
                DbParameter parameter = command.CreateParameter();
                parameter.SourceColumn = comparison.W();
                parameter.ParameterName = operand.R();
                parameter.Value = operand.Q();
                command.Parameters.Add(parameter);
                columns.Add(parameter.SourceColumn);
            }
            else if (condition is Hi)
            {
                Gp left = ((Hi)condition).i();
                AddFilterParameters(command, columns, left);
                Gp right = ((Hi)condition).E();
                AddFilterParameters(command, columns, right);
            }
        }
    }
}
