// Stand-in for Android.Database and Android.Database.Sqlite of the Android platform: a database
// handle, cursors and inserts/updates over Microsoft.Data.Sqlite. Every call holds the handle's
// lock, so it is safe across threads as Android's is; new SQL takes its values as parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Microsoft.Data.Sqlite;

namespace Android.Database
{
    public enum FieldType { Null = 0, Integer = 1, Float = 2, String = 3, Blob = 4 }

    public interface ICursor : IDisposable
    {
        int Count { get; }
        bool MoveToFirst();
        bool MoveToNext();
        string[] GetColumnNames();
        int GetColumnIndex(string columnName);
        FieldType GetType(int columnIndex);
        int GetInt(int columnIndex);
        float GetFloat(int columnIndex);
        double GetDouble(int columnIndex);
        string GetString(int columnIndex);
        void Close();
    }

    /// <summary>The rows of a query, read whole when the query runs.</summary>
    sealed class Cursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<object[]> rows;
        int position = -1;

        internal Cursor(string[] columns, List<object[]> rows)
        {
            this.columns = columns;
            this.rows = rows;
        }

        object Value(int column) => rows[position][column];
        public int Count => rows.Count;
        public bool MoveToFirst() => (position = 0) < rows.Count;
        public bool MoveToNext() => ++position < rows.Count;
        public string[] GetColumnNames() => columns;
        public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
        public int GetInt(int columnIndex) => Convert.ToInt32(Value(columnIndex));
        public float GetFloat(int columnIndex) => Convert.ToSingle(Value(columnIndex));
        public double GetDouble(int columnIndex) => Convert.ToDouble(Value(columnIndex));
        public string GetString(int columnIndex) => Value(columnIndex)?.ToString();
        /// <summary>
        /// Close does nothing here, so the rows stay readable. On Android, reading a closed cursor
        /// fails.
        /// </summary>
        public void Close() { }

        public FieldType GetType(int columnIndex)
        {
            switch (Value(columnIndex))
            {
                case null: return FieldType.Null;
                case long _: return FieldType.Integer;
                case double _: return FieldType.Float;
                case string _: return FieldType.String;
                default: return FieldType.Blob;
            }
        }
    }

    public interface ICursorFactory { }
}

namespace Android.Database.Sqlite
{
    [Flags]
    public enum DatabaseOpenFlags { OpenReadwrite = 0 }

    public class SQLiteDatabase : Java.Lang.Object
    {
        readonly SqliteConnection connection;

        SQLiteDatabase(SqliteConnection connection) { this.connection = connection; }

        /// <summary>Opens an existing file for reading and writing; as on Android, a missing file fails.</summary>
        public static SQLiteDatabase OpenDatabase(string path, Android.Database.ICursorFactory factory, DatabaseOpenFlags flags)
        {
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Mode = SqliteOpenMode.ReadWrite, Pooling = false }.ToString());
            connection.Open();
            return new SQLiteDatabase(connection);
        }

        SqliteCommand Command(string sql, IEnumerable<object> args)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            var i = 0;
            foreach (var arg in args ?? Enumerable.Empty<object>()) command.Parameters.AddWithValue("$p" + i++, arg ?? DBNull.Value);
            return command;
        }

        public Android.Database.ICursor RawQuery(string sql, string[] selectionArgs)
        {
            lock (connection)
                using (var reader = Command(sql, selectionArgs).ExecuteReader())
                {
                    var columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
                    var rows = new List<object[]>();
                    while (reader.Read())
                        rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? null : reader.GetValue(i)).ToArray());
                    return new Android.Database.Cursor(columns, rows);
                }
        }

        public void ExecSQL(string sql)
        {
            lock (connection) Command(sql, null).ExecuteNonQuery();
        }

        /// <summary>
        /// Here a failing insert throws. Android's Insert catches the SQL error and returns -1
        /// instead.
        /// </summary>
        public long Insert(string table, string nullColumnHack, ContentValues values)
        {
            var names = values.Values.Keys.ToList();
            var sql = $"INSERT INTO {table} ({string.Join(", ", names)}) VALUES ({string.Join(", ", names.Select((_, i) => "$p" + i))})";
            lock (connection)
            {
                Command(sql, values.Values.Values).ExecuteNonQuery();
                return (long)Command("SELECT last_insert_rowid()", null).ExecuteScalar();
            }
        }

        /// <summary>An empty where clause updates every row; the where arguments follow the new values as parameters.</summary>
        public int Update(string table, ContentValues values, string whereClause, string[] whereArgs)
        {
            var names = values.Values.Keys.ToList();
            var where = whereClause ?? string.Empty;
            var offset = names.Count;
            var n = 0;
            while (where.Contains('?')) where = where.Substring(0, where.IndexOf('?')) + "$p" + (offset + n++) + where.Substring(where.IndexOf('?') + 1);
            var sql = $"UPDATE {table} SET {string.Join(", ", names.Select((name, i) => name + " = $p" + i))}" + (where.Length > 0 ? " WHERE " + where : "");
            lock (connection) return Command(sql, values.Values.Values.Concat(whereArgs ?? new string[0])).ExecuteNonQuery();
        }

        public void Close() => connection.Close();

        public override void Dispose() => connection.Dispose();
    }
}
