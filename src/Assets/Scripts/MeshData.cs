/*
 * Collects vertices, UVs and triangle indices for a procedural mesh and turns them into a Unity
 * Mesh. Each add helper appends three or four new vertices and shares none with earlier shapes.
 * Their indices go through addTri, which also files them under the current submesh when curSubmesh
 * is not -1. The Inv variants reverse the vertex order to flip which side faces out.
 * generateUnityMesh builds the mesh and then empties every list, so the object can be reused for
 * the next mesh.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshData
{
	/// <summary>
	/// points and uvs are parallel: every add appends exactly one UV per vertex.
	/// </summary>
	public List<Vector3> points = new List<Vector3>();
	public List<Vector2> uvs = new List<Vector2>();
	/// <summary>
	/// Indices into points, three per triangle, for all triangles whatever their submesh.
	/// </summary>
	public List<int> ids = new List<int>();
	/// <summary>
	/// Per-submesh index lists, indexed by submesh number.
	/// </summary>
	public List<List<int>> mats = new List<List<int>>();
	/// <summary>
	/// At -1, triangles go only into ids. Any other value also files them into mats at that index.
	/// </summary>
	public int curSubmesh = -1;
	
	
	/// <summary>
	/// Swapping two axes mirrors the geometry, which also reverses the side each triangle faces.
	/// </summary>
	public void swapYZ()
	{
		for(int i = 0;i<points.Count;i++)
		{
			Vector3 c = points[i];
			points[i] = new Vector3(c.x, c.z, c.y);
		}
	}

	public Mesh generateUnityMesh(string s)
	{
		// Above the cap it returns null and keeps the collected data.
		if(points.Count > 65000)
		{
			Core.DebugLog("TOO MANY VERTICES. MAXIMUM IS 65000. THERE ARE " + points.Count);
			return null;
		}
		Mesh m = new Mesh();
		m.name = s;
		m.vertices = points.ToArray();
		m.uv = uvs.ToArray();
		m.triangles = ids.ToArray();
		// Normals are computed from the ids triangles before the submeshes replace them.
		m.RecalculateNormals();

		// Once submesh lists exist, the mesh's triangles become exactly those in mats. Triangles
		// added while curSubmesh was -1 are only in ids, so they end up in no submesh.
		if(mats != null && mats.Count != 0)
		{
			m.subMeshCount = mats.Count;
			for(int i = 0;i < mats.Count;i++)
			{
				List<int> l = mats[i];
				m.SetTriangles(l.ToArray(), i);
			}
		}

		uvs.Clear();
		points.Clear();
		ids.Clear();
		mats.Clear();
		curSubmesh = -1;

		return m;
	}

	/// <summary>
	/// Unlike generateUnityMesh, this leaves curSubmesh unchanged.
	/// </summary>
	public void clearMeshData()
	{
		points.Clear();
		uvs.Clear();
		ids.Clear();
		mats.Clear();
	}

	/// <summary>
	/// Horizontal quad at height yh, sizeX by sizeZ, with reversed winding.
	/// </summary>
	public void addQuadPlaneY(float x, float z, float sizeX, float sizeZ, float yh)
	{
		Vector3[] points = new Vector3[] { new Vector3(x, yh, z), new Vector3(x + sizeX, yh, z), new Vector3(x + sizeX, yh, z + sizeZ), new Vector3(x, yh, z + sizeZ) };
		
		addQuadInv(points[0], points[1], points[2], points[3]);
	}

	/// <summary>
	/// Vertical wall from y = 0 up to h, between (x, z) and (x2, z2).
	/// </summary>
	public void addQuadYHeight(float x, float z, float x2, float z2, float h)
	{
		Vector3[] points = new Vector3[] { new Vector3(x, 0, z), new Vector3(x, h, z), new Vector3(x2, h, z2), new Vector3(x2, 0, z2) };
		
		addQuad(points[0], points[1], points[2], points[3]);
	}
	public void addQuadYHeight_twoSided(float x, float z, float x2, float z2, float h)
	{
		// Adds the wall with both windings, 8 vertices in all, so it can be seen from either side.
		Vector3[] points = new Vector3[] { new Vector3(x, 0, z), new Vector3(x, h, z), new Vector3(x2, h, z2), new Vector3(x2, 0, z2) };
		
		addQuad(points[0], points[1], points[2], points[3]);
		addQuadInv(points[0], points[1], points[2], points[3]);
	}

	/// <summary>
	/// Box of height h made of four sides, a reversed-winding top and a normal-winding bottom: 24
	/// vertices, 12 triangles.
	/// </summary>
	public void addRect3D(float x, float z, float sizeX, float sizeZ, float h)
	{
		Vector3[] a = new Vector3[] { new Vector3(x, 0, z), new Vector3(x + sizeX, 0, z), new Vector3(x + sizeX, 0, z + sizeZ), new Vector3(x, 0, z + sizeZ) };
		Vector3[] b = new Vector3[] { new Vector3(x, h, z), new Vector3(x + sizeX, h, z), new Vector3(x + sizeX, h, z + sizeZ), new Vector3(x, h, z + sizeZ) };

		for(int i = 0;i<4;i++)
		{
			// Wraps around so the fourth side joins corner 3 back to corner 0.
			int ni = (i + 1) % 4;
			addQuadInv(a[i], a[ni], b[ni], b[i]);
		}
		addQuadInv(b[0], b[1], b[2], b[3]);
		addQuad(a[0], a[1], a[2], a[3]);

	}
	public void addTri(int a, int b, int c)
	{
		if(curSubmesh != -1)
		{
			// Fills mats with empty lists up to curSubmesh, so any skipped submesh numbers become
			// empty submeshes.
			while(mats.Count <= curSubmesh)
				mats.Add(new List<int>());

			mats[curSubmesh].Add(a);
			mats[curSubmesh].Add(b);
			mats[curSubmesh].Add(c);
		}
		ids.Add(a);
		ids.Add(b);
		ids.Add(c);
	}

	public void addQuad(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
	{
		// The indices are taken from points.Count before the four vertices are appended, so they
		// point at the vertices added just below. The quad is split into triangles (0,1,2) and
		// (2,3,0).
		addTri(points.Count + 0, points.Count + 1, points.Count + 2);
		addTri(points.Count + 2, points.Count + 3, points.Count + 0);
		points.Add(a);
		points.Add(b);
		points.Add(c);
		points.Add(d);
		uvs.Add(new Vector2(0f, 0f));
		uvs.Add(new Vector2(0f, 1f));
		uvs.Add(new Vector2(1f, 1f));
		uvs.Add(new Vector2(1f, 0f));
	}
	/// <summary>
	/// The UV rectangle spans scaleS by scaleT, so the texture repeats across the quad.
	/// </summary>
	public void addQuad(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float scaleS, float scaleT)
	{
		addTri(points.Count + 0, points.Count + 1, points.Count + 2);
		addTri(points.Count + 2, points.Count + 3, points.Count + 0);
		points.Add(a);
		points.Add(b);
		points.Add(c);
		points.Add(d);
		uvs.Add(new Vector2(0f, 0f));
		uvs.Add(new Vector2(0f, scaleT));
		uvs.Add(new Vector2(scaleS, scaleT));
		uvs.Add(new Vector2(scaleS, 0f));
	}
	public void addQuad(Vector3 a, Vector3 b, Vector3 c, Vector3 d, Vector2 ta, Vector2 tb, Vector2 tc, Vector2 td)
	{
		addTri(points.Count + 0, points.Count + 1, points.Count + 2);
		addTri(points.Count + 2, points.Count + 3, points.Count + 0);
		points.Add(a);
		points.Add(b);
		points.Add(c);
		points.Add(d);
		uvs.Add(ta);
		uvs.Add(tb);
		uvs.Add(tc);
		uvs.Add(td);
	}

	public void addTriangle(Vector3 a, Vector3 b, Vector3 c)
	{
		// The check is on squared length, so any edge shorter than about 0.0316 units skips the
		// triangle and adds nothing.
		float epsilon = 0.001f;

		float sqrLen1 = (b - a).sqrMagnitude;
		if(sqrLen1 < epsilon)
		{
			Core.DebugLog("ProcGenLib::addTriangle: degenerate triangle! Points " + a + ", " + b + ", " + c + "! Skipping...");
			return;
		}
		float sqrLen2 = (c - a).sqrMagnitude;
		if(sqrLen2 < epsilon)
		{
			Core.DebugLog("ProcGenLib::addTriangle: degenerate triangle! Points " + a + ", " + b + ", " + c + "! Skipping...");
			return;
		}
		float sqrLen3 = (c - b).sqrMagnitude;
		if(sqrLen3 < epsilon)
		{
			Core.DebugLog("ProcGenLib::addTriangle: degenerate triangle! Points " + a + ", " + b + ", " + c + "! Skipping...");
			return;
		}
		addTri(points.Count + 0, points.Count + 1, points.Count + 2);
		points.Add(a);
		points.Add(b);
		points.Add(c);
		uvs.Add(new Vector2(0f, 0f));
		uvs.Add(new Vector2(0f, 1f));
		uvs.Add(new Vector2(1f, 1f));
	}
	public void addTriangleInv(Vector3 a, Vector3 b, Vector3 c)
	{
		// Reversing the vertex order flips the side the triangle faces.
		addTriangle(c, b, a);
	}
	public void addTriangle(bool bInv, Vector3 a, Vector3 b, Vector3 c)
	{
		if(bInv)
			addTriangle(c, b, a);
		else
			addTriangle(a, b, c);
	}

	public void addQuadInv(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
	{
		addQuad(d, c, b, a);
	}
	public void addQuadInv(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float scaleS, float scaleT)
	{
		addQuad(d, c, b, a, scaleS, scaleT);
	}
	public void addQuad(bool bi, Vector3 a, Vector3 b, Vector3 c, Vector3 d)
	{
		if(bi)
			addQuad(d, c, b, a);
		else
			addQuad(a, b, c, d);
	}
	public void addQuadInv(Vector3 a, Vector3 b, Vector3 c, Vector3 d, Vector2 ta, Vector2 tb, Vector2 tc, Vector2 td)
	{
		// The UVs are reversed together with the vertices, so each vertex keeps its own UV.
		addQuad(d, c, b, a, td, tc, tb, ta);
	}
	public void addQuad(bool bi, Vector3 a, Vector3 b, Vector3 c, Vector3 d, Vector2 ta, Vector2 tb, Vector2 tc, Vector2 td)
	{
		if(bi)
			addQuad(d, c, b, a, td, tc, tb, ta);
		else
			addQuad(a, b, c, d, ta, tb, tc, td);
	}

	/// <summary>
	/// Flips every triangle in ids by swapping its first and third index. The lists in mats are not
	/// changed.
	/// </summary>
	private void swapIndices()
	{
		for(int i = 0;i < ids.Count;i += 3)
		{
			int ind = ids[i];
			ids[i] = ids[i + 2];
			ids[i + 2] = ind;
		}
	}
}
