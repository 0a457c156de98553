using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A node used for AStar
/// </summary>
public class Node
{
	/// <summary>
    /// This node id
    /// </summary>
	public readonly ulong m_id;

	/// <summary>
    /// This node's position
    /// </summary>
	public Vector3 m_position;

	/// <summary>
    /// Nodes that are connected to this node
    /// </summary>
	public UInt64List m_adjacents;
	/// <summary>
	/// Neighbour positions kept until SetAdjacents turns them into ids.
	/// </summary>
	private List<Vector3> m_tempAdj;

	/// <summary>
    /// Static id to increment for new instances
    /// </summary>
	private static ulong s_id = 0;

	/// <summary>
    /// Static list of all existing nodes
    /// </summary>
	private static SortedDictionary<ulong, Node> s_nodes = new SortedDictionary<ulong, Node>();

	/// <summary>
	/// Empties the list, so that a mesh computed again (a level played again) starts afresh
	/// </summary>
	public static void Clear() { s_nodes.Clear(); s_id = 0; }

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="p_position">This node's position</param>
	/// <param name="p_adjacents">This node's adjacent nodes</param>
	public Node(Vector3 p_position, List<Vector3> p_adjacents)
    {
        // Ids come from a shared counter and the node registers itself, so each constructed node
        // joins the global table.
        m_id = s_id;
		m_position = p_position;
		m_tempAdj = p_adjacents;
		s_id++;
		s_nodes.Add(m_id, this);
    }

	/// <summary>
    /// Sets this node's adjacent ids
    /// </summary>
	public void SetAdjacents()
    {
        m_adjacents = new UInt64List();
        foreach (Node item in s_nodes.Values)
        {
            // Uses the implicit Vector3 conversion; neighbours are matched by exact position.
            if (m_tempAdj.Contains(item))
            {
				m_adjacents.Add(item.m_id);
            }
        }
	}

	/// <summary>
    /// Gets a node by its id
    /// </summary>
    /// <param name="p_id">Node's id</param>
    /// <returns>equivalent node</returns>
    public static Node Get(ulong p_id)
    {
        // Throws KeyNotFoundException for an id no longer in the table.
        return s_nodes[p_id];
	}

	/// <summary>
    /// Removes duplicates in the nodes list and reconstructs the list without overlap
    /// </summary>
    public static void Clean()
    {
        // Counter restarts at 0, so rebuilt nodes reuse low ids.
        s_id = 0;
        Dictionary<Vector3, List<Vector3>> cleaner = new Dictionary<Vector3, List<Vector3>>();
        List<Node> toDelete = new List<Node>();
        foreach (Node item in s_nodes.Values)
        {
            // The dictionary key is the node's position via the implicit conversion, so a later
            // node at the same exact position adds its adjacents to that entry, and a node already
            // merged as a near duplicate is skipped; both go with the old nodes.
            if (cleaner.ContainsKey(item) || toDelete.Contains(item))
            {
                if (cleaner.ContainsKey(item))
                    foreach (ulong item2 in item.m_adjacents)
                        if (!cleaner[item].Contains(Get(item2)))
                            cleaner[item].Add(Get(item2));
                toDelete.Add(item);
                continue;
            }
            else
            {
                Node itemDuplicate = GetDuplicate(item);
                List<Vector3> temp = new List<Vector3>();
                if (itemDuplicate != null)
                {
                    toDelete.Add(itemDuplicate);
                    foreach (ulong item2 in itemDuplicate.m_adjacents)
                    {
                        Vector3 adjFrDupli = Get(item2);
                        if (!temp.Contains(adjFrDupli))
                        {
                            temp.Add(adjFrDupli);
                        }
                    }
                }
                toDelete.Add(item);
                foreach (ulong item2 in item.m_adjacents)
                {
                    Vector3 adjFrItem = Get(item2);
                    if (!temp.Contains(adjFrItem))
                    {
                        temp.Add(adjFrItem);
                    }
                }
                // Each kept position maps to the union of adjacent positions from the node and its
                // near duplicate.
                cleaner.Add(item, temp);
            }
        }
        foreach (Node item in toDelete)
        {
            s_nodes.Remove(item.m_id);
        }
        foreach (KeyValuePair<Vector3,List<Vector3>> item in cleaner)
        {
			// The constructor registers the node in s_nodes; SetAdjacents must be run again on the
			// new nodes.
			Node newNode = new Node(item.Key,item.Value);

        }
	}

	/// <summary>
    /// Finds if a node already exists
    /// </summary>
    /// <param name="p_nodePos">Node's position to verify</param>
    /// <returns>If exists</returns>
    public static bool Exists(Vector3 p_nodePos)
    {
        foreach (Vector3 item in s_nodes.Values)
        {
            if (Vector3.Distance(item, p_nodePos) < 0.01f)
            {
                return true;
            }
        }
        return false;
	}

	/// <summary>
    /// Finds a duplicated node
    /// </summary>
    /// <param name="p_node">Node to verify</param>
    /// <returns>If a duplicate was found</returns>
    public static Node GetDuplicate(Node p_node)
    {
        foreach (Node item in s_nodes.Values)
        {
            // Within 0.1 units counts as a duplicate; Exists uses a tighter 0.01.
            if (Vector3.Distance(item, p_node) < 0.1f && item.m_id != p_node.m_id)
            {
                return item;
            }
        }
        return null;
	}

	/// <summary>
    /// Returns closest node to position
    /// </summary>
    /// <param name="p_position">A position</param>
    /// <returns>Closest node</returns>
    public static Node CloseTo(Vector3 p_position)
    {
        Node closest = null;
        float distance = -1;
        foreach (Node item in s_nodes.Values)
        {
            float temp = Vector3.Distance(item.m_position, p_position);
            // Nodes farther than 10 units are ignored, so null is returned when none is that
            // close.
            if (temp > 10f)
            {
                continue;
            }
            if(distance < 0 || temp < distance)
            {
                distance = temp;
                closest = item;
            }
        }
        return closest;
	}

	/// <summary>
	/// Listing of all the nodes
	/// </summary>
	/// <returns>list of nodes</returns>
	public static SortedDictionary<ulong, Node>.ValueCollection GetAll()
    {
        return s_nodes.Values;
    }

	/// <summary>
    /// Implicit convertor that converts a Node to a Vector3
    /// </summary>
    /// <param name="p_node">Node to convert from</param>
    /// <returns>Node's position</returns>
    public static implicit operator Vector3(Node p_node)
    {
        // Throws NullReferenceException for a null node.
        return p_node.m_position;
    }
}
