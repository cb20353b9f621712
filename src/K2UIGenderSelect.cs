/*
 * Gender picker that rotates two character models and stores the choice. Choosing a gender tweens
 * that model to identity rotation in 0.5 seconds and the other model to its ReAngle in 0.8
 * seconds. It then saves PC_Gender (1 female, 0 male), marks player data dirty and calls
 * UpdatePlayerData.
 */
using UnityEngine;

public class K2UIGenderSelect : NGUIControlBase
{
	private void Start()
	{
		this.Reset();
	}

	/// <summary>
	/// Empty, so the call from Start has no effect.
	/// </summary>
	public void Reset()
	{
	}

	public void SelectFemale()
	{
		// Either model may be unassigned; its tween is then skipped, but the choice is still
		// saved.
		if (this.FemaleModel)
		{
			Quaternion to = Quaternion.identity;
			TweenRotation.Begin(this.FemaleModel.gameObject, 0.5f, to);
		}
		if (this.MaleModel)
		{
			Vector3 reAngle = this.MaleModel.ReAngle;
			Quaternion identity = Quaternion.identity;
			identity.eulerAngles = reAngle;
			TweenRotation.Begin(this.MaleModel.gameObject, 0.8f, identity);
		}
		MPlayerPrefab.SetInt("PC_Gender", 1);
		MPlayerPrefab.Save();
		CWebAPI.IsPlayerDataDirty = true;
		CWebAPI.UpdatePlayerData();
	}

	public void SelectMale()
	{
		if (this.FemaleModel)
		{
			Vector3 reAngle = this.FemaleModel.ReAngle;
			Quaternion identity = Quaternion.identity;
			identity.eulerAngles = reAngle;
			TweenRotation.Begin(this.FemaleModel.gameObject, 0.8f, identity);
		}
		if (this.MaleModel)
		{
			Quaternion to = Quaternion.identity;
			TweenRotation.Begin(this.MaleModel.gameObject, 0.5f, to);
		}
		MPlayerPrefab.SetInt("PC_Gender", 0);
		MPlayerPrefab.Save();
		CWebAPI.IsPlayerDataDirty = true;
		CWebAPI.UpdatePlayerData();
	}

	public K2UIPCTransformControl FemaleModel;

	public K2UIPCTransformControl MaleModel;
}
