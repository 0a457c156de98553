/*
 * Represents one mesh triangle by its vertex positions and computes its centroid on construction.
 * GetAdjacent compares it with every other triangle in a table to collect those sharing an edge,
 * then stores the midpoint between its centroid and each neighbour's, one sub-point per adjacent
 * in the same order.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshTriangle
{
    public Dictionary<int, Vector3> m_vertex;
    public Vector3 m_centroid;
    public List<MeshTriangle> m_adjacent;
    /// <summary>
    /// Middles of centroids for each adjacent
    /// </summary>
    public List<Vector3> m_subPoints;
    public readonly int m_id;

    public MeshTriangle(Dictionary<int, Vector3> p_vertex, int p_id)
    {
        m_adjacent = new List<MeshTriangle>();
        m_subPoints = new List<Vector3>();
        m_id = p_id;
        m_vertex = p_vertex;
        Vector3[] tempVertex = new Vector3[m_vertex.Count];
        m_vertex.Values.CopyTo(tempVertex, 0);
        float cnt_x, cnt_y, cnt_z;
        // Averages the first three stored positions, so fewer than three throws: (0,0,0), (3,0,0)
        // and (0,3,0) give (1,1,0).
        cnt_x = (tempVertex[0].x + tempVertex[1].x + tempVertex[2].x) / 3;
        cnt_y = (tempVertex[0].y + tempVertex[1].y + tempVertex[2].y) / 3;
        cnt_z = (tempVertex[0].z + tempVertex[1].z + tempVertex[2].z) / 3;

        m_centroid = new Vector3(cnt_x, cnt_y, cnt_z);
    }

	public override bool Equals(object obj)
	{
        if (obj is MeshTriangle)
        {
            MeshTriangle mT = (MeshTriangle)obj;
            // Two triangles are equal when Unity's approximate Vector3 equality holds for their
            // centroids, which also drives m_adjacent.Contains.
            return mT.m_centroid == m_centroid;
        }
        return false;
	}
	
	public override int GetHashCode()
	{
        return base.GetHashCode();
	}

	/// <summary>
    /// Finds each adjacent triangle
    /// </summary>
    public void GetAdjacent(Dictionary<int,MeshTriangle> p_dico)
    {
        Dictionary<int, MeshTriangle>.ValueCollection.Enumerator iterator = p_dico.Values.GetEnumerator();
        Vector3[] myVertex = new Vector3[m_vertex.Count];
        m_vertex.Values.CopyTo(myVertex, 0);
        while (iterator.MoveNext())
        {
            MeshTriangle other = iterator.Current;
            // Reference comparison, since MeshTriangle does not overload ==.
            if (other == this)
            {
                continue;
            }
            else if (m_adjacent.Contains(other))
            {
                continue;
            }
            Vector3? pre = null;
            for (int j = 0; j < myVertex.Length; j++)
            {
                // Exact position match; the second shared vertex, meaning a shared edge, adds the
                // other triangle.
                if (other.m_vertex.ContainsValue(myVertex[j]))
                {
                    if (!pre.HasValue)
                    {
                        pre = myVertex[j];
                    }
                    else
                    {
                        m_adjacent.Add(other);
                    }
                }
            }
        }
        GenerateSubPoints();
    }

	/// <summary>
	/// Generates every middle point of each centroid
	/// </summary>
    private void GenerateSubPoints()
    {
        foreach (var item in m_adjacent)
        {
            // Halfway between the two centroids: (0,0,0) and (2,0,0) give (1,0,0).
            Vector3 point = Vector3.Lerp(m_centroid, item.m_centroid, 0.5f);
            m_subPoints.Add(point);
        }
    }
}
