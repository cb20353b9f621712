/*
 * Controls a spinning pickup tied to an id in CommonData.m_pItemTable; an unknown id destroys it.
 * When the player model comes within fSize in full 3D distance, a type 5 item sends an effect
 * message and applies its influence. A pickup sound then plays and the item is removed.
 */
using UnityEngine;

public class ItemController : MonoBehaviour {

		MainController pMainController;
		CMainPlayer pPlayer;
		
		float m_fWaitTime = 0.0f;
		
		float m_fRotation = 0.0f;
		float m_fRotateSpeed = 60.0f;
			
		public int m_iItemID;
		
	public float fSize = 0.5f;
	public void Init(int iItemID){
		m_iItemID = iItemID;
		
		if( !CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_iItemID) )
		{
			Destroy(gameObject);
		}
	}
	
	void Start () {
		GameObject pControl = GameObject.FindWithTag("main_control");
		if( pControl )
		{
			pMainController = pControl.GetComponent<MainController>();
			pPlayer = pMainController.GetPlayer();
		}
	}
	
	void Update () {
		if( m_fWaitTime >= 0.0f )
			m_fWaitTime -= Time.deltaTime;
		
		if( m_fWaitTime < 0.0f ){
			m_fRotation += m_fRotateSpeed * Time.deltaTime;
			transform.eulerAngles = new Vector3(transform.eulerAngles.x, m_fRotation, transform.eulerAngles.z);
		}
	}
	
	
	void FixedUpdate () {
		if( pPlayer && m_fWaitTime < 0.0f ){
			
			if( (pPlayer.Model.transform.position - transform.position).magnitude < fSize )
			{
				OnActive(pPlayer);
			}
		}
	}
	
	void OnActive(CMainPlayer pTarget)
	{
		if( !CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_iItemID) )
			return;
		
		SuperCharController pChar = pPlayer.Model.GetComponent<SuperCharController>();
		if( CommonData.m_pItemTable.m_mapEntry[m_iItemID].m_iType == 5 )
		{
			if( pChar )
			{
				int iPartID = CommonData.m_pItemTable.m_mapEntry[m_iItemID].m_iPartID;
				switch( iPartID )
				{
					case 0:
						// DontRequireReceiver lets a missing handler pass silently; part ids other
						// than 0 to 2 send nothing.
						pChar.SendMessage("OnSFXHealth", null, SendMessageOptions.DontRequireReceiver );
						break;
					case 1:
						pChar.SendMessage("OnSFXSkill", null, SendMessageOptions.DontRequireReceiver );
						break;
					case 2:
						pChar.SendMessage("OnSFXRobot", null, SendMessageOptions.DontRequireReceiver );
						break;
				}
			}
			
			pTarget.ApplyInfluence( CommonData.m_pItemTable.m_mapEntry[m_iItemID].m_iInfluenceID );
		}
		//PLAY SOUND 
		SuperCharAnimation animation = pPlayer.Model.GetComponent<SuperCharAnimation>();
		if (animation)
			animation.PlayMySound("pc_eat0"+Random.Range(1,3),2);
		//END PLAY SOUND
		
		pPlayer = null;
		// Clearing pPlayer first stops FixedUpdate from collecting again before Destroy takes
		// effect at the end of the frame.
		Destroy(gameObject);
	}	
}
