/*
 * Drives the main camera as a single persistent manager built on BackBone. On Play a video build
 * sends the camera along chained Curvy spline paths; otherwise it creates CharacterCamPoint behind
 * the character, gathers the BaryPoint of each object tagged cameraPoint and starts UpdateCamera,
 * a physics-step loop that runs while isPlaying. Each step BasicFollowCam picks a target pose from
 * the character manager's state: swinging around the current anchor, framing a level transition,
 * or following CharacterCamPoint, which ComputeCharacterPoint places from the active BaryPoints
 * and the character's speed. Pause stops the loop and Resume restarts it, while ScenarioManager's
 * death events move the camera to the active checkpoint.
 */
using UnityEngine;
using System.Collections;

public class CameraManager : BackBone {
	public delegate GameObject CameraStateHandler();
	public enum STATE { follow, fixe, rail, baryCentre}

	public static CameraManager manager;
	public STATE state = STATE.follow;
	public BaryPoint[] baryPoints;
	public GameObject baryLookAtGO;
	public GameObject CharacterGO;
	public GameObject CharacterCamPoint;
	public GameObject baryCameraGO;
	/// <summary>
	/// Object framed while the character manager is in transitionLevel; it has to be set before
	/// that state, because BasicFollowCam reads its transform on every step.
	/// </summary>
	private GameObject m_FocusTransitionLevel;
	public GameObject FocusTransitionLevel {
		get { return m_FocusTransitionLevel;}
		set {m_FocusTransitionLevel = value;}
	}
	public float distanceCamera;
	/// <summary>
	/// Set true by a death that leaves lives to spare, and false again on respawn and on Play.
	/// </summary>
	public bool shouldReFocusOnPlayer = false;
	private Vector3 velocity = new Vector3 ();
	private Vector3 lookAtVelocity = new Vector3 ();
	public float delayTpDeath;
	private float timerTpDeath =0f;
	public float maxZoomMan;
	public float maxZoom;
	private bool isDeathCam = false;
	private float defaultZoom;
	public float m_WantedZoom;
	private float m_LerpPosValue= 5.0f;
	private float m_LerpLookValue = 1.0f;
	private float m_CurrentSpeedToReach;
	/// <summary>
	/// Normal easing rate; the anchor and transition states lower the target rate to 2.
	/// </summary>
	public float c_SpeedToReach = 7f; 
	public float driftK = 0.5f;
	public bool testBarycentre = false;
	public float accMagnitude;
	public float maxVelocityMagnitude;

	/// <summary>
	/// The first instance becomes manager and survives scene loads; any later instance destroys its
	/// own GameObject, so only one camera manager stays alive.
	/// </summary>
	private void Awake (){
		if(!manager){
			manager = this;
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy(gameObject);
		}
	}

	protected override void myStart(){
		base.myStart();
		StartCoroutine(RegisterToCharacterManager());
	}
	/// <summary>
	/// Subscribes to ScenarioManager's PlayerDied and PlayerRespawn only once
	/// CharacterManager.manager exists, checking again every frame until then.
	/// </summary>
	IEnumerator RegisterToCharacterManager(){
		while(CharacterManager.manager == null){
			yield return null;
		}
		ScenarioManager.manager.PlayerDied += playerDie;
		ScenarioManager.manager.PlayerRespawn += playerRespawn;
	}

