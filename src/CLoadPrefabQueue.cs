/*
 * Plain data holder for a monster ID, an AI ID, an onstage value, a position and a sound name.
 */
using UnityEngine;

public class CLoadPrefabQueue
{
	public int monster_id;
	public int ai_id;
	public int onstage = 0;
	public Vector3 pos = new Vector3();
	public string sound = string.Empty;
}
