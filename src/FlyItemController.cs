/*
 * Drives a dropped pickup. It spins, and unless flagged silver it also bobs around its spawn
 * height. Its HUD radar marker fades as its timed self-destruction nears. When the player comes
 * within fSize horizontally, it calls MainController.DropItem with the drop id and plays effects
 * by the returned code. It then bumps achievement counters in MPlayerPrefab for two object names
 * and destroys itself.
 */
using UnityEngine;

public class FlyItemController : MonoBehaviour {
	
	MainController pMainController;
	HUDTargetRadar rRadar;
	CMainPlayer pPlayer;
	
	/// <summary>
	/// Start schedules destruction after this many seconds, and Update counts the same value down
	/// to drive the radar fade, so both clocks run in step.
	/// </summary>
	public float m_fDestroyTime = 30.0f;
	/// <summary>
	/// Starts at 0, so the first Update pushes it below zero; spinning and pickup are enabled from
	/// then on.
	/// </summary>
	float m_fWaitTime = 0.0f;
	
	float m_fRotation = 0.0f;
	float m_fRotateSpeed = 300.0f;
	
	Vector3 m_vPos = new Vector3(0.0f, 0.4f, 0.0f);
	float m_fMoveDistance = 0.05f;
	float m_fMoveSpeed = 0.1f;
	
	int m_iDropID;
	bool m_bTaken = false;
	
	bool m_bSilver;
	
	public bool SilverGear{
		set{
			m_bSilver = value;
		}
	}
	public float fSize = 0.5f;
	
	public void Init(int iDropID){
		m_iDropID = iDropID;
		// The spawn position becomes the centre of the bob in Update, which moves between 0.05
		// above and 0.05 below its y.
		m_vPos = transform.position;
	}
	
	void Start () {
		GameObject pControl = GameObject.FindWithTag("main_control");
		if( pControl )
		{
			pMainController = pControl.GetComponent<MainController>();
			pPlayer = pMainController.GetPlayer();
		}
		
		rRadar = GetComponent<HUDTargetRadar>();
		
		Destroy(gameObject, m_fDestroyTime);
	}
	
	void Update () {
		m_fDestroyTime -= Time.deltaTime;
		// Fading speeds up in two steps: 3 from 8 seconds left, 6 from 4 seconds left.
		if( m_fDestroyTime <= 4.0f ){
			
			if( rRadar ){
				rRadar.FadeSpeed(6.0f);
			}
		}else if( m_fDestroyTime <= 8.0f ){
			
			if( rRadar ){
				rRadar.FadeSpeed(3.0f);
			}
		}
		
		
		if( m_fWaitTime >= 0.0f )
			m_fWaitTime -= Time.deltaTime;
		
		if( m_fWaitTime < 0.0f ){
			m_fRotation += m_fRotateSpeed * Time.deltaTime;
			transform.eulerAngles = new Vector3(transform.eulerAngles.x, m_fRotation, transform.eulerAngles.z);
			
			if( !m_bSilver ){
				transform.position = new Vector3(transform.position.x, transform.position.y + m_fMoveSpeed * Time.deltaTime, transform.position.z);
				
				if( m_fMoveSpeed > 0.0f ){
					
					// Speed flips sign past either limit, so at 0.1 per second one sweep across
					// the 0.1 band takes about one second.
					if( transform.position.y > m_vPos.y + m_fMoveDistance )
						m_fMoveSpeed = -m_fMoveSpeed;
						
				}else{
					
					if( transform.position.y < m_vPos.y - m_fMoveDistance )
						m_fMoveSpeed = -m_fMoveSpeed;
				}
			}
		}
	}
	
	void FixedUpdate () {
		if( pPlayer )
		{
			SuperCharAnimation pPlayerAnimation = pPlayer.Model.GetComponent<SuperCharAnimation>() ;
			// Non-silver items are collected only while the player's animation reports bFly;
			// height is zeroed, so only horizontal distance counts.
			if( m_bSilver || (pPlayerAnimation && pPlayerAnimation.bFly ) )
			{
				if( m_fWaitTime < 0.0f ){
					
					Vector3 v = pPlayer.Model.transform.position - transform.position;
					v.y = 0;
					
					if( v.magnitude < fSize )
					{
						OnActive(pPlayer);
					}
				}
			}
		}
	}
	
	void OnActive(CMainPlayer pTarget)
	{
		if( !pTarget || m_bTaken )
			return;
		// Set before anything else, so FixedUpdate calls that run before the deferred Destroy
		// cannot collect twice.
		m_bTaken = true;
		
		int iResult = 0;
		if( pMainController )
			iResult = pMainController.DropItem(m_iDropID);
		
		
		if( iResult != 0 )
		{
			if( pTarget.CharAnimation != null )
			{
				if( iResult == 1 )
				{
					// silver
					
					pTarget.CharAnimation.PlayMySFX("silver", 5.0f);
					pTarget.CharAnimation.PlayMySound("getcoin00", 2);
					
				}else if( iResult == 3 ){
					
					// gold
					pTarget.CharAnimation.PlayMySFX("gold", 5.0f);
					pTarget.CharAnimation.PlayMySound("getcoin00", 2);
					
				}else if( iResult == 8  || iResult >= 9){
					
					// gift case
					pTarget.CharAnimation.PlayMySFX("box", 5.0f);
					pTarget.CharAnimation.PlayMySound("getitem00", 2);
				}
			}
		}
		if (pTarget!=null)
		{
			if (pTarget.m_AchievementCheck!=null)
			{
				if (name=="sobj002_1")
				{
					int iAmount = MPlayerPrefab.GetInt("Receive_Gold_Amount",0);
					iAmount++;
					MPlayerPrefab.SetInt("Receive_Gold_Amount",iAmount);
					pTarget.m_AchievementCheck.CheckGoldGearAmount(iAmount);
				}
				else if (name=="sobj002_2")
				{
					//shiney
					int iAmount = MPlayerPrefab.GetInt("Receive_Silver_Amount",0);
					iAmount++;
					MPlayerPrefab.SetInt("Receive_Silver_Amount",iAmount);
					pTarget.m_AchievementCheck.CheckSilverGearAmount(iAmount);
				}
			}
		}
		PlaySound.PlayGlobalSound("ui_shop_buy");
		Destroy(gameObject);
	}
}