	protected override void Play (){
		base.Play();

		// A video build hands the main camera to a SplineWalker on the CurvyCamera paths under
		// CameraCurves, starting with the first one found, and skips the follow setup below.
		if(GameManager.manager.m_VideoBuild){
			baryCameraGO = Camera.main.gameObject;
			Camera.main.farClipPlane = 2000f;
			curvyCams = GameObject.Find("CameraCurves").GetComponentsInChildren<CurvyCamera>();
			baryCameraGO.AddComponent<SplineWalker>();
			StartCoroutine("VideoCamera", curvyCams[0]);
			return;
		}
		CharacterGO = GameObject.FindGameObjectWithTag("character");
		m_CurrentSpeedToReach = c_SpeedToReach;
		isDeathCam = false;
		shouldReFocusOnPlayer = false;


		//creation of character point
		CharacterCamPoint = new GameObject ();
		CharacterCamPoint.name = "CharacterCamPoint";
		CharacterCamPoint.transform.parent = CharacterGO.transform;
		// Parenting first lets localPosition place the point 10 units behind the character along
		// its local z; it is then detached so it no longer moves with the character, and turned to
		// face it.
		CharacterCamPoint.transform.localPosition = new Vector3(0f,0f,-10f);
		CharacterCamPoint.transform.parent = null;
		CharacterCamPoint.transform.LookAt (CharacterGO.transform);


		//creation of baryCentre camera
		if(CharacterCamPoint){
			baryCameraGO = Camera.main.gameObject;
		}
		// Starting the camera at the point's pose means the first easing step begins from behind
		// the character instead of from wherever the camera was.
		baryCameraGO.transform.position = CharacterCamPoint.transform.position;
		baryCameraGO.transform.rotation = CharacterCamPoint.transform.rotation;

		//init defaultZoom
		defaultZoom = LevelManager.manager.currentLevelParameter.DefaultZoom;

		//init velocity
		velocity = Vector3.zero;

		//fecth all the baryPoint on the current level
		GameObject[] bp = GameObject.FindGameObjectsWithTag("cameraPoint");
		// Rebuilt on every Play so that points from an earlier level are dropped; every object
		// tagged cameraPoint needs a BaryPoint, since ComputeCharacterPoint reads each entry.
		baryPoints = null;
		baryPoints = new BaryPoint[bp.Length];
		for(int i = 0; i < bp.Length; i++){
			baryPoints[i] = bp[i].GetComponent<BaryPoint>();
		}

		//Add the target game object
		baryLookAtGO = GameObject.FindGameObjectWithTag("baryLookAt");
		// Started by name so that Pause and Resume can stop it through the same string.
		StartCoroutine ("UpdateCamera");
	}

	protected override void Menu(){
		base.Menu();
		testBarycentre = false;
	}
	protected override void Resume(){
		base.Resume();
		// A cutscene leaves the camera's loop running, so it is stopped before one starts again.
		if(!GameManager.manager.m_VideoBuild){
			StopCoroutine ("UpdateCamera");
			StartCoroutine ("UpdateCamera");
		} else {
			// Carries on with the path the walker is on, not the first one.
			StopCoroutine ("VideoCamera");
			StartCoroutine ("VideoCamera", baryCameraGO.GetComponent<SplineWalker>().Spline.GetComponent<CurvyCamera>());
		}
	}

	protected override void OnDestroy (){
		testBarycentre = false;

		base.OnDestroy();
	}

	protected override void GameEnd (){
		testBarycentre = false;
		base.GameEnd();
	}

	protected override void Pause(){
		base.Pause();
		// base.Pause has already cleared isPlaying, so the loop would end at its next check
		// anyway; stopping it here freezes the camera at once.
		if(!GameManager.manager.m_VideoBuild){
			StopCoroutine ("UpdateCamera");
		} else {
			StopCoroutine("VideoCamera");
		}
	}

	/// <summary>
	/// Waits for the physics step between passes, so the camera moves in step with the rigidbody it
	/// follows; the loop ends as soon as a handler clears isPlaying.
	/// </summary>
	protected IEnumerator UpdateCamera () {
		while(isPlaying){
			BasicFollowCam();
			yield return new WaitForFixedUpdate();
		}
	}

