/*
 * Keeps player profiles, per-collectible progress and per-level best times. Profiles and
 * collectibles live in SQLite tables reached through SQL.manager, with DBPlayer and
 * CollectibleSerialize as in-memory rows; best times live in PlayerPrefs. The Init coroutine,
 * started from myStart, creates the tables, seeds a default player when allowed and prepares
 * reusable queries before setting isInit, which PlayCR waits on. Reads go through the cached
 * players list, which is rebuilt from the database whenever it is empty or changed is set. Writes
 * push cached values back with UPDATE statements, and the BackBone hooks Play and GameEnd take
 * snapshots of the collectibles under the scene's checkpoints.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// In-memory copy of one players row together with that player's collectible rows; currentScore
/// maps to the latestscore column.
/// </summary>
[System.Serializable]
public class DBPlayer
{
	public string name;
	public int currentScore;
	public int bestScore;
	public int level;
	public List<CollectibleSerialize> collectibles; // objects collected
	
	public DBPlayer(string name, int currentScore, int bestScore, int level)
	{
		this.name = name;
		this.currentScore = currentScore;
		this.bestScore = bestScore;
		this.level = level;
		this.collectibles = new List<CollectibleSerialize>();
	}
}

/// <summary>
/// One collectibles row, locating a collectible by level, checkpoint position and child position;
/// the code below writes taken as 1 and not taken as 0.
/// </summary>
[System.Serializable]
public class CollectibleSerialize
{
	public int idlevel; // -1 if not at a level
	public int idcheckpoint; // -1 if not in a checkpoint
	public int idincheckpoint; // -1 if not in a checkpoint
	public int taken; // 0 if not taken

	public CollectibleSerialize(int idlevel, int idcheckpoint, int idincheckpoint, int taken)
	{
		this.idlevel = idlevel;
		this.idcheckpoint = idcheckpoint;
		this.idincheckpoint = idincheckpoint;
		this.taken = taken;
	}
}





public class PlayersManager : BackBone
{
	#region fields	
	/// <summary>
	/// Singleton instance assigned in Awake.
	/// </summary>
	public static PlayersManager manager;
	[HideInInspector]
	public bool isInit = false;
	/// <summary>
	/// When false and the players table is empty, Init inserts a default player.
	/// </summary>
	public bool allowMultiplePlayers = false;
	private string strQueryDeletePlayersTable		= "DROP TABLE IF EXISTS players;";
	private string strQueryDeleteCollectibleTable	= "DROP TABLE IF EXISTS collectibles;";


	private string strQueryCreateTimersTable = "CREATE TABLE IF NOT EXISTS timers (level INT PRIMARY KEY, time INT );";
	private string strQueryCreatePlayersTable 		= "CREATE TABLE IF NOT EXISTS players (name TEXT PRIMARY KEY, bestscore INT, latestscore INT, level INT );";
	private string strQueryCreateCollectiblesTable 	= "CREATE TABLE IF NOT EXISTS collectibles (id INTEGER PRIMARY KEY AUTOINCREMENT," +
		"playername TEXT,idlevel INT,idcheckpoint INT,idincheckpoint INT,taken INT,FOREIGN KEY (playername) REFERENCES players(name) );";


	private string strQueryInsertPlayer 	= "INSERT INTO players (name,bestscore,latestscore,level) VALUES(?,?,?,?);";
	private string strQueryInsertTimer 		= "INSERT INTO timers (level,time) VALUES(?,?);";
	private string strQueryInsertCollectible= "INSERT INTO collectibles (playername,idlevel,idcheckpoint,idincheckpoint,taken) VALUES(?,?,?,?,?);";

	private string strQuerySelectAllPlayers = "SELECT * FROM players;";
	private string strQuerySelectAllTimers = "SELECT * FROM timers;";
	private string strQuerySelectAllCollectibles = "SELECT * FROM collectibles;";
	private string strQuerySelectPlayer = "SELECT * FROM players WHERE name = ?;";
	private string strQuerySelectTimers = "SELECT * FROM timers WHERE level = ?;";


	private string strQueryUpdateBestTime	= "UPDATE timers SET time = ? WHERE level = ?;";
	private string strQueryUpdateBestscore	= "UPDATE players SET bestscore = ? WHERE name = ?;";
	private string strQueryUpdateAll 		= "UPDATE players SET bestscore = ?, latestscore = ?, level = ? WHERE name = ?;";
	private string strQueryUpdateLevelCollectibles = "UPDATE collectibles SET taken = ? WHERE idlevel = ? AND idcheckpoint = ? AND idincheckpoint = ? AND playername = ?;";
	private string strQuerySelectPlayersCount	= "SELECT COUNT(*) as count FROM players;";
	

	/// <summary>
	/// Prepared once in Init and reused through Reset and rebinding; they stay null until Init
	/// runs, so the members that use them depend on isInit.
	/// </summary>
	private SQLiteQuery qrSelectAllPlayers;
	private SQLiteQuery qrUpdatetAll;
	private SQLiteQuery qrUpdatetLevelCollectibles;
	private SQLiteQuery qrSelectAllCollectibles;


	//management
	bool changed = false;
	bool initialized = false;

	//gameplay
	public int levelMaxScore;

	#endregion fields



	
	/// <summary>
	/// Order matters: collectibles and profiles are written from the scene and the cache before
	/// changed forces the next read to reload from the database.
	/// </summary>
	protected override void GameEnd()
	{
		base.GameEnd();
		// update all the levels timer
		this.SetLevelBestTime(GameManager.manager.onGoingLevelName, TimeManager.manager.GamePlayTimeInSec);
		this.UpdateCollectiblesTable();
		this.UpdatePlayersTable();
		changed = true;
	}
	#region players
	
	private List<DBPlayer> _players = new List<DBPlayer>();
	public List<DBPlayer> players
	{
		get
		{
			// Rebuilt when empty or flagged changed; with no players at all, every access queries
			// the database again.
			if(_players.Count == 0 || changed)
			{
				_players.Clear();
				// Reset rewinds the prepared statements so that Step walks them from the first
				// row.
				qrSelectAllPlayers.Reset();
				qrSelectAllCollectibles.Reset();
				changed = false;
				while(qrSelectAllPlayers.Step())
				{
					// latestscore goes to currentScore and bestscore goes to bestScore, following
					// the constructor's parameter order.
					this._players.Add(new DBPlayer(qrSelectAllPlayers.GetString("name"), qrSelectAllPlayers.GetInteger("latestscore"), qrSelectAllPlayers.GetInteger("bestscore"), qrSelectAllPlayers.GetInteger("level")));
				}
				while(this.qrSelectAllCollectibles.Step())
				{
					CollectibleSerialize col = new CollectibleSerialize(qrSelectAllCollectibles.GetInteger("idlevel"), qrSelectAllCollectibles.GetInteger("idcheckpoint"), qrSelectAllCollectibles.GetInteger("idincheckpoint"), qrSelectAllCollectibles.GetInteger("taken") );

					// Each collectible row is attached to the profile whose name matches its
					// playername column.
					DBPlayer player = this._players.Find(p => p.name.Equals(this.qrSelectAllCollectibles.GetString("playername")));
					player.collectibles.Add(col);
				}
				
				// Sorted by name, so the indexes from PlayerIndex and currentPlayerIndex are
				// positions in this sorted order.
				this._players.Sort((p1, p2) => p1.name.CompareTo(p2.name));
			}
			return this._players;
		}
	}
	public List<string> playersNames
	{
		get
		{
			IEnumerable<string> playersNames = players.Select( player => player.name);
			return playersNames.ToList();
		}
	}
	public bool atLeastOnePlayerDefined
	{
		get
		{
			return this.players.Count > 0;
		}
	}
	
	public void UpdatePlayerTable(string playerName, int bestScore, int currentScore, int reachedLevel)
	{
		qrUpdatetAll.Reset();
		// Bind positions follow the placeholders in strQueryUpdateAll: bestscore, latestscore and
		// level, then the name in WHERE.
		qrUpdatetAll.BindAt(bestScore, 1);
		qrUpdatetAll.BindAt(currentScore, 2);
		qrUpdatetAll.BindAt(reachedLevel, 3);
		qrUpdatetAll.BindAt(playerName, 4);
		
		qrUpdatetAll.Step();
	}
	public void UpdateCollectible(int idlevel, int idcheckpoint, int idincheckpoint, int taken)
	{
		this.qrUpdatetLevelCollectibles.Reset();
		this.qrUpdatetLevelCollectibles.BindAt(taken, 1);
		this.qrUpdatetLevelCollectibles.BindAt(idlevel, 2);
		this.qrUpdatetLevelCollectibles.BindAt(idcheckpoint, 3);
		this.qrUpdatetLevelCollectibles.BindAt(idincheckpoint, 4);
		// The current player's name is bound into WHERE, so only that player's rows change.
		this.qrUpdatetLevelCollectibles.BindAt(this.currentPlayerName, 5);
		
		this.qrUpdatetLevelCollectibles.Step();
	}
	public void UpdateCollectiblesTable(List<CollectibleSerialize> cols)
	{
		foreach(CollectibleSerialize col in cols)
		{
			this.UpdateCollectible(col.idlevel, col.idcheckpoint, col.idincheckpoint, col.taken);
		}
	}
	public void UpdateCollectiblesTable()
	{
		// Takes a snapshot of the scene's collectibles for the ongoing level and writes it over
		// the current player's rows.
		this.UpdateCollectiblesTable(this.getCollectiblesListFromLevel(GameManager.manager.onGoingLevel));
	}
	public void UpdatePlayersTable()
	{
		// Writes every cached profile back, including any score or level edits made through the
		// setters below.
		foreach (DBPlayer player in players)
			UpdatePlayerTable(player.name, player.bestScore, player.currentScore, player.level);
	}

	public bool PlayerAlreadyExists(string playerName)
	{
		return this.players.Find(p => p.name.Equals(playerName)) != null;
	}
	private bool isPlayersTableEmpty
	{
		get{
			// A one-off query, released once count is read, unlike the prepared queries kept from
			// Init.
			SQLiteQuery query = SQL.manager.QUERY(this.strQuerySelectPlayersCount, false);
			query.Step();
			int count = query.GetInteger("count");
			query.Release();
			return count <= 0;
		}
	}
	#region currentPlayer
	// current player (defaut Player1)
	public string currentPlayerName
	{
		get
		{
			// With no stored name, the key is created holding an empty string, which matches no
			// profile.
			if(!PlayerPrefs.HasKey("PLAYERS_CURRENT_PLAYER_NAME"))
				this.currentPlayerName = string.Empty;
			
			return PlayerPrefs.GetString("PLAYERS_CURRENT_PLAYER_NAME");
		}
		set
		{
			PlayerPrefs.SetString("PLAYERS_CURRENT_PLAYER_NAME", value);
		}
	}
	public int currentPlayerIndex
	{
		get
		{
			return this.PlayerIndex(this.currentPlayerName);
		}
		set
		{
			// Negative values are ignored; a value past the end of players makes the list indexer
			// throw.
			if(value >= 0)
			{
				this.currentPlayerName = players[value].name;
			}
		}
	}
	public int currentPlayerBestScore
	{
		get
		{
			DBPlayer more = players.Find(p => p.name.Equals(currentPlayerName));
			
			// Returns -1 when no profile matches the current name; the getters below use the same
			// convention.
			return more != null ? more.bestScore : -1;
		}
	}
	public List<CollectibleSerialize> currentPlayerCollectibles
	{
		get
		{
			DBPlayer p = players.Find(pl => pl.name.Equals(currentPlayerName));
			return p != null ? p.collectibles : new List<CollectibleSerialize>();
		}
	}
	public int currentPlayerCollectiblesGotten
	{
		get
		{
			DBPlayer p = players.Find(pl => pl.name.Equals(currentPlayerName));
			int count = 0;
			if(p != null)
				foreach(CollectibleSerialize col in p.collectibles)
					if(col.taken == 1)
						count++;
			// Counts rows whose taken is 1; returns -1 when no profile matches.
			return p != null ? count : -1;
		}
	}
	public int currentPlayerScore
	{
		get
		{
			DBPlayer more = players.Find(p => p.name.Equals(currentPlayerName));
			
			return more != null ? more.currentScore : -1;
		}
		set
		{
			DBPlayer more = players.Find(p => p.name.Equals(currentPlayerName));
			
			if(more != null)
			{
				more.currentScore = value;
				// Also raises bestScore when beaten: a best of 12 and a score of 15 give a best of
				// 15. Only the cache changes until UpdatePlayersTable runs.
				more.bestScore = Mathf.Max(more.bestScore, more.currentScore);
			}
		}
	}
	public int currentPlayerReachedLevel
	{
		get
		{
			DBPlayer more = players.Find(p => p.name.Equals(currentPlayerName));
			
			return more != null ? more.level : -1;
		}
		set
		{
				DBPlayer more = players.Find(p => p.name.Equals(currentPlayerName));
				
				if(more != null)
				{
					// Only the cached profile changes; the database gets the new level on the next
					// UpdatePlayersTable.
					more.level = value;
				}
		}
	}

	#region Best time
	public float GetLevelBestTime(string levelName)
	{
		// The key joins the runtime type name and the level name; an unset level starts at
		// positive infinity.
		if(!PlayerPrefs.HasKey(this.GetType().ToString()+"_LevelBestTime_"+levelName))
			PlayerPrefs.SetFloat(this.GetType().ToString()+"_LevelBestTime_"+levelName, float.PositiveInfinity);
		return PlayerPrefs.GetFloat(this.GetType().ToString()+"_LevelBestTime_"+levelName);
		
	}
	public void SetLevelBestTime(string levelName, float newTime)
	{
		// Keeps the minimum: with 42.5 stored, 40 is saved and 50 leaves 42.5; any finite first
		// time replaces infinity.
		PlayerPrefs.SetFloat(this.GetType().ToString()+"_LevelBestTime_"+levelName, Mathf.Min( GetLevelBestTime(levelName) , newTime));
		
	}
	public void ResetLevelBestTime(string levelName)
	{
		PlayerPrefs.SetFloat(this.GetType().ToString()+"_LevelBestTime_"+levelName, float.PositiveInfinity);
		
	}
	#endregion
	public int PlayerIndex(string playerName)
	{
		DBPlayer more = players.Find(p => p.name.Equals(playerName));
		// Returns -1 when no profile has that name.
		return more != null ? players.IndexOf(more) : -1;
	}
	#endregion currentPlayer
	

	#endregion players
	
	#region manage list
	

	public void AddPlayer(string playerName)
	{
		// Cached edits are written first, because setting changed makes the next read reload from
		// the database and drop them.
		UpdatePlayersTable();
		
		// The new profile starts with both scores and the level at 0.
		SQL.manager.QUERY(this.strQueryInsertPlayer, true, playerName, 0, 0, 0);
		changed = true;
		SQL.manager.SaveDatabaseToFileEffective();
		
	}
	void AddCollectibles(List<CollectibleSerialize> collectibles)
	{
		UpdatePlayersTable();
		// Existing rows are updated before the new ones are inserted, all for the current player.
		UpdateCollectiblesTable(this.currentPlayerCollectibles);
		foreach(CollectibleSerialize col in collectibles)
		{
			SQL.manager.QUERY(this.strQueryInsertCollectible, true, this.currentPlayerName, col.idlevel, col.idcheckpoint, col.idincheckpoint, col.taken);
		}
		changed = true;
		SQL.manager.SaveDatabaseToFileEffective();
		
	}

	List<CollectibleSerialize> getCollectiblesListFromLevel(int level)
	{
		List<CollectibleSerialize> l = new List<CollectibleSerialize>();
		
		// Checkpoint index i and child index j are only array and child positions, so
		// FetchCollectiblesInLevel must see the same order to match rows.
		GameObject[] checkpoints = GameObject.FindGameObjectsWithTag("Checkpoint");
		for(int i = 0; i < checkpoints.Length; i++)
		{
			Transform collectibles = checkpoints[i].transform.FindChild("Collectibles");
			
			Transform[] c = new Transform[collectibles.childCount];
			for(int j = 0; j < checkpoints[i].transform.FindChild("Collectibles").childCount; j++)
				c[j] = checkpoints[i].transform.FindChild("Collectibles").GetChild(j);
			
			for(int j = 0; j < c.Length; j++)
			{
				// An inactive collectible counts as taken (1), and an active one as not taken (0).
				CollectibleSerialize col = new CollectibleSerialize(level, i, j, c[j].gameObject.activeSelf ? 0 : 1);
				l.Add(col);
				
			}
		}
		return l;
	}
	#endregion manage list
	
	
	void Awake()
	{
		// The first instance survives scene loads; any later one destroys its own object.
		if(!manager)
		{
			manager = this;
			DontDestroyOnLoad(gameObject);
		}
		else
			Destroy(gameObject);
	}
	
	
	protected override void myStart ()
	{
		StartCoroutine("Init");
	}
	protected override void Play()
	{
		StartCoroutine(this.PlayCR(GameManager.manager.onGoingLevel));
	}
	IEnumerator PlayCR(int level)
	{
		// Waits until Init has prepared the queries that the players list reads from.
		while(!this.isInit)
			yield return null;

		this.currentPlayerScore = 0;
		// if player advences in the game it stocks the new advance
		if(currentPlayerReachedLevel < level)
		{
			// A level beyond the reached one gets fresh rows from the scene, and levelMaxScore is
			// the number of collectibles found under checkpoints.
			List<CollectibleSerialize> newList = getCollectiblesListFromLevel(level);
			
			levelMaxScore = newList.Count();
			AddCollectibles(newList);

			currentPlayerReachedLevel = level;

			UpdatePlayersTable();
		}
		else
		{
			// For a level already reached, the maximum is instead the count of objects tagged
			// Collectibles.
			levelMaxScore = GameObject.FindGameObjectsWithTag("Collectibles").Count();
		}
		
	}
	public void FetchCollectiblesInLevel(int level)
	{
		// The score is rebuilt from zero: each stored taken collectible adds one and is hidden in
		// the scene.
		this.currentPlayerScore = 0;
		GameObject[] checkpoints = GameObject.FindGameObjectsWithTag("Checkpoint");
		for(int i = 0; i < checkpoints.Length; i++)
		{
			Transform collectibles = checkpoints[i].transform.FindChild("Collectibles");
			
			Transform[] c = new Transform[collectibles.childCount];
			for(int j = 0; j < checkpoints[i].transform.FindChild("Collectibles").childCount; j++)
				c[j] = checkpoints[i].transform.FindChild("Collectibles").GetChild(j);
			
			for(int j = 0; j < c.Length; j++)
			{
				// Matched on level, checkpoint index and child index, the same triple
				// getCollectiblesListFromLevel writes.
				CollectibleSerialize col = this.currentPlayerCollectibles.Find(x => x.idlevel == level && x.idcheckpoint == i && x.idincheckpoint == j);
				if(col != null && col.taken == 1)
				{
					this.currentPlayerScore++;
					c[j].gameObject.SetActive(false);
				}
				
			}
		}
	}

	IEnumerator Init()
	{
		// Polls each frame until SQL.manager reports ready.
		while(!SQL.manager.isReady)
			yield return null;
		
		SQL.manager.QUERY(this.strQueryCreatePlayersTable, true);
		SQL.manager.QUERY(this.strQueryCreateTimersTable, true);
		SQL.manager.QUERY(this.strQueryCreateCollectiblesTable, true);

		// A default Player1 is created only for an empty table in single-player mode, and it
		// becomes the current player.
		if(isPlayersTableEmpty && !allowMultiplePlayers)
		{
			SQL.manager.QUERY(this.strQueryInsertPlayer, true, "Player1", 0, 0, 0);
			this.currentPlayerName = "Player1";
		}
		
		// These queries are kept for reuse, and isInit is set only after all four exist.
		qrSelectAllPlayers = SQL.manager.QUERY(strQuerySelectAllPlayers, false);
		qrUpdatetAll = SQL.manager.QUERY(strQueryUpdateAll, false);
		qrUpdatetLevelCollectibles = SQL.manager.QUERY(strQueryUpdateLevelCollectibles, false);
		qrSelectAllCollectibles = SQL.manager.QUERY(strQuerySelectAllCollectibles, false);
		
		this.isInit = true;
	}
	
}
