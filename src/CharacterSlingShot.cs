using UnityEngine;


/// <summary>
/// Turns a drag gesture into a launch velocity and drives the aiming rune that previews it.
/// </summary>
public class CharacterSlingShot : MonoBehaviour
{
	private const float c_PowerCoef = 2;

	private const float c_PowerRef = 1.0f;

	private const float c_TheoricalPower = 5.0f;
	private const float c_DistFactor = 50.0f;

	private const float c_MaxPower = 12.0f;
	private const float c_MinPower = 1.0f;

	private const float c_ArrowDistFactor = 5.0f;

	private float truePower = 0.0f;

	private CharacterManager characterManager;

	private Transform m_GUIRune;
	private Transform m_PJauge;
	private Transform m_ArrowTip;


	// Use this for initialization
	void Start ()
	{
		m_GUIRune = transform.Find("ReorientateGUI");
		// Both handlers are subscribed and never unsubscribed here.
		CharacterManager.manager.onSlinging += SlingShot;
		CharacterManager.manager.PreSlinging += ReposArrow;

		Transform[] children = m_GUIRune.GetComponentsInChildren<Transform>(true);

		foreach (Transform tr in children)
		{
			// The gauge and arrow children are found by exact name; if either is missing,
			// ReposArrow fails.
			if (tr.name == "rune_orientation_puissance")
				m_PJauge = tr;
			else if (tr.name == "rune_orientation_fleche")
				m_ArrowTip = tr;
		}

	}

	/// <summary>
	/// Slings the shot.
	/// </summary>
	/// <param name="td">Td.</param>
	public void SlingShot(TouchData td)
	{
		// No launch happens while the body is kinematic.
		if (!(rigidbody.isKinematic))
		{
			CharacterManager.manager.m_LastInputPosition = this.transform.position;

			// Get the normalized touch direction 
			Vector3 touchDir = -(td.end - td.origin).normalized;
			//Get the movement force based on a reference value (should be 1 for a perfect input)
			float distCoef = Mathf.Max(1.5f, Vector2.Distance(td.end, td.origin)/c_DistFactor);

			truePower = (distCoef * c_TheoricalPower > c_MaxPower) ? c_MaxPower :  distCoef * c_TheoricalPower;
			// Because distCoef is at least 1.5, power is always at least 7.5, so this minimum
			// clamp never triggers.
			truePower = (truePower <= c_MinPower) ? c_MinPower : truePower;

			// The drag is inverted, slingshot style, and only its x and y are mapped onto the
			// character's right and up axes.
			rigidbody.velocity = (this.transform.right * touchDir.x + this.transform.up * touchDir.y) * truePower ;

			// The sound intensity receives the raw distCoef, which is not capped at the power
			// limit.
			Fabric.EventManager.Instance.SetParameter("SFX_Jump", "JumpIntensity", distCoef,null);
			Fabric.EventManager.Instance.PostEvent("SFX_Jump");
		}
	}

	public void ReposArrow(TouchData td)
	{

		// The direction is not negated here, so the rune points along the drag, opposite to the
		// launch.
		Vector3 touchDir = td.end - td.origin;
		touchDir = touchDir.normalized;
		Vector3 worldDir = Vector3.zero;

		float distCoef = Mathf.Max(1.5f, Vector2.Distance(td.end, td.origin)/c_DistFactor);

		truePower = (distCoef * c_TheoricalPower > c_MaxPower) ? c_MaxPower :  distCoef * c_TheoricalPower;
		truePower = (truePower <= c_MinPower) ? c_MinPower : truePower;

		// Mise à jour de la rotation de la rune
		// La direction dans l'espace du joueur
		worldDir = transform.TransformDirection(touchDir);

		// LookRotation needs a non-zero direction; a zero-length drag leaves the rune as it was.
		if (worldDir != Vector3.zero)
		{
			// La rotation de la rune GUI
			m_GUIRune.rotation = (Quaternion.LookRotation(
				worldDir, 
				transform.forward));
		}

		// Mise à jour de la jauge
		m_ArrowTip.transform.localPosition = new Vector3(m_ArrowTip.transform.localPosition.x, m_ArrowTip.transform.localPosition.y, -((truePower/5.0f)));
		Vector3 scale = new Vector3((truePower/10.0f), (truePower/10.0f), (truePower/10.0f));
		m_ArrowTip.localScale = scale;
		m_PJauge.localScale = scale;
	}



}
