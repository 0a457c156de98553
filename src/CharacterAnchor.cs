using UnityEngine;
using System.Collections;
using System;

public class CharacterAnchor : BackBone
{
	const float c_Power = 12.5f;		//Power du personnage
	const float c_MaxSpeed = 3.5f;		//Vitesse max de rotaion p/s au début du grapple
	const float c_MinSpeed = 1.5f;		//Vitesse min de rotaion p/s en fin de grapple

	bool m_EndOfGrab;
	float m_RotationSpeed;			//vitesse angulaire actuelle
	float m_Angle;					//Angle entre l'ancre et le personnage
	int m_ClockWise;				// sens de rotation -1 correspond au horaire

	GameObject m_GrabGO;			//GameObject grab

	GameObject m_AnchorHelper;		//Instantiate from resource, une fléche qui indique le sens de lancé

	public event Action AnchorGrabbed;
	public event Action AnchorReleased;

	//Propriété
	public bool endOfGrab { get {return m_EndOfGrab; } }
	public int clockWise { get { return m_ClockWise; } }
	public GameObject grabGO { get { return m_GrabGO; } }

	protected override void myStart()
	{
		base.myStart();
		CharacterManager.manager.onAnchorGrabbed += grabAnchor;
		ScenarioManager.manager.PlayerDied += PlayerDied;
	}

	protected override void Play()
	{
		base.Play();
		m_AnchorHelper = (GameObject)Instantiate(Resources.Load("AnchorOrientationArrow"));
		iTween.Init(m_AnchorHelper);

		m_AnchorHelper.transform.localScale = Vector3.zero;
	}

	public void grabAnchor(Vector3 previousCharacterPos)
	{
		m_GrabGO = CharacterManager.manager.CIa;
		m_EndOfGrab = false;
		transform.parent = m_GrabGO.transform;

		// The sign of the dot product says which side of the anchor's right axis the character
		// came from; that side sets the swing direction.
		if(Vector3.Dot(m_GrabGO.transform.right, m_GrabGO.transform.position - previousCharacterPos) < 0)
		{
			m_ClockWise = -1; // on considère que le sens trigo est dans le sens de la montre
		}
		else
		{
			m_ClockWise = 1;
		}

		// anchorCR is started by name so that PlayerDied can stop it with
		// StopCoroutine("anchorCR").
		StartCoroutine("anchorCR");
		if(AnchorGrabbed != null)
			AnchorGrabbed();
	}
	
	public void releaseAnchor(TouchData td)
	{
		m_EndOfGrab = true;
		transform.parent = null;

		Fabric.EventManager.Instance.PostEvent("SFX_Grappin", Fabric.EventAction.StopSound);
		Fabric.EventManager.Instance.SetParameter("SFX_Jump", "JumpIntensity", 6f, null);
		Fabric.EventManager.Instance.PostEvent("SFX_Jump", Fabric.EventAction.PlaySound);

		if(AnchorReleased != null)
			AnchorReleased();
	}

	public void changeDir()
	{
		m_ClockWise = -m_ClockWise;
		Fabric.EventManager.Instance.SetParameter("SFX_Jump", "JumpIntensity", 2f, null);
		Fabric.EventManager.Instance.PostEvent("SFX_Jump", Fabric.EventAction.PlaySound);
	}
	
