/*
 * Moves this object along PathFinder routes toward the object held by CharacterManager.manager,
 * using a three-state machine driven from Update. The node graph is built once in Start. When the
 * target enters m_trigger while the follower is idle, a search runs from the node nearest this
 * object to the node nearest the target. Each finished search installs its route, switches to
 * following and immediately launches the next search, so the route keeps being refreshed during
 * the chase. Each frame of following turns toward the next node, moves forward, and drops a node
 * once it is within m_advanceEpsilon; the chase stops when the target is within m_goalEpsilon.
 */
using UnityEngine;

/// <summary>
/// Path follower that uses the pathfinder script to follow a target (like a chaser).
/// </summary>
[RequireComponent(typeof(PathFinder))]
public class PathFollower : MonoBehaviour
{
    #region DELEGATES
	public delegate void PathFollowerEvent();
    public event PathFollowerEvent StartFollow;
    public event PathFollowerEvent TargetReached;
    #endregion

    #region MEMBERS
	public DistantTrigger m_trigger;
    public float m_speed = 5f;
    public float m_rotationSpeed = 5f;
    public float m_advanceEpsilon = 1f;
    public float m_reComputeEpsilon = 2f;
    public float m_goalEpsilon = 5f;

    private PathFinder m_pf;
    private Node m_nextNode;
    private UInt64List m_route;
    private UInt64List m_altRoute;
    private State m_state = State.IDLE;
    private enum State
    {
        IDLE,
        COMPUTING,
        FOLLOWING
    }
    private GameObject m_target;
    private GameObject m_dummy;
    #endregion

	#region PRIVATE METHODS
	private void Awake()
	{
		m_pf = GetComponent<PathFinder>();
		// Both search outcomes lead back to OnStartFollow, so searching repeats until the target
		// is reached or leaves node range.
		m_pf.ComputeFinished += SetupPath;
		m_pf.ComputeFinishedNoPath += SetupNoPath;
		m_trigger.OnEnter += TriggerEnter;
	}
	private void OnDestroy()
	{
		m_trigger.OnEnter -= TriggerEnter;
	}
	private void Start()
	{
		m_pf.ComputeMesh();

		m_target = CharacterManager.manager.gameObject;
		m_dummy = new GameObject(  "dummy"); // used for rotation
		// Parenting keeps the dummy at this object's position; only its rotation is used, as the
		// goal rotation for Slerp.
		m_dummy.transform.parent = this.transform;
		m_dummy.transform.position = this.transform.position;
	}
	private void Update()
	{
		switch (m_state)
		{
			case State.IDLE:
				OnIdle();
				break;
			case State.COMPUTING:
				OnComputing();
				break;
			case State.FOLLOWING:
				OnFollowing();
				break;
		}
	}
	
	private void OnStartFollow()
	{
		// A target farther than 10 units from every node is out of the track's reach: the chase ends.
		Node endNode = Node.CloseTo(m_target.transform.position);
		if (endNode == null)
		{
			m_state = State.IDLE;
			return;
		}
		ulong startIndex = Node.CloseTo(this.transform.position).m_id;
		ulong endIndex = endNode.m_id;


		// Overwrites the inspector value with how far the target stands from its nearest node; a
		// target 3.2 units from the end node gives 3.2.
		m_reComputeEpsilon = Vector3.Distance(Node.Get(endIndex).m_position, m_target.transform.position);
		m_pf.PathFind((int)startIndex, (int)endIndex);
	}
	private void OnTargetReached()
	{
		m_state = State.IDLE;
		// The search still running would set following again when it ends.
		m_pf.StopAllCoroutines();
	}
	
	
	
	private void SetupPath(NodePath p_np)
	{
		m_state = State.FOLLOWING;
		m_route = p_np.m_route;
		// Following starts at the route's first node, the one nearest this object when the search
		// began.
		m_nextNode = Node.Get(m_route[0]); 
		OnStartFollow();
	}
	private void SetupNoPath()
	{
		// State is left unchanged, so a follower still computing keeps waiting on the new search.
		OnStartFollow();
	}
	private void TriggerEnter(Collider other)
	{
		// Only an idle follower starts searching: a chase already runs its own searches.
		if (other.gameObject == m_target && m_state == State.IDLE)
		{
			m_state = State.COMPUTING;
			OnStartFollow();
		}
	}
	#region STATES METHODS
	private void OnIdle()
	{
		
	}
	private void OnComputing()
	{
		
	}
	private void OnFollowing()
	{
		// Rotation
		if (m_nextNode != null)
		{
			m_dummy.transform.LookAt(m_nextNode.m_position);
			
			// Slerp by deltaTime times m_rotationSpeed eases the turn: at 60 fps and speed 5, each
			// frame covers about 8% of the remaining angle.
			this.transform.rotation = Quaternion.Slerp(this.transform.rotation, m_dummy.transform.rotation, Time.deltaTime * m_rotationSpeed);
			// Translate works in local space by default, so motion follows the current facing
			// rather than the exact direction to the node.
			this.transform.Translate(Vector3.forward * m_speed * Time.deltaTime);
		}
		
		// Check target //
		float distance = Vector3.Distance(this.transform.position, m_target.transform.position);
		
		
		// The goal test comes first, so reaching the target stops the chase before any node is
		// consumed.
		if (distance < m_goalEpsilon)
		{
			OnTargetReached();
		}
		else
		{
			// Check next node //
			distance = Vector3.Distance(this.transform.position, m_nextNode.m_position);
			
			if (distance < m_advanceEpsilon)
			{
				if (m_route.Count > 1)
				{
					// Reached nodes leave from the front, making index 0 the next waypoint.
					m_route.RemoveAt(0);
					m_nextNode = Node.Get(m_route[0]);
				}
				else
				{
					// At the last node a new search starts, while the follower keeps heading to
					// that node.
					OnStartFollow();
				}
			}
		}
	}
	#endregion
	#endregion
}
