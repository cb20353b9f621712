/*
 * Applies one table-defined influence (an InfluenceEntry) to a CPlayer and reports its state for
 * display. Entries with a positive m_iEffectTime are timed: Update advances their clock, fires
 * DoEffect every m_iDOT seconds when that is positive, and IsCompleted turns true once the clock
 * reaches the effect time. Entries without an effect time do nothing in Update; an outside caller
 * must call DoEffect, after which IsCompleted reports them finished. GetExpRate, GetBuffString and
 * the countdown methods only read the entry and the elapsed time.
 */
using UnityEngine;

/// <summary>
/// Values are matched against InfluenceEntry.m_iEffectID, so they must equal the IDs used in the
/// table data.
/// </summary>
public enum INFLUENCE_ID
{
	DEFAULT				= 0,
	ADD_HP				= 10000,
    REVIVE_HP           = 10002,
	ADD_EXP_RATE		= 10003,
	ATK_ADD_VALUE		= 10008,
	ATK_ADD_PER			= 10009,
	PHY_ADD_PER			= 10013,
	ADD_CHANGE_GAUGE	= 10018,
	ADD_SKILL_GAUGE		= 10020,
	SET_INVINCIBLE		= 10022,

	SET_ARMOR_BREAK		= 10023,
	SET_SUPER_ARMOR		= 10024,

	ADD_HP_PER			= 11000,

	EQUIP_ADD_DEF		= 20000,
};

public class InfluenceUnit
{
	private InfluenceEntry _InfluenceInfo;
	private CPlayer _Owner;

	private float _PassTime;
	private float _DOTPassTime;
	private bool _DoEffect;

	public InfluenceUnit(InfluenceEntry entry, CPlayer owner)
	{
		_InfluenceInfo = entry;
		_Owner = owner;
	}

	/// <summary>
	/// A timed entry with m_iDOT of 0 never fires DoEffect from here, and neither does an untimed
	/// one.
	/// </summary>
	public void Update(float pass_time)
	{
		if (_InfluenceInfo.m_iEffectTime > 0)
		{
			_PassTime += pass_time;
			if (_InfluenceInfo.m_iDOT > 0)
			{
				_DOTPassTime += pass_time;
				if (_DOTPassTime >= _InfluenceInfo.m_iDOT)
				{
					DoEffect();
					// Subtracting carries the leftover time into the next tick. With DOT 2, a
					// 5-second frame fires once and leaves 3, so the next frame fires again. At
					// most one tick fires per call.
					_DOTPassTime -= _InfluenceInfo.m_iDOT;
				}
			}
		}
	}

	/// <summary>
	/// Each call applies the effect again. The attribute cases add to m_Attr every time, so
	/// repeated ticks stack their values.
	/// </summary>
	public void DoEffect()
	{
		_DoEffect = true;

		switch (_InfluenceInfo.m_iEffectID)
		{
			case (int)INFLUENCE_ID.ADD_HP:
			{
				if (_Owner.HP > 0)
				{
					_Owner.AddHP(_InfluenceInfo.m_iValue);
				}
			}
			break;

			case (int)INFLUENCE_ID.REVIVE_HP:
			{
				// Only an owner at exactly 0 HP is revived, by adding MaxHP.
				if (_Owner.HP == 0)
				{
					_Owner.AddHP(_Owner.MaxHP);
				}
			}
			break;

			case (int)INFLUENCE_ID.ATK_ADD_VALUE:
			{
				// Adds to the owner's attribute slot at this fixed index. The other m_Attr cases
				// do the same with their own indices.
				_Owner.m_Attr[17] += _InfluenceInfo.m_iValue;
			}
			break;

			case (int)INFLUENCE_ID.ATK_ADD_PER:
			{
				_Owner.m_Attr[18] += _InfluenceInfo.m_iValue;
			}
			break;

			case (int)INFLUENCE_ID.PHY_ADD_PER:
			{
				_Owner.m_Attr[22] += _InfluenceInfo.m_iValue;
			}
			break;

			case (int)INFLUENCE_ID.ADD_CHANGE_GAUGE:
			{
				_Owner.AddChangeGauge(_Owner.ChangeGaugeMax);
			}
			break;

			case (int)INFLUENCE_ID.ADD_SKILL_GAUGE:
			{
				// Robot mode is checked first. If the owner is in neither mode, no gauge is
				// filled.
				if (_Owner.IsRobotMode)
				{
					_Owner.AddRobotSkillGauge(_Owner.RobotSkillGaugeMax);
				}
				else if (_Owner.IsHumanMode)
				{
					_Owner.AddSkillGauge(_Owner.SkillGaugeMax);
				}
			}
			break;

			case (int)INFLUENCE_ID.SET_INVINCIBLE:
			{
				_Owner.SetInvincible(_InfluenceInfo.m_iEffectTime);
			}
			break;

			case (int)INFLUENCE_ID.SET_ARMOR_BREAK:
			{
				_Owner.SetArmorBreak( _InfluenceInfo.m_iEffectTime );
			}
			break;

			case (int)INFLUENCE_ID.SET_SUPER_ARMOR:
			{
				_Owner.SetSuperArmor(_InfluenceInfo.m_iEffectTime);
			}
			break;

			case (int)INFLUENCE_ID.ADD_HP_PER:
			{
				if (_Owner.HP > 0)
				{
					// m_iValue is a percent of MaxHP. For value 25 and MaxHP 400, 25 * 0.01 * 400
					// = 100 HP, rounded to the nearest integer.
					int add_value = Mathf.RoundToInt(_InfluenceInfo.m_iValue * 0.01f * _Owner.MaxHP);
					_Owner.AddHP(add_value);
				}
			}
			break;

			case (int)INFLUENCE_ID.EQUIP_ADD_DEF:
			{
				_Owner.m_Attr[9] += _InfluenceInfo.m_iValue;
			}
			break;
		}
	}

