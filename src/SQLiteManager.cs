/*
 * Singleton component that keeps one SQLiteAsync per name. Instance finds or creates a GameObject
 * named SQLiteManager and adds the component if it is missing. Start keeps it alive across scene
 * loads. GetSQLiteAsync creates a database on its first request and returns the same one for that
 * name afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class SQLiteManager : MonoBehaviour {
	private Dictionary<string, SQLiteAsync> dbs = new Dictionary<string, SQLiteAsync> ();

	private SQLiteManager() {}
	
	public SQLiteAsync GetSQLiteAsync(string name) {
		
		if (!dbs.ContainsKey(name)) {
			dbs[name] = new SQLiteAsync();
		}
		return dbs[name];
	}
	
	private static SQLiteManager instance = null;
	
	public static SQLiteManager Instance  
	{
		get
		{   
			if(instance == null)
			{
				GameObject gameObject = GameObject.Find("SQLiteManager");
				if(gameObject == null){
					gameObject = new GameObject("SQLiteManager");
				}
				
				instance = gameObject.GetComponent<SQLiteManager>();
				if ( instance == null ){
					instance = gameObject.AddComponent("SQLiteManager") as SQLiteManager;
				}         
			}
			return instance;
		}
	}
	
	void Start()
	{
		
		DontDestroyOnLoad( gameObject );
		
	}
	
	
}
