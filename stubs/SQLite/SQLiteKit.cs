// Stand-in for the Unity SQLite plug-in kit (SQLiteDB, SQLiteQuery, SQLiteAsync), built on
// Microsoft.Data.Sqlite. Only the members the game's scripts call are provided.
using System;
using System.IO;
using System.Text;
using Microsoft.Data.Sqlite;

/// <summary>
/// A database opened from a file path, or from a stream. A stream database lives in a temp file
/// and its whole content is written back into the stream after every statement that may change it.
/// </summary>
public class SQLiteDB {
   internal SqliteConnection connection;
   private Stream stream;
   private string tempPath;

   public void Open(string path) {
      Close();
      Connect(path);
   }

   /// <summary>Loads the stream's bytes (all of them; empty means a new database).</summary>
   public void OpenStream(string name, Stream source) {
      Close();
      byte[] bytes;
      source.Position = 0;
      using (MemoryStream copy = new MemoryStream()) {
         source.CopyTo(copy);
         bytes = copy.ToArray();
      }
      tempPath = Path.Combine(Path.GetTempPath(), "sqlitekit-" + Guid.NewGuid().ToString("N") + ".db");
      File.WriteAllBytes(tempPath, bytes);
      stream = source;
      Connect(tempPath);
   }

   private void Connect(string path) {
      SqliteConnectionStringBuilder b = new SqliteConnectionStringBuilder();
      b.DataSource = path;
      b.Mode = SqliteOpenMode.ReadWriteCreate;
      b.Pooling = false;
      connection = new SqliteConnection(b.ToString());
      connection.Open();
   }

   /// <summary>Copies the temp file back into the stream (stream databases only).</summary>
   internal void Changed() {
      if (stream == null) return;
      byte[] bytes;
      using (FileStream f = new FileStream(tempPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)) {
         bytes = new byte[f.Length];
         int read = 0;
         while (read < bytes.Length) {
            int n = f.Read(bytes, read, bytes.Length - read);
            if (n <= 0) break;
            read += n;
         }
      }
      stream.SetLength(0);
      stream.Write(bytes, 0, bytes.Length);
   }

   public void Close() {
      if (connection != null) {
         connection.Close();
         connection.Dispose();
         connection = null;
      }
      if (tempPath != null) {
         try { File.Delete(tempPath); } catch (IOException) { }
         tempPath = null;
      }
      stream = null;
   }
}

/// <summary>
/// A statement with positional '?' parameters (rewritten to $p1, $p2, ...). The first Step runs
/// it; Step returns true while a row is available. Reset lets it run again, keeping the binds.
/// </summary>
public class SQLiteQuery {
   private readonly SQLiteDB db;
   private readonly string sql;
   private SqliteCommand command;
   private SqliteDataReader reader;
   private bool done;
   private int nextBind = 1;

   public SQLiteQuery(SQLiteDB db, string sql) {
      this.db = db;
      this.sql = sql;
      if (db == null || db.connection == null) throw new InvalidOperationException("SQLiteQuery: database is not open");
      command = db.connection.CreateCommand();
      command.CommandText = RewritePlaceholders(sql);
   }

   // '?' outside quotes or brackets becomes $pN, numbered from 1 in order.
   private static string RewritePlaceholders(string s) {
      StringBuilder sb = new StringBuilder(s.Length + 16);
      char quote = '\0';
      int n = 0;
      foreach (char c in s) {
         if (quote != '\0') {
            if (c == quote) quote = '\0';
            sb.Append(c);
         } else if (c == '\'' || c == '"' || c == '`') {
            quote = c; sb.Append(c);
         } else if (c == '[') {
            quote = ']'; sb.Append(c);
         } else if (c == '?') {
            sb.Append("$p").Append(++n);
         } else {
            sb.Append(c);
         }
      }
      return sb.ToString();
   }

   private void Set(int index, object value) {
      string name = "$p" + index;
      if (command.Parameters.Contains(name)) command.Parameters[name].Value = value ?? DBNull.Value;
      else command.Parameters.AddWithValue(name, value ?? DBNull.Value);
   }

   public void Bind(string value) { Set(nextBind++, value); }
   public void Bind(double value) { Set(nextBind++, value); }
   public void Bind(int value) { Set(nextBind++, value); }
   public void Bind(byte[] value) { Set(nextBind++, value); }

   /// <summary>index is 1-based, as the '?' placeholders are counted.</summary>
   public void BindAt(string value, int index) { Set(index, value); }
   public void BindAt(int value, int index) { Set(index, value); }

   public bool Step() {
      if (done) return false;
      if (reader == null) {
         reader = command.ExecuteReader();
         if (reader.FieldCount == 0) { // not a query: it has run already
            reader.Dispose();
            reader = null;
            done = true;
            db.Changed();
            return false;
         }
      }
      if (reader.Read()) return true;
      reader.Dispose();
      reader = null;
      done = true;
      return false;
   }

   private int Ordinal(string column) {
      if (reader == null) throw new InvalidOperationException("SQLiteQuery: no current row");
      return reader.GetOrdinal(column);
   }

   public string GetString(string column) {
      int i = Ordinal(column);
      return reader.IsDBNull(i) ? null : reader.GetString(i);
   }

   public int GetInteger(string column) {
      int i = Ordinal(column);
      return reader.IsDBNull(i) ? 0 : (int)reader.GetInt64(i);
   }

   public void Reset() {
      if (reader != null) { reader.Dispose(); reader = null; }
      done = false;
      nextBind = 1;
   }

   public void Release() {
      if (reader != null) { reader.Dispose(); reader = null; }
      if (command != null) { command.Dispose(); command = null; }
      done = true;
   }

   public override string ToString() { return sql; }
}

/// <summary>Handle kept per name by SQLiteManager; the scripts call nothing on it.</summary>
public class SQLiteAsync {
}
