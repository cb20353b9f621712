/// <summary>
/// Indices of CPlayer.m_FriendBonus, in the row order of the friend bonus table (CFriendBonusTable:
/// attack, defence, penetrate, HP, change gauge, skill gauge).
/// </summary>
public enum EFriendBonusType
{
	Atk,
	Def,
	Penetrate,
	HP,
	ChangeGauge,
	SkillGauge,
}
