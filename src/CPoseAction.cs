/// <summary>
/// Pose IDs, the row keys of the pose tables (CPoseTable), as SuperCharAnimation.ResetAnimation
/// reads them: 1 idle, 401 to 408 the weapon skill poses, 701 to 715 the gear skill poses of the
/// robot armour.
/// </summary>
public static class CPoseAction
{
	public const int IDLE = 1;

	public const int SKILL_POSE_ID_BASE = 401;
	public const int SKILL_POSE_ID_END = 408;

	public const int ROBOT_SKILL_POSE_ID_BASE = 701;
	public const int ROBOT_SKILL_POSE_ID_END = 715;
}