	/// <summary>
	/// Works out a wanted position and rotation, then eases the camera toward them at a rate that
	/// itself eases toward the target rate of the current state.
	/// </summary>
	private void BasicFollowCam(){
		Vector3 wantedPosition = Vector3.zero;
		Quaternion wantedRotation = Quaternion.identity;
		float speedToReach = c_SpeedToReach;
		CharacterManager.STATE cmState = CharacterManager.manager.state;

		// Anchored: the camera sits defaultZoom units along the anchor's up axis and looks at a
		// point 2 units to the anchor's right or left, depending on clockWise, so the view leads
		// the swing.
		if(cmState == CharacterManager.STATE.anchor){
			if(CharacterManager.manager.CIa!= null){
				speedToReach = 2f;
				baryLookAtGO.transform.position = CharacterManager.manager.CIa.transform.position;
				wantedPosition = CharacterManager.manager.CIa.transform.position + CharacterManager.manager.CIa.transform.up  * defaultZoom;
				if(CharacterManager.manager.clockWise == 1){
					wantedRotation = Quaternion.LookRotation(baryLookAtGO.transform.position + CharacterManager.manager.CIa.transform.right * 2 - wantedPosition, Vector3.up);
				} else {
					wantedRotation = Quaternion.LookRotation(baryLookAtGO.transform.position - CharacterManager.manager.CIa.transform.right * 2 - wantedPosition, Vector3.up);
				}
			}
		} else if(cmState == CharacterManager.STATE.transitionLevel){
			speedToReach = 2f;
			// The spot lies 10 units behind the focus object along its forward axis and 1 unit up.
			wantedPosition = m_FocusTransitionLevel.transform.position + m_FocusTransitionLevel.transform.forward * -10f + Vector3.up * 1;
			// Aims from the camera's current position at the character, not from the wanted
			// position.
			wantedRotation = Quaternion.LookRotation(CharacterGO.transform.position - baryCameraGO.transform.position, Vector3.up);
		} else {
				ComputeCharacterPoint();
				wantedPosition = CharacterCamPoint.transform.position;
				wantedRotation = CharacterCamPoint.transform.rotation;
		}
		// The rate falls fast (10) and rises slowly (2.5). With a 0.02 s step, going from 7 toward
		// 2 gives t = 0.2, so the rate becomes 6 after one step; going from 2 toward 7 gives t =
		// 0.05, so it becomes only 2.25.
		float i = speedToReach < m_CurrentSpeedToReach ? 10.0f : 2.5f;
		m_CurrentSpeedToReach = Mathf.Lerp(m_CurrentSpeedToReach, speedToReach, i * Time.deltaTime);
		// Each step covers the fraction rate × deltaTime of the remaining gap, for example 7 ×
		// 0.02 = 0.14, so the camera closes in ever more slowly and never lands exactly on the
		// target.
		baryCameraGO.transform.position = Vector3.Lerp (baryCameraGO.transform.position, wantedPosition, m_CurrentSpeedToReach * Time.deltaTime);
		baryCameraGO.transform.rotation = Quaternion.Lerp (baryCameraGO.transform.rotation, wantedRotation, m_CurrentSpeedToReach * Time.deltaTime);
	}

	/// <summary>
	/// Averages zoom and offset over the active BaryPoints, then eases CharacterCamPoint toward a
	/// spot on the character's flattened forward axis; during a death camera it only turns the
	/// point to keep facing the character.
	/// </summary>
	private void ComputeCharacterPoint () {
		if(!isDeathCam){
			float intAddZoom = 0;
			Vector2 vector2AddAngle = Vector2.zero;
			int zoomCount = 0;
			int angleCount = 0;
			foreach(BaryPoint bp in baryPoints){
				if(bp.isActive){
					if(bp.useZoom){
						intAddZoom += bp.zoom;
						++zoomCount;
					}
					if(bp.usePonderation){
						vector2AddAngle += bp.ponderation;
						++angleCount;
					}
				}
			}
			// With no active zooming point the level's default zoom is used; otherwise the mean is
			// used, so zooms of -8 and -12 give -10.
			if(zoomCount != 0){
				intAddZoom /= zoomCount;
			} else {
				intAddZoom = defaultZoom;
			}
			
			if(angleCount != 0){
				vector2AddAngle /= angleCount;
			}
			
			// k is the speed as a fraction of 13, so at 6.5 units/s k = 0.5 and the zoom gains
			// Lerp(0, -5, 0.5) = -2.5; Mathf.Lerp clamps k at 1, which caps the change at -5.
			float k = CharacterManager.manager.rigidbody.velocity.magnitude / 13f; //13 is aproximatly the max velocity
			Vector3 _forward = CharacterGO.transform.forward;
			// Zeroing y keeps the offset horizontal, so the character pitching up or down does not
			// raise or lower the camera point.
			_forward.y = 0;
			_forward = _forward.normalized;
			intAddZoom += Mathf.Lerp(0, -5, k);
			// A negative zoom puts the point behind the character, and this keeps it at most 25
			// units behind.
			intAddZoom = Mathf.Max(intAddZoom, -25f);
			// The averaged ponderation adds x along the character's right and y straight up, and
			// the point moves 4 × deltaTime of the way toward that spot on each step.
			CharacterCamPoint.transform.position = Vector3.Lerp (CharacterCamPoint.transform.position,  (CharacterGO.transform.position + _forward * intAddZoom) + Vector3.up * vector2AddAngle.y + CharacterGO.transform.right * vector2AddAngle.x, 4f * Time.deltaTime);
			CharacterCamPoint.transform.LookAt (CharacterGO.transform);
		} else {
			CharacterCamPoint.transform.LookAt (CharacterGO.transform);
		}
	}

