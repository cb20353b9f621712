/// <summary>
/// Pathfinding results: NoInit is zero, OK comes last, and the failure reasons sit in between.
/// </summary>
public enum PathFindState
{
	NoInit,
	NotInBound,
	HaveObstacle,
	PathNotExist,
	ExpandTooMuch,
	OK,
}
