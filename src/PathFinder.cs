using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Component on the "PathFind" (ground) and "FlyPathFind" (flying) scene objects. On first use it
/// scans the scene into a PathFindData grid: the "Collider" object's children, then either the
/// object named by m_sScanObjectName or this object's "Obstacles" child. Walkers share that grid
/// through PathFindMachine.
/// </summary>
public class PathFinder : MonoBehaviour
{
	/// <summary>
	/// Scene object whose collider children are obstacles for this finder; empty uses the
	/// "Obstacles" child of this object.
	/// </summary>
	public string m_sScanObjectName = string.Empty;

	private PathFindGridScanner	m_Scanner	= null;
	private PathFindData		m_Data		= null;

	void Start()
	{
		_GetData();
	}

	/// <summary>
	/// Built on first use, so a caller whose Start runs before this one still finds the grid.
	/// </summary>
	private PathFindData _GetData()
	{
		if(m_Data == null)
		{
			m_Scanner = new PathFindGridScanner();
			m_Scanner.Init(gameObject, m_sScanObjectName);
			m_Data = new PathFindData();
			m_Data.Init(m_Scanner);
		}
		return m_Data;
	}

	/// <summary>
	/// True when pos lies on a blocked cell; a point outside the grid is not blocked.
	/// </summary>
	public virtual bool CheckObstacle(Vector3 pos)
	{
		return _GetData().CheckObstacle(pos);
	}

	/// <summary>
	/// Frees the cells under obj's box collider, for a scene object that is about to be destroyed.
	/// </summary>
	public virtual void RemoveObstacle(GameObject obj)
	{
		_GetData();
		List<int> grid = m_Scanner.CalObstacleGrid(obj);
		if(grid != null)
		{
			m_Data.RemoveObstacle(grid);
		}
	}

	public virtual void InitPathFindMachine(PathFindMachine machine)
	{
		if(machine != null)
		{
			machine.Init(_GetData());
		}
	}
}