	/// <summary>
	/// The camera jumps to the checkpoint only while lives is above 1; otherwise it stays where it
	/// is.
	/// </summary>
	public void playerDie(){
		if(ScenarioManager.manager.lives > 1){
			shouldReFocusOnPlayer = true;
			StartCoroutine(TeleportCamToCheckpoint());
		}
	}
	public void StartDeathCam(){
		StartCoroutine(deathCamCR());
	}

	/// <summary>
	/// isDeathCam freezes CharacterCamPoint's position in ComputeCharacterPoint, and this coroutine
	/// just waits until TeleportCamToCheckpoint clears it.
	/// </summary>
	IEnumerator deathCamCR(){
		isDeathCam = true;
		while(isDeathCam){
			yield return null;
		}
	}

	void playerRespawn(){
		shouldReFocusOnPlayer = false;
	}

	/// <summary>
	/// After 1.3 s the camera and CharacterCamPoint are both moved to the active checkpoint's
	/// position minus its forward axis times (defaultZoom - 5), facing it. With defaultZoom 10 that
	/// is 5 units behind it. Moving both keeps the follow code from easing back from the old spot,
	/// and clearing isDeathCam then frees the point; the checkpoint halo follows 0.5 s later.
	/// </summary>
	private IEnumerator TeleportCamToCheckpoint(){
		yield return new WaitForSeconds (1.3f);
		Transform tf = baryCameraGO.transform;
		Vector3 target = ScenarioManager.manager.listOfCheckpoint[ScenarioManager.manager.checkPointActiveID].transform.position 
			- ScenarioManager.manager.listOfCheckpoint[ScenarioManager.manager.checkPointActiveID].transform.forward * (defaultZoom - 5f);
		CharacterCamPoint.transform.position = target;
		tf.position = target;
		baryCameraGO.transform.LookAt(ScenarioManager.manager.listOfCheckpoint[ScenarioManager.manager.checkPointActiveID].transform);
		CharacterCamPoint.transform.rotation =  baryCameraGO.transform.rotation;
		isDeathCam = false;
		yield return new WaitForSeconds (0.5f);
		ScenarioManager.manager.setCheckpointHalo();
	}

