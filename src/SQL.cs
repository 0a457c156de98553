/*
 * Keeps one SQLite database for the game in memory. Start copies the file on disk into a
 * MemoryStream and opens the database from that stream, so queries run in memory and reach disk
 * only when a save writes the whole stream back. Awake makes the first instance the shared manager
 * and keeps it across scene loads; later instances destroy their objects. QUERY and the saves do
 * nothing until the stream has opened. Saves are throttled by timeBetweenDBSaves, but pausing the
 * application saves at once.
 */
using UnityEngine;
using System.IO;

public class SQL : MonoBehaviour {

   public static SQL manager = null;
   string dbFileName;
   private MemoryStream dbMemStream = null;
   private SQLiteDB _db = null;
   private float timeLatestDBSave = 0.0f;
   public float timeBetweenDBSaves = 0.5f;
   private bool _isReady = false;

   public bool isReady {
      get {
         return _isReady;
      }
   }
   public SQLiteDB db {
      get {
         return _db;
      }
   }

   void Awake() {
      if (!manager) {
         dbFileName = Application.persistentDataPath + "/Giants.db";
         manager = this;
         DontDestroyOnLoad(gameObject);
      }
      else {
         Destroy(gameObject);
      }
   }

   /// <summary>
   /// FileMode.Create truncates the file, so the full stream replaces it; this does nothing until
   /// loading has succeeded.
   /// </summary>
   public void SaveDatabaseToFileEffective() {
      if (_isReady) {
         using (FileStream f = new FileStream(dbFileName,FileMode.Create,FileAccess.ReadWrite)) {
            dbMemStream.WriteTo(f);
         }
      }
   }
   /// <summary>
   /// With the default 0.5 s, a save at t=10.0 makes every call up to t=10.5 return without
   /// writing, and a skipped call is not run later.
   /// </summary>
   public void SaveDatabaseToFile() {
      if (Time.realtimeSinceStartup > timeLatestDBSave + timeBetweenDBSaves) {
         timeLatestDBSave = Time.realtimeSinceStartup;
         SaveDatabaseToFileEffective();
      }
   }
   void OnApplicationPause( bool pause ) {
      if ( pause ) {
         SaveDatabaseToFileEffective(); 
      } else {
         // Restarting the window on resume means a SaveDatabaseToFile call in the first 0.5 s
         // after resume is skipped.
         timeLatestDBSave = Time.realtimeSinceStartup;

      }
   }

   void Start() {
      _db = new SQLiteDB();
      try {
         byte[] SQLiteData = null;
         if (!File.Exists(dbFileName)) { // we must open the database once in order to let it work
            SQLiteDB db = new SQLiteDB();
            db.Open(dbFileName); // will create a default dbFile
            db.Close();
         }
         // The whole file is copied into a byte array and then into dbMemStream, which becomes the
         // live database.
         using ( FileStream f = new FileStream(dbFileName, FileMode.Open, FileAccess.Read, FileShare.Read ) ) {
            SQLiteData = new byte[f.Length];
            f.Read(SQLiteData, 0, (int)f.Length);
            f.Close();
         }

         

         if( SQLiteData != null) {
            try {
               dbMemStream = new MemoryStream();
               dbMemStream.Write(SQLiteData, 0, SQLiteData.Length);
               _db.OpenStream("stream2", dbMemStream);
               // This is set only after OpenStream succeeds, so on any failure QUERY keeps
               // returning null and saves do nothing.
               _isReady = true;
            } catch ( System.Exception e ) {
               Debug.LogError("IMPOSSIBLE TO LOAD DATABASE IN MEMORY " + e.ToString());
            }
         }

      }
      catch (System.Exception e) {
         Debug.Log("Giants.db DATABASE could not be opened, error = " + e.ToString());
      }
   }

   /// <summary>
   /// Binds arguments in order by runtime type: a float widens to double and a char binds as its
   /// integer code; any other type, such as long or bool, is skipped without a bind.
   /// </summary>
   void BindQuery( ref SQLiteQuery qr, params object[] parms ) {
      for ( int i = 0; i < parms.Length; ++i ) {
         if ( parms[i] is string )
            qr.Bind( System.Convert.ToString( parms[i] ) );
         else if ( parms[i] is float )
            qr.Bind( System.Convert.ToDouble( parms[i] ) );
         else if ( parms[i] is double )
            qr.Bind( System.Convert.ToDouble( parms[i] ) );
         else if ( parms[i] is int )
            qr.Bind( System.Convert.ToInt32( parms[i] ) );
         else if ( parms[i] is char ) 
            qr.Bind( (int)System.Convert.ToChar( parms[i] ) );
         else if ( parms[i] is byte[] )
            qr.Bind( (byte[])parms[i] );
      }
   }

   /// <summary>
   /// With stepAndRelease, the query steps once and is released before it is returned; otherwise
   /// the caller must step and release it. Returns null until the database is ready.
   /// </summary>
   public SQLiteQuery QUERY( string query, bool stepAndRelease, params object[] parms ) {
      if (!isReady) {
         return null;
      }
      SQLiteQuery qr = new SQLiteQuery(db, query);
      if ( parms != null && parms.Length > 0 ) {
         BindQuery( ref qr, parms );
      }
      if ( stepAndRelease ) {
         try {
            qr.Step();
         } catch ( System.Exception e ) {
            Debug.LogError( "SQL request STEP error : " + e.ToString() + "         request = " + qr.ToString() );
         }
         qr.Release();
      }
      return qr;
   }

   public void ListTables() {
      string s = "LISTE DES TABLES DANS LA BASE SQLITE\n";
      string su = "SELECT name FROM sqlite_master WHERE type = 'table'";
      SQLiteQuery qr = new SQLiteQuery( db, su );
      while ( qr.Step() ) {
         s += qr.GetString( "name" ) + "\n";
      }
      qr.Release();
      Debug.Log(s);
   }
}
