using UnityEngine;

/// <summary>
/// Stand-in used when the scene has no "PathFind" object: nothing is an obstacle and machines stay
/// uninitialised (FindPath answers NoInit).
/// </summary>
public class PathFinderNull : PathFinder
{
	public override bool CheckObstacle(Vector3 pos)
	{
		return false;
	}

	public override void RemoveObstacle(GameObject obj)
	{
	}

	public override void InitPathFindMachine(PathFindMachine machine)
	{
	}
}