	/**
	 * @param tp : allows you to know if we should tp on barycenter or gradualy move toward it
	 */
	private void moveToBaryCentre (bool tp) {
		Vector3 center = Vector3.zero;
		Vector3 ponderedLookAtPoint = Vector3.zero;	
		Vector3 posCoefNormalization = new Vector3(1,1,1);
		float zoom = defaultZoom;

		bool hasForwardPointer = false;
		Vector3 forwardPointerAcc = Vector3.zero;
		int forwardPointerCount = 0;

		Vector3 backwardTarget = CharacterCamPoint.transform.position; //character position

		if(CharacterManager.manager.state == CharacterManager.STATE.anchor){
			if(CharacterManager.manager.CIa!= null){
				baryLookAtGO.transform.position = CharacterManager.manager.CIa.transform.position;
				center = CharacterManager.manager.CIa.transform.position + CharacterManager.manager.CIa.transform.up  * defaultZoom;
				if(CharacterManager.manager.clockWise == 1){
					baryLookAtGO.transform.position += CharacterManager.manager.CIa.transform.right * 2;
				} else {
					baryLookAtGO.transform.position += CharacterManager.manager.CIa.transform.right * -2;
				}
			}
		} else {
			center += backwardTarget;

			baryLookAtGO.transform.localPosition = Vector3.zero;
			foreach(BaryPoint bp in baryPoints){
				if(bp.isActive){

					float dist = Vector3.Distance(backwardTarget, bp.transform.position);
					Vector3 pos;
					if(bp.usePonderation){
						pos = bp.transform.position + bp.ponderation.x * bp.transform.right + bp.ponderation.y * bp.transform.up;
					} else {
						pos = bp.transform.position;
					}

					Vector3 lookAtPt = new Vector3(0,0,0);
					if(bp.useLookAtPonderation){
						lookAtPt += bp.lookAtPonderation;
					}

					float k = 0f;
					if(dist > 0.5f){
						if(bp.useCoef){
							k = bp.coef/dist;
						} else {
							//default cas
							k = 1f/dist;
						}
					} else {
						k = 1;
					}

					if(bp.useZoom){
						zoom+= bp.zoom;
					}

					if(bp.lookForward){
						hasForwardPointer = true;
						forwardPointerCount += 1;
						forwardPointerAcc += bp.transform.forward;
					}


					posCoefNormalization += new Vector3(k,k,k);

					center += new Vector3(pos.x * k, pos.y * k, pos.z * k);

					ponderedLookAtPoint += lookAtPt * k;
				}
			}

			// Divided once, after the loop, like the centre, so the look-at point is a weighted mean.
			ponderedLookAtPoint.x = ponderedLookAtPoint.x/posCoefNormalization.x;							
			ponderedLookAtPoint.y = ponderedLookAtPoint.y/posCoefNormalization.y;
			ponderedLookAtPoint.z = ponderedLookAtPoint.z/posCoefNormalization.z;

			lookAtVelocity = changeVelocity(lookAtVelocity, ponderedLookAtPoint, baryLookAtGO.transform.localPosition);
			baryLookAtGO.transform.position += lookAtVelocity * Time.deltaTime;
		}


		if(zoom < maxZoom){
			CharacterCamPoint.transform.localPosition = new Vector3(0,0,maxZoom	);

		}else{
			float maxZoomByVelocity = CharacterGO.rigidbody.velocity.magnitude/maxZoomMan;
			zoom += (maxZoom-zoom)*maxZoomByVelocity*10;
			zoom = Mathf.Lerp(defaultZoom, zoom, Time.deltaTime);
			CharacterCamPoint.transform.localPosition = new Vector3(0,0,zoom);
		}


		center.x = center.x/posCoefNormalization.x;							
		center.y = center.y/posCoefNormalization.y;
		center.z = center.z/posCoefNormalization.z;
		if(tp){
			baryCameraGO.transform.position = center;
		} else {
			if((baryCameraGO.transform.position - center).magnitude > 0.5f){
				velocity = changeVelocity(velocity, center, baryCameraGO.transform.position);
			} else {
				velocity = Vector3.zero;
			}
		}
		
		Quaternion newOrientation = Quaternion.identity;

		if(hasForwardPointer){
			forwardPointerAcc /= forwardPointerCount;
			newOrientation = Quaternion.LookRotation(forwardPointerAcc, Vector3.up);
		} else {
			newOrientation = Quaternion.LookRotation(baryLookAtGO.transform.position - baryCameraGO.transform.position);
		}
		
		baryCameraGO.transform.rotation = Quaternion.Lerp(baryCameraGO.transform.rotation,newOrientation, 1);
		Vector3 target = baryCameraGO.transform.position + velocity * Time.deltaTime;
		baryCameraGO.transform.position = Vector3.Lerp(baryCameraGO.transform.position, target, m_LerpPosValue * Time.deltaTime);
	}
	
