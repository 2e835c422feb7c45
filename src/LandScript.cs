/*
 * Builds a terrain mesh and collider from a rectangle of a heightmap texture, driven by inspector
 * checkboxes while the object is selected in the editor. DataFromPic samples pixels into the pLocs
 * height grid and pColours. BuildModel turns that grid into vertices, UVs and triangles.
 * CalculateAndBuild first makes sure the mesh filter, renderer and collider exist. BuildModel uses
 * the grid and components left by earlier runs, so DataFromPic and CalculateAndBuild must have run
 * before it.
 */
using UnityEngine;

public class LandScript : MonoBehaviour {

	public Rect pPixRect;
	public float pHeight=100f;
	public float pLength=100f;
	public float pWidth=100f;
	public bool pDoMesh;
	public bool pMakeOuterDummies;
	public Texture2D pLandTexture;
	public bool ScanPicture;
	public bool BuildTheModel;
	public bool DoTheLot;
	public Material pGroundMaterial;
	public Material pAndroidMaterial;
	
	public MeshFilter pMeshFilter;
	public MeshRenderer pMeshRenderer;
	public MeshCollider pMeshCollider;
	public Mesh pMesh;
	public int pHeightSegs;
	public int pWidthSegs;
	public Vector3 pUVRatio;
	public Vector3[,] pLocs;
	public Vector2 pSegRef;
	public Vector2 pUVOff;
	public Color[,] pColours;

	/// <summary>
	/// Each flag acts once because it is cleared after the redraw; DoTheLot takes precedence over
	/// ScanPicture, which takes precedence over BuildTheModel.
	/// </summary>
	void OnDrawGizmosSelected() {
		if (DoTheLot) {
			CalculateAndBuild();
		} else if (ScanPicture) {
			DataFromPic();
		} else if (BuildTheModel) {
			BuildModel();
		}
		if (pMakeOuterDummies) {
			BuildOuterDummies();
		}
		ScanPicture = false;
		DoTheLot = false;
		BuildTheModel = false;
	}

	/// <summary>
	/// Adds four child colliders that share this collider's mesh, offset one gMazWid forward, back,
	/// right and left, then clears its own flag.
	/// </summary>
	public void BuildOuterDummies() {
		Vector3[] sides = new Vector3[]{Vector3.forward,-Vector3.forward,Vector3.right,-Vector3.right};
		foreach (Vector3 side in sides) {
			GameObject g = new GameObject();
			g.transform.parent = transform;
			g.transform.localPosition = side*GameScript.gMazWid;
			MeshCollider mc = g.AddComponent<MeshCollider>();
			mc.sharedMesh = pMeshCollider.sharedMesh;
		}
		pMakeOuterDummies=false;
	}

