// Stands in for Mono.Data.Sqlite (the SQLite provider on Xamarin.Android): the names the Android head uses, handed on
// to Microsoft.Data.Sqlite. Kept as Mono's does: no connection pooling (a deleted file is really gone), and a
// command runs inside its connection's open transaction without being given it.
using System;
using System.IO;
using MS = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    public class SqliteConnection : MS.SqliteConnection
    {
        internal SqliteTransaction Pending;
        public SqliteConnection(string connectionString) : base(connectionString + ";Pooling=False") { }
        public static void CreateFile(string databaseFileName) => File.Create(databaseFileName).Dispose();
        public new SqliteCommand CreateCommand() => new SqliteCommand { Connection = this };
        public new SqliteTransaction BeginTransaction() => Pending = new SqliteTransaction(base.BeginTransaction());
    }

    public class SqliteTransaction : IDisposable
    {
        internal readonly MS.SqliteTransaction Inner;
        internal SqliteTransaction(MS.SqliteTransaction inner) { Inner = inner; }
        public void Commit() => Inner.Commit();
        public void Rollback() => Inner.Rollback();
        public void Dispose() => Inner.Dispose();
    }

    public class SqliteCommand : MS.SqliteCommand
    {
        void Join()
        {
            if (Connection is SqliteConnection c && c.Pending?.Inner.Connection != null) Transaction = c.Pending.Inner;
        }
        public override int ExecuteNonQuery() { Join(); return base.ExecuteNonQuery(); }
        public new SqliteDataReader ExecuteReader() { Join(); return new SqliteDataReader(base.ExecuteReader()); }
    }

    public class SqliteDataReader : IDisposable
    {
        readonly MS.SqliteDataReader inner;
        internal SqliteDataReader(MS.SqliteDataReader r) { inner = r; }
        public int FieldCount => inner.FieldCount;
        public bool Read() => inner.Read();
        public object GetValue(int i) => inner.GetValue(i);
        public string GetName(int i) => inner.GetName(i);
        public void Dispose() => inner.Dispose();
    }
}
