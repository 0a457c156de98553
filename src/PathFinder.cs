/*
 * Turns a mesh collider into a graph of waypoint nodes, then searches that graph for the shortest
 * route, spreading the search over frames. ComputeMesh must run before any search. It reads the
 * collider's shared mesh in world space and builds triangles keyed by their index. It then links
 * neighbouring triangles, creates Node objects from each triangle's sub-points, and finally
 * rebuilds m_points from Node's own registry after Node.Clean. PathFind starts the FindPath
 * coroutine, which keeps a list of candidate NodePath routes, extends the shortest one each frame
 * and prunes any that cannot beat it. The result is reported through ComputeFinished with the
 * winning route, or through ComputeFinishedNoPath.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using System.Collections;


public class PathFinder : MonoBehaviour
{
    public delegate void PathEvent(NodePath p_bestPath);
    public event PathEvent ComputeFinished;
    public delegate void NoPathEvent();
    public event NoPathEvent ComputeFinishedNoPath;

    public GameObject m_go;
    public Dictionary<int, MeshTriangle> m_triangles;
    public Dictionary<int, Node> m_points;
    public NodePath m_bestPath { get; private set; }
    public NodePath m_actualPath;

    private bool m_computing = false;


	#region Public methods
    public void ComputeMesh()
    {
        // init //
        Node.Clear();
        m_triangles = new Dictionary<int, MeshTriangle>();
        m_points = new Dictionary<int, Node>();
        Dictionary<int, Vector3> vertices;


        // Vertices are local to the object and converted with TransformPoint below, so node
        // positions are world coordinates as they stand when ComputeMesh runs.
        Mesh mesh = m_go.GetComponent<MeshCollider>().sharedMesh;

        // Create triangles //
        for (int i = 0; i < mesh.triangles.Length; i += 3)
        {
            Vector3 a, b, c;
            // mesh.triangles holds three vertex indices per triangle, so triangle i/3 uses entries
            // i, i+1 and i+2; for i = 6 that is triangle 2.
            int ai = mesh.triangles[i];
            int bi = mesh.triangles[i + 1];
            int ci = mesh.triangles[i + 2];

            a = m_go.transform.TransformPoint(mesh.vertices[ai]);
            b = m_go.transform.TransformPoint(mesh.vertices[bi]);
            c = m_go.transform.TransformPoint(mesh.vertices[ci]);


            // A fresh dictionary per triangle, keyed by mesh vertex index; a triangle repeating a
            // vertex index would make Add throw on the duplicate key.
            vertices = new Dictionary<int, Vector3>();
            vertices.Add(ai, a);
            vertices.Add(bi, b);
            vertices.Add(ci, c);

            MeshTriangle newTri = new MeshTriangle(vertices, i / 3);

            m_triangles.Add(i / 3, newTri);
        }

        // Configure each triangle adjacents //
        foreach (MeshTriangle tri in m_triangles.Values)
        {
            // Adjacency is worked out in its own pass because every triangle must exist before
            // neighbours can be found.
            tri.GetAdjacent(m_triangles);
        }


        // Create points //
        foreach (MeshTriangle tri in m_triangles.Values)
        {
            List<Vector3> points = tri.m_subPoints;

            // Sub-point i pairs with adjacent triangle i, and the loop stops at the shorter list,
            // so surplus sub-points get no node.
            for (int i = 0; i < points.Count && i < tri.m_adjacent.Count; i++)
            {
                Node newNode = new Node(points[i], tri.m_adjacent[i].m_subPoints);
                m_points.Add((int)newNode.m_id, newNode);
            }
        }

        // Configure adjacents for each points //
        foreach (Node n in m_points.Values)
        {
            n.SetAdjacents();
        }

        // REDO //
        Node.Clean();
        // After Node.Clean, Node's registry decides which nodes remain: m_points is emptied,
        // refilled from Node.GetAll and the adjacents are set again.
        m_points.Clear();
        

        foreach(Node node in Node.GetAll())
        {
            m_points.Add((int)node.m_id, node);
        }

        foreach(Node n in m_points.Values)
        {
            n.SetAdjacents();
        }

    }

    /// <summary>
    /// Computes available route from start point to destination.
    /// </summary>
    /// <param name="p_from">Starting point node index.</param>
    /// <param name="p_to">Destination point node index.</param>
    public void PathFind(int p_from, int p_to)
    {
        // Returns at once; the outcome arrives later through one of the two events.
        StartCoroutine(FindPath(p_from, p_to));
    }
	#endregion


	#region Private methods

    public IEnumerator FindPath(int p_from, int p_to)
    {
        List<NodePath> l_routes = new List<NodePath>();
        // The search starts from one route holding only the start node, with cumulative length 0.
        l_routes.Add(new NodePath((UInt64)p_from, (UInt64)p_to));
        m_computing = true;
        // The first step waits a frame: a search ending at once would start its listener's next
        // search inside this one, and so on without end.
        yield return null;
        
        while (m_computing)
        {
            List<NodePath> l_newPath = new List<NodePath>();

            //Sort routes by smallest length
            l_routes.Sort(new NodePath.Comparer());


            // Get smallest length path //
            NodePath l_path = l_routes[0];
            // After sorting with NodePath.Comparer, index 0 holds the smallest total length; with
            // candidates of 3.0 and 5.5, the 3.0 route is expanded.
            m_actualPath = l_path;

            // If end path reach, stop
            if (l_path.EndReached())
            {
                // The first route taken from the front while standing on the end node wins, as no
                // candidate was shorter.
                m_bestPath = l_path;
                m_computing = false;
                break;
            }

            // If node has forks, create new routes from forks
            if (l_path.HasFork())
            {
                // Each copy duplicates the route and appends one fork node; MoveNext below extends
                // the original from the same set of unvisited neighbours.
                List<Node> l_forks = l_path.GetFork();

                foreach (Node l_fork in l_forks)
                {
                    NodePath l_forkPath = new NodePath(l_path);

                    l_forkPath.Add(l_fork.m_id);
                    l_newPath.Add(l_forkPath);
                }
            }

            // Move to the next node // 
            l_path.MoveNext();

            // Remove unenable and duplicate route in the list //
            l_routes.RemoveAll(x =>
                    !x.m_canContinue || (x.m_currentIndex == l_path.m_currentIndex &&
                    x.m_length[x.m_route.Count - 1] > l_path.m_length[l_path.m_route.Count - 1]));


            // The RemoveAll above dropped stuck routes and longer routes standing on l_path's
            // node. This pass walks a copy, since removing while enumerating l_routes would throw.
            // m_length[k] is the length up to m_route[k], so a route reaching node 7 at 6.5 is
            // removed when l_path reached node 7 at 4.0.
            List<NodePath> tmp_routes = new List<NodePath>(l_routes);

            foreach (NodePath pa in tmp_routes)
            {
                for (int i = 0; i < l_path.m_route.Count; i++)
                {
                    if (pa.m_route.Contains(l_path.m_route[i]) && pa.m_length[ pa.m_route.IndexOf(l_path.m_route[i]) ] > l_path.m_length[i])
                    {
                        l_routes.Remove(pa);
                    }
                }
            }

            tmp_routes.Clear();
            tmp_routes = null;
            l_path = null;
            // Fork routes join only after pruning, so they are never measured against l_path in
            // this pass.
            l_routes.AddRange(l_newPath);

            // If no path are available, stop //
            if (l_routes.Count == 0)
            {
                // With no candidate left, the search ends without a path.
                m_bestPath = null;
                break;
            }
            yield return null;
        }

        // Exactly one of the two events fires, chosen by whether m_bestPath holds a route.
        if (m_bestPath != null)
        {
            if (ComputeFinished != null)
                ComputeFinished(m_bestPath);
        }

        if (m_bestPath == null)
        {
            if (ComputeFinishedNoPath != null)
                ComputeFinishedNoPath();
        }


        yield break;
    }

	#endregion
}
