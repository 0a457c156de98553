/*
 * Holds one instance through the static manager field and, on that instance, a table of per-level
 * settings keyed by level name: collision textures for grip and jump, an id, a default zoom, a
 * material and a music name. currentLevelParameter looks up the entry for the level name held by
 * GameManager. LevelParameter is a read-only holder for one entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoBehaviour {

	public static LevelManager manager;
	private Dictionary<string,LevelParameter> m_LevelList = new Dictionary<string, LevelParameter>();

	void Awake()
	{
		// A later copy destroys its whole game object and returns before filling, so only the
		// first instance ever holds a table.
		if (!manager)
		{
			manager = this;
		}
		else
		{
			Destroy(this.gameObject);
			return;
		}

		FillDictionary ();
	}	

	void FillDictionary()
	{
		// Arguments go grip texture, jump texture, id, default zoom, material, music name; a
		// missing or non-texture resource becomes null through as, and a repeated key would make
		// Add throw.
		m_LevelList.Add ("Tutoriel",
		                 new LevelParameter (Resources.Load ("Textures/CollisionTexture/TEMP_tex_blank") as Texture2D,
		                                     Resources.Load ("Textures/CollisionTexture/TEMP_tex_red") as Texture2D,
		                                     1,
		                                     -15,
		                                     Resources.Load ("Materials/mat__zoneAggripTuto") as Material,
		                                     "M_Music_Tuto"));

		m_LevelList.Add ("Level1",
		                 new LevelParameter (Resources.Load ("Textures/CollisionTexture/Giant_legv3_col") as Texture2D,
		                                     Resources.Load ("Textures/CollisionTexture/Giant_legv3_col_wall") as Texture2D,
		                                     2,
		                                     -17,
		                                     Resources.Load ("Materials/mat__zoneAggrip") as Material,
		                                     "M_MusicLevel_01"));

		m_LevelList.Add ("Level2",
		                 new LevelParameter (Resources.Load ("Textures/CollisionTexture/TEMP_tex_blank") as Texture2D,
		                                     Resources.Load ("Textures/CollisionTexture/TEMP_tex_red") as Texture2D,
		                                     3,
		                                     -17,
		                                     Resources.Load ("Materials/mat_avantBrasAGR") as Material,
		                                     "M_MusicLevel_02"));

		m_LevelList.Add ("Test Spider",
		                 new LevelParameter (Resources.Load ("Textures/CollisionTexture/TEMP_tex_blank") as Texture2D,
		                                     Resources.Load ("Textures/CollisionTexture/TEMP_tex_red") as Texture2D,
		                                     4,
		                                     -17,
		                                     Resources.Load ("Materials/mat__zoneAggrip") as Material,
		                                     ""));

		// Shares id 4 with the Test Spider entry, so ids do not tell these two apart.
		m_LevelList.Add ("MainMenu",
		                 new LevelParameter (Resources.Load ("Textures/CollisionTexture/TEMP_tex_blank") as Texture2D,
		                                     Resources.Load ("Textures/CollisionTexture/TEMP_tex_red") as Texture2D,
		                                     4,
		                                     -17,
		                                     Resources.Load ("Materials/mat__zoneAggrip") as Material,
		                                     "M_MusicMenu"));
	}

	/// <summary>
	/// Returns the live dictionary, so changes made by callers affect every later lookup.
	/// </summary>
	public Dictionary<string, LevelParameter> levelList {
		get {
			return m_LevelList;
		}
	}

	public LevelParameter currentLevelParameter
	{
		// A level name that is not one of the five keys throws KeyNotFoundException.
		get{ return m_LevelList[GameManager.manager.onGoingLevelName];}
	}
}

public class LevelParameter
{
	private int m_id;
	private Texture2D m_WallGripTex;
	private Texture2D m_WallJumpTex;
	private float m_DefaultZoom;
	private Material m_LierreMat;
	private string m_MusicLevel;

	/// <summary>
	/// The id comes third in the argument list though it is the first field; nothing can change
	/// after construction, since every property only reads.
	/// </summary>
	public LevelParameter(Texture2D wallGripTex, Texture2D wallJumpTex, int id, float defaultZoom, Material lierreMat, string musicLevel)
	{
		m_id = id;
		m_WallGripTex = wallGripTex;
		m_WallJumpTex = wallJumpTex;
		m_DefaultZoom = defaultZoom;
		m_LierreMat = lierreMat;
		m_MusicLevel = musicLevel;
	}

	public int id {
		get {
			return m_id;
		}
	}

	public Texture2D WallGripTex {
		get {
			return m_WallGripTex;
		}
	}

	public Texture2D WallJumpTex {
		get {
			return m_WallJumpTex;
		}
	}

	public float DefaultZoom {
		get {
			return m_DefaultZoom;
		}
	}

	public Material LierreMat {
		get {
			return m_LierreMat;
		}
	}

	public string MusicLevel {
		get {
			return m_MusicLevel;
		}
	}
}
