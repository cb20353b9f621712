/// <summary>
/// Equipment slot indices: human equip 0 to 2, human weapons 6 to 7, robot equip 8 to 12 and robot
/// weapons 13 to 14. Each End value is one past the last slot of its group.
/// </summary>
public enum EQUIP
{
	eHumanEquipStart = 0,
	eHumanHead = 0,
	eHumanBody,
	eHumanLeg,
	eHumanEquipEnd,
	eHumanWeaponStart = 6,
	eHumanWeaponA = 6,
	eHumanWeaponB,
	eHumanWeaponEnd,
	eRobotEquipStart = 8,
	eRobotBody = 8,
	eRobotHead,
	eRobotLeg,
	eRobotHand,
	eRobotBack,
	eRobotEquipEnd,
	eRobotWeaponStart = 13,
	eRobotWeaponA = 13,
	eRobotWeaponB,
	eRobotWeaponEnd,
	eCount = 15,
}

public enum PlayerMode
{
	eNone,
	eHuman,
	eRobot,
}
