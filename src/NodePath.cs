using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Corresponds to a route between two points.
/// </summary>
public class NodePath
{
	/// <summary>
	/// Shared counter that gives every path, including copies made at a fork, its own id; it is
	/// never reset, so ids keep growing across searches.
	/// </summary>
	public static int s_id = 0;
	public readonly int m_id;

	public UInt64List m_route { get; private set; }
	public List<float> m_length { get; private set; }
	public UInt64 m_currentIndex { get; private set; }
	public UInt64 m_endIdx { get; private set; }
	public bool m_canContinue { get; private set; }
	

	/// <summary>
	/// A new path starts at a single node with a cumulative length of 0, so m_length always has one
	/// entry per node in m_route.
	/// </summary>
	public NodePath(UInt64 p_startIdx, UInt64 p_endIdx)
	{
		m_route = new UInt64List();
		m_route.Add(p_startIdx);
		m_length = new List<float>();
		m_length.Add(0);

		m_endIdx = p_endIdx;
		m_canContinue = true;

		m_id = NodePath.s_id;
		NodePath.s_id++;
	}

	/// <summary>
	/// Copy used when a search branches: route and lengths are duplicated so the branch can grow
	/// without changing the parent, and the copy gets a fresh id.
	/// </summary>
	public NodePath(NodePath p_refPath)
	{
		m_route = new UInt64List(p_refPath.m_route);
		m_length = new List<float>(p_refPath.m_length);
		m_endIdx = p_refPath.m_endIdx;
		m_currentIndex = p_refPath.m_currentIndex;
		m_canContinue = true;

		m_id = NodePath.s_id;
		NodePath.s_id++;
	}

	/// <summary>
	/// Add a node in the route.
	/// </summary>
	/// <param name="p_nodeIndex">Target node index.</param>
	public void Add(UInt64 p_nodeIndex)
	{
		// Nodes already on the route are ignored, so a route never contains a loop and m_length
		// stays aligned with m_route.
		if (!m_route.Contains(p_nodeIndex))
		{
			Node last = Node.Get(m_route.Last);
			Node toAdd = Node.Get(p_nodeIndex);

			// Each entry holds the total distance from the start, e.g. hops of 3 and 4 give
			// lengths 0, 3, 7.
			m_length.Add(m_length[m_length.Count - 1] + Vector3.Distance(last, toAdd));
			m_route.Add(p_nodeIndex);
			m_currentIndex = p_nodeIndex;
		}
	}


	/// <summary>
	/// Move to the route to the next node (with the smallest length between last and next node).
	/// </summary>
	public void MoveNext()
	{
		Node last = Node.Get(m_route.Last);
		UInt64 next;
		// Candidates are the neighbours of the last node that are not yet on the route; when none
		// remain the path is marked as unable to continue.
		UInt64List adj = new UInt64List(last.m_adjacents);

		if (m_route.Count > 1)
			adj.Remove(m_route.Last);

		foreach (UInt64 id in last.m_adjacents)
		{
			if (this.m_route.Contains(id))
				adj.Remove(id);
		}

		if (adj.Count > 0)
		{
			m_canContinue = true;

			UInt64 minIndex = 0;
			float minDist = -1;

			// With several candidates the nearest neighbour by straight-line distance is taken;
			// ties keep the first one found.
			if (adj.Count == 1)
			{
				next = adj[0];
			}
			else
			{
				foreach (UInt64 id in adj)
				{
					if (minDist == -1)
					{
						minIndex = id;
						minDist = Vector3.Distance(last, Node.Get(id));
					}
					else
					{
						float dist = Vector3.Distance(last, Node.Get(id));

						if (dist < minDist)
						{
							minDist = dist;
							minIndex = id;
						}
					}
				}
				next = minIndex;
			}

			m_currentIndex = next;
			Add(next);
		}
		else
		{
			m_canContinue = false;
		}

	}
	
	/// <summary>
	/// End of the route is reached ?
	/// </summary>
	/// <returns><c>true</c>, if we're at the end, <c>false</c> otherwise.</returns>
	public bool EndReached()
	{
		// A path is finished only when its last node is the destination, not when it merely passes
		// near it.
		if (m_route.Last == m_endIdx)
		{
			Log.Message(SENDER.OBTAVO, m_route.Last + " = " + m_endIdx + " ?");
		}
		return m_route.Last == m_endIdx;
	}


	/// <summary>
	/// Check if current node has a fork, which means multiple path are available.
	/// </summary>
	/// <returns><c>true</c>, if has a fork, <c>false</c> otherwise.</returns>
	public bool HasFork()
	{
		Node last = Node.Get(m_route.Last);
		UInt64List adj = new UInt64List(last.m_adjacents);

		if (m_route.Count > 1)
		{
			UInt64 prec = m_route[m_route.Count - 2];

			foreach (UInt64 id in last.m_adjacents)
			{
				if (m_route.Contains(id))
					adj.Remove(id);
			}
			if (last.m_adjacents.Contains(prec))
				adj.Remove(prec);
		}

		return adj.Count > 1;
	}


	/// <summary>
	/// Get all the forks available from last node.
	/// </summary>
	/// <returns>List of nodes that are forks.</returns>
	public List<Node> GetFork()
	{
		Node last = Node.Get(m_route.Last);
		List<Node> nodes = new List<Node>();
		UInt64List fork = new UInt64List(last.m_adjacents);

		foreach (UInt64 id in last.m_adjacents)
		{
			if (this.m_route.Contains(id))
				fork.Remove(id);
		}

		if (m_route.Count > 1)
		{
			UInt64 prec = m_route[m_route.Count - 2];
			fork.Remove(prec);
		}

		foreach (UInt64 fId in fork)
		{
			nodes.Add(Node.Get(fId));
		}

		return nodes;
	}

	// Comparer class //
	public class Comparer : IComparer<NodePath>
	{
		public Comparer(){}

		/// <summary>
		/// Orders paths by total length so the shortest sorts first; the result is only -1, 0 or 1.
		/// </summary>
		public int Compare(NodePath x, NodePath y)
		{
			float dif = x.m_length[x.m_length.Count - 1] - y.m_length[y.m_length.Count - 1];

			if (dif > 0)
				return 1;
			if (dif < 0)
				return -1;
			return 0;
		}
	}
}
