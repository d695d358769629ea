// Stand-in for SQL Server, which cannot be had here: runs the project's commands on PostgreSQL.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    /// <summary>
    /// The ADO.NET provider factory registered under the invariant name System.Data.SqlClient.
    /// </summary>
    public sealed class StandInProviderFactory : DbProviderFactory
    {
        public static readonly StandInProviderFactory Instance = new StandInProviderFactory();

        public override DbConnection CreateConnection() => new StandInConnection();
        public override DbCommand CreateCommand() => new StandInCommand();
        public override DbParameter CreateParameter() => new SqlParameter();
    }

    /// <summary>
    /// A connection whose connection string is a PostgreSQL one, handed to an NpgsqlConnection.
    /// </summary>
    public sealed class StandInConnection : DbConnection
    {
        internal readonly NpgsqlConnection Inner = new NpgsqlConnection();
        string connectionString = "";

        public StandInConnection()
        {
            Inner.StateChange += (sender, e) => OnStateChange(e);
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            // The string goes straight to Npgsql, so it must use PostgreSQL keywords;
            // SqlConnection would reject the keywords it does not know with an ArgumentException.
            set { connectionString = value; Inner.ConnectionString = value; }
        }

        public override string Database => Inner.Database;
        public override string DataSource => Inner.DataSource;
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;
        protected override DbProviderFactory DbProviderFactory => StandInProviderFactory.Instance;

        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        public override void Open() => Inner.Open();
        public override void Close() => Inner.Close();
        protected override DbCommand CreateDbCommand() => new StandInCommand { Connection = this };

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new StandInTransaction(this, Inner.BeginTransaction(isolationLevel));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// A transaction passed through to Npgsql; like SqlTransaction, it loses its connection once done.
    /// </summary>
    public sealed class StandInTransaction : DbTransaction
    {
        internal readonly NpgsqlTransaction Inner;
        readonly StandInConnection connection;

        internal StandInTransaction(StandInConnection connection, NpgsqlTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
        protected override DbConnection DbConnection => Inner.Connection == null ? null : connection;

        public override void Commit() => Inner.Commit();
        public override void Rollback() => Inner.Rollback();

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// A command in T-SQL with SqlParameters, rewritten and run on PostgreSQL when executed.
    /// OUTPUT parameters are set from the same-named columns of the first result row, and those
    /// columns are then hidden from the reader (or, when they are all there is, its rows).
    /// </summary>
    public sealed class StandInCommand : DbCommand
    {
        readonly StandInParameterCollection parameters = new StandInParameterCollection();

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        protected override DbParameterCollection DbParameterCollection => parameters;

        /// <summary>
        /// Both do nothing here. SqlCommand.Cancel tries to stop a running command, and Prepare
        /// makes a prepared version of it on the server.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new SqlParameter();

        public override int ExecuteNonQuery() => Build().ExecuteNonQuery();

        public override object ExecuteScalar()
        {
            using (var reader = ExecuteReader()) return reader.Read() ? reader.GetValue(0) : null;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var outputs = parameters.Items.Where(IsOutput).ToList();
            if (outputs.Count == 0) return Build().ExecuteReader(behavior);

            var table = new DataTable();
            // The behavior argument is not used on this path, so CommandBehavior.CloseConnection
            // does not close the connection with the reader, unlike SqlCommand.
            using (var reader = Build().ExecuteReader()) table.Load(reader);
            var columns = outputs.Select(p => p.ParameterName.TrimStart('@')).ToList();
            for (int i = 0; i < outputs.Count; i++)
            {
                outputs[i].Value = table.Rows.Count > 0 ? table.Rows[0][columns[i]] : DBNull.Value;
            }
            // With no other column left the columns stay but show no rows: EF's SqlQuery<int>
            // needs exactly one field even when there is nothing to read.
            if (table.Columns.Count > columns.Count) columns.ForEach(table.Columns.Remove);
            else table.Rows.Clear();
            return table.CreateDataReader();
        }

        /// <summary>
        /// InputOutput parameters count as inputs here: their values are sent but never read back,
        /// whereas SqlCommand sets them after the command runs.
        /// </summary>
        static bool IsOutput(DbParameter p) => p.Direction == ParameterDirection.Output || p.Direction == ParameterDirection.ReturnValue;

        NpgsqlCommand Build()
        {
            var inputs = parameters.Items.Where(p => !IsOutput(p)).ToList();
            var sql = SqlRewriter.Rewrite(CommandText, CommandType, inputs.Select(p => p.ParameterName.TrimStart('@')));
            var command = new NpgsqlCommand(sql, ((StandInConnection)Connection).Inner, ((StandInTransaction)Transaction)?.Inner);
            command.CommandTimeout = CommandTimeout;
            foreach (var p in inputs) command.Parameters.Add(ToNpgsql(p));
            return command;
        }

        /// <summary>
        /// Carries a SqlParameter over: SqlTypes nulls become typed NULLs, and a Structured
        /// DataTable becomes int[] (one column) or a two-dimensional int[] of pairs (two columns).
        /// </summary>
        static NpgsqlParameter ToNpgsql(DbParameter p)
        {
            var result = new NpgsqlParameter { ParameterName = p.ParameterName.TrimStart('@') };
            var type = (p as SqlParameter)?.SqlDbType ?? SqlDbType.NVarChar;
            var value = p.Value;
            if (type == SqlDbType.Structured)
            {
                var table = value as DataTable;
                result.NpgsqlDbType = NpgsqlDbType.Array | NpgsqlDbType.Integer;
                if (table == null) result.Value = DBNull.Value;
                else if (table.Columns.Count == 1) result.Value = table.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])).ToArray();
                else
                {
                    // Only the first two columns are sent, each converted to int. SqlClient would
                    // send the whole DataTable as a table-valued parameter.
                    var pairs = new int[table.Rows.Count, 2];
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        pairs[i, 0] = Convert.ToInt32(table.Rows[i][0]);
                        pairs[i, 1] = Convert.ToInt32(table.Rows[i][1]);
                    }
                    result.Value = pairs;
                }
            }
            else if (value == null || value == DBNull.Value || (value as INullable)?.IsNull == true)
            {
                result.Value = DBNull.Value;
                result.NpgsqlDbType = type == SqlDbType.Int ? NpgsqlDbType.Integer
                    : type == SqlDbType.Bit ? NpgsqlDbType.Boolean
                    : type == SqlDbType.DateTime || type == SqlDbType.DateTime2 || type == SqlDbType.Date ? NpgsqlDbType.Timestamp
                    : NpgsqlDbType.Text;
            }
            else
            {
                result.Value = value is INullable ? value.GetType().GetProperty("Value").GetValue(value) : value;
            }
            return result;
        }
    }

    /// <summary>
    /// The parameters of a StandInCommand, kept in order; names match with or without '@'.
    /// </summary>
    public sealed class StandInParameterCollection : DbParameterCollection
    {
        internal readonly List<DbParameter> Items = new List<DbParameter>();

        public override int Count => Items.Count;
        public override object SyncRoot => Items;

        public override int Add(object value) { Items.Add((DbParameter)value); return Items.Count - 1; }
        public override void AddRange(Array values) { foreach (var v in values) Add(v); }
        public override void Clear() => Items.Clear();
        public override bool Contains(object value) => Items.Contains((DbParameter)value);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)Items).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => Items.GetEnumerator();
        public override int IndexOf(object value) => Items.IndexOf((DbParameter)value);
        public override int IndexOf(string parameterName) =>
            Items.FindIndex(p => string.Equals(p.ParameterName.TrimStart('@'), parameterName.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
        public override void Insert(int index, object value) => Items.Insert(index, (DbParameter)value);
        public override void Remove(object value) => Items.Remove((DbParameter)value);
        public override void RemoveAt(int index) => Items.RemoveAt(index);
        public override void RemoveAt(string parameterName) => Items.RemoveAt(IndexOf(parameterName));
        protected override DbParameter GetParameter(int index) => Items[index];
        protected override DbParameter GetParameter(string parameterName) => Items[IndexOf(parameterName)];
        protected override void SetParameter(int index, DbParameter value) => Items[index] = value;
        protected override void SetParameter(string parameterName, DbParameter value) => Items[IndexOf(parameterName)] = value;
    }
}