	public void CalculateAndBuild() {
		pMeshFilter = (MeshFilter)GetComponent("MeshFilter");
		if (pMeshFilter==null) {
            pMeshFilter = (MeshFilter)gameObject.AddComponent("MeshFilter");
        }
        pMeshRenderer = (MeshRenderer)GetComponent("MeshRenderer");
        if (pMeshRenderer==null) {
            pMeshRenderer = (MeshRenderer)gameObject.AddComponent("MeshRenderer");
        }
        pMeshCollider = (MeshCollider)GetComponent("MeshCollider");
        if (pMeshCollider==null) {
            pMeshCollider = (MeshCollider)gameObject.AddComponent("MeshCollider");
        }
		
		
		
		DataFromPic();
		BuildModel();
	}
	void RenderMesh() {
		pMeshFilter.mesh = pMesh;
		pMeshRenderer.material = pGroundMaterial;
	}
	void DataFromPic() {
		if (pLandTexture==null) {
			return;
		}
		// Segment counts are one more than the pixel size, so a rect 10 pixels wide with pLength
		// 100 gives 11 columns 10 units apart. pPixRect needs a width and height of at least one
		// pixel for the spacing to be finite.
		pHeightSegs = (int)pPixRect.width+1;
		pWidthSegs = (int)pPixRect.height+1;
		int offx = (int)pPixRect.x;
		int offy = (int)pPixRect.y;
		float scaleW = pLength/(pHeightSegs-1);
		float scaleH = pWidth/(pWidthSegs-1);
		pLocs = new Vector3[pWidthSegs,pHeightSegs];
		pColours = new Color[pWidthSegs,pHeightSegs];
		float xo = -(scaleW*pWidthSegs)/2;
		float zo = -(scaleH*pHeightSegs)/2;
		Color col;
		for (int y=0;y<pHeightSegs;y++) {
			for (int x=0;x<pWidthSegs;x++) {
				col = pLandTexture.GetPixel(x+offx,y+offy);
				// Height comes from the red channel only, scaled so that full red reaches pHeight.
				Vector3 pos = new Vector3(xo+x*scaleW,col.r*pHeight,zo+y*scaleH);
				pLocs[x,y] = pos;
				pColours[x,y] = col;
			}
		}
	}
	/// <summary>
	/// Maps a channel value to one of nNum bands and returns -1 below 0.1. Example: 0.5 with 4
	/// bands gives 0.51 ≥ 0.5 first at n=2, so the result is 1.
	/// </summary>
	int ChanToRef(float nCol, int nNum) {
		if (nNum<1 || nCol<.1f) {
			return -1;
		}
		float each = 1f/nNum;
		for (int n=nNum;n>0;n--) {
			if (nCol+.01f>=each*n) {
				return n-1;
			}
		}
		return 0;
	}
	void BuildModel() {
		if (!pDoMesh) {return;}
		int len = pHeightSegs*pWidthSegs;
		Vector3[] vertices = new Vector3[len];
		Vector2[] uvs = new Vector2[len];
		Vector2 other = new Vector2(pUVRatio.x*pSegRef.x,pUVRatio.y*pSegRef.y);
		Color[] colors = new Color[len];
		int index=0;
		Vector3 pos;
		Color col;
		// Vertices are stored row by row at index y*pWidthSegs + x, and the triangle loop below
		// depends on that layout.
		for (int y=0;y<pHeightSegs;y++) {
			for (int x=0;x<pWidthSegs;x++) {
				pos = pLocs[x,y];
				vertices[index] = pos;
				col = pColours[x,y];
				colors[index] = col;
				Vector2 uv = new Vector2((float)x/(pWidthSegs-1),(float)y/(pHeightSegs-1));
				Vector2 actual = new Vector2(uv.x*pUVRatio.x,uv.y*pUVRatio.y);
				// UVs span 0..pUVRatio across the grid and are then shifted by pUVRatio times
				// pSegRef.
				uvs[index] = new Vector2(actual.x+other.x,actual.y+other.y);
				index++;
			}
		}
		// Each cell takes six indices for two triangles, so an 11×11 grid has 100 cells and 600
		// indices.
		int[] triangles = new int[(pHeightSegs-1)*(pWidthSegs-1)*6];
		int t=0;
		for (int y=0;y<pHeightSegs-1;y++) {
			for (int x=0;x<pWidthSegs-1;x++) {
				int offset = y*pWidthSegs;
				// The height change along each diagonal of the cell.
				float y1 = Mathf.Abs(vertices[x+offset+1].y-vertices[x+offset+pWidthSegs].y);
				float y2 = Mathf.Abs(vertices[x+offset].y-vertices[x+offset+pWidthSegs+1].y);
				// The cell is split along the diagonal with the smaller height change, so the
				// shared edge runs along the flatter diagonal.
				if (y1<y2) {
					triangles[t] = x+offset+1;t++;
					triangles[t] = x+offset;t++;
					triangles[t] = x+offset+pWidthSegs;t++;
					triangles[t] = x+offset+1;t++;
					triangles[t] = x+offset+pWidthSegs;t++;
					triangles[t] = x+offset+pWidthSegs+1;t++;
				} else {
					triangles[t] = x+offset+1;t++;
					triangles[t] = x+offset;t++;
					triangles[t] = x+offset+pWidthSegs+1;t++;
					triangles[t] = x+offset+pWidthSegs;t++;
					triangles[t] = x+offset+pWidthSegs+1;t++;
					triangles[t] = x+offset;t++;
				}
			}
		}
		pMesh = new Mesh();
		pMesh.vertices = vertices;
		pMesh.triangles = triangles;
		pMesh.uv = uvs;
		pMesh.colors = colors;
		pMesh.tangents = CalculateTangents(vertices);
		pMesh.RecalculateNormals();
		pMesh.Optimize();
		pMeshFilter.mesh = pMesh;
		pMeshCollider.sharedMesh = pMesh;
		pMeshCollider.smoothSphereCollisions = true;
		pMeshRenderer.material = pGroundMaterial;
		pMeshRenderer.receiveShadows = true;
		pMeshRenderer.castShadows = true;
	}

	/// <summary>
	/// Each tangent points from the next vertex toward the previous one in flat array order, so at
	/// row ends it pairs vertices from adjacent rows. The first and last vertex use their own
	/// position in place of the missing neighbour.
	/// </summary>
	Vector4[] CalculateTangents(Vector3[] verts) {
		Vector4[] tangents = new Vector4[verts.Length];
		for (int v=0; v<tangents.Length; v++) {
			Vector3 left = v<=0?verts[v]:verts[v-1];
			Vector3 right = v>=tangents.Length-1?verts[v]:verts[v+1];
			Vector3 dif = (left-right).normalized;
			tangents[v] = new Vector4(dif.x,dif.y,dif.z,1f);
		}
		return tangents;
	}
}
