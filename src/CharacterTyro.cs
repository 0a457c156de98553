/*
 * Carries the character along a zipline spline. grabTyro points the SplineWalker at the spline
 * beside the grabbed object, moves that object's GFX onto the character and speeds up its
 * animation. Update then calls releaseTyro once the walker stops. releaseTyro puts the GFX back,
 * clears the spline, zeroes velocity, hides the zipline and forces the air state. A later player
 * death shows it again through enableTyro.
 */
using UnityEngine;

public class CharacterTyro : BackBone
{

	public float splineWalkSpeed;

	private SplineWalker sw;
	private Transform GFX;
	private Vector3 initPos;

	private GameObject m_TyroGO;

	private bool hasStartWalking = false;


	protected override void myStart()
	{
		sw = GetComponent("SplineWalker") as SplineWalker;
		ScenarioManager.manager.PlayerDied += enableTyro;

		
	}

	protected override void Play()
	{
		base.Play();
		hasStartWalking = false;
		sw.enabled = false;
	}

	private void setSpline(CurvySplineBase spline)
	{
		sw.Spline = spline;
	}

	public void grabTyro(GameObject tyro)
	{
		m_TyroGO = tyro;

		setSpline(m_TyroGO.transform.parent.FindChild("Curvy Spline").GetComponent<CurvySplineBase>());
		sw.enabled = true;
		sw.Speed = splineWalkSpeed;
		// Hack pour s'assurer que tyro commence pas au dernier point de la spline
		sw.StartCoroutine("Init");

		hasStartWalking = true;

		GFX = m_TyroGO.transform.parent.Find("GFX");
		initPos = GFX.position;

		// Multiplied here and divided in releaseTyro, so each grab must be matched by one release
		// to keep the clip at its normal speed.
		GFX.animation["Take 001"].speed *= 5f;

		GFX.parent = transform;
		GFX.transform.position = transform.position; // Celon snap
		Fabric.EventManager.Instance.PostEvent("SFX_Fly");
	}
	
	public void releaseTyro()
	{
		// On le détache de la spline
		hasStartWalking = false;


		GFX.parent = m_TyroGO.transform.parent;
		GFX.animation["Take 001"].speed /= 5f;
		GFX.transform.position = initPos;

		// On réinit les variables
		hasStartWalking = false;
		sw.Spline = null;
		sw.enabled = false;

		rigidbody.velocity = Vector3.zero;

		m_TyroGO.transform.parent.gameObject.SetActive(false);

		// On nullifie le ref de Gfx
		GFX = null;

		CharacterManager.manager.ForceState(CharacterManager.STATE.air);
	}

	private void enableTyro()
	{
		// m_TyroGO keeps its value after release, so this shows the last zipline ridden again;
		// before any grab it does nothing.
		if (m_TyroGO)
		{
			m_TyroGO.transform.parent.gameObject.SetActive(true);
		}
	}
	
	protected override void Update()
	{
		base.Update();

		

		// Because releaseTyro clears hasStartWalking, the release runs once per ride.
		if (hasStartWalking && !sw.isWalking)
		{
			releaseTyro();
		}
	}

	public Transform tyroGFX
	{
		get {return GFX;}
	}
}
