using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Per-walker search over a shared PathFindData grid. FindPath runs A* over the four-way node
/// links (each step costs 1, the estimate is the row plus column distance) and leaves the way in
/// m_ResList: index 0 is the start position, the last entry the target, and between them the
/// cell centres where the way turns around obstacles. All points keep the start's height.
/// </summary>
public class PathFindMachine
{
	public List<Vector3> m_ResList = new List<Vector3>();

	/// <summary>
	/// A search that expands more nodes than this gives up with ExpandTooMuch.
	/// </summary>
	private static int m_iMaxExpand = 4000;

	private PathFindData m_Data = null;

	public void Init(PathFindData data)
	{
		m_Data = data;
	}

	public PathFindState FindPath(Vector3 start, Vector3 end)
	{
		m_ResList.Clear();

		if(m_Data == null)
		{
			return PathFindState.NoInit;
		}

		PathFindNode startNode = _NodeAt(start);
		PathFindNode endNode = _NodeAt(end);
		if(startNode == null || endNode == null)
		{
			return PathFindState.NotInBound;
		}

		if(endNode.m_bIsObstacle)
		{
			return PathFindState.HaveObstacle;
		}

		Dictionary<PathFindNode, PathFindFindInfo> mapInfo = new Dictionary<PathFindNode, PathFindFindInfo>();
		PriorityQueue<PathFindFindInfo, int> queue = new PriorityQueue<PathFindFindInfo, int>();

		PathFindFindInfo startInfo = new PathFindFindInfo();
		startInfo.m_Node = startNode;
		startInfo.m_iDistance = 0;
		mapInfo.Add(startNode, startInfo);
		queue.Enqueue(startInfo, _Priority(0, startNode, endNode));

		int iExpand = 0;
		PathFindFindInfo info;
		int iPriority;
		while(queue.TryDequeue(out info, out iPriority))
		{
			// A node can sit in the queue more than once; only its first (shortest) turn counts.
			if(info.m_iIsExpanded)
			{
				continue;
			}
			info.m_iIsExpanded = true;

			if(info.m_Node == endNode)
			{
				_MakeResult(info, start, end);
				return PathFindState.OK;
			}

			if(++iExpand > m_iMaxExpand)
			{
				return PathFindState.ExpandTooMuch;
			}

			foreach(PathFindNode link in info.m_Node.m_arLinkNodeList)
			{
				if(link.m_bIsObstacle)
				{
					continue;
				}

				PathFindFindInfo linkInfo;
				if(!mapInfo.TryGetValue(link, out linkInfo))
				{
					linkInfo = new PathFindFindInfo();
					linkInfo.m_Node = link;
					mapInfo.Add(link, linkInfo);
				}
				if(linkInfo.m_iIsExpanded)
				{
					continue;
				}

				int iDistance = info.m_iDistance + 1;
				if(iDistance < linkInfo.m_iDistance)
				{
					linkInfo.m_iDistance = iDistance;
					linkInfo.m_ReturnInfo = info;
					queue.Enqueue(linkInfo, _Priority(iDistance, link, endNode));
				}
			}
		}

		return PathFindState.PathNotExist;
	}

	/// <summary>
	/// Draws the last result as lines at the given height.
	/// </summary>
	public void DrawResultPath(CameraLineMaker lineMaker, float height, Color color)
	{
		if(lineMaker == null)
		{
			return;
		}

		for(int i = 1; i < m_ResList.Count; ++i)
		{
			Vector3 st = m_ResList[i - 1];
			Vector3 ed = m_ResList[i];
			st.y = height;
			ed.y = height;
			lineMaker.AddLine(st, ed, color);
		}
	}

	private PathFindNode _NodeAt(Vector3 pos)
	{
		return m_Data.RowCol(m_Data.GetRowByPositionX(pos.x), m_Data.GetColByPositionZ(pos.z));
	}

	/// <summary>
	/// Cost so far plus the row and column distance left; on equal sums the node nearer the
	/// target goes first.
	/// </summary>
	private int _Priority(int iDistance, PathFindNode node, PathFindNode endNode)
	{
		int iIndex = node.m_iIndexInList;
		int iEnd = endNode.m_iIndexInList;
		int iLeft = System.Math.Abs(m_Data.GetRow(iIndex) - m_Data.GetRow(iEnd)) + System.Math.Abs(m_Data.GetCol(iIndex) - m_Data.GetCol(iEnd));
		return (iDistance + iLeft) * 1024 + iLeft;
	}

	/// <summary>
	/// Walks back from the target, then keeps only the points where a straight walk would hit an
	/// obstacle.
	/// </summary>
	private void _MakeResult(PathFindFindInfo endInfo, Vector3 start, Vector3 end)
	{
		List<Vector3> listPoint = new List<Vector3>();
		for(PathFindFindInfo info = endInfo; info != null; info = info.m_ReturnInfo)
		{
			Rect rc = info.m_Node.m_Rect;
			listPoint.Add(new Vector3(rc.x + rc.width * 0.5f, start.y, rc.y + rc.height * 0.5f));
		}
		listPoint.Reverse();

		// The start and target cells are stood for by the exact positions.
		listPoint[0] = start;
		if(listPoint.Count > 1)
		{
			listPoint[listPoint.Count - 1] = new Vector3(end.x, start.y, end.z);
		}
		else
		{
			listPoint.Add(new Vector3(end.x, start.y, end.z));
		}

		m_ResList.Add(listPoint[0]);
		int iAnchor = 0;
		for(int i = 2; i < listPoint.Count; ++i)
		{
			if(!_IsLineClear(listPoint[iAnchor], listPoint[i]))
			{
				iAnchor = i - 1;
				m_ResList.Add(listPoint[iAnchor]);
			}
		}
		m_ResList.Add(listPoint[listPoint.Count - 1]);
	}

	/// <summary>
	/// Samples the segment every quarter cell.
	/// </summary>
	private bool _IsLineClear(Vector3 from, Vector3 to)
	{
		PathFindNode node = m_Data.Index(0);
		float fStep = Mathf.Min(node.m_Rect.width, node.m_Rect.height) * 0.25f;
		Vector3 diff = to - from;
		diff.y = 0f;
		int iCount = Mathf.CeilToInt(diff.magnitude / fStep);
		for(int i = 1; i <= iCount; ++i)
		{
			if(m_Data.CheckObstacle(from + diff * ((float)i / iCount)))
			{
				return false;
			}
		}
		return true;
	}
}
