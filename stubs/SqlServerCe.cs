// Stand-in for System.Data.SqlServerCe (SQL Server Compact), which can't be had on this machine.
// Only the members that the program calls; every call is handed on to SQLite through Mono.Data.Sqlite,
// keeping what the callers rely on from SQL CE: "\"-joined Data Source paths, a missing .sdf failing
// on Open, errors as SqlCeException, Int32 scalars, N'...' literals and dates written as culture text.
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeException : DbException
    {
        public SqlCeException(string message, Exception inner) : base(message, inner) { }

        internal static T Wrap<T>(Func<T> work)
        {
            try { return work(); }
            catch (SqliteException ex) { throw new SqlCeException(ex.Message, ex); }
        }
    }

    public sealed class SqlCeConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;
        private readonly string file;

        public SqlCeConnection(string connectionString)
        {
            // "Data Source=C:\a\b.sdf;Password=;Persist Security Info=False": only the file is used.
            Match m = Regex.Match(connectionString, @"Data Source\s*=\s*([^;]*)", RegexOptions.IgnoreCase);
            file = m.Groups[1].Value.Trim().Replace('\\', '/');
            Inner = new SqliteConnection("Data Source=" + file + ";FailIfMissing=True");
        }

        public void Open()
        {
            if (!File.Exists(file))
            {
                throw new SqlCeException("The database file cannot be found. Check the path to the database. [ Data Source = " + file + " ]", null);
            }
            SqlCeException.Wrap(() => { Inner.Open(); return 0; });
        }

        public void Close() { Inner.Close(); }

        public void Dispose() { Inner.Dispose(); }

        public SqlCeTransaction BeginTransaction()
        {
            return new SqlCeTransaction();
        }
    }

    /// <summary>
    /// SQL CE runs a command that is not given the transaction outside it, and this stand-in's commands
    /// take none: so a transaction holds no work (and no lock that would stop another connection's
    /// writes), and Commit and Rollback have nothing to commit or undo.
    /// </summary>
    public sealed class SqlCeTransaction : IDisposable
    {
        public void Commit() { }
        public void Rollback() { }
        public void Dispose() { }
    }

    public sealed class SqlCeParameter
    {
        public SqlCeParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }

        internal SqliteParameter ToSqlite()
        {
            object v = Value ?? DBNull.Value;
            DateTime d;
            // A DateTime written as culture text (DateTime.ToString()) is stored as a date, as SQL CE does.
            if (v is string && DateTime.TryParseExact((string)v, "G", CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
            {
                v = d;
            }
            return new SqliteParameter(ParameterName, v);
        }
    }

    public sealed class SqlCeParameterCollection : List<SqlCeParameter>
    {
        public SqlCeParameter AddWithValue(string parameterName, object value)
        {
            SqlCeParameter p = new SqlCeParameter(parameterName, value);
            Add(p);
            return p;
        }
    }

    public sealed class SqlCeCommand : IDisposable
    {
        private readonly SqliteCommand inner = new SqliteCommand();

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
            Parameters = new SqlCeParameterCollection();
        }

        public string CommandText { get; set; }
        public SqlCeConnection Connection { get; set; }
        public SqlCeParameterCollection Parameters { get; private set; }

        internal SqliteCommand Prepare()
        {
            inner.Connection = Connection == null ? null : Connection.Inner;
            // SQL CE takes N'...' literals; SQLite reads the N as a column name.
            inner.CommandText = Regex.Replace(CommandText, @"(?<![\w'])N'", "'");
            inner.Parameters.Clear();
            foreach (SqlCeParameter p in Parameters)
            {
                inner.Parameters.Add(p.ToSqlite());
            }
            return inner;
        }

        public int ExecuteNonQuery()
        {
            return SqlCeException.Wrap(() => Prepare().ExecuteNonQuery());
        }

        public object ExecuteScalar()
        {
            object o = SqlCeException.Wrap(() => Prepare().ExecuteScalar());
            // COUNT and MAX come back from SQL CE as Int32, and the callers unbox them with (int).
            if (o is long && (long)o >= int.MinValue && (long)o <= int.MaxValue)
            {
                return (int)(long)o;
            }
            return o;
        }

        public void Dispose() { inner.Dispose(); }
    }

    public sealed class SqlCeDataAdapter : IDisposable
    {
        internal readonly SqliteDataAdapter Inner = new SqliteDataAdapter();

        public SqlCeDataAdapter(string selectCommandText, SqlCeConnection connection)
            : this(new SqlCeCommand(selectCommandText, connection)) { }

        public SqlCeDataAdapter(SqlCeCommand selectCommand) { SelectCommand = selectCommand; }

        public SqlCeCommand SelectCommand { get; set; }

        public int Fill(DataSet dataSet, string srcTable)
        {
            return SqlCeException.Wrap(() => { Inner.SelectCommand = SelectCommand.Prepare(); return Inner.Fill(dataSet, srcTable); });
        }

        public int Update(DataSet dataSet, string srcTable)
        {
            return SqlCeException.Wrap(() => { Inner.SelectCommand = SelectCommand.Prepare(); return Inner.Update(dataSet, srcTable); });
        }

        public void Dispose() { Inner.Dispose(); }
    }

    public sealed class SqlCeCommandBuilder : IDisposable
    {
        private readonly SqliteCommandBuilder inner;

        // Makes the INSERT for added rows (an auto-increment id left out) and the UPDATE and DELETE where there is a key.
        public SqlCeCommandBuilder(SqlCeDataAdapter adapter) { inner = new SqliteCommandBuilder(adapter.Inner); }

        public void Dispose() { inner.Dispose(); }
    }
}