	public int GetInfluenceID()
	{
		return _InfluenceInfo.m_iInfluenceID;
	}

	/// <summary>
	/// Writes are ignored for untimed entries, so their elapsed time stays 0.
	/// </summary>
	public float PassTime
	{
		get
		{
			return _PassTime;
		}
		set
		{
			if (_InfluenceInfo.m_iEffectTime > 0)
			{
				_PassTime = value;
			}
		}
	}

	public bool IsCompleted()
	{
		if (_InfluenceInfo.m_iEffectTime > 0)
		{
			if (_PassTime >= _InfluenceInfo.m_iEffectTime)
			{
				return true;
			}
			return false;
		}
		// Untimed entries count as finished once DoEffect has run at least once.
		return _DoEffect;
	}

	/// <summary>
	/// ADD_EXP_RATE has no case in DoEffect and is read only here. For a value of 1500, 1500 *
	/// 0.0001 gives a rate of 0.15.
	/// </summary>
	public float GetExpRate()
	{
		if (_InfluenceInfo.m_iEffectID == (int)INFLUENCE_ID.ADD_EXP_RATE)
		{
			return _InfluenceInfo.m_iValue * 0.0001f;
		}
		return 0.0f;
	}

	public string GetBuffString()
	{
		switch (_InfluenceInfo.m_iEffectID)
		{
			case (int)INFLUENCE_ID.ADD_EXP_RATE:
			{
				// The same value shown as a percent: 1500 / 100 gives "XP + 15%".
				return "XP + " + (_InfluenceInfo.m_iValue / 100.0f).ToString() + "%";
			}

			case (int)INFLUENCE_ID.ATK_ADD_VALUE:
			{
				return "Atk + " + _InfluenceInfo.m_iValue;
			}

			case (int)INFLUENCE_ID.ATK_ADD_PER:
			{
				return "Atk Up " + (_InfluenceInfo.m_iValue / 100.0f).ToString() + "%";
			}

			case (int)INFLUENCE_ID.PHY_ADD_PER:
			{
				return "Def + " + (_InfluenceInfo.m_iValue / 100.0f).ToString() + "%";
			}

			case (int)INFLUENCE_ID.SET_INVINCIBLE:
			{
				return "Invincible";
			}

			case (int)INFLUENCE_ID.SET_ARMOR_BREAK:
			{
				return "Armor Break";
			}

			case (int)INFLUENCE_ID.SET_SUPER_ARMOR:
			{
				return "Super Armor";
			}
		}
		return string.Empty;
	}

	public int GetCountDownTime()
	{
		// Elapsed time is truncated, so 10 - (int)3.7 = 7. The result goes negative if PassTime
		// runs past the effect time.
		return _InfluenceInfo.m_iEffectTime - (int)_PassTime;
	}

	public string GetCountDownTimeString()
	{
		if (_InfluenceInfo.m_iEffectTime > 0)
		{
			int remain_second_time = _InfluenceInfo.m_iEffectTime - (int)_PassTime;
			// Splits the remaining seconds. For 3725: hour 1, min (3725 - 3600) / 60 = 2, second
			// 5, shown as "01:02:05".
			int hour = remain_second_time / 3600;
			int min = (remain_second_time - (hour * 3600)) / 60;
			int second = remain_second_time - (hour * 3600) - (min * 60);
			return hour.ToString("D2")
				+ ":" + min.ToString("D2")
				+ ":" + second.ToString("D2");
		}
		return string.Empty;
	}
}