	private Vector3 changeVelocity (Vector3 oldVelocity, Vector3 newPos, Vector3 currentPos) {
		Vector3 newVelocity = oldVelocity;
		Vector3 acc = (newPos - currentPos).normalized * accMagnitude;

		newVelocity += acc * Time.deltaTime;
		newVelocity = (newVelocity.normalized * Mathf.Clamp(newVelocity.magnitude,  0,Mathf.Lerp(maxVelocityMagnitude*0.1f, maxVelocityMagnitude, Mathf.Clamp01((newPos - currentPos).magnitude/20f)) ));

		Vector3 pv = Vector3.Cross(newVelocity, acc);
		if(Mathf.Approximately(pv.magnitude, 0) == false){
			pv.Normalize();
			Vector3 pa = Vector3.Cross(pv ,acc.normalized);
			newVelocity = (pa * Vector3.Dot(pa, newVelocity) * driftK + acc.normalized * Vector3.Dot(acc.normalized, newVelocity)).normalized * newVelocity.magnitude;
		}


		return newVelocity;
	}

	/// <summary>
	/// Filled from the children of CameraCurves when a video build plays; the first entry starts
	/// the flight.
	/// </summary>
	private CurvyCamera[] curvyCams;

	/// <summary>
	/// Plays one CurvyCamera path: it assigns the path to the walker when needed, sets the camera
	/// rotation from the blended angles on each frame while the walker moves, and then chains to
	/// nextCurve.
	/// </summary>
	private IEnumerator VideoCamera(CurvyCamera curSpline){
		SplineWalker sw = baryCameraGO.transform.GetComponent<SplineWalker>();
		// A resumed path keeps the walker where it was; only a new path starts it from its beginning.
		if(sw.Spline != curSpline.transform.GetComponent<CurvySpline>()){
			sw.Spline = curSpline.transform.GetComponent<CurvySpline>();
			sw.Speed = curSpline.speed;
			sw.SetOrientation = false;
			sw.StartCoroutine ("Init");
			// Starting at angleStart means the blend below begins without a jump in rotation.
			baryCameraGO.transform.rotation = Quaternion.Euler(curSpline.angleStart);
		}

		float distMax = Vector3.Distance(baryCameraGO.transform.position, sw.Spline.Interpolate(1));
		float dist = Vector3.Distance(baryCameraGO.transform.position, sw.Spline.Interpolate(1)) / distMax;

		float bx = curSpline.angleStart.x;
		float by = curSpline.angleStart.y;
		float bz = curSpline.angleStart.z;

		float x = bx;
		float y = by;
		float z = bz;

		Debug.LogWarning(curSpline.angleStart);
		Debug.LogWarning(curSpline.angleEnd);
		
		while(sw.isWalking){
			Debug.LogError(x + " / " + y + " / " + z);
			// The remaining distance to the path end is turned into a spline parameter, and its
			// complement blends the angles from angleStart to angleEnd.
			dist = 1 - sw.Spline.DistanceToTF(Vector3.Distance(baryCameraGO.transform.position, sw.Spline.Interpolate(1)));
			
			// Each Euler component blends on its own with t clamped to 0–1, so a y going from 0 to
			// 90 is 22.5 at t = 0.25.
			x = Mathf.Lerp(bx, curSpline.angleEnd.x, dist);
			y = Mathf.Lerp(by, curSpline.angleEnd.y, dist);
			z = Mathf.Lerp(bz, curSpline.angleEnd.z, dist);

			baryCameraGO.transform.rotation = Quaternion.Euler(new Vector3(x,y,z));

			yield return null;
		}

		// A new coroutine takes over the next path in the chain once the walker stops; a null
		// nextCurve ends the flight there.
		if(curSpline.nextCurve != null){
			StartCoroutine("VideoCamera", curSpline.nextCurve);
		}
	}
}