	IEnumerator anchorCR()
	{
		Vector3 anchorPos = m_GrabGO.transform.position;
		Vector3 dirToLookat = Vector3.zero;

		// The anchor's collider must be a CapsuleCollider, otherwise this cast throws; its radius
		// is used as the swing radius.
		float radius = ((CapsuleCollider)m_GrabGO.collider).radius;
		float MinY = anchorPos.y - radius;
		float MaxY = anchorPos.y + radius/2;

		// Zeroing local y puts the character level with the anchor before it is snapped onto the
		// circle of the given radius.
		transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
		transform.position = anchorPos + (transform.position-anchorPos).normalized*radius;
		// Kinematic while swinging, so physics does not fight RotateAround; it is switched back
		// off only after the loop ends.
		rigidbody.isKinematic = true;

		m_Angle = Vector3.Angle(m_GrabGO.transform.forward, (transform.position - anchorPos).normalized);
		m_RotationSpeed = c_MaxSpeed;
		
		dirToLookat = ComputeDirToLookAt(anchorPos, radius);
		
		m_AnchorHelper.transform.position = transform.position;
		m_AnchorHelper.transform.rotation = Quaternion.LookRotation(-dirToLookat,transform.up);
		showArrow();

		while (!m_EndOfGrab)
		{
			// While paused the swing waits here, frame after frame, until the game resumes.
			while (GameManager.manager.isPaused)
			{
				yield return null;
			}
			
			anchorPos = m_GrabGO.transform.position;
			
			MinY = anchorPos.y - radius;
			MaxY = anchorPos.y + radius/2;
			
			dirToLookat = ComputeDirToLookAt(anchorPos, radius);
			// Tilts the launch direction 25% toward the swing tangent on the side given by
			// clockWise.
			dirToLookat = Vector3.Lerp(dirToLookat, clockWise * Vector3.Cross(dirToLookat, transform.forward), 0.25f);
			
			m_AnchorHelper.transform.position = Vector3.Lerp(m_AnchorHelper.transform.position, transform.position+dirToLookat.normalized*c_MaxSpeed, 10*Time.deltaTime);
			m_AnchorHelper.transform.rotation = Quaternion.LookRotation(-dirToLookat,transform.up);
			
			Debug.DrawRay(transform.position, dirToLookat);
			
			yield return null;
		}
		
		rigidbody.isKinematic = false;
		// 0 at MinY (one radius below the anchor) and 1 at MaxY (half a radius above), so it can
		// fall outside 0..1.
		float interpolation = (transform.position.y - MinY)/(MaxY-MinY);
		
		hideArrow();
		
		dirToLookat.Normalize();
		// Launch speed is 12.5 at interpolation 0 and 9.375 at interpolation 1, so higher releases
		// launch slower.
		dirToLookat *= c_Power - interpolation*c_Power/4;
		
		rigidbody.velocity = dirToLookat;
		m_GrabGO = null;
	}

	void showArrow()
	{
		iTween.ScaleTo(m_AnchorHelper, Vector3.one, 1);
	}
	
	void hideArrow()
	{
		iTween.ScaleTo(m_AnchorHelper, Vector3.zero, 1);
	}
	
	private Vector3 ComputeDirToLookAt(Vector3 anchorPos, float radius)
	{
		m_Angle = Vector3.Angle(m_GrabGO.transform.forward, (transform.position - anchorPos).normalized);
		// The grapple sound fires on each frame the angle lies between 50 and 60 degrees while
		// moving in the swing direction.
		if(m_Angle < 60 && m_Angle > 50)
		{
			if(-Mathf.Sign(transform.localPosition.x) == clockWise)
			{
				Fabric.EventManager.Instance.PostEvent("SFX_Grappin", Fabric.EventAction.PlaySound);
			}
		}
		// Speed drops by 2 over 180 degrees: 3.5 at 0 degrees and 2.5 at 90, then it is clamped to
		// the range 1.5..3.5.
		m_RotationSpeed = c_MaxSpeed - m_Angle/180*2;
		m_RotationSpeed = (m_RotationSpeed > c_MaxSpeed) ? c_MaxSpeed : m_RotationSpeed;
		m_RotationSpeed = (m_RotationSpeed < c_MinSpeed) ? c_MinSpeed : m_RotationSpeed;
		
		// The step is speed*75 degrees per second, so 3.5 gives 262.5 degrees per second.
		transform.RotateAround(anchorPos, (float)m_ClockWise*m_GrabGO.transform.up, m_RotationSpeed*75f*Time.deltaTime);
		transform.rotation = Quaternion.LookRotation(m_GrabGO.transform.up, -m_GrabGO.transform.forward);
		return Vector3.Cross(transform.position - m_GrabGO.transform.position, transform.forward).normalized * (float)-clockWise;
	}

	void PlayerDied()
	{
		// The coroutine is stopped first, so its post-loop launch code never runs after a death;
		// the grabbed anchor is dropped here instead, and Die and ReSpawn see to the rigidbody.
		StopCoroutine("anchorCR");
		m_GrabGO = null;
		hideArrow();
		releaseAnchor(null);
	}
}
