/*
 * Holds five public true/false flags, one per day, that are edited in the inspector; Start and
 * Update are empty, so the class has no behavior of its own.
 */
using UnityEngine;


public class FakeDataDailyLine : MonoBehaviour
{
	
	public bool m_bIsCompleteDay1;
	public bool m_bIsCompleteDay2;
	public bool m_bIsCompleteDay3;
	public bool m_bIsCompleteDay4;
	public bool m_bIsCompleteDay5;

	void Start () {
		
	}
	
	
	void Update () {
		
	}
}
