/*
 * Builds procedural meshes for play areas, tiles and stepped tracks, and turns them into scene
 * objects with renderers and colliders. Geometry goes into the inherited point, index, uv and
 * material-list buffers through the addQuad, addQuadInv and addTriangle helpers. The CreateMesh*
 * wrappers empty those buffers, run one generateArena_* or track routine, then call
 * generateUnityMesh. Boundary edges go through markInvisibleWall into the separate colData buffer,
 * which buildInvisibleWalls later turns into its own object on layer 9. CreateTestArena ties the
 * path together: it picks a layout at random, wraps the mesh in a layer 8 object styled by the
 * material, texture or colour fields, then builds the walls.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProceduralGeneratorLibrary : MeshData
{
	/// <summary>
	/// Palette for getRandomCOlor; when null, that method falls back to green.
	/// </summary>
	public Color[] randomColors;
	/// <summary>
	/// Used by CreateTestArena only when mainMaterial is null; set through setTexture.
	/// </summary>
	public Texture2D mainTexture;
	/// <summary>
	/// Takes precedence over mainTexture and a random colour when CreateTestArena styles the arena;
	/// set through setMaterial.
	/// </summary>
	public Material mainMaterial;
	/// <summary>
	/// Separate buffer for the tall wall quads made by markInvisibleWall, so collision walls never
	/// mix into the visible mesh built from this object's own buffers.
	/// </summary>
	MeshData colData = new MeshData();


	public ProceduralGeneratorLibrary()
	{

	}

	/// <summary>
	/// Builds a closed box, size by size by thickness, centred on the origin with the thickness
	/// laid along z, and returns it as a mesh after swapYZ. It appends to the inherited buffers
	/// without clearing them, so anything they already hold is emitted in the same mesh. Top and
	/// bottom use the same corner order but go through addQuadInv and addQuad respectively.
	/// </summary>
	Mesh CreateTile(float size, float thickness)
	{
		// Half extents keep the box centred: size 2 and thickness 1 put the corners at x and y of
		// ±1 and z of ±0.5.
		float halfSize = size * 0.5f;
		float halfThickness = thickness * 0.5f;

		Vector3[] topCorners = new Vector3[4]
		{
				new Vector3(-halfSize, -halfSize, halfThickness ),
				new Vector3( halfSize, -halfSize, halfThickness ),
				new Vector3( halfSize,  halfSize, halfThickness ),
				new Vector3(-halfSize,  halfSize, halfThickness ),
		};
		Vector3[] bottomCorners = new Vector3[4]
		{
				new Vector3(-halfSize, -halfSize, -halfThickness ),
				new Vector3( halfSize, -halfSize, -halfThickness ),
				new Vector3( halfSize,  halfSize, -halfThickness ),
				new Vector3(-halfSize,  halfSize, -halfThickness ),
		};

		Vector2[] uvs = new Vector2[4]
		{
				new Vector2(0, 0),
				new Vector2(0, 1),
				new Vector2(1, 1),
				new Vector2(1, 0),
		};

		addQuadInv(topCorners[0], topCorners[1], topCorners[2], topCorners[3]);
		addQuad(bottomCorners[0], bottomCorners[1], bottomCorners[2], bottomCorners[3]);

		// generate 4 sides by walking around the vertex edge rings
		for (int i = 0; i < 4; i++)
		{
			// ti wraps to 0 after the last corner, so i = 3 joins corners 3 and 0 and closes the
			// ring of four sides.
			int ti = (i + 1) % 4;
			addQuad(topCorners[i], topCorners[ti], bottomCorners[ti], bottomCorners[i]);
		}


		// Called after every face is in the buffer, so the swap applies to the whole box at once.
		swapYZ();


		return generateUnityMesh("ScriptedTileMesh");
	}


	/// <summary>
	/// Random.Range with ints excludes its upper bound, so any index from 0 to Length - 1 can be
	/// chosen.
	/// </summary>
	public Color getRandomCOlor()
	{
		if (randomColors == null) return Color.green;

		int rr = Random.Range(0, randomColors.Length);
		return randomColors[rr];

	}

	/// <summary>
	/// Marks four walls around the footprint of bb at the height of its centre, then builds the
	/// wall object at once. bSwap reverses every edge, which reverses each wall quad's corner
	/// order.
	/// </summary>
	public void spawnInvisibleWallsAround( Bounds bb,bool bSwap,bool bDebugDraw)
	{
		// Corners run min-x/min-z, min-x/max-z, max-x/max-z, max-x/min-z, so the four edges trace
		// the rectangle in one direction and the last edge returns to aa.
		Vector3 aa = new Vector3(bb.min.x, bb.center.y, bb.min.z);
		Vector3 bbb = new Vector3(bb.min.x, bb.center.y, bb.max.z);
		Vector3 cc = new Vector3(bb.max.x, bb.center.y, bb.max.z);
		Vector3 dd = new Vector3(bb.max.x, bb.center.y, bb.min.z);

		markInvisibleWall( bSwap, aa, bbb, 0);
		markInvisibleWall( bSwap, bbb, cc, 0);
		markInvisibleWall( bSwap, cc, dd, 0);
		markInvisibleWall( bSwap, dd, aa, 0);


		buildInvisibleWalls(bDebugDraw);
	}

	/// <summary>
	/// Builds the four-track test mesh around v and shows it as a green object with a collider on
	/// layer 8.
	/// </summary>
	public void CreateTestTrack( Vector3 v)
	{
		Mesh ss = CreateMeshTrack_TestMulti(v);
		createGameObjectForMeshAndColor(ss, "TrackTest", Color.green,8);
	}

	/// <summary>
	/// validateAll reports problems by returning true, so a true result aborts with null before any
	/// object is created.
	/// </summary>
	GameObject CreateTileObject(float size, float thickness)
	{
     if (validateAll())
     {
         return null;
     }


		GameObject obj = new GameObject("SingleTile");

		MeshFilter mf = obj.AddComponent(typeof(MeshFilter)) as MeshFilter;
		mf.mesh = CreateTile(size, thickness);

		MeshCollider mc = obj.AddComponent(typeof(MeshCollider)) as MeshCollider;
		// A box is already convex, so a convex collider matches its shape exactly.
		mc.convex = true;
		mc.sharedMesh = mf.mesh;

		MeshRenderer mr = obj.AddComponent(typeof(MeshRenderer)) as MeshRenderer;

		// A one-pixel texture plus the material colour tints the whole tile; reading mr.material
		// creates a per-renderer material instance, so these changes don't reach any shared
		// material.
		Texture2D texture = new Texture2D(1, 1);
		texture.SetPixel(0, 0, Color.green);
		texture.Apply();

		mr.material.mainTexture = texture;
		mr.material.color = Color.green;
		return obj;
	}


	/// <summary>
	/// Wraps whatever the inherited buffers hold into an object named name, using the same string
	/// for the mesh. Unlike the other GenerateObject overloads this one does not call validateAll
	/// first.
	/// </summary>
	public GameObject GenerateObject(string name, Material mat,bool bWantscollision)
	{
		GameObject generatedObject = new GameObject(name);
		MeshFilter meshFilter = (MeshFilter)generatedObject.AddComponent(typeof(MeshFilter));

		meshFilter.sharedMesh = generateUnityMesh(name);

		MeshRenderer renderer = generatedObject.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
		
		// The collider gets the same mesh reference as the filter, so both use one mesh.
		if (bWantscollision)
		{
			MeshCollider mc = generatedObject.AddComponent<MeshCollider>();
			mc.sharedMesh = meshFilter.sharedMesh;
		}


		renderer.material = mat;

		return generatedObject;
	}

	/// <summary>
	/// Validates the buffers, builds the mesh under meshName and the object under objName, then
	/// colours it with c.
	/// </summary>
	public GameObject GenerateObject(string objName, string meshName,Color c,bool bWantscollision)
	{

     if (validateAll())
     {
         return null;
     }

		GameObject generatedObject = new GameObject(objName);
		MeshFilter meshFilter = (MeshFilter)generatedObject.AddComponent(typeof(MeshFilter));

		meshFilter.sharedMesh = generateUnityMesh(meshName);

		MeshRenderer renderer = generatedObject.AddComponent(typeof(MeshRenderer)) as MeshRenderer;

		if (bWantscollision)
		{
			MeshCollider mc = generatedObject.AddComponent<MeshCollider>();
			mc.sharedMesh = meshFilter.sharedMesh;
		}


		Texture2D texture = new Texture2D(1, 1);
		texture.SetPixel(0, 0, c);
		texture.Apply();

        // The loaded resource is set as the shared material first; the next two lines read
        // renderer.material, which makes a per-renderer copy, so the texture and colour land on
        // that copy and the loaded asset keeps its own settings.
        renderer.sharedMaterial = Resources.Load("Materials/RedMaterial") as Material;
		renderer.material.mainTexture = texture;
		renderer.material.color = c;


		return generatedObject;
	}


	/// <summary>
	/// Returns true, meaning bad data, as soon as any vertex has a NaN component; x != x holds only
	/// for NaN, because NaN compares unequal to everything including itself. Infinities pass this
	/// test.
	/// </summary>
	public bool validateVerticesData()
	{
		for(int i=0;i<points.Count;i++)
		{
			Vector3 x = points[i];
			if (x.x != x.x) return true;
			if (x.y != x.y) return true;
			if (x.z != x.z) return true;
		}
		return false;
	}

	public bool validateIndicesData()
	{
		// A triangle list needs whole triples, so 7 indices fail while 6 pass; an empty list
		// passes here and is caught by validateAll's own emptiness check.
		if (ids.Count % 3 != 0) return true;
		return false;
	}


	/// <summary>
	/// Combines every check, with true meaning invalid; it never returns at the first failure, so
	/// each problem gets its own log line before the result comes back.
	/// </summary>
	public bool validateAll()
	{
		bool bresult = false;
		// check if the verties are contatining valid floats ( not NaN )
		if (validateVerticesData())
		{
         Core.DebugLog("ProcGenLib: ValidateAll - VERTICES HAVE INVALID FLOATS!");
			bresult=true;
		}
		// check if indices number looks valid,
        if (validateIndicesData())
        {
            Core.DebugLog("ProcGenLib: ValidateAll - INDICES HAVE INVALID COUNt!");
            bresult = true;
        }

        if (points == null || points.Count==0)
        {
            Core.DebugLog("ProcGenLib: ValidateAll - There are no points!");
            bresult = true;
        }
        if (ids == null || ids.Count==0)
        {
            Core.DebugLog("ProcGenLib: ValidateAll - There are no indices!");
            bresult = true;
        }


		return bresult;
	}


	/// <summary>
	/// Same flow as the colour overload, but the caller's material goes on the renderer as given.
	/// </summary>
	public GameObject GenerateObject(string objName, string meshName, Material mat, bool bWantscollision)
	{

     if (validateAll())
     {
         return null;
     }

		GameObject generatedObject = new GameObject(objName);
		MeshFilter meshFilter = (MeshFilter)generatedObject.AddComponent(typeof(MeshFilter));

		meshFilter.sharedMesh = generateUnityMesh(meshName);

		MeshRenderer renderer = generatedObject.AddComponent(typeof(MeshRenderer)) as MeshRenderer;

		if (bWantscollision)
		{
			MeshCollider mc = generatedObject.AddComponent<MeshCollider>();
			mc.sharedMesh = meshFilter.sharedMesh;
		}




		renderer.material = mat;


		return generatedObject;
	}

	/// <summary>
	/// sharedMaterials assigns the array without per-renderer copies, so edits to those materials
	/// show on every object that uses them.
	/// </summary>
	public GameObject GenerateObject(string name, Material[] materials, bool bWantscollision)
	{

     if (validateAll())
     {
         return null;
     }


		GameObject generatedObject = new GameObject(name);
		MeshFilter meshFilter = (MeshFilter)generatedObject.AddComponent(typeof(MeshFilter));

		meshFilter.sharedMesh = generateUnityMesh(name);

		MeshRenderer renderer = generatedObject.AddComponent(typeof(MeshRenderer)) as MeshRenderer;

		if (bWantscollision)
		{
			MeshCollider mc = generatedObject.AddComponent<MeshCollider>();
			mc.sharedMesh = meshFilter.sharedMesh;
		}


		renderer.sharedMaterials = materials;


		return generatedObject;
	}

	/// <summary>
	/// Removes from it the part that lies along normal, leaving the component in the plane
	/// perpendicular to it. With a unit normal, it = (1,1,0) and normal = (1,0,0) give a dot
	/// product of 1 and a result of (0,1,0).
	/// </summary>
	static Vector3 getProjected(Vector3 it, Vector3 normal)
	{
		float sqrtLen = normal.sqrMagnitude;
		// A zero-length normal would divide by zero; a tiny positive value keeps the factor
		// finite, and since the dot product is then zero the input comes back unchanged.
		if (sqrtLen == 0.0f) sqrtLen = 1.00000001e-20F;
		sqrtLen = 1.0f / sqrtLen;

		float sqrtDot = Vector3.Dot(it, normal) * sqrtLen;
		Vector3 proj = new Vector3(normal.x * sqrtLen, normal.y * sqrtLen, normal.z * sqrtLen);

		Vector3 outOfProj = new Vector3(0.0f, 0.0f, 0.0f);
		outOfProj.x = it.x - sqrtDot * proj.x;
		outOfProj.y = it.y - sqrtDot * proj.y;
		outOfProj.z = it.z - sqrtDot * proj.z;
		return outOfProj;
	}

	/// <summary>
	/// Returns a unit vector perpendicular to a by taking the world axis on which a is smallest,
	/// the axis least parallel to a, and projecting it into a's perpendicular plane. Example: a =
	/// (0,0,1) picks axis 0 and returns (1,0,0). For a unit-length a at least one component is
	/// below the starting minVal of 1, so some axis always wins the comparison.
	/// </summary>
	static Vector3 getPerpendicular(Vector3 a)
	{
		float minVal = 1.0f;
		int minAxis = 0;

		for (int axis = 0; axis < 3; axis++)
		{
			if (Mathf.Abs(a[axis]) < minVal)
			{
				minAxis = axis;
				minVal = Mathf.Abs(a[axis]);
			}
		}
		Vector3 axisVal = new Vector3(0.0f, 0.0f, 0.0f);
		axisVal[minAxis] = 1.0f;

		Vector3 f = getProjected(axisVal, a);
		f.Normalize();
		return f;
	}

	/// <summary>
	/// Writes the 3x3 product in1 × in2 into o. o is written while in1 and in2 are still being
	/// read, so o must be a different array from both inputs.
	/// </summary>
	static void MatrixMultiply(float[,] in1, float[,] in2, float[,] o)
	{
		o[0, 0] = in1[0, 0] * in2[0, 0] + in1[0, 1] * in2[1, 0] + in1[0, 2] * in2[2, 0];
		o[0, 1] = in1[0, 0] * in2[0, 1] + in1[0, 1] * in2[1, 1] + in1[0, 2] * in2[2, 1];
		o[0, 2] = in1[0, 0] * in2[0, 2] + in1[0, 1] * in2[1, 2] + in1[0, 2] * in2[2, 2];
		o[1, 0] = in1[1, 0] * in2[0, 0] + in1[1, 1] * in2[1, 0] + in1[1, 2] * in2[2, 0];
		o[1, 1] = in1[1, 0] * in2[0, 1] + in1[1, 1] * in2[1, 1] + in1[1, 2] * in2[2, 1];
		o[1, 2] = in1[1, 0] * in2[0, 2] + in1[1, 1] * in2[1, 2] + in1[1, 2] * in2[2, 2];
		o[2, 0] = in1[2, 0] * in2[0, 0] + in1[2, 1] * in2[1, 0] + in1[2, 2] * in2[2, 0];
		o[2, 1] = in1[2, 0] * in2[0, 1] + in1[2, 1] * in2[1, 1] + in1[2, 2] * in2[2, 1];
		o[2, 2] = in1[2, 0] * in2[0, 2] + in1[2, 1] * in2[1, 2] + in1[2, 2] * in2[2, 2];
	}

	/// <summary>
	/// Rotates point by degrees about the axis dir through the origin. It builds a basis with
	/// columns k (perpendicular to dir), f = k × dir and dir itself, rotates in the k-f plane with
	/// Ry and maps back, so the full matrix is V · Ry · Vᵀ; the basis is orthonormal only when dir
	/// has unit length. Example: dir = up and point = (0,0,1) give k = (1,0,0), f = (0,0,1) and a
	/// result of (sin d, 0, cos d), so 90 degrees yields (1,0,0).
	/// </summary>
	public static Vector3 RotatePointAroundVector(Vector3 dir, Vector3 point, float degrees)
	{
		Vector3 outVal = new Vector3();
		float[,] vecSpace = new float[3, 3];
		float[,] vecSpaceTranspose = new float[3, 3];
		float[,] Ry = new float[3, 3];
		float[,] temp = new float[3, 3];
		float[,] final = new float[3, 3];

		Vector3 k, f, i;
		i = new Vector3();


		i[0] = dir[0];
		i[1] = dir[1];
		i[2] = dir[2];



		k = getPerpendicular(dir);


		f = Vector3.Cross(k, i);


		vecSpace[0, 0] = k[0];
		vecSpace[1, 0] = k[1];
		vecSpace[2, 0] = k[2];
		vecSpace[0, 1] = f[0];
		vecSpace[1, 1] = f[1];
		vecSpace[2, 1] = f[2];
		vecSpace[0, 2] = i[0];
		vecSpace[1, 2] = i[1];
		vecSpace[2, 2] = i[2];


		// Copies everything, then the next six assignments swap the off-diagonal entries to form
		// the transpose; the diagonal is already correct from the copy.
		for (int row = 0; row < 3; row++)
		{
			for (int col = 0; col < 3; col++)
			{
				vecSpaceTranspose[row, col] = vecSpace[row, col];
			}
		}
		vecSpaceTranspose[0, 1] = vecSpace[1, 0];
		vecSpaceTranspose[0, 2] = vecSpace[2, 0];
		vecSpaceTranspose[1, 0] = vecSpace[0, 1];
		vecSpaceTranspose[1, 2] = vecSpace[2, 1];
		vecSpaceTranspose[2, 0] = vecSpace[0, 2];
		vecSpaceTranspose[2, 1] = vecSpace[1, 2];


		for (int row = 0; row < 3; row++)
		{
			for (int col = 0; col < 3; col++)
			{
				Ry[row, col] = 0.0f;
			}
		}
		// Ry ends as a rotation in the first two basis axes with 1 at [2,2], so the component of
		// point along dir is left unchanged.
		Ry[0, 0] = 1.0f; Ry[1, 1] = 1.0f; Ry[2, 2] = 1.0f;
		float d;
		d = Mathf.Deg2Rad * degrees;
		Ry[0, 0] = Mathf.Cos(d);
		Ry[0, 1] = Mathf.Sin(d);
		Ry[1, 0] = -Mathf.Sin(d);
		Ry[1, 1] = Mathf.Cos(d);


		// Order matters: V · Ry first, then that times Vᵀ, so point is taken into the basis,
		// rotated, and brought back.
		MatrixMultiply(vecSpace, Ry, temp);
		MatrixMultiply(temp, vecSpaceTranspose, final);


		for (int row = 0; row < 3; row++)
		{
			// Applies the 3x3 matrix to point as a column vector, one row at a time.
			outVal[row] = final[row, 0] * point[0] + final[row, 1] * point[1] + final[row, 2] * point[2];
		}



		return outVal;
	}

	/// <summary>
	/// Pushes the strip topA-topB-botA-botB outward by dir · len, where dir is the cross product of
	/// the normalized edges topB→topA and botB→topA. It emits the top and bottom of the extension,
	/// its two end faces and the far cap, adds no face over the original strip, and marks walls
	/// along the three outer top edges. In generateArena_fan2 those two edges are a chord and the
	/// vertical thickness, so they are perpendicular, dir has unit length and the arm reaches
	/// exactly len out.
	/// </summary>
	public void buildThickQuad(float len, Vector3 topA, Vector3 topB, Vector3 botA, Vector3 botB, int family)
	{
		Vector3 dirAB = topA - botB;
		Vector3 dirL = topA - topB;
		dirAB.Normalize();
		dirL.Normalize();
		Vector3 dir = Vector3.Cross(dirL, dirAB);

		Vector3 topLongA = topA + dir * len;
		Vector3 topLongB = topB + dir * len;

		addQuad(topLongA, topA, topB, topLongB);
		Vector3 botLongA = botA + dir * len;
		Vector3 botLongB = botB + dir * len;

		addQuad(botLongA, botA, botB, botLongB);

		addQuad(botB, topA, topLongA, botLongB);

		addQuadInv(botA, topB, topLongB, botLongA);

		addQuadInv(topLongA, botLongB, botLongA, topLongB);

		markInvisibleWall(topLongB, topLongA, 0);
		markInvisibleWall(topLongA, topA, 0);
		markInvisibleWall(topB, topLongB, 0);

	}



	/// <summary>
	/// Same wall as the three-argument overload, with a and b exchanged when bSwap is true,
	/// reversing the wall's corner order.
	/// </summary>
	public void markInvisibleWall(bool bSwap, Vector3 a, Vector3 b,int family)
	{
		if (bSwap == false)
		{
			markInvisibleWall(a, b,family);

		}
		else
		{
			markInvisibleWall(b, a,family);
		}
	}

	/// <summary>
	/// Turns the edge a-b into a quad in colData reaching 10 units above and 10 below the edge
	/// along world up, 20 units tall in all. It uses Vector3.up whatever up vector the arena
	/// generators were given.
	/// </summary>
	public void markInvisibleWall(Vector3 a, Vector3 b,int family)
	{
      Vector3 vUp = new Vector3(0, 2.0f, 0);

		Color c;
		if (family == 0)
			c = Color.red;
		else
			c = Color.blue;

		float size = 10.0f;
		Vector3 a1 = a + Vector3.up * size;
		Vector3 a2 = a - Vector3.up * size;

		Vector3 b1 = b + Vector3.up * size;
		Vector3 b2 = b - Vector3.up * size;

      // The corner order a1, b1, b2, a2 means exchanging a and b reverses the quad's order.
      colData.addQuad(a1, b1, b2, a2);

	}



	/// <summary>
	/// Builds a ring with a central hole: a slope from innerRadius out to otherRadius, raised by
	/// otherHeightDelta, then a flat band out to marginRadius at that raised height, each with top
	/// and bottom layers thickness apart. Side faces close the hole and the margin edge; walls are
	/// marked along the margin top edge (family 0) and along the hole top edge with reversed
	/// endpoints (family 1). With the test values, centre y 10, inner 8, outer 55, margin 85 and
	/// delta 20, the slope climbs from y 10 at r 8 to y 30 at r 55 and stays there out to r 85.
	/// </summary>
	public void generateArena_roundWithHoleWithMargin(Vector3 up,Vector3 f,Vector3 center,float innerRadius,float otherRadius,float marginRadius,
    float otherHeightDelta,int segments, float thickness)
	{
		Vector3[][] innerPoints = new Vector3[2][];
		Vector3[][] outerPoints = new Vector3[2][];
		Vector3[][] marginPoints = new Vector3[2][];

		Vector3 right = Vector3.Cross(up,f);

		// Degrees between spokes; 32 segments give 11.25. segments must be positive.
		float angleStep = 360.0f / segments;

		for(int i=0;i<2;i++)
		{
			innerPoints[i] = new Vector3[segments];
			outerPoints[i] = new Vector3[segments];
			marginPoints[i]= new Vector3[segments];
		}

		for(int i=0;i<segments;i++)
		{
			float angle = i * angleStep;
			
			// Each spoke is f rotated about up, so the rings lie in the plane perpendicular to up.
			Vector3 dir = RotatePointAroundVector(up, f, angle);

			for(int k=0;k<2;k++)
			{
				// k = 0 is the top layer and k = 1 sits thickness lower along up; both layers
				// share the same spoke.
				Vector3 depth = -up * (float)k * thickness;
				innerPoints[k][i] = center + dir* innerRadius + depth;

				outerPoints[k][i] = center + dir* otherRadius + depth + up*otherHeightDelta;

				marginPoints[k][i] = center + dir* marginRadius + depth + up*otherHeightDelta;

			}
		}

		for(int k =0;k<2;k++)
		{
			// Starting lastOne at segments - 1 makes the first quad join the last spoke to spoke
			// 0, closing the ring without a special case.
			int lastOne = segments-1;
			for(int i=0;i<segments;i++)
			{
				// The flag is true only for the bottom layer, so top and bottom take opposite
				// helpers; the margin band passes the inverse flag because its corners start from
				// the margin ring, which reverses their order around the quad.
				addQuad(!(k==0),innerPoints[k][lastOne],outerPoints[k][lastOne],outerPoints[k][i],innerPoints[k][i]);
				addQuad(k==0,marginPoints[k][lastOne],outerPoints[k][lastOne],outerPoints[k][i],marginPoints[k][i]);
				lastOne= i;
			}
			

		}
		// border top
		{
			int lastOne = segments-1;
			for(int i=0;i<segments;i++)
			{
				// Vertical faces between the top and bottom copies of the inner ring (the hole's
				// wall) and of the margin ring (the outer rim).
				addQuadInv(innerPoints[0][lastOne],innerPoints[1][lastOne],innerPoints[1][i],innerPoints[0][i]);
				addQuad(marginPoints[0][lastOne],marginPoints[1][lastOne],marginPoints[1][i],marginPoints[0][i]);
				lastOne = i;
			}
		}
		// border tidde
		{
			int lastOne = segments-1;
			for(int i=0;i<segments;i++)
			{
				Vector3 a = marginPoints[0][lastOne];
				Vector3 b = marginPoints[0][i];
				markInvisibleWall(a,b,0);
				lastOne = i;
			}
		}

		{
			int lastOne = segments-1;
			for(int i=0;i<segments;i++)
			{
				Vector3 a = innerPoints[0][lastOne];
				Vector3 b = innerPoints[0][i];
				// Endpoints are reversed relative to the rim walls above, and family 1 is used
				// instead of 0.
				markInvisibleWall(b,a,1);
				lastOne = i;
			}
		}
	}
	/// <summary>
	/// Rectangular slab: top face at center, bottom face thickness lower along up, four side faces
	/// and a wall on each top edge. sizeForward spans along f and sizeRight along right = up × f;
	/// with Vector3.up and Vector3.forward, right is (1,0,0).
	/// </summary>
	public void generateArena_rect(Vector3 up,Vector3 f,Vector3 center,float sizeForward,
    float sizeRight,float thickness)
	{
		Vector3 thicknessDir = (up * -thickness);
		Vector3 right = Vector3.Cross(up,f);

		// Corners run +f+right, −f+right, −f−right, +f−right, so consecutive corners share an edge
		// and p10 back to p00 closes the loop; 80 by 160 puts them at ±40 along f and ±80 along
		// right.
		Vector3 p00 = center + f * sizeForward*0.5f + right * sizeRight * 0.5f;
		Vector3 p01 = center - f * sizeForward*0.5f + right * sizeRight * 0.5f;
		Vector3 p11 = center - f * sizeForward*0.5f - right * sizeRight * 0.5f;
		Vector3 p10 = center + f * sizeForward*0.5f - right * sizeRight * 0.5f;

		addQuad(p00,p01,p11,p10);
		addQuadInv(p00+thicknessDir,p01+thicknessDir,p11+thicknessDir,p10+thicknessDir);
		addQuadInv(p00,p01,p01+thicknessDir,p00+thicknessDir);
		addQuadInv(p01,p11,p11+thicknessDir,p01+thicknessDir);
		addQuadInv(p11,p10,p10+thicknessDir,p11+thicknessDir);
		addQuadInv(p10,p00,p00+thicknessDir,p10+thicknessDir);

		markInvisibleWall(p00,p01,0);
		markInvisibleWall(p01,p11,0);
		markInvisibleWall(p11,p10,0);
		markInvisibleWall(p10,p00,0);
	}
	/// <summary>
	/// Triangular slab with apex p00 size/2 behind center along f and two corners size/2 ahead at
	/// ±size/2 along right, so size 180 gives a base 180 wide and 180 deep. It adds top and bottom
	/// triangles, three side faces and three top-edge walls.
	/// </summary>
	public void generateArena_triangle(Vector3 up,Vector3 f,Vector3 center,float size,float thickness)
	{
		Vector3 thicknessDir = (up * -thickness);
		Vector3 right = Vector3.Cross(up,f);
		Vector3 p10 = center + f * size*0.5f + right * size * 0.5f;
		Vector3 p01 = center + f * size*0.5f - right * size * 0.5f;
		Vector3 p00 = center - f * size*0.5f;


		addTriangle(p00,p01,p10);
		addTriangleInv(p00+thicknessDir,p01+thicknessDir,p10+thicknessDir);

		addQuadInv(p00,p01,p01+thicknessDir,p00+thicknessDir);
		addQuadInv(p01,p10,p10+thicknessDir,p01+thicknessDir);
		addQuadInv(p10,p00,p00+thicknessDir,p10+thicknessDir);

		markInvisibleWall(p00,p01,0);
		markInvisibleWall(p01,p10,0);
		markInvisibleWall(p10,p00,0);
	}


	/// <summary>
	/// Same sloped annulus as generateArena_roundWithHoleWithMargin without the flat margin: side
	/// faces close both the hole and the outer rim, with family 0 walls on the outer top edge and
	/// reversed family 1 walls on the hole's top edge.
	/// </summary>
	public void generateArena_roundWithHole(Vector3 up,Vector3 f,Vector3 center,float innerRadius,float otherRadius,
	float otherHeightDelta,int segments, float thickness)
	{
		Vector3[][] innerPoints = new Vector3[2][];
		Vector3[][] outerPoints = new Vector3[2][];

		Vector3 right = Vector3.Cross(up,f);

		float angleStep = 360.0f / segments;

		for(int i=0;i<2;i++)
		{
			innerPoints[i] = new Vector3[segments];
			outerPoints[i] = new Vector3[segments];
		}

		for(int i=0;i<segments;i++)
		{
			float angle = i * angleStep;

			Vector3 dir = RotatePointAroundVector(up, f, angle);

			for(int k=0;k<2;k++)
			{
				Vector3 depth = -up * (float)k * thickness;
				innerPoints[k][i] = center + dir* innerRadius + depth;

				outerPoints[k][i] = center + dir* otherRadius + depth + up*otherHeightDelta;
			}
		}

		for(int k =0;k<2;k++)
		{
			int lastOne = segments-1;
			for(int i=0;i<segments;i++)
			{
				addQuad(!(k==0),innerPoints[k][lastOne],outerPoints[k][lastOne],outerPoints[k][i],innerPoints[k][i]);
				lastOne= i;
			}

		}
		{
			int lastOne = segments-1;
			for(int i=0;i<segments;i++)
			{
				addQuadInv(innerPoints[0][lastOne],innerPoints[1][lastOne],innerPoints[1][i],innerPoints[0][i]);
				addQuad(outerPoints[0][lastOne],outerPoints[1][lastOne],outerPoints[1][i],outerPoints[0][i]);
				lastOne = i;
			}
		}
		{
			int lastOne = segments-1;
			for(int i=0;i<segments;i++)
			{
				Vector3 a = outerPoints[0][lastOne];
				Vector3 b = outerPoints[0][i];
				markInvisibleWall(a,b,0);
				lastOne = i;
			}
		}
		
		{
			int lastOne = segments-1;
			for(int i=0;i<segments;i++)
			{
				Vector3 a = innerPoints[0][lastOne];
				Vector3 b = innerPoints[0][i];
				markInvisibleWall(b,a,1);
				lastOne = i;
			}
		}
	}
	/// <summary>
	/// Builds a flat ring with a hole and a curved, thick rim. The ring lies borderRadius below
	/// center; at each point of a circle of radius otherRadius about center, a profile of
	/// borderSegments points sweeps Vector3.down about the circle's tangent, giving an inner
	/// surface at borderRadius and an outer one at borderRadius + thickness. The circles come from
	/// sin and cos in the world XZ plane, so up only sets the depth direction of the inner ring.
	/// </summary>
	public void generateArena_roundWithRoundBandAndHole(Vector3 up,Vector3 f,Vector3 center,float innerRadius,float otherRadius,
	float otherHeightDelta,int segments, float thickness,float borderRadius,int borderSegments,float midPointUpOfs)
	{
		// At band angle 0 the profile points straight down, so each profile's first point lies
		// borderRadius below the circle, at exactly this height; that is why the flat sheet meets
		// the curved rim without a step.
		Vector3 borderCenter = center - Vector3.up * borderRadius;

		Vector3[][] innerPointsForBorderRing = new Vector3[2][];
		for(int q=0;q<2;q++)
		{
			innerPointsForBorderRing[q] = new Vector3[segments];
		}

		Vector3[] ringPoints = new Vector3[segments];
		Vector3[] fleshPoints = new Vector3[segments];

		float angleStep = 360.0f / segments;

		for(int i=0;i< segments;i++)
		{
			float angle = i * angleStep;
			float ang2Rad = Mathf.Deg2Rad * angle;
			// Unit directions in the XZ plane: angle 0 gives (0,0,1) and 90 degrees gives (1,0,0).
			ringPoints[i] = new Vector3( Mathf.Sin(ang2Rad),0,Mathf.Cos(ang2Rad));
			fleshPoints[i] = center + ringPoints[i] * otherRadius;

			for(int k=0;k<2;k++)
			{
				Vector3 depth = -up * (float)k * thickness;
				innerPointsForBorderRing[k][i] = borderCenter + ringPoints[i] * innerRadius + depth;
			}
			
		}


		Vector3[][] ringPointsMid = new Vector3[segments][];
		Vector3[][] ringPointsOut = new Vector3[segments][];

		// build 3D round border around the round flash sheet
		{
			int lastP = segments-1;
			for(int i=0;i<segments;i++)
			{
				// The chord from the current circle point to the previous one stands in for the
				// tangent; normalizing it gives RotatePointAroundVector a unit axis.
				Vector3 normalForRotation = fleshPoints[lastP] - fleshPoints[i];
				ringPointsMid[i] = new Vector3[borderSegments];
				ringPointsOut[i] = new Vector3[borderSegments];
				normalForRotation.Normalize();
				float wantedAngle= 90;
				// The profile covers 0, step, … up to (borderSegments - 1) · step, one step short
				// of 90: with 8 segments the last angle is 78.75 degrees.
				float stepAngle = wantedAngle / borderSegments;
				for(int f1=0;f1<borderSegments;f1++)
				{
					float bandAngle = ((float)f1) * stepAngle;
					
					Vector3 dir = RotatePointAroundVector(normalForRotation,Vector3.down,bandAngle);
					ringPointsMid[i][f1] = dir * borderRadius + fleshPoints[i];
					ringPointsOut[i][f1] = dir * (borderRadius + thickness) + fleshPoints[i];					
				}
				for(int f2=1;f2<borderSegments;f2++)
				{
					// Red lines along each profile, visible in the Scene view for 10 seconds.
					Debug.DrawLine(ringPointsMid[i][f2-1],ringPointsMid[i][f2],Color.red,10.0f);
				}
				lastP = i;
			}
		}

		{
			// Stitches neighbouring profiles into the inner curved surface; lastP starting at
			// segments - 1 closes it around the circle.
			int lastP = segments-1;
			for(int i2=0;i2<segments;i2++)
			{
				for(int f1=1;f1<borderSegments;f1++)
				{
					addQuad(ringPointsMid[lastP][f1-1],ringPointsMid[lastP][f1],ringPointsMid[i2][f1],ringPointsMid[i2][f1-1]);
				}
				lastP = i2;
			}
		}
		{
			int lastP = segments-1;
			for(int i2=0;i2<segments;i2++)
			{
				for(int f1=1;f1<borderSegments;f1++)
				{
					addQuadInv(ringPointsOut[lastP][f1-1],ringPointsOut[lastP][f1],ringPointsOut[i2][f1],ringPointsOut[i2][f1-1]);
				}
				lastP = i2;
			}
		}

		{
			// Caps the rim between the inner and outer surfaces at the last profile angle and
			// marks walls along the inner surface's edge there.
			int lastP = segments-1;
			int lastF = borderSegments-1;

			for(int i2=0;i2<segments;i2++)
			{
				addQuadInv(ringPointsOut[lastP][lastF],ringPointsMid[lastP][lastF],ringPointsMid[i2][lastF],ringPointsOut[i2][lastF]);
				markInvisibleWall(ringPointsMid[lastP][lastF],ringPointsMid[i2][lastF],0);	
				lastP = i2;
			}
		}



		// flash ring with hole
		{

			int lastP = segments-1;
			for(int i2=0;i2<segments;i2++)
			{
				// Top sheet from the inner ring to the first point of each profile; the outer
				// profile starts thickness further down, at the same depth as the lower inner
				// ring, so the underside below also meets cleanly.
				addQuad(innerPointsForBorderRing[0][i2],innerPointsForBorderRing[0][lastP],ringPointsMid[lastP][0],ringPointsMid[i2][0]);
				lastP = i2;
			}


			// the hole
			lastP = segments-1;
			for(int i2=0;i2<segments;i2++)
			{
				addQuadInv(innerPointsForBorderRing[1][i2],innerPointsForBorderRing[1][lastP],ringPointsOut[lastP][0],ringPointsOut[i2][0]);
				lastP = i2;
			}
			
			// inner round 

			lastP = segments-1;
			for(int i3=0;i3<segments;i3++)
			{
				// Vertical wall around the hole, with family 1 walls along its lower edge.
				addQuad(innerPointsForBorderRing[1][i3],innerPointsForBorderRing[1][lastP],innerPointsForBorderRing[0][lastP],innerPointsForBorderRing[0][i3]);
				markInvisibleWall(innerPointsForBorderRing[1][i3],innerPointsForBorderRing[1][lastP],1);

				lastP = i3;
			}


		}

	}
	/// <summary>
	/// Same curved rim as the variant with a hole, but the middle is a solid disc: fans of
	/// triangles from a hub midPointUpOfs above borderCenter to the first point of each profile,
	/// with the underside hub thickness lower.
	/// </summary>
	public void generateArena_roundWithRoundBand(Vector3 up,Vector3 f,Vector3 center,float innerRadius,float otherRadius,
	float otherHeightDelta,int segments, float thickness,float borderRadius,int borderSegments,float midPointUpOfs)
	{
		Vector3[] ringPoints = new Vector3[segments];
		Vector3[] fleshPoints = new Vector3[segments];

		float angleStep = 360.0f / segments;

		for(int i=0;i< segments;i++)
		{
			float angle = i * angleStep;
			float ang2Rad = Mathf.Deg2Rad * angle;
			ringPoints[i] = new Vector3( Mathf.Sin(ang2Rad),0,Mathf.Cos(ang2Rad));
			fleshPoints[i] = center + ringPoints[i] * otherRadius;
		}

		Vector3[][] ringPointsMid = new Vector3[segments][];
		Vector3[][] ringPointsOut = new Vector3[segments][];

		int lastP;

		// build 3D round border around the round flash sheet
		{
			lastP = segments-1;
			for(int i=0;i<segments;i++)
			{
				Vector3 normalForRotation = fleshPoints[lastP] - fleshPoints[i];
				ringPointsMid[i] = new Vector3[borderSegments];
				ringPointsOut[i] = new Vector3[borderSegments];
				normalForRotation.Normalize();
				float wantedAngle= 90;
				float stepAngle = wantedAngle / borderSegments;
				for(int f1=0;f1<borderSegments;f1++)
				{
					float bandAngle = ((float)f1) * stepAngle;

					Vector3 dir = RotatePointAroundVector(normalForRotation,Vector3.down,bandAngle);
					ringPointsMid[i][f1] = dir * borderRadius + fleshPoints[i];
					ringPointsOut[i][f1] = dir * (borderRadius + thickness) + fleshPoints[i];
				}
				for(int f2=1;f2<borderSegments;f2++)
				{
					Debug.DrawLine(ringPointsMid[i][f2-1],ringPointsMid[i][f2],Color.red,10.0f);
				}
				lastP = i;
			}
		}

		{
			lastP = segments-1;
			for(int i2=0;i2<segments;i2++)
			{
				for(int f1=1;f1<borderSegments;f1++)
				{
					addQuad(ringPointsMid[lastP][f1-1],ringPointsMid[lastP][f1],ringPointsMid[i2][f1],ringPointsMid[i2][f1-1]);
				}
				lastP = i2;
			}
		}
		{
			lastP = segments-1;
			for(int i2=0;i2<segments;i2++)
			{
				for(int f1=1;f1<borderSegments;f1++)
				{
					addQuadInv(ringPointsOut[lastP][f1-1],ringPointsOut[lastP][f1],ringPointsOut[i2][f1],ringPointsOut[i2][f1-1]);
				}
				lastP = i2;
			}
		}

		{
			lastP = segments-1;
			int lastF = borderSegments-1;

			for(int i2=0;i2<segments;i2++)
			{
				addQuadInv(ringPointsOut[lastP][lastF],ringPointsMid[lastP][lastF],ringPointsMid[i2][lastF],ringPointsOut[i2][lastF]);
				markInvisibleWall(ringPointsMid[lastP][lastF],ringPointsMid[i2][lastF],0);	
				lastP = i2;
			}
		}

		// lastP still holds segments - 1 from the loop above, so the fan's first triangle joins
		// the last profile to profile 0; the second fan relies on the same value being left by the
		// first.
		Vector3 borderCenter = center - Vector3.up * borderRadius;
		for(int i=0;i<segments;i++)
		{
			addTriangle(borderCenter + Vector3.up*midPointUpOfs,ringPointsMid[lastP][0],ringPointsMid[i][0]);		
			lastP = i;
		}
		for(int i=0;i<segments;i++)
		{
			addTriangleInv(borderCenter + -Vector3.up * thickness + Vector3.up*midPointUpOfs,ringPointsMid[lastP][0],ringPointsMid[i][0]);		
			lastP = i;
		}
	}
	/// <summary>
	/// Star-shaped slab whose inner ring points sit half a step off the outer tips. With 6 segments
	/// the tips are at 0, 60, … degrees and the inner points at 30, 90, …, so the tip at 60 lies
	/// between inner points at 30 and 90. It adds a fan disc to the inner ring, a triangle per tip,
	/// two side faces per tip and walls along both edges of each tip.
	/// </summary>
	public void generateArena_star(Vector3 up,Vector3 f,Vector3 center,float innerRadius,float otherRadius,
	float otherHeightDelta,int segments, float thickness)
	{
		Vector3[][] innerPoints = new Vector3[2][];
		Vector3[][] outerPoints = new Vector3[2][];

		Vector3 right = Vector3.Cross(up,f);

		float angleStep = 360.0f / segments;

		for(int i=0;i<2;i++)
		{
			innerPoints[i] = new Vector3[segments];
			outerPoints[i] = new Vector3[segments];
		}

		float startDiff = 0.5f; // 0 = the normal circle, 

		// Half of angleStep; a startDiff of 0 would line the inner points up with the tips.
		float startDeg = angleStep * startDiff;

		for(int i=0;i<segments;i++)
		{
			float angle = i * angleStep;

			Vector3 dir = RotatePointAroundVector(up, f, angle);
			Vector3 dir2 = RotatePointAroundVector(up, f, angle + startDeg);

			for(int k=0;k<2;k++)
			{
				Vector3 depth = -up * (float)k * thickness;
				innerPoints[k][i] = center + dir2* innerRadius + depth;
				outerPoints[k][i] = center + dir * otherRadius + depth + up*otherHeightDelta;
			}
		}


		// top and bottom faces
		int lastP ;
		for(int k=0;k<2;k++)
		{
			Vector3 middlePoint = center;
			if (k != 0)
				middlePoint += (-up * thickness);

			lastP = segments-1;
			for(int i=0;i<segments;i++)
			{
				// This loop leaves lastP at segments - 1, which the tip loop below needs to pair
				// tip 0 with inner points segments - 1 and 0.
				addTriangle(!(k==0),middlePoint,innerPoints[k][lastP],innerPoints[k][i]);
				lastP= i;
			}
			for(int i=0;i<segments;i++)
			{
				// Tip i spans inner[i-1] to inner[i], the two inner points half a step on either
				// side of it.
				addTriangle(k==0,outerPoints[k][i],innerPoints[k][lastP],innerPoints[k][i]);
				lastP= i;
			}
		}



		lastP = segments-1;
		for(int i2=0;i2<segments;i2++)
		{
			// Two side faces per tip: from the tip to the inner point before it and to the inner
			// point after it.
			addQuad(outerPoints[0][i2],innerPoints[0][lastP],innerPoints[1][lastP],outerPoints[1][i2]);
			addQuadInv(outerPoints[0][i2],innerPoints[0][i2],innerPoints[1][i2],outerPoints[1][i2]);
			lastP = i2;
		}


		// border top
		lastP = segments-1;
		Vector3 vUp = new Vector3(0,2.0f,0);

		for(int i3=0;i3<segments;i3++)
		{
			Vector3 a = innerPoints[0][lastP];
			Vector3 b = outerPoints[0][i3];
			Vector3 c = innerPoints[0][i3];


			markInvisibleWall(a,b,0);
			markInvisibleWall( b,c,0);

			lastP = i3;
		}

	}


	/// <summary>
	/// Disc with blades: a fan disc fills innerRadius, and blades reach out to otherRadius on every
	/// other segment. A blade covers spokes i-1 to i for odd i, so 6 segments give blades on 0-1,
	/// 2-3 and 4-5 with gaps between; side faces and walls follow the same alternation.
	/// </summary>
	public void generateArena_fan(Vector3 up,Vector3 f,Vector3 center,float innerRadius,float otherRadius,
	float otherHeightDelta,int segments, float thickness)
	{
		Vector3[][] innerPoints = new Vector3[2][];
		Vector3[][] outerPoints = new Vector3[2][];

		Vector3 right = Vector3.Cross(up,f);

		float angleStep = 360.0f / segments;

		for(int i=0;i<2;i++)
		{
			innerPoints[i] = new Vector3[segments];
			outerPoints[i] = new Vector3[segments];
		}

		float startDiff = 0.5f; // 0 = the normal circle, 

		float startDeg = angleStep * startDiff;

		for(int i=0;i<segments;i++)
		{
			float angle = i * angleStep;

			Vector3 dir = RotatePointAroundVector(up, f, angle);

			for(int k=0;k<2;k++)
			{
				Vector3 depth = -up * (float)k * thickness;
				innerPoints[k][i] = center + dir* innerRadius + depth;
				outerPoints[k][i] = center + dir * otherRadius + depth + up*otherHeightDelta;
			}
		}


		// top and bottom faces
		int lastP ;
		for(int k=0;k<2;k++)
		{
			Vector3 middlePoint = center;
			if (k != 0)
				middlePoint += (-up * thickness);


			lastP = segments-1;
			for(int i=0;i<segments;i++)
			{
				addTriangle(!(k==0),middlePoint,innerPoints[k][lastP],innerPoints[k][i]);
				lastP= i;
			}


			// step back
			for(int i=1;i<segments;i +=2)
			{
				lastP = i-1;
				addQuad(!(k==0),innerPoints[k][lastP],outerPoints[k][lastP],outerPoints[k][i],innerPoints[k][i]);
			}
		}


		lastP = segments-1;
		for(int i=0;i<segments;i++)
		{
				
				// Even i closes a gap segment from lastP to i: the disc's edge across the gap plus
				// the end faces of the two neighbouring blades, each with a wall. Odd i is a
				// blade, so only its outer rim needs a face and a wall. At i = 0, lastP is
				// segments - 1, so the wrap segment is a gap.
				if (i %2 == 0)
				{

						addQuad(innerPoints[0][lastP],innerPoints[1][lastP],innerPoints[1][i],innerPoints[0][i]);
						addQuad(outerPoints[0][lastP],outerPoints[1][lastP],innerPoints[1][lastP],innerPoints[0][lastP]);
						addQuadInv(outerPoints[0][i],outerPoints[1][i],innerPoints[1][i],innerPoints[0][i]);
						markInvisibleWall(innerPoints[0][lastP],innerPoints[0][i],0);	
						markInvisibleWall(outerPoints[0][lastP],innerPoints[0][lastP],0);	
						markInvisibleWall(innerPoints[0][i],outerPoints[0][i],0);	
				}
				else 
				{
					addQuad(outerPoints[0][lastP],outerPoints[1][lastP],outerPoints[1][i],outerPoints[0][i]);
						markInvisibleWall(outerPoints[0][lastP],outerPoints[0][i],0);
				}

			lastP = i;
		}




		// border top
		lastP = segments-1;
		Vector3 vUp = new Vector3(0,2.0f,0);

		for(int i3=0;i3<segments;i3++)
		{
			Vector3 a = innerPoints[0][lastP];
			Vector3 b = outerPoints[0][i3];
			Vector3 c = innerPoints[0][i3];

			lastP = i3;
		}

	}

	/// <summary>
	/// Disc with thick arms built by buildThickQuad from its rim. The segment from lastP to i
	/// becomes a plain side face with a wall when i is a multiple of gapInterval, otherwise an arm
	/// armLen long. With 6 segments and gapInterval 2, i = 0, 2 and 4 are gaps and 1, 3 and 5 are
	/// arms; the zero check comes first, so gapInterval 0 never evaluates i % 0 and makes every
	/// segment an arm.
	/// </summary>
	public void generateArena_fan2(Vector3 up, Vector3 f, Vector3 center, float innerRadius, float armLen,
	float otherHeightDelta, int segments, float thickness, int gapInterval)
	{
		Vector3[][] innerPoints = new Vector3[2][];

		Vector3 right = Vector3.Cross(up, f);

		float angleStep = 360.0f / segments;

		for (int i = 0; i < 2; i++)
		{
			innerPoints[i] = new Vector3[segments];
		}

		float startDiff = 0.5f; // 0 = the normal circle, 

		float startDeg = angleStep * startDiff;

		for (int i = 0; i < segments; i++)
		{
			float angle = i * angleStep;

			Vector3 dir = RotatePointAroundVector(up, f, angle);

			for (int k = 0; k < 2; k++)
			{
				Vector3 depth = -up * (float)k * thickness;
				innerPoints[k][i] = center + dir * innerRadius + depth;
			}
		}


		// top and bottom faces
		int lastP;
		for (int k = 0; k < 2; k++)
		{
			Vector3 middlePoint = center;
			if (k != 0)
				middlePoint += (-up * thickness);


			lastP = segments - 1;
			for (int i = 0; i < segments; i++)
			{
				addTriangle(!(k == 0), middlePoint, innerPoints[k][lastP], innerPoints[k][i]);
				lastP = i;
			}


			// step back
			for (int i = 1; i < segments; i += 2)
			{
				lastP = i - 1;
			}
		}


		lastP = segments - 1;
		for (int i = 0; i < segments; i++)
		{

			if (gapInterval != 0 && (i % gapInterval == 0))
			{
				addQuad(innerPoints[0][lastP], innerPoints[1][lastP], innerPoints[1][i], innerPoints[0][i]);
				markInvisibleWall(innerPoints[0][lastP], innerPoints[0][i], 0);
			}
			else
			{
				// Top pair first and bottom pair second, so topA - botB is the vertical thickness
				// that buildThickQuad crosses with the chord.
				buildThickQuad(armLen, innerPoints[0][i], innerPoints[0][lastP],
					innerPoints[1][lastP], innerPoints[1][i], 0);

			}


			lastP = i;
		}




		// border top
		lastP = segments - 1;
		Vector3 vUp = new Vector3(0, 2.0f, 0);

		for (int i3 = 0; i3 < segments; i3++)
		{
			Vector3 a = innerPoints[0][lastP];
			Vector3 c = innerPoints[0][i3];

			lastP = i3;
		}

	}

	/// <summary>
	/// Flat disc out to innerRadius at center height, then an annulus rising by otherHeightDelta to
	/// otherRadius, closed by an outer side face with walls on its top edge. The test values 28, 55
	/// and 4 give a flat middle of radius 28 and a 4-unit rise over the next 27.
	/// </summary>
	public void generateArena_roundWithFlat(Vector3 up,Vector3 f,Vector3 center,float innerRadius,float otherRadius,
	float otherHeightDelta,int segments, float thickness)
	{
		Vector3[][] innerPoints = new Vector3[2][];
		Vector3[][] outerPoints = new Vector3[2][];

		Vector3 right = Vector3.Cross(up,f);

		float angleStep = 360.0f / segments;

		for(int i=0;i<2;i++)
		{
			innerPoints[i] = new Vector3[segments];
			outerPoints[i] = new Vector3[segments];
		}

		for(int i=0;i<segments;i++)
		{
			float angle = i * angleStep;

			Vector3 dir = RotatePointAroundVector(up, f, angle);

			for(int k=0;k<2;k++)
			{
				Vector3 depth = -up * (float)k * thickness;
				innerPoints[k][i] = center + dir* innerRadius + depth;

				outerPoints[k][i] = center + dir* otherRadius + depth + up*otherHeightDelta;
			}
		}

		for(int k =0;k<2;k++)
		{
			int lastOne = segments-1;
			for(int i=0;i<segments;i++)
			{
				addQuad(!(k==0),innerPoints[k][lastOne],outerPoints[k][lastOne],outerPoints[k][i],innerPoints[k][i]);
				lastOne= i;
			}
		}

		// top nad bottom cover
		for(int k=0;k<2;k++)
		{
			Vector3 middlePoint = center;
			if (k != 0)
				middlePoint += (-up * thickness);
			int lastOne = segments-1;
			for(int i=0;i<segments;i++)
			{

				addTriangle(!(k==0),middlePoint,innerPoints[k][lastOne],innerPoints[k][i]);
				lastOne= i;
			}
		}


		{
			int lastOne = segments-1;
			for(int i=0;i<segments;i++)
			{
				addQuad(outerPoints[0][lastOne],outerPoints[1][lastOne],outerPoints[1][i],outerPoints[0][i]);
				lastOne = i;
			}
		}

		{
			int lastOne = segments-1;
			for(int i=0;i<segments;i++)
			{
				Vector3 a = outerPoints[0][lastOne];
				Vector3 b = outerPoints[0][i];
				markInvisibleWall(a,b,0);
				lastOne = i;
			}
		}

	}

	// a square grid of tiles with random holes
	public void generateArena_quadraholes(Vector3 up,Vector3 f,Vector3 center)
	{
		// Slab depth: bottom faces and edge walls reach 2 units below the tiles.
		Vector3 thicknessDir = (new Vector3(0f,-2f,0f));

		int numX = 20;
		int numY = 20;
		float tileSize = 12;

		// 20 by 20 tiles of 12 units span 240, centred on the origin by subtracting (120, 0, 120).
		Vector3 halfWH = new Vector3( numX* tileSize * 0.5f,0,numY* tileSize * 0.5f);


		// build active tile map
		bool[,] tileMap = new bool[numX,numY];
		for(int x=0;x<tileMap.GetLength(0);x++)
		{
			for(int y=0;y<tileMap.GetLength(1);y++)
			{
				tileMap[x,y] = true;
			}
		}

		// Twenty random cells become holes; a cell can be drawn more than once, so there may be
		// fewer than twenty.
		int holesCount = 20;
		for(int i=0;i<holesCount;i++)
		{
			int aa = Random.Range(0, numX);
			int bb = Random.Range(0, numY);

			tileMap[aa,bb]  = false;
		}

		// A fixed 2x2 hole covering cells 2 and 3 on both axes, present on every run.
		tileMap[2,2] = false;
		tileMap[2,3] = false;
		tileMap[3,2] = false;
		tileMap[3,3] = false;


		// build vertex array
		Vector3[,] verticesABC = new Vector3[numX+1,numY+1];
		for(int x=0;x<verticesABC.GetLength(0);x++)
		{
			for(int y=0;y<verticesABC.GetLength(1);y++)
			{
				// Vertex (x, y) lies at (12x - 120, 0, 12y - 120), so index 0 is at -120 and index
				// 20 at +120 on each axis.
				verticesABC[x,y] = new Vector3(x*tileSize,0,y*tileSize) - halfWH;
			}
		}

		// Vertex indices start at 1, so the tile is (x-1, y-1) with corners x-1..x and y-1..y;
		// holes emit nothing.
		for(int x=1;x<verticesABC.GetLength(0);x++)
		{
			int nextX = x-1;
			for(int y=1;y<verticesABC.GetLength(1);y++)
			{
				int nextY = y-1;

				if (tileMap[nextX,nextY] == false) continue;

				// top face
				addQuadInv(verticesABC[nextX,nextY],verticesABC[x,nextY],verticesABC[x,y],verticesABC[nextX,y]);

				//bottom face
				addQuad(	verticesABC[nextX,nextY] + thicknessDir,
							verticesABC[x,nextY]+thicknessDir,
							verticesABC[x,y]+thicknessDir,
							verticesABC[nextX,y]+thicknessDir);

			}
		}

		// walls around tiles
		for(int x = 0;x<tileMap.GetLength(0);x++)
		{
			for(int y = 0;y<tileMap.GetLength(1);y++)
			{
				// Flags for walls on the tile's low edges (A) and high edges (B); the map's outer
				// edges always get one.
				bool bXA = false;
				bool bYA = false;
				bool bXB = false;
				bool bYB = false;

				if (x == 0) bXA = true;
				if (y == 0) bYA = true;
				if (x == tileMap.GetLength(0)-1) bXB = true;
				if (y == tileMap.GetLength(1)-1) bYB = true;


				// Ground after a hole along x gives an A wall on the ground tile, a hole after
				// ground gives a B wall on the hole tile at the shared edge, so each ground-hole
				// border is walled once.
				if (x > 0)
				{
					if (tileMap[x-1,y] == false && tileMap[x,y] ==  true) bXA = true;
					if (tileMap[x-1,y] == true && tileMap[x,y] ==  false) bXB = true;
				}

				if (y > 0)
				{
					if (tileMap[x,y-1] == false && tileMap[x,y] ==  true) bYA = true;
					if (tileMap[x,y-1] == true && tileMap[x,y] ==  false) bYB = true;
				}

				// this is valid
				{
					// A walls sit on the tile's own low edges, at vertex index x or y.
					if (bYA)
						addQuad(verticesABC[x,y],verticesABC[x+1,y],verticesABC[x+1,y]+thicknessDir,verticesABC[x,y]+thicknessDir);
					if (bXA)
						addQuadInv(verticesABC[x,y],verticesABC[x,y+1],verticesABC[x,y+1]+thicknessDir,verticesABC[x,y]+thicknessDir);

					// B walls: a ground tile's far edge (the border), else a hole's near edge (ground before it)
					int xb = tileMap[x,y] ? x+1 : x;
					int yb = tileMap[x,y] ? y+1 : y;
					if (bXB)
						addQuad(verticesABC[xb,y],verticesABC[xb,y+1],verticesABC[xb,y+1]+thicknessDir,verticesABC[xb,y]+thicknessDir);
					if (bYB)
						addQuadInv(verticesABC[x,yb],verticesABC[x+1,yb],verticesABC[x+1,yb]+thicknessDir,verticesABC[x,yb]+thicknessDir);
				}

			}
		}



	}

	// a square grid of tiles with random holes and ramps
	public void generateArena_quadraholesAndJumps(Vector3 up,Vector3 f,Vector3 center)
	{
		// Same grid as generateArena_quadraholes, but cells are bytes: 0 is a hole, 1 flat ground
		// and 2 a ramp rising 2 units toward +z.
		Vector3 thicknessDir = (new Vector3(0f,-2f,0f));

		int numX = 20;
		int numY = 20;
		float tileSize = 12;

		Vector3 halfWH = new Vector3( numX* tileSize * 0.5f,0,numY* tileSize * 0.5f);


		// build active tile map
		byte[,] tileMap = new byte[numX,numY];
		for(int x=0;x<tileMap.GetLength(0);x++)
		{
			for(int y=0;y<tileMap.GetLength(1);y++)
			{
				tileMap[x,y] = 1;
			}
		}

		int holesCount = 20;
		for(int i=0;i<holesCount;i++)
		{
			int aa = Random.Range(0, numX);
			int bb = Random.Range(0, numY);

			tileMap[aa,bb]  = 0;
		}
		// Up to twenty ramp attempts; an attempt is skipped when any of the four neighbours is
		// already a ramp, so ramps never sit side by side. A ramp can replace a hole drawn above.
		for(int i=0;i<holesCount;i++)
		{
			int aa = Random.Range(0, numX);
			int bb = Random.Range(0, numY);
			if (aa >0)
			{
				if (tileMap[aa-1,bb] == 2)
					continue;
			}
			if (bb >0)
			{
				if (tileMap[aa,bb-1] == 2)
					continue;
			}

			if (aa < numX-1)
			{
				if (tileMap[aa+1,bb] == 2)
					continue;
			}
			if (bb < numY-1)
			{
				if (tileMap[aa,bb+1] == 2)
					continue;
			}

			tileMap[aa,bb]  = 2;
		}

		// The fixed hole block is set last, overriding any ramp placed there.
		tileMap[2,2] = 0;
		tileMap[2,3] = 0;
		tileMap[3,2] = 0;
		tileMap[3,3] = 0;


		// build vertex array
		Vector3[,] verticesABC = new Vector3[numX+1,numY+1];
		for(int x=0;x<verticesABC.GetLength(0);x++)
		{
			for(int y=0;y<verticesABC.GetLength(1);y++)
			{
				verticesABC[x,y] = new Vector3(x*tileSize,0,y*tileSize) - halfWH;
			}
		}

		for(int x=1;x<verticesABC.GetLength(0);x++)
		{
			int nextX = x-1;
			for(int y=1;y<verticesABC.GetLength(1);y++)
			{
				int nextY = y-1;

				if (tileMap[nextX,nextY] == 0) continue;

				if (tileMap[nextX,nextY] == 1)
				{
					// top face
					addQuadInv(verticesABC[nextX,nextY],verticesABC[x,nextY],verticesABC[x,y],verticesABC[nextX,y]);

				}
				else if (tileMap[nextX,nextY] == 2)
				{
					// The ramp top runs from the ground at edge y-1 to edge y raised 2 units; a
					// vertical face at the high edge and two side triangles close it.
					Vector3 vUp = new Vector3( 0,2.0f,0);
					addQuadInv(verticesABC[nextX,nextY],verticesABC[x,nextY],verticesABC[x,y]+ vUp,verticesABC[nextX,y]+ vUp);
					addQuad(verticesABC[nextX,y],verticesABC[x,y],verticesABC[x,y]+ vUp,verticesABC[nextX,y]+ vUp);

					addTriangleInv(verticesABC[x,nextY],verticesABC[x,y],verticesABC[x,y]+ vUp);
					addTriangle(verticesABC[nextX,nextY],verticesABC[nextX,y],verticesABC[nextX,y]+ vUp);
				}

				//bottom face
				addQuad(	verticesABC[nextX,nextY] + thicknessDir,
				verticesABC[x,nextY]+thicknessDir,
				verticesABC[x,y]+thicknessDir,
				verticesABC[nextX,y]+thicknessDir);

			}
		}

		// walls around tiles
		for(int x = 0;x<tileMap.GetLength(0);x++)
		{
			for(int y = 0;y<tileMap.GetLength(1);y++)
			{
				bool bXA = false;
				bool bYA = false;
				bool bXB = false;
				bool bYB = false;

				if (x == 0) bXA = true;
				if (y == 0) bYA = true;
				if (x == tileMap.GetLength(0)-1) bXB = true;
				if (y == tileMap.GetLength(1)-1) bYB = true;


				// Ramps count as ground here: only zero versus non-zero decides where walls go.
				if (x > 0)
				{
					if (tileMap[x-1,y] == 0 && tileMap[x,y] !=  0) bXA = true;
					if (tileMap[x-1,y] != 0 && tileMap[x,y] ==  0) bXB = true;
				}

				if (y > 0)
				{
					if (tileMap[x,y-1] == 0 && tileMap[x,y] !=  0) bYA = true;
					if (tileMap[x,y-1] != 0 && tileMap[x,y] ==  0) bYB = true;
				}

				// this is valid
				{
					if (bYA)
						addQuad(verticesABC[x,y],verticesABC[x+1,y],verticesABC[x+1,y]+thicknessDir,verticesABC[x,y]+thicknessDir);
					if (bXA)
						addQuadInv(verticesABC[x,y],verticesABC[x,y+1],verticesABC[x,y+1]+thicknessDir,verticesABC[x,y]+thicknessDir);

					// B walls: a ground tile's far edge (the border), else a hole's near edge (ground before it)
					int xb = tileMap[x,y] != 0 ? x+1 : x;
					int yb = tileMap[x,y] != 0 ? y+1 : y;
					if (bXB)
						addQuad(verticesABC[xb,y],verticesABC[xb,y+1],verticesABC[xb,y+1]+thicknessDir,verticesABC[xb,y]+thicknessDir);
					if (bYB)
						addQuadInv(verticesABC[x,yb],verticesABC[x+1,yb],verticesABC[x+1,yb]+thicknessDir,verticesABC[x,yb]+thicknessDir);
				}

			}
		}
	}


	/// <summary>
	/// Concentric rings from radiuses, each lifted by the matching heights entry, joined into bands
	/// on top and bottom layers thickness apart; heights needs at least as many entries as
	/// radiuses. Side faces close the last ring (outer rim, family 0 walls) and the first ring
	/// (inner edge, family 1 walls with reversed endpoints). The test call uses 6 segments, so each
	/// ring is a hexagon.
	/// </summary>
	public void generateArena_mutiRings(Vector3 up,Vector3 f,Vector3 center,float[] radiuses,float[] heights,int segments, float thickness)
	{
		int numRadiuses = radiuses.Length;
		Vector3[][][] corners = new Vector3[numRadiuses][][];

		for(int i=0;i<numRadiuses;i++)
		{
			corners[i] = new Vector3[2][];
			for(int k=0;k<2;k++)
			{
				corners[i][k] = new Vector3[segments];
			}
		}

		Vector3 right = Vector3.Cross(up,f);

		float angleStep = 360.0f / segments;

		for(int i=0;i<segments;i++)
		{
			float angle = i * angleStep;

			Vector3 dir = RotatePointAroundVector(up, f, angle);

			for(int k=0;k<2;k++)
			{
				Vector3 depth = -up * (float)k * thickness;


				for(int j=0;j<numRadiuses;j++)
				{
					// j indexes the ring, k the layer and i the spoke; all rings share the spoke's
					// direction.
					corners[j][k][i] = center + dir*radiuses[j] + depth + up*heights[j];
				}
			}
		}

		for(int k=0;k<2;k++)
		{
			int latOne = segments-1;

			for(int i=0;i<segments;i++)
			{
				// Band between rings j-1 and j; n radii give n-1 bands per layer.
				for(int j=1;j<numRadiuses;j++)
				{
					int ai = j-1;

					Vector3[][] RA = corners[ai];
					Vector3[][] RB = corners[j];

					addQuad(!(k==0),RA[k][latOne],RB[k][latOne],RB[k][i],RA[k][i]);
				}
				latOne = i;
			}

		}

		{

			int latOne = segments-1;
			for(int i=0;i<segments;i++)
			{
					Vector3[][] RA = corners[numRadiuses-1];
					addQuad(RA[0][latOne],RA[1][latOne],RA[1][i],RA[0][i]);
					markInvisibleWall( RA[0][latOne],RA[0][i] ,0);
				
				
					Vector3[][] RZ = corners[0];
					addQuadInv(RZ[0][latOne],RZ[1][latOne],RZ[1][i],RZ[0][i]);
					
					markInvisibleWall( RZ[0][i],RZ[0][latOne]  ,1);

				latOne = i;
			}
		}
	}

	/// <summary>
	/// Solid disc: fans from center, or from center thickness lower for the underside, to a rim
	/// otherHeightDelta above the hub, so a nonzero delta makes a shallow cone. The test values 55
	/// and 20 put the rim 20 above the hub at radius 55. A side face and top-edge walls close the
	/// rim.
	/// </summary>
	public void generateArena_round(Vector3 up,Vector3 f,Vector3 center, float otherRadius,
	float otherHeightDelta,int segments, float thickness)
	{
		Vector3[][] outerPoints = new Vector3[2][];

		Vector3 right = Vector3.Cross(up,f);

		float angleStep = 360.0f / segments;

		for(int i=0;i<2;i++) outerPoints[i] = new Vector3[segments];

		for(int i=0;i<segments;i++)
		{
			float angle = i * angleStep;
			Vector3 dir = RotatePointAroundVector(up, f, angle);
			for(int k=0;k<2;k++)
			{
				Vector3 depth = -up * (float)k * thickness;
				outerPoints[k][i] = center + dir* otherRadius + depth + up*otherHeightDelta;
			}
		}


		// top / bottom flat geometry 
		int lastOne;
		for(int k=0;k<2;k++)
		{
			Vector3 middlePoint = center;
			if (k != 0)
				middlePoint += (-up * thickness);

			lastOne = segments-1;
			for(int i=0;i<segments;i++)
			{
				addTriangle(!(k==0),middlePoint,outerPoints[k][lastOne],outerPoints[k][i]);
				lastOne = i;
			}
		}

		lastOne = segments-1;
		for(int i=0;i<segments;i++)
		{
			addQuad(	outerPoints[0][lastOne],	outerPoints[1][lastOne],
						outerPoints[1][i],			outerPoints[0][i]);
			lastOne = i;
		}
		{
			lastOne = segments-1;

			Vector3 vUp = new Vector3(0,2.0f,0);

			for(int i=0;i<segments;i++)
			{
				Vector3 a = outerPoints[0][lastOne];
				Vector3 b = outerPoints[0][i];
				markInvisibleWall( a,b,0);
				lastOne = i;
			}
		}
	}



	/// <summary>
	/// Empties the shared buffers so only this arena ends up in the mesh; colData is a separate
	/// buffer and is not touched here.
	/// </summary>
	Mesh CreateMeshArena_MultiRings(Vector3 up,Vector3 f,Vector3 center, float[] radiuses,float[] heights,int segments, float thickness)
	{
      points.Clear();
      uvs.Clear();
      ids.Clear();
      mats.Clear();

		generateArena_mutiRings(up,f,center,radiuses,heights,segments,thickness);
      
      return generateUnityMesh("MeshArena_MultiRings");
	}
    Mesh CreateMeshArena_RoundWithHoleWithMargin(Vector3 up,Vector3 f,Vector3 center,float innerRadius,
	float otherRadius,float marginRadius,
	float otherHeightDelta,int segments, float thickness)
   {
      points.Clear();
      uvs.Clear();
      ids.Clear();
      mats.Clear();

      generateArena_roundWithHoleWithMargin(up,f,center,innerRadius,otherRadius,marginRadius,otherHeightDelta,segments,thickness);
      return generateUnityMesh("MeshArena_RoundWithHoleWithMargin");
   }
	Mesh CreateMeshArena_RoundWithHole(Vector3 up,Vector3 f,Vector3 center,float innerRadius,float otherRadius,
	float otherHeightDelta,int segments, float thickness)
	{
      points.Clear();
      uvs.Clear();
      ids.Clear();
      mats.Clear();

      generateArena_roundWithHole(up,f,center,innerRadius,otherRadius,otherHeightDelta,segments,thickness);
      return generateUnityMesh("MeshArena_RoundWithHole");
	}
	
	Mesh CreateMeshArena_RoundWithRoundBand(Vector3 up,Vector3 f,Vector3 center,float innerRadius,float otherRadius,
	float otherHeightDelta,int segments, float thickness,float borderRadius,int borderSegments,float midPointUpOfs)
	{
      points.Clear();
      uvs.Clear();
      ids.Clear();
      mats.Clear();

      generateArena_roundWithRoundBand(up,f,center,innerRadius,otherRadius,otherHeightDelta,segments,thickness,borderRadius,borderSegments,midPointUpOfs);
      return generateUnityMesh("MeshArena_RoundWithRoundBand");
	}
	
	Mesh CreateMeshArena_RoundWithRoundBandAndHole(Vector3 up,Vector3 f,Vector3 center,float innerRadius,float otherRadius,
	float otherHeightDelta,int segments, float thickness,float borderRadius,int borderSegments,float midPointUpOfs)
	{
      points.Clear();
      uvs.Clear();
      ids.Clear();

		generateArena_roundWithRoundBandAndHole(up,f,center,innerRadius,otherRadius,otherHeightDelta,segments,thickness,borderRadius,borderSegments,midPointUpOfs);
      return generateUnityMesh("MeshArena_RoundWithRoundBandAndHole");
	}
	Mesh CreateMeshArena_Rect(Vector3 up,Vector3 f,Vector3 center,float sizeX,float sizeZ,float thickness)
	{
      points.Clear();
      uvs.Clear();
      ids.Clear();
      mats.Clear();

      generateArena_rect(up,f,center,sizeX,sizeZ,thickness);
      return generateUnityMesh("MeshArena_Rect");
	}
	Mesh CreateMeshArena_Triangle(Vector3 up,Vector3 f,Vector3 center,float size,float thickness)
	{
      points.Clear();
      uvs.Clear();
      ids.Clear();
      mats.Clear();

      generateArena_triangle(up,f,center,size,thickness);
      return generateUnityMesh("MeshArena_Rect");
	}


	/// <summary>
	/// v is a struct passed by value, so setting its y leaves the caller's vector intact.
	/// </summary>
	Vector3 getWithY(Vector3 v,float y)
	{
		v.y = y;
		return v;
	}
	/// <summary>
	/// Records a track as two parallel rails, one sample per saveStep. Each sample takes its height
	/// from curH and then moves both rails forward by stepVec × 10, so a height change shows up
	/// only at the next saved sample. The builder methods are sequences of saveStep calls and curH
	/// edits.
	/// </summary>
	class SingleTrack
	{

		public List<Vector3> verticesA = new List<Vector3>();
		public List<Vector3> verticesB = new List<Vector3>();

		public Vector3 atA;
		public Vector3 atB;

		/// <summary>
		/// Direction of travel; starts along +x and is kept at unit length by addChangeZ.
		/// </summary>
		public Vector3 stepVec;

		float stepSize;

		/// <summary>
		/// Height written into both rails at the next saveStep.
		/// </summary>
		public float curH;

		public SingleTrack()
		{
			stepSize = 10.0f;
			stepVec = new Vector3(1,0,0);

			atA = new Vector3(0,-5f,0);
			atB = new Vector3(0, 5f, 0);


			setupSpan(20.0f,Vector3.zero);

		}

		public SingleTrack(Vector3 basePoint,float span = 40.0f)
		{
			stepSize = 10.0f;
			stepVec = new Vector3(1,0,0);

			setupSpan(span,basePoint);
		}

		/// <summary>
		/// Places the rails span apart along z, centred on basePoint: span 40 at the origin puts A
		/// at z -20 and B at z +20.
		/// </summary>
		public void setupSpan(float span,Vector3 basePoint)
		{
			atA = new Vector3(0,0, -span * 0.5f) + basePoint;
			atB = new Vector3(0,0, span * 0.5f) + basePoint;
		}

		/// <summary>
		/// Heights are set and the samples stored before advancing, so the first sample lies at the
		/// starting position.
		/// </summary>
		public void saveStep()
		{
			atA.y = curH;
			atB.y = curH;

			verticesA.Add(atA);
			verticesB.Add(atB);


			atA += stepVec * stepSize;
			atB += stepVec * stepSize;
		}

		/// <summary>
		/// Turns gradually: each of steps iterations adds delta/steps to stepVec.z, renormalizes
		/// and saves two samples. For delta 0.5 over 10 steps the first turn adds 0.05, giving
		/// about (0.9988, 0, 0.0499).
		/// </summary>
		public void addChangeZ(float delta,int steps)
		{
			for(int i=0;i<steps;i++)
			{
				stepVec.z+=delta/steps;
				stepVec.Normalize();
				addStraight();
			}

		}
	 
		/// <summary>
		/// A raised block: one sample at the current height, then 2 + midExtraSteps samples h
		/// higher, then one back at the original height, 4 + midExtraSteps samples in all.
		/// </summary>
		public void addJaw(float h,int midExtraSteps=0)
		{
			saveStep();

			curH +=h;

			saveStep();
			for(int i=0;i<midExtraSteps;i++)
				saveStep();
			saveStep();

			curH -= h;
			saveStep();


		}

		/// <summary>
		/// Saves 2 + extraSteps samples at the current height; addStraight(10) adds 12.
		/// </summary>
		public void addStraight(int extraSteps = 0)
		{
			saveStep();

			for(int i=0;i<extraSteps;i++)
				saveStep();
			saveStep();
		}

		/// <summary>
		/// Two samples with the height change between them, so the segment joining them is one
		/// slope of deltaH.
		/// </summary>
		public void addUp(float deltaH)
		{
			saveStep();
			curH += deltaH;
			saveStep();

		}

		/// <summary>
		/// Each step saves, then changes curH, so the samples climb stepDeta per step and the last
		/// change is recorded only by whatever saves next.
		/// </summary>
		public void addMultiUp(int steps,float stepDeta)
		{
			for(int i=0;i<steps;i++)
			{
				saveStep();
				curH +=stepDeta;
			}
		}

		/// <summary>
		/// Starts with 12 flat samples, then 100 random picks from 0 to 99: values below 20 climb
		/// four steps by 1, 20 to 39 descend four steps by 1, and the rest add 12 flat samples.
		/// </summary>
		public void createExampleTrackRandomJaws()
		{



			addStraight(10);

			for(int i=0;i<100;i++)
			{
				int lottary = Random.RandomRange(0,100);

				if (lottary < 20)
				{
					addMultiUp(4,1.0f);
				}
				else if (lottary < 40)
				{
					addMultiUp(4,-1.0f);
				}
				else 
				 addStraight(10);
			}


		}


		/// <summary>
		/// A fixed opening, then 50 random picks from 0 to 99 in bands of ten: turns of +1 and -1,
		/// straights, jaws and 5-unit rises, with values 70 and above adding long straights.
		/// </summary>
		public void createExampleTrack()
		{
			addStraight(30);
			addChangeZ(0.5f,10);
			addJaw(2.0f);
			addStraight();
			addJaw(1.0f,5);
			addStraight(2);
			addUp(-1.0f);
			addUp(-1.0f);
			addUp(-1.0f);
			addUp(1.0f);
			addStraight(3);


			for(int i=0;i<50;i++)
			{
				int a = Random.Range(0,100);
				if (a < 10)
				{
					addChangeZ(1.0f,10);
				}
				else if  (a <20)
				{
					addChangeZ(-1.0f,10);
				}
				else if (a < 30)
					addStraight(5);
				else if (a < 40)
					addJaw(1.0f,5);
				else if (a < 50)
					addStraight(10);
				else if (a < 60)
					addUp(5.0f);
				else if (a < 70)
					addUp(5.0f);
				else 
					addStraight(10);
			}

		}

		public void addJaw(float h,int stepsUp,int stepsMid,int stepsDown)
		{
			
		}
	}

	/// <summary>
	/// Turns each pair of consecutive samples into a top quad between the rails and two skirts from
	/// the rails down to y -50. n samples give n - 1 segments of three quads; fewer than two add
	/// nothing.
	/// </summary>
	void generateTrack(SingleTrack t)
	{
		float bottomH = -50.0f;
		
		int numTracks = t.verticesA.Count;
		for(int i=1;i<numTracks;i++)
		{
			int lasti = i-1;
			Vector3 a1 = t.verticesA[lasti];
			Vector3 a2 = t.verticesA[i];

			Vector3 b1 = t.verticesB[lasti];
			Vector3 b2 = t.verticesB[i];

			addQuadInv( a1,a2,b2,b1  );
			addQuad(a1,a2,getWithY(a2, bottomH),getWithY(a1, bottomH));
			addQuadInv( b1,b2,getWithY(b2, bottomH),getWithY(b1, bottomH));
		}

	}

	class CMultiTrack
	{
		public List<SingleTrack> tracks = new List<SingleTrack>();
	}

	Mesh CreateMeshTrack_TestSingle(Vector3 v)
	{
      points.Clear();
      uvs.Clear();
      ids.Clear();
      mats.Clear();

		SingleTrack t = new SingleTrack(v);

		t.createExampleTrack();
		generateTrack(t);

		return generateUnityMesh("TrackMesh");
	}
	/// <summary>
	/// Four tracks side by side: each is centred 40 further along z and spans 40, so track 0's B
	/// rail at z 20 lies on track 1's A rail. Each track gets its own random layout.
	/// </summary>
	Mesh CreateMeshTrack_TestMulti(Vector3 v)
	{
      points.Clear();
      uvs.Clear();
      ids.Clear();
      mats.Clear();


		Vector3 offset = new Vector3(0,0,1.0f);
		float bandSpan = 40.0f;

		int maxTracks = 4;
		
		for(int i=0;i<maxTracks;i++)
		{
			SingleTrack t = new SingleTrack(v+offset*i * bandSpan, bandSpan);
			t.createExampleTrackRandomJaws();
			generateTrack(t);
		}

		return generateUnityMesh("TrackMesh");
	}

	
	Mesh CreateMeshArena_Star(Vector3 up,Vector3 f,Vector3 center,float innerRadius,float otherRadius,
	float otherHeightDelta,int segments, float thickness)
	{
      points.Clear();
      uvs.Clear();
      ids.Clear();
      mats.Clear();
      
		generateArena_star( up,f,center, innerRadius, otherRadius,otherHeightDelta,segments, thickness);
      return generateUnityMesh("MeshArena_Star");
	}


	Mesh CreateMeshArena_Fan(Vector3 up,Vector3 f,Vector3 center,float innerRadius,float otherRadius,
	float otherHeightDelta,int segments, float thickness)
	{
      points.Clear();
      uvs.Clear();
      ids.Clear();
      mats.Clear();

		generateArena_fan( up,f,center, innerRadius, otherRadius,otherHeightDelta,segments, thickness);
      return generateUnityMesh("MeshArena_Fan");
	}

	Mesh CreateMeshArena_Fan2(Vector3 up, Vector3 f, Vector3 center, float innerRadius, float armLen,
	float otherHeightDelta, int segments, float thickness, int gapInterval)
	{
      points.Clear();
      uvs.Clear();
      ids.Clear();
      mats.Clear();

		generateArena_fan2(up, f, center, innerRadius, armLen, otherHeightDelta, segments, thickness, gapInterval);
      return generateUnityMesh("MeshArena_Fan2");
	}
	

	Mesh CreateMeshArena_RoundWithFlat(Vector3 up,Vector3 f,Vector3 center,float innerRadius,float otherRadius,
	float otherHeightDelta,int segments, float thickness)
	{
      points.Clear();
      uvs.Clear();
      ids.Clear();
      mats.Clear();

      generateArena_roundWithFlat( up,f,center, innerRadius, otherRadius,otherHeightDelta,segments, thickness);
      return generateUnityMesh("MeshArena_RoundWithFlat");
	}

	Mesh CreateMeshArena_Round(Vector3 up,Vector3 f,Vector3 center, float otherRadius,
	float otherHeightDelta,int segments, float thickness)
	{
      points.Clear();
      uvs.Clear();
      ids.Clear();
      mats.Clear();

      generateArena_round( up,f,center, otherRadius,otherHeightDelta,segments, thickness);
      return generateUnityMesh("MeshArena_Round");
	}
	Mesh CreateMeshArena_Quadraholes(Vector3 up,Vector3 f,Vector3 center)
	{
      // The inherited clearMeshData empties the buffers in one call.
      clearMeshData();

      generateArena_quadraholes( up,f,center);
      return generateUnityMesh("ArenaMesh_Quadraholes");
	}
	Mesh CreateMeshArena_QuadraholesAndJumps(Vector3 up,Vector3 f,Vector3 center)
	{
      points.Clear();
      uvs.Clear();
      ids.Clear();
      mats.Clear();

      generateArena_quadraholesAndJumps( up,f,center);
      return generateUnityMesh("MeshArena_QuadraholesAndJumps");
	}
	/// <summary>
	/// Like the other CreateTileObject but without validation; a null mat falls back to a green
	/// one-pixel texture on an instanced material.
	/// </summary>
	GameObject CreateTileObject(float size, float thickness, Material mat)
	{
		GameObject obj = new GameObject("SingleTile");

		MeshFilter mf = obj.AddComponent(typeof(MeshFilter)) as MeshFilter;
		mf.mesh = CreateTile(size, thickness);

		MeshCollider mc = obj.AddComponent(typeof(MeshCollider)) as MeshCollider;
		mc.convex = true;
		mc.sharedMesh = mf.mesh;

		MeshRenderer mr = obj.AddComponent(typeof(MeshRenderer)) as MeshRenderer;

		if (mat == null)
		{
			Texture2D texture = new Texture2D(1, 1);
			texture.SetPixel(0, 0, Color.green);
			texture.Apply();

			mr.material.mainTexture = texture;
			mr.material.color = Color.green;
		}
		else
		{
			mr.material = mat;
		}

		return obj;
	}

	/// <summary>
	/// Places (tilesX + 1) × (tilesY + 1) tiles, since both loops include their upper bound, on a
	/// grid spaced tileSize + tileMargin apart and centred by halfX and halfY. Example: tilesX 2,
	/// tileSize 4 and margin 1 give spacing 5, halfX 5 and x positions -5, 0 and 5.
	/// </summary>
	public List<GameObject> CreateTilesBoard( int tilesX,int tilesY,float tileSize, float tileMargin,float thickness,bool bDebugDrawWalls,
	Material mat)
	{
		List<GameObject> tiles = new List<GameObject>();

		float jumpsize = tileSize + tileMargin;

		float halfX = tilesX * jumpsize * 0.5f;
		float halfY = tilesY * jumpsize * 0.5f;

		for(int x=0;x<=tilesX;x++)
		{
			float valueX = (float)x * jumpsize - halfX;

			for(int y=0;y<=tilesY;y++)
			{
				float valueY = (float)y* jumpsize - halfY;
				GameObject tile = CreateTileObject(tileSize, thickness,mat);
				Rigidbody body = tile.AddComponent<Rigidbody>();
				// Kinematic, so physics forces don't move the tile while code still can.
				body.isKinematic = true;

				TileThink tt = tile.AddComponent<TileThink>();

				tile.transform.position= new Vector3(valueX,0,valueY);
				tiles.Add(tile);
			}
		}



		return tiles;
	}
	/// <summary>
	/// Returns null for a missing or empty mesh; otherwise the object gets a non-convex collider on
	/// the same mesh and a per-renderer material tinted c through a one-pixel texture.
	/// </summary>
	public GameObject createGameObjectForMeshAndColor(Mesh m,string name,Color c,int layer)
	{
     if (m == null || m.vertices.Length == 0)
     {
         return null;
     }


		GameObject obj = new GameObject(name);
		obj.layer = layer;
		MeshFilter mf = obj.AddComponent(typeof(MeshFilter)) as MeshFilter;
		mf.mesh = m;

		MeshCollider mc = obj.AddComponent(typeof(MeshCollider)) as MeshCollider;
		mc.sharedMesh = mf.mesh;

		MeshRenderer mr = obj.AddComponent(typeof(MeshRenderer)) as MeshRenderer;

		Texture2D texture = new Texture2D(1, 1);
		texture.SetPixel(0, 0, c);
		texture.Apply();

		mr.material.mainTexture = texture;
		mr.material.color = c;
		return obj;
	}

	/// <summary>
	/// Collider without a renderer: the mesh blocks movement but is not drawn.
	/// </summary>
	public GameObject createGameObjectInvisibleForMesh(Mesh m,string name,int layer)
	{
     if (m == null || m.vertices.Length == 0)
     {
         return null;
     }


		GameObject obj = new GameObject(name);
		obj.layer = layer;
		MeshFilter mf = obj.AddComponent(typeof(MeshFilter)) as MeshFilter;
		mf.mesh = m;

		MeshCollider mc = obj.AddComponent(typeof(MeshCollider)) as MeshCollider;
		mc.sharedMesh = mf.mesh;

		return obj;
	}

	public GameObject createGameObjectForMeshAndTexture(Mesh m,string name,Texture t,int layer)
	{
     if (m == null || m.vertices.Length == 0)
     {
         return null;
     }


		GameObject obj = new GameObject(name);
		obj.layer = layer;
		MeshFilter mf = obj.AddComponent(typeof(MeshFilter)) as MeshFilter;
		mf.mesh = m;

		MeshCollider mc = obj.AddComponent(typeof(MeshCollider)) as MeshCollider;
		mc.sharedMesh = mf.mesh;

		MeshRenderer mr = obj.AddComponent(typeof(MeshRenderer)) as MeshRenderer;

		mr.material.mainTexture = t;

		return obj;
	}

	
	/// <summary>
	/// Marked static with shadow casting off; the material is assigned as given.
	/// </summary>
	public GameObject createGameObjectForMeshAndMaterial(Mesh m,string name,Material t,int layer)
	{
     if (m == null || m.vertices.Length == 0)
     {
         return null;
     }


		GameObject obj = new GameObject(name);
        obj.isStatic = true;
		obj.layer = layer;
		MeshFilter mf = obj.AddComponent(typeof(MeshFilter)) as MeshFilter;
		mf.mesh = m;

		MeshCollider mc = obj.AddComponent(typeof(MeshCollider)) as MeshCollider;
		mc.sharedMesh = mf.mesh;

		MeshRenderer mr = obj.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
		mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

		mr.material = t;

		return obj;
	}

	public void setMaterial(Material m)
	{
		mainMaterial = m;
	}

	public void setTexture(Texture2D tex)
	{
		mainTexture = tex;
	}

	public void setRandomColorsTable(Color[] rc)
	{
		randomColors = rc;
	}

	/// <summary>
	/// Picks a random layout, builds its mesh, wraps it as MyArena on layer 8 and then builds the
	/// walls its generator marked. Random.RandomRange(0, 7) returns 0 to 6, so only enum members
	/// with those values can be picked; the initial assignment is always overwritten. Styling
	/// prefers mainMaterial, then mainTexture, then a random colour.
	/// </summary>
	public void CreateTestArena()
	{
      Mesh mesh;
      ArenaType arenaType = ArenaType.ARENA_ROUND_WITH_ROUND_BAND_AND_HOLE;

      Vector3 center = new Vector3(0, 10, 0);
      arenaType = (ArenaType)Random.RandomRange( 0,7);


      if (arenaType == ArenaType.ARENA_RECT)
         mesh = CreateMeshArena_Rect(Vector3.up, Vector3.forward, center, 80, 160, 4);
      else if (arenaType == ArenaType.ARENA_ROUND_WITH_ROUND_BAND)
         mesh = CreateMeshArena_RoundWithRoundBand(Vector3.up, Vector3.forward, center, 8, 55, 20, 32, 3, 10, 8, 0);
      else if (arenaType == ArenaType.ARENA_ROUND_WITH_ROUND_BAND_AND_HOLE)
         mesh = CreateMeshArena_RoundWithRoundBandAndHole(Vector3.up, Vector3.forward, center, 35, 55, 20, 32, 3, 10, 8, 0);
      else if (arenaType == ArenaType.ARENA_TRIANGLE)
         mesh = CreateMeshArena_Triangle(Vector3.up, Vector3.forward, center, 180, 4);
      else if (arenaType == ArenaType.ARENA_ROUND_WITH_HOLE)
         mesh = CreateMeshArena_RoundWithHole(Vector3.up, Vector3.forward, center, 8, 55, 20, 32, 3);
      else if (arenaType == ArenaType.ARENA_ROUND_WITH_HOLE_WITH_MARGIN)
         mesh = CreateMeshArena_RoundWithHoleWithMargin(Vector3.up, Vector3.forward, center, 8, 55, 85, 20, 32, 3);
      else if (arenaType == ArenaType.ARENA_MULTIRING)
      {
         // Six radii give five bands, from r 20 out to r 230.
         float[] ranges = { 20, 60, 120, 150, 180, 230 };
         float[] heights = { 0, 0, 10, 10, 15, 15, 15 };
         mesh = CreateMeshArena_MultiRings(Vector3.up, Vector3.forward, center, ranges, heights, 6, 3.0f);
      }
      else if (arenaType == ArenaType.ARENA_ROUND_STAR)
         mesh = CreateMeshArena_Star(Vector3.up, Vector3.forward, center, 48, 85, 4, 6, 3);
      else if (arenaType == ArenaType.ARENA_ROUND_FAN)
         mesh = CreateMeshArena_Fan(Vector3.up, Vector3.forward, center, 48, 145, 4, 6, 3);
      else if (arenaType == ArenaType.ARENA_ROUND_FAN2)
         mesh = CreateMeshArena_Fan2(Vector3.up, Vector3.forward, center, 48, 145, 4, 6, 3, 2);
      else if (arenaType == ArenaType.ARENA_ROUND_FAN2_NOGAPS)
         mesh = CreateMeshArena_Fan2(Vector3.up, Vector3.forward, center, 48, 145, 4, 6, 3, 0);
      else if (arenaType == ArenaType.ARENA_ROUND_WITH_FLAT)
         mesh = CreateMeshArena_RoundWithFlat(Vector3.up, Vector3.forward, center, 28, 55, 4, 16, 3.0f);
      else if (arenaType == ArenaType.ARENA_ROUND)
         mesh = CreateMeshArena_Round(Vector3.up, Vector3.forward, center, 55, 20, 16, 3);
      else if (arenaType == ArenaType.ARENA_QUADRAHOLES)
         mesh = CreateMeshArena_Quadraholes(Vector3.up, Vector3.forward, center);
      else if (arenaType == ArenaType.ARENA_QUADRAHOLESANDJUMPS)
         mesh = CreateMeshArena_QuadraholesAndJumps(Vector3.up, Vector3.forward, center);
      else
         mesh = null;

      // A null mesh from an unmatched type makes each create call below return null without making
      // an object; the walls are still built.
      Color c = getRandomCOlor();

      if (mainMaterial != null)
      {
         createGameObjectForMeshAndMaterial(mesh, "MyArena", mainMaterial, 8);
      }
      else if (mainTexture != null)
      {
         createGameObjectForMeshAndTexture(mesh, "MyArena", mainTexture, 8);
      }
      else
      {
         createGameObjectForMeshAndColor(mesh, "MyArena", c, 8);
      }

      buildInvisibleWalls(false);
    }

	/// <summary>
	/// Builds the mesh from colData; the debug path shows the walls in red, the normal path gives a
	/// collider with no renderer, both on layer 9.
	/// </summary>
	public void buildInvisibleWalls(bool bDebugShowWalls)
	{
		if (bDebugShowWalls)
			createGameObjectForMeshAndColor(colData.generateUnityMesh("BandsMesh"),"BandsObject",Color.red,9);
		else 
			createGameObjectInvisibleForMesh(colData.generateUnityMesh("BandsMesh"),"BandsObject",9);
	}




	/// <summary>
	/// Adds side walls between minZ and maxZ for each hull in turn.
	/// </summary>
	public void addPolyListZ_OnlyEdges(List<List<Vector2>> hulls,float minZ,float maxZ,bool bSwapTris)
	{
		for(int i=0;i< hulls.Count;i++)
		{
			addPolyZ_OnlyEdges( hulls[i],minZ,maxZ,bSwapTris);
		}
	}


	public void addPolyListZ(List<List<Vector2>> hulls,float z,bool bSwapTris)
	{
		for(int i=0;i< hulls.Count;i++)
		{
			addPolyZ( hulls[i],z,bSwapTris);
		}
	}
	/// <summary>
	/// Fan-triangulates poly from vertex 0 at depth z: 5 vertices give (0,1,2), (0,2,3) and
	/// (0,3,4). This covers convex polygons; fewer than three vertices add nothing. Each Vector2
	/// converts to a Vector3 with z 0, which is then overwritten.
	/// </summary>
	public void addPolyZ(Vector2[] poly,float z,bool bSwapTris)
	{
		for(int i=2;i<poly.Length;i++)
		{
			Vector3 aa = poly[0];
			Vector3 bb = poly[i-1];
			Vector3 cc = poly[i];

			aa.z = z;
			bb.z = z;
			cc.z = z;

			addTriangle(bSwapTris,aa,bb,cc);
		}
	}

	/// <summary>
	/// z component of (A − B) × (C − B), the turn at B: A (1,0), B (0,0), C (0,1) gives 1, swapping
	/// A and C gives -1, and collinear points give 0.
	/// </summary>
	public static float CrossProductLength(float Ax, float Ay, float Bx, float By, float Cx, float Cy)
	{
		// Get the vectors' coordinates.
		float BAx = Ax - Bx;
		float BAy = Ay - By;
		float BCx = Cx - Bx;
		float BCy = Cy - By;

		// Calculate the Z coordinate of the cross product.
		return (BAx * BCy - BAy * BCx);
	}

	/// <summary>
	/// Checks convexity in the XZ plane by walking each vertex triple, including the wrap to the
	/// start, and fails once both a positive and a negative turn have been seen. Zero turns are
	/// ignored, so an empty or collinear polygon counts as convex.
	/// </summary>
	public bool isPolyYConvex(Vector3[]poly)
	{
		bool bLower = false;
		bool bUpper = false;

		int iCount = poly.Length;

		for (int i = 0; i < iCount; i++)
	   {
				int iNext = ( i + 1 ) % iCount;
				int iNextNext = ( iNext + 1 ) % iCount;
	     float fCross = CrossProductLength( poly[ i ].x , poly[ i ].z ,
	                                        poly[ iNext ].x ,poly[ iNext ].z ,
	                                        poly[ iNextNext ].x ,poly[ iNextNext ].z );

					if (fCross < 0 )
	     {
	        bLower = true;
	     }
	     else if ( fCross > 0 )
	     {
	        bUpper = true;
	     }

	     if ( bLower )
	     {
	        if ( bUpper )
	        {
	           return false;
	        }
	     }
	}


		return true;
	}

	/// <summary>
	/// Same fan triangulation as addPolyZ, flattened to height y.
	/// </summary>
	public void addPolyY(Vector3[] poly,float y,bool bSwapTris)
	{
		for(int i=2;i<poly.Length;i++)
		{
			Vector3 aa = poly[0];
			Vector3 bb = poly[i-1];
			Vector3 cc = poly[i];

			aa.y = y;
			bb.y = y;
			cc.y = y;

			addTriangle(bSwapTris,aa,bb,cc);
		}
	}

	/// <summary>
	/// One quad per edge, including the closing edge from the last vertex to the first, between
	/// minZ and maxZ. U follows the running perimeter times 0.15, so the texture continues across
	/// edges, and V goes from 0 at minZ to 1 at maxZ; edges of length 10 then 20 get U 0 to 1.5 and
	/// 1.5 to 4.5.
	/// </summary>
	public void addPolyZ_OnlyEdges(Vector2[] poly,float minZ,float maxZ,bool bSwapTris)
	{
		float sizeRatio = 0.15f;

		float stretchU = 0;

		for(int i=0;i<poly.Length;i++)
		{
			int nexti = (i+1) % poly.Length;

			Vector3 p0 = poly[i];
			Vector3 p1 = poly[nexti];

			float dist = Vector3.Distance(p0,p1);

			float uv0 = stretchU * sizeRatio;
			float uv1 = (stretchU+dist) * sizeRatio;


			Vector2 uvA = new Vector2(uv0,0);
			Vector2 uvB = new Vector2(uv1,0);
			Vector2 uvC = new Vector2(uv1,1);
			Vector2 uvD = new Vector2(uv0,1);

			stretchU += dist;





			p0.z = minZ;
			p1.z = minZ;
			Vector3 p2 = p1; p2.z = maxZ;
			Vector3 p3 = p0; p3.z = maxZ;

			addQuad(bSwapTris,p0,p1,p2,p3,uvA,uvB,uvC,uvD);
		}
	}
	public void addPolyY(List<Vector3> list,float y,bool bSwapTris)
	{
		addPolyY(list.ToArray(),y,bSwapTris);
	}

	public void addPolyZ(List<Vector2> list,float z,bool bSwapTris)
	{
		addPolyZ(list.ToArray(),z,bSwapTris);
	}

	public void addPolyZ_OnlyEdges(List<Vector2> list,float minZ,float maxZ,bool bSwapTris)
	{
		addPolyZ_OnlyEdges(list.ToArray(),minZ,maxZ,bSwapTris);
	}

	/// <summary>
	/// Planar mapping for the index list mats[sm]: each listed point gets uv = (x, z) × tileSize,
	/// so tileSize 0.1 repeats the texture every 10 units. A repeated index just gets the same
	/// value again, and uvs must already hold an entry for each index.
	/// </summary>
	public void calcSubmeshTexCoordsXZ(int sm,float tileSize)
	{
		// This local list shadows the inherited ids field.
		List<int> ids = mats[sm];
		for(int i=0;i<ids.Count;i++)
		{
			int ii = ids[i];
			Vector2 uv = new Vector2(points[ii].x * tileSize, points[ii].z *tileSize);
			uvs[ii] = uv;
		}
	} 

	/// <summary>
	/// Same as calcSubmeshTexCoordsXZ but projects onto x and y.
	/// </summary>
	public void calcSubmeshTexCoordsXY(int sm,float tileSize)
	{
		List<int> ids = mats[sm];
		for(int i=0;i<ids.Count;i++)
		{
			int ii = ids[i];
			Vector2 uv = new Vector2(points[ii].x * tileSize, points[ii].y *tileSize);
			uvs[ii] = uv;
		}
	} 


	/// <summary>
	/// Overwrites the uv of every point with (x, y) × tileSize; uvs needs at least points.Count
	/// entries.
	/// </summary>
	public void calcAllTexCoordsXY(float tileSize)
	{
		for(int i=0;i<points.Count;i++)
		{
			Vector2 uv = new Vector2(points[i].x * tileSize, points[i].y *tileSize);
			uvs[i] = uv;
		}
	} 

}
