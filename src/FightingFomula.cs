/// <summary>
/// Computes combat numbers from two CCharacterAttr records and the pose rate table, looked up by
/// pose name. ComputerDamage turns attack into whole-number damage. ComputerHurtPose compares
/// penetration with armor to fill a CHurtInfo saying whether the target is hurt and how far it is
/// knocked back.
/// </summary>
public class CHurtInfo
{
	public UnityEngine.Vector3 m_AttackerPos;
	public bool m_bHurt;
	public float m_fDistance;
}

public class FightingFomula
{
	public static int ComputerDamage(string pose, CCharacterAttr source_attr, CCharacterAttr target_attr)
	{
		if (source_attr == null)
			return 0;

		float fAddition = 1 + source_attr.AtkRate;
		if (CommonData.m_pPoseRateTable.m_mapEntry.ContainsKey(pose))
		{
			fAddition += CommonData.m_pPoseRateTable.m_mapEntry[pose].AttackRate;
		}

		int iDamage = 0;

		if (target_attr)
		{
			// Example: Atk 100, AtkRate 0.2 and pose AttackRate 0.3 give fAddition 1.5; with Def
			// 0.4 the result is (int)(100*1.5*0.6) = 90.
			iDamage = (int)(source_attr.Atk * fAddition * (1 - target_attr.Def));
		}
		else
		{
			iDamage = (int)(source_attr.Atk * fAddition);
		}


		return iDamage;
	}

	public static CHurtInfo ComputerHurtPose(string pose, CCharacterAttr defender, CCharacterAttr attacker, bool force_hurt)
	{
		CHurtInfo pRes = new CHurtInfo();
		if (defender == null || attacker == null)
			return pRes;

		float fAddition = 1.0f + attacker.PenetrateRate;
		float fPoseAdd = 0.0f;
		float fDis = 0.0f;
		if (CommonData.m_pPoseRateTable.m_mapEntry.ContainsKey(pose))
		{
			fPoseAdd += CommonData.m_pPoseRateTable.m_mapEntry[pose].Penetrate;
			fDis = CommonData.m_pPoseRateTable.m_mapEntry[pose].m_fHitBackDistance;
		}

		// Example: Penetrate 10, pose bonus 5 and PenetrateRate 0.2 give (int)(15*1.2) = 18, which
		// hurts only against Armor of 18 or less.
		int iFinalPenetrate = (int)((attacker.Penetrate + fPoseAdd) * fAddition);
		if (iFinalPenetrate >= defender.Armor)
		{
			pRes.m_bHurt = true;
			pRes.m_fDistance = fDis;
		}
		else if (force_hurt)
		{
			pRes.m_bHurt = true;
			pRes.m_fDistance = fDis;
			// A forced hurt whose pose has no knockback distance still gets 0.3.
			if (fDis == 0.0f)
				pRes.m_fDistance = 0.3f;
		}


		return pRes;
	}
};
