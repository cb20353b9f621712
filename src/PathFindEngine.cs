/*
 * Builds a square navigation grid on the XZ plane and records which cells are blocked.
 * PathFindGridScanner lays out cell rectangles and gathers obstacles from scene colliders;
 * PathFindData.Init then wraps each rectangle in a PathFindNode linked to its side neighbours and
 * blocks nodes from the scanner's lists, so the scanner's Init must run first. Cells are kept in
 * reverse order: index 0 is the cell at the largest X and Z, row grows toward smaller X, column
 * toward smaller Z, and index = column * SizeX + row.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathFindGridScanner
{
	private int m_iGridSizeX = -1;
	private int m_iGridSizeY = -1;
	
	private List<Rect> m_arRectList = new List<Rect>();
	
	public List<Rect> m_arObstacleList = new List<Rect>();
	/// <summary>
	/// Each entry packs a round obstacle as (world X, scaled radius, world Z): the y component
	/// carries the radius.
	/// </summary>
	public List<Vector3> m_arSphereObstacleList = new List<Vector3>();
	public List<int> m_arObstacleIndex = new List<int>(); //Make NavMesh obstaclers to NavGrid

	//property
	public int SizeX { get { return m_iGridSizeX; } }
	public int SizeY { get { return m_iGridSizeY; } }
	
	public int Size { get { return m_arRectList.Count; } }
	
	public Rect Index(int index) { return m_arRectList[index]; }
	
	private void _ScanBaseGrid(GameObject gameObj)
	{
		Transform tBase = gameObj.transform.Find("BaseGrid");
		if(tBase == null)
		{
			return;
		}
		
		MeshFilter mf = tBase.gameObject.GetComponent("MeshFilter") as MeshFilter;
		if(mf == null)
		{
			return;
		}
		
		m_iGridSizeX = -1;
		m_iGridSizeY = -1;
		m_arRectList.Clear();
		
		m_iGridSizeX = mf.mesh.vertexCount;
		for (int i = 1; i < mf.mesh.vertexCount; ++i)
		{
			if (mf.mesh.vertices[0].x == mf.mesh.vertices[i].x)
			{
				m_iGridSizeX = i - 1;
				break;
			}
		}
		
		m_iGridSizeY = mf.mesh.vertexCount / (m_iGridSizeX + 1) - 1;
		
		float cur_scale_x = tBase.localScale.x;
		float cur_scale_z = tBase.localScale.z;
		for (int y = 0; y < m_iGridSizeY; ++y)
		{
			for (int x = 0; x < m_iGridSizeX; ++x)
			{
				int index = y * (m_iGridSizeX + 1) + x;
				float w = mf.mesh.vertices[index].x - mf.mesh.vertices[index + 1].x;
				float h = mf.mesh.vertices[index].z - mf.mesh.vertices[index + (m_iGridSizeX + 1)].z;
				m_arRectList.Add(new Rect(mf.mesh.vertices[index + 1].x * cur_scale_x + tBase.localPosition.x
										,mf.mesh.vertices[index + (m_iGridSizeX + 1)].z * cur_scale_z + tBase.localPosition.z
										,w * cur_scale_x
										,h * cur_scale_z));
			}
		}
	}
	
	/// <summary>
	/// Turns each BoxCollider under the 'Obstacles' child into a rectangle from the child's local
	/// position and scaled size, shrunk by 0.1 on every side so an edge lying on a cell border does
	/// not block the next cell. Every child is expected to carry a BoxCollider.
	/// </summary>
	private void _ScanObstacle(GameObject gameObj)
	{
		Transform tObs = gameObj.transform.Find("Obstacles");
		if(tObs == null)
		{
			return;
		}
		
		m_arObstacleList.Clear();
		for (int i = 0; i < tObs.childCount; ++i)
		{
			Transform obs = tObs.GetChild(i);
			if (obs == null)
			{
				continue;
			}
			
			BoxCollider bc = obs.gameObject.GetComponent<BoxCollider>();
			
			float obs_scale_x = obs.localScale.x;
			float obs_scale_z = obs.localScale.z;
			Rect rc = new Rect(obs.localPosition.x - bc.size.x * obs_scale_x / 2 + 0.1f
							,obs.localPosition.z + bc.size.z * obs_scale_z / 2 - 0.1f
							,bc.size.x * obs_scale_x - 0.2f
							,bc.size.z * obs_scale_z - 0.2f);
			m_arObstacleList.Add(rc);
		}
	}
	
	/// <summary>
	/// For each child of the named object, a non-empty BoxCollider has its cells found by ray tests
	/// and appended as indices, while a sphere or capsule is appended as a round obstacle using its
	/// radius times the largest scale axis. A missing object leaves every list unchanged.
	/// </summary>
	private void _ScanObstacleInGameObject(string gameObjName)
	{
		GameObject score_obj = GameObject.Find(gameObjName);
		if (score_obj == null)
		{
			return;
		}

		m_arObstacleList.Clear();
		for (int i = 0; i < score_obj.transform.childCount; ++i)
		{
			Transform collObj = score_obj.transform.GetChild(i);
			if (collObj == null)
			{
				continue;
			}

			//Test box
			BoxCollider box = collObj.gameObject.GetComponent<BoxCollider>();
			if (box != null && box.size != Vector3.zero)
			{
				float coll_scale_x = collObj.localScale.x;
				float coll_scale_y = collObj.localScale.y;
				float coll_scale_z = collObj.localScale.z;
				
				float grid_width = m_arRectList[0].width;
				float grid_height = m_arRectList[0].height;
				
				//Find nearest side
				float obs_len = box.extents.x * coll_scale_x;
				if (box.extents.y * coll_scale_y > obs_len)
				{
					obs_len = box.extents.y * coll_scale_y;
				}
				if (box.extents.z * coll_scale_z > obs_len)
				{
					obs_len = box.extents.z * coll_scale_z;
				}
				
				// Adding 10 moves the grid's -10 edge from Init to 0, so dividing by the cell size
				// counts cells from that edge; the range spans the largest scaled half-extent plus
				// three cells on each side, exclusive at x2 and y2. With cells 0.5 wide, a box at
				// x 0 with half-extent 0.5 gives x1 = 19 - 3 = 16 and x2 = 21 + 3 = 24.
				int x1 = (int)((10 + collObj.position.x - obs_len) / grid_width) - 3;
				int y1 = (int)((10 + collObj.position.z - obs_len) / grid_height) - 3;
				
				int x2 = (int)((10 + collObj.position.x + obs_len) / grid_width) + 3;
				int y2 = (int)((10 + collObj.position.z + obs_len) / grid_height) + 3;
				
				for (int j = y1; j != y2; ++j)
				{
					for (int k = x1; k != x2; ++k)
					{
						if (_ObstacleRayTest(box, k, j) == true)
						{
							// k and j count from the low X and Z edge, the opposite of the list
							// order, so the index is flipped; with 120 by 120 cells, k 0 and j 0
							// give 14399, the last cell.
							int myindex = m_arRectList.Count - (j * m_iGridSizeX + k + 1);
							m_arObstacleIndex.Add(myindex);
						}
					}
				}
			}
			
			SphereCollider spc = collObj.gameObject.GetComponent<SphereCollider>();
			if(spc)
			{
				float scalef = collObj.localScale.x;
				if (collObj.localScale.y > scalef)
				{
					scalef = collObj.localScale.y;
				}
				if (collObj.localScale.z > scalef)
				{
					scalef = collObj.localScale.z;
				}
				
				Vector3 v = new Vector3(collObj.position.x, spc.radius * scalef, collObj.position.z);
				m_arSphereObstacleList.Add(v);
			}
			
			CapsuleCollider ccc = collObj.gameObject.GetComponent<CapsuleCollider>();
			if(ccc)
			{
				float scalef = collObj.localScale.x;
				if (collObj.localScale.y > scalef)
				{
					scalef = collObj.localScale.y;
				}
				if (collObj.localScale.z > scalef)
				{
					scalef = collObj.localScale.z;
				}

				// A capsule is reduced to a circle of its scaled radius, like a sphere; its height
				// and direction do not enter.
				Vector3 v = new Vector3(collObj.position.x, ccc.radius * scalef, collObj.position.z);
				m_arSphereObstacleList.Add(v);
			}
		}
	}
	
	/// <summary>
	/// Casts a ray of length 10 straight down from height 9 at the centre and three corners of cell
	/// (grid_x, grid_y), counted from the low X and Z edge like the caller's k and j, and returns
	/// true on the first hit.
	/// </summary>
	private bool _ObstacleRayTest(BoxCollider box, int grid_x, int grid_y)
	{
		if (box == null)
		{
			return false;
		}
		
		float grid_width = m_arRectList[0].width;
		float grid_height = m_arRectList[0].height;
		
		for (int i = 0; i < 4; ++i)
		{
			Vector3 v = new Vector3(grid_x * grid_width - 10, 9, grid_y * grid_height - 10);
			if (i == 1)
			{
				v.x += grid_width;
			}
			else if (i == 2)
			{
				v.x += grid_width;
				v.z += grid_height;
			}
			else if (i == 3)
			{
				v.z += grid_height;
			}
			else
			{
				v.x += grid_width * 0.5f;
				v.z += grid_height * 0.5f;
			}

			RaycastHit hit;
			if(box.Raycast(new Ray(v, Vector3.down), out hit, 10))
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Fills the list from the rectangle's high X and Z corner inward, so with rc (-10, -10, 20,
	/// 20) and 120 cells per side, cell 0 spans X and Z from about 9.833 to 10.
	/// </summary>
	private void _MakeBaseGrid(Rect rc, int rowSize, int colSize)
	{
		for (int y = 0; y < colSize; ++y)
		{
			for (int x = 0; x < rowSize; ++x)
			{
				int index = y * (rowSize + 1) + x;
				float w = rc.width / rowSize;
				float h = rc.height / colSize;
				
				Rect rect = new Rect(rc.xMax - w * (x + 1), rc.yMax - h * (y + 1), w, h);
				m_arRectList.Add(rect);
			}
		}
		
		m_iGridSizeX = rowSize;
		m_iGridSizeY = colSize;
	}
	
	/// <summary>
	/// Lays out 120 by 120 cells of 1/6 unit over X and Z from -10 to 10, scans the object named
	/// 'Collider', then either the named object or, when the name is empty, the 'Obstacles' child
	/// of gameObj; the name must not be null.
	/// </summary>
	public void Init(GameObject gameObj, string scanCameObjName)
	{
		_MakeBaseGrid(new Rect(-10, -10, 20, 20), 120, 120);
		_ScanObstacleInGameObject("Collider");
		if (scanCameObjName.Length > 0)
		{
			_ScanObstacleInGameObject(scanCameObjName);
		}
		else
		{
			_ScanObstacle(gameObj);
		}
	}
	
	/// <summary>
	/// Finds the cells one object's BoxCollider covers, with the same bounds, ray tests and flipped
	/// index as the scene scan, and returns them for RemoveObstacle without touching the scanner's
	/// lists. A missing object gives null and no non-empty box gives an empty list.
	/// </summary>
	public List<int> CalObstacleGrid(GameObject obj)
	{
		if(!obj)
			return null;
		
		List<int> ret = new List<int>();
 		BoxCollider box = obj.GetComponent<BoxCollider>();
		if (box != null && box.size != Vector3.zero)
		{
			float coll_scale_x = obj.transform.localScale.x;
			float coll_scale_y = obj.transform.localScale.y;
			float coll_scale_z = obj.transform.localScale.z;
			
			float grid_width = m_arRectList[0].width;
			float grid_height = m_arRectList[0].height;
			
			//Find nearest side
			float obs_len = box.extents.x * coll_scale_x;
			if (box.extents.y * coll_scale_y > obs_len)
			{
				obs_len = box.extents.y * coll_scale_y;
			}
			if (box.extents.z * coll_scale_z > obs_len)
			{
				obs_len = box.extents.z * coll_scale_z;
			}
			
			int x1 = (int)((10 + obj.transform.position.x - obs_len) / grid_width) - 3;
			int y1 = (int)((10 + obj.transform.position.z - obs_len) / grid_height) - 3;
			
			int x2 = (int)((10 + obj.transform.position.x + obs_len) / grid_width) + 3;
			int y2 = (int)((10 + obj.transform.position.z + obs_len) / grid_height) + 3;
			
			for (int j = y1; j != y2; ++j)
			{
				for (int k = x1; k != x2; ++k)
				{
					if (_ObstacleRayTest(box, k, j) == true)
					{
						int myindex = m_arRectList.Count - (j * m_iGridSizeX + k + 1);
						ret.Add(myindex);
					}
				}
			}
		}
		return ret;
	}
}

/// <summary>
/// One grid cell: its rectangle with y holding Z, its list position, its side neighbours and
/// whether it is blocked.
/// </summary>
public class PathFindNode
{
	public Rect				m_Rect		= new Rect(0, 0, 0, 0);
	public int 				m_iIndexInList;
	public List<PathFindNode>	m_arLinkNodeList;
	
	public bool 			m_bIsObstacle;
}

/// <summary>
/// Node grid built by Init, mapping between list index, (row, column) and world X/Z. m_RECT holds
/// the grid's XZ bounds and the two size fields the size of one cell; Init sets them.
/// </summary>
public class PathFindData
{
	private float m_NodePreSizeX;
	private float m_NodePreSizeZ;

	private int m_iSizeX = -1;
	private int m_iSizeY = -1;
	
	private List<PathFindNode> m_arNodeList = new List<PathFindNode>();
	
	private Rect m_RECT = new Rect();
	
	//public property
	public int		SizeX { get { return m_iSizeX; } }
	public int 		SizeY { get { return m_iSizeY; } }
	
	public int 		Size { get { return m_arNodeList.Count; } }
	
	public PathFindNode		Index(int index) { 
		if (index >=m_arNodeList.Count) {
			return null;
		}
		return m_arNodeList[index];  
	}
	
	public int GetRow(int index)
	{
		if (index < 0 || index >= m_arNodeList.Count)
		{
			return -1;
		}
		
		return index % SizeX;
	}
	
	public int GetCol(int index)
	{
		if (index < 0 || index >= m_arNodeList.Count)
		{
			return -1;
		}
		
		return index / SizeX;
	}
	
	/// <summary>
	/// Row 3, column 2 with SizeX 120 gives 243; any coordinate outside the grid gives -1, which
	/// RowCol turns into null.
	/// </summary>
	public int GetIndexByRowCol(int row, int col)
	{
		if (row >= m_iSizeX || col >= m_iSizeY || row < 0 || col < 0)
		{
			return -1;
		}
		
		return (m_iSizeX * col + row);
	}
	
	public PathFindNode RowCol(int row, int col)
	{
		int index = GetIndexByRowCol(row, col);
		if (index < 0)
		{
			return null;
		}
		
		return m_arNodeList[index];
	}
	
	/// <summary>
	/// Row 0 is at the high X edge, so the cell count from xMin is subtracted from SizeX - 1: with
	/// xMin -10, cells 0.5 wide and SizeX 40, posX -9.8 gives 39 and posX 9.8 gives 0.
	/// </summary>
	public int GetRowByPositionX(float posX)
	{
		if (posX < m_RECT.xMin || posX > m_RECT.xMax)
		{
			return -1;
		}
		
		return (m_iSizeX - 1) - (int)((posX - m_RECT.xMin) / m_NodePreSizeX);
	}
	
	public int GetColByPositionZ(float posZ)
	{
		if (posZ < m_RECT.yMin || posZ > m_RECT.yMax)
		{
			return -1;
		}
		
		return (m_iSizeY - 1) - (int)((posZ - m_RECT.yMin) / m_NodePreSizeZ);
	}
	
	/// <summary>
	/// A position off the grid counts as free, since RowCol returns null for a -1 row or column.
	/// </summary>
	public bool CheckObstacle(Vector3 pos)
	{
		int row = GetRowByPositionX(pos.x);
		int col = GetColByPositionZ(pos.z);
		
		PathFindNode node = RowCol(row, col);
		if (node != null)
		{
			return node.m_bIsObstacle;
		}
		
		return false;
	}
	
	public void EnableObstacle(int row, int col, bool enable)
	{
		PathFindNode node = RowCol(row, col);
		if (node == null)
		{
			return;
		}
		
		node.m_bIsObstacle = enable;
	}
	
	public void EnableObstacle(int row1, int col1,
	                           int row2, int col2, bool enable)
	{
		int min_row = (row1 > row2) ? row2 : row1;
		int min_col = (col1 > col2) ? col2 : col1;
		int max_row = (row1 > row2) ? row1 : row2;
		int max_col = (col1 > col2) ? col1 : col2;
		
		for (int i = min_col; i <= max_col; ++i)
		{
			for (int j = min_row; j <= max_row; ++j)
			{
				PathFindNode node = RowCol(j, i);
				if (node != null)
				{
					node.m_bIsObstacle = enable;
				}
			}
		}
	}

	/// <summary>
	/// Stops at the first blocked node in the inclusive rectangle; a cell outside the grid only
	/// logs and counts as free.
	/// </summary>
	public bool HaveObstacle(int row1, int col1,
	                           int row2, int col2)
	{
		int min_row = (row1 > row2) ? row2 : row1;
		int min_col = (col1 > col2) ? col2 : col1;
		int max_row = (row1 > row2) ? row1 : row2;
		int max_col = (col1 > col2) ? col1 : col2;
		
		bool ret = false; 
		for (int i = min_col; i <= max_col; ++i)
		{
			for (int j = min_row; j <= max_row; ++j)
			{
				PathFindNode node = RowCol(j, i);
				if (node != null) {
					if (node.m_bIsObstacle) {
						ret = true;
						break;
					}
				} else {
					Debug.Log("ERROR:HaveObstacle()");
				}
			}
			if (ret) {
				break;
			}
		}

		return ret;
	}

	/// <summary>
	/// Appends nodes without clearing, so it runs once on a fresh instance; invalid sizes are only
	/// logged, and the bounds step below needs a non-empty grid.
	/// </summary>
	public void Init(PathFindGridScanner scanner)
	{
		if (scanner.SizeX < 0 || scanner.SizeY < 0)
		{
			Debug.Log("ERROR PathFindData::Init() param invaild"); 
		}
		
		m_iSizeX = scanner.SizeX;
		m_iSizeY = scanner.SizeY;
		
		//alloc space
		for (int i = 0; i < scanner.Size; ++i)
		{
			PathFindNode node = new PathFindNode();
			Rect rc = scanner.Index(i);
			node.m_Rect.x		= rc.x;
			node.m_Rect.y		= rc.y;
			node.m_Rect.width	= rc.width;
			node.m_Rect.height	= rc.height;
			node.m_iIndexInList = i;
			node.m_arLinkNodeList = new List<PathFindNode>();
			node.m_bIsObstacle = false;
			
			m_arNodeList.Add(node);
		}
		
		//initial relation
		for (int i = 0; i < m_arNodeList.Count; ++i)
		{
			// Here col holds index % SizeX and row holds index / SizeX, the values GetRow and
			// GetCol return, so the four calls link the cells one step each way along both axes;
			// edge cells get three links, corners two.
			int col = m_arNodeList[i].m_iIndexInList % m_iSizeX;
			int row = m_arNodeList[i].m_iIndexInList / m_iSizeX;

			int iLink = -1;
			if ((iLink = GetIndexByRowCol(col - 1, row)) >= 0)
			{
				m_arNodeList[i].m_arLinkNodeList.Add(m_arNodeList[iLink]);
			}

			if ((iLink = GetIndexByRowCol(col, row + 1)) >= 0)
			{
				m_arNodeList[i].m_arLinkNodeList.Add(m_arNodeList[iLink]);
			}

			if ((iLink = GetIndexByRowCol(col + 1, row)) >= 0)
			{
				m_arNodeList[i].m_arLinkNodeList.Add(m_arNodeList[iLink]);
			}

			if ((iLink = GetIndexByRowCol(col, row - 1)) >= 0)
			{
				m_arNodeList[i].m_arLinkNodeList.Add(m_arNodeList[iLink]);
			}
		}
		
		// Row 0, column 0 is the high X and Z corner, so it gives xMax and yMax, the last row
		// gives xMin and the last column yMin.
		PathFindNode minX_minY_node = RowCol(0, 0);
		PathFindNode maxX_minY_node = RowCol(SizeX - 1, 0);
		PathFindNode minX_maxY_node = RowCol(0, SizeY - 1);

		m_RECT.xMin = maxX_minY_node.m_Rect.xMin;
		m_RECT.xMax = minX_minY_node.m_Rect.xMax;
		m_RECT.yMin = minX_maxY_node.m_Rect.yMin;
		m_RECT.yMax = minX_minY_node.m_Rect.yMax;
		m_NodePreSizeX = minX_minY_node.m_Rect.width;
		m_NodePreSizeZ = minX_minY_node.m_Rect.height;
		
		//enable obstacle
		for (int i = 0; i < scanner.m_arObstacleList.Count; ++i)
		{
			int row1 = GetRowByPositionX(scanner.m_arObstacleList[i].xMin);
			int col1 = GetColByPositionZ(scanner.m_arObstacleList[i].yMin);
			
			int row2 = GetRowByPositionX(scanner.m_arObstacleList[i].xMax);
			// These rectangles store their upper Z edge in y, so the lower edge is y minus height.
			int col2 = GetColByPositionZ(scanner.m_arObstacleList[i].yMin + scanner.m_arObstacleList[i].height * -1);
			
			EnableObstacle(row1, col1, row2, col2, true);
		}
		
		for (int i = 0; i < scanner.m_arSphereObstacleList.Count; ++i)
		{
			float radius = scanner.m_arSphereObstacleList[i].y;
			// Adding the radius gives the smaller row and column, because both counts run opposite
			// to the world axes.
			int x_min = GetRowByPositionX(scanner.m_arSphereObstacleList[i].x + radius);
			int y_min = GetColByPositionZ(scanner.m_arSphereObstacleList[i].z + radius);
			int x_max = GetRowByPositionX(scanner.m_arSphereObstacleList[i].x - radius);
			int y_max = GetColByPositionZ(scanner.m_arSphereObstacleList[i].z - radius);
			
			Vector3 sphere_v = new Vector3(scanner.m_arSphereObstacleList[i].x, 0, scanner.m_arSphereObstacleList[i].z);
			float sphere_radius = scanner.m_arSphereObstacleList[i].y;
			for (int j = x_min; j <= x_max; ++j)
			{
				for (int k = y_min; k <= y_max; ++k)
				{
					PathFindNode node = RowCol(j, k);
					if (node == null)
					{
						continue;
					}
					
					// The test point is the cell centre, moved to the cell's upper X edge when the
					// centre lies below the sphere's X and to its upper Z edge when at or below
					// its Z; the cell is blocked when that point lies within the radius.
					float px = node.m_Rect.xMin + node.m_Rect.width * 0.5f;
					float py = node.m_Rect.yMin + node.m_Rect.height * 0.5f;
					if (px < sphere_v.x)
					{
						px = node.m_Rect.xMin + node.m_Rect.width;
					}
					if (py <= sphere_v.z)
					{
						py = node.m_Rect.yMin + node.m_Rect.height;
					}
					
					Vector3 test_v = new Vector3(px, 0, py);
					float length = (sphere_v - test_v).magnitude;
					if (length <= sphere_radius)
					{
						EnableObstacle(j, k, true);
					}
				}
			}
		}
		
		for (int i = 0; i!= scanner.m_arObstacleIndex.Count; i++ )
		{
			int myindex = scanner.m_arObstacleIndex[i];
			// RowCol(col, row) computes row * SizeX + col, which rebuilds myindex exactly.
			int col = myindex % m_iSizeX;
			int row = myindex / m_iSizeX;
			EnableObstacle(col, row, true); //SET TO TRUE
		}
	}
	
	
	private void _DrawRect(CameraLineMaker lineMaker, float left, float top, float right, float bottom, float height, Color color)
	{
		if (lineMaker == null)
		{
			return;
		}
		
		Vector3 start = Vector3.zero;
		Vector3 end = Vector3.zero;
		
		start.x = left;
		start.y = height;
		start.z = top;
		end.x = right;
		end.y = height;
		end.z = top;
		lineMaker.AddLine(start, end, color);
		
		start.x = right;
		start.y = height;
		start.z = top;
		end.x = right;
		end.y = height;
		end.z = bottom;
		lineMaker.AddLine(start, end, color);
		
		start.x = right;
		start.y = height;
		start.z = bottom;
		end.x = left;
		end.y = height;
		end.z = bottom;
		lineMaker.AddLine(start, end, color);
		
		start.x = left;
		start.y = height;
		start.z = bottom;
		end.x = left;
		end.y = height;
		end.z = top;
		lineMaker.AddLine(start, end, color);
	}
	
	public void DrawGrid(CameraLineMaker lineMaker, float height, Color color)
	{
		if (lineMaker == null)
		{
			return;
		}
		
		for (int i = 0; i < Size; ++i)
		{
			Rect rect = Index(i).m_Rect;
			_DrawRect(lineMaker, rect.xMin, rect.yMin, rect.xMax, rect.yMax, height, color);
		}
	}
	
	/// <summary>
	/// Draws rowSize + 1 lines along Z and colSize + 1 lines along X evenly across rc, independent
	/// of the nodes.
	/// </summary>
	public void DrawGrid(CameraLineMaker lineMaker, Rect rc, int rowSize, int colSize, float height, Color color)
	{
		if (lineMaker == null)
		{
			return;
		}
		
		for (int i = 0; i <= rowSize; ++i)
		{
			Vector3 start = Vector3.zero;
			Vector3 end = Vector3.zero;
			
			start.x = rc.xMin + rc.width / rowSize * i;
			start.y = height;
			start.z = rc.yMin;
			end.x = start.x;
			end.y = height;
			end.z = rc.yMax;

			lineMaker.AddLine(start, end, color);
		}
		
		for (int j = 0; j <= colSize; ++j)
		{
			Vector3 start = Vector3.zero;
			Vector3 end = Vector3.zero;
			
			start.x = rc.xMin;
			start.y = height;
			start.z = rc.yMin + rc.height / colSize * j;
			end.x = rc.xMax;
			end.y = height;
			end.z = start.z;
			lineMaker.AddLine(start, end, color);
		}
	}

	/// <summary>
	/// Crosses each blocked cell with both diagonals; CameraLineMaker empties its queue after every
	/// rendered frame, so the Draw methods must be called each frame to stay visible.
	/// </summary>
	public void DrawObstacle(CameraLineMaker lineMaker, float height, Color color)
	{
		if (lineMaker == null)
		{
			return;
		}
		
		for (int i = 0; i < Size; ++i)
		{
			Rect rect = Index(i).m_Rect;
			if (Index(i).m_bIsObstacle)
			{
				Vector3 start = Vector3.zero;
				Vector3 end = Vector3.zero;
				start.x = rect.xMin;
				start.y = height;
				start.z = rect.yMin;
				end.x = rect.xMax;
				end.y = height;
				end.z = rect.yMax;
				lineMaker.AddLine(start, end, color);
				
				start.x = rect.xMax;
				start.y = height;
				start.z = rect.yMin;
				end.x = rect.xMin;
				end.y = height;
				end.z = rect.yMax;
				lineMaker.AddLine(start, end, color);
			}
		}
	}
	
	/// <summary>
	/// Frees each listed cell, such as those from CalObstacleGrid, using the same index-to-cell
	/// mapping as Init.
	/// </summary>
	public void RemoveObstacle(List<int> obstacle_grid)
	{
		foreach(int index in obstacle_grid)
		{
			int col = index % m_iSizeX;
			int row = index / m_iSizeX;
			
			EnableObstacle(col, row, false);
		}
	}
}

public class PathFindFindInfo
{
	public PathFindNode 	m_Node			= null;
	public PathFindFindInfo m_ReturnInfo	= null;
	public int 				m_iDistance		= 999999;
	public bool				m_iIsExpanded;
}
