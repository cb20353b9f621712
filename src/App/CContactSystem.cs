/*
 * Static front end for the friend and helper features. Each command sends a CWebAPI request, and
 * its callback updates the shared CContactListManager or one of the cached dictionaries, then
 * broadcasts an eEvent with a payload to every registered handler. Inviting and accepting first
 * check a friend cap taken from the player's level. The hired-count reward flow is throttled by a
 * flag that resets on each account login. ProcessConsoleCmd maps debug console subcommands onto
 * these same commands.
 */
using System;
using System.Collections.Generic;

namespace App
{
	///////////////////////////////////////////////////////////////////////////////
	/// CContactSystem
	///////////////////////////////////////////////////////////////////////////////
	public class CContactSystem
	{
		/// <summary>
		/// Payloads sent with each event: Synced carries the contact list manager, HelperListResult
		/// an array of two dictionaries, SearchResult the search dictionary, TooManyFriends the int
		/// cap, and GetHelperReward null.
		/// </summary>
		public enum eEvent : int
		{
			Synced,
			HelperListResult,
			SearchResult,
			TooManyFriends,
			GetHelperReward
		}

		/// <summary>
		/// Shared by all callers. AddEventHandler ignores null and already registered delegates, so
		/// each handler is called at most once per event.
		/// </summary>
		private static List<Action<eEvent, object>> m_fnEventHandlerList = new List<Action<eEvent, object>>();

		private static CContactListManager m_contactListManager = new CContactListManager();
		/// <summary>
		/// The three dictionaries below are refilled by ref from each server result, and handlers
		/// receive whatever the field holds at that moment, so their contents change when the next
		/// result arrives.
		/// </summary>
		private static Dictionary<string, CContactListEntry> m_searchFriendResult = new Dictionary<string, CContactListEntry>();
		private static Dictionary<string, CContactListEntry> m_friendHelperList = new Dictionary<string, CContactListEntry>();
		private static Dictionary<string, CContactListEntry> m_strangerHelperList = new Dictionary<string, CContactListEntry>();

		public static CContactListManager contactListManager
		{
			get { return m_contactListManager; }
		}
		
		public static void AddEventHandler(Action<eEvent, object> fnEventHandler)
		{
			// Contains uses delegate equality, so registering the same method on the same target
			// twice adds it only once.
			if (fnEventHandler != null && !m_fnEventHandlerList.Contains(fnEventHandler)) {
				m_fnEventHandlerList.Add(fnEventHandler);
			}
		}
		
		public static void RemoveEventHandler(Action<eEvent, object> fnEventHandler)
		{
			// Removing a handler that was never added has no effect.
			m_fnEventHandlerList.Remove(fnEventHandler);
		}
		
		private static void _OnEvent(eEvent e, object o)
		{
			// Handlers must not add or remove handlers while being called, because changing the
			// list during this foreach throws InvalidOperationException.
			foreach (Action<eEvent, object> fnEventHandler in m_fnEventHandlerList) {
				fnEventHandler(e, o);
			}
		}
		
		/// ---- Commands ----
		//! @brief Invite a friend ( Friend Inviter)
		public static bool InviteFriend(string sCharacterID)
		{
			int iMaxFriendNum = 0;
			// A true return only means the request was sent. The local list changes later, and
			// only if the server result parses into an entry. When the cap is reached,
			// TooManyFriends carries the cap instead.
			if (_IsAbleToAddFriend(out iMaxFriendNum))
			{
				CWebAPI.InviteFriend(sCharacterID,
				                     delegate(CWebServiceResult result)
				                     {
										CContactListEntry entry = new CContactListEntry();
										if (ContactUtility.FillContactListEntryWithDBResult(ref entry, result.dbResultSet))
										{
											// Pending invitees count toward the cap in
											// _IsAbleToAddFriend, so each successful invite uses
											// up one slot.
											m_contactListManager.UpdateEntry(eContactListType.FriendInvitee, entry);
											_OnEvent(eEvent.Synced, m_contactListManager);
										}
										return;
				                     });
				return true;
			}
			else
			{
				_OnEvent(eEvent.TooManyFriends, iMaxFriendNum);
				return false;
			}
		}
		
		//! @brief Get all kinds ContactList Info
		public static void GetContactList()
		{
			CWebAPI.GetContactList( delegate(CWebServiceResult result) { _OnRecvSynchronize(result); });
			return;
		}
		
		//! @brief Get hired helper list
		public static void GetHelperList()
		{
			CWebAPI.GetHelperList(delegate(CWebServiceResult result) { _OnRecvGetHelperListResult(result); });
		}
		
		//! @brief Hire a helper 
		public static void HireFriend(string sFriendCID)
		{
			CWebAPI.HireFriend(sFriendCID, null);
		}
		
		//! @brief Reply invitation
		public static bool ReplyFriendInvitation(string sCharacterID, bool bAccept)
		{
			// The else branch is reached only after _IsAbleToAddFriend has run, so iMaxFriendNum
			// is always set there.
			int iMaxFriendNum;
			// Only accepting goes through the friend count check, so a full list blocks an accept
			// but not a reject.
			if (!bAccept || _IsAbleToAddFriend(out iMaxFriendNum))
			{
				CWebAPI.ReplyFriendInvitation(sCharacterID, bAccept,
				                              delegate(CWebServiceResult result)
				                              {
													DBResultSet resultSet = result.dbResultSet;
													// The first row holds a "result" field. Any
													// non-empty value other than "fail" counts as
													// success.
													if (resultSet.FetchRow())
													{
														string strResult = resultSet.GetField<string>("result");
														if (!string.IsNullOrEmpty(strResult) && strResult != "fail")
														{
															// Remove this friend from FriendInviter list
															m_contactListManager.RemoveEntry(eContactListType.FriendInviter, sCharacterID);
															// Add the inviter information to my friend list if I accepted the invitation.
															if (bAccept && resultSet.HasMoreResult()) {
																// When the server sends a second result set, it
																// carries the new friend. That friend is stored
																// under eContactListType.BEGIN, the same list
																// _IsAbleToAddFriend counts as friends.
																CContactListEntry entry = new CContactListEntry();
																if (ContactUtility.FillContactListEntryWithDBResult(ref entry, resultSet)) {
																	m_contactListManager.UpdateEntry(eContactListType.BEGIN, entry);
																}
															}
															// Fires on success for both accept and reject, since
															// the inviter entry is removed in either case.
															_OnEvent(eEvent.Synced, m_contactListManager);
														}
													}
													return;
				                              });
				return true;
			}
			else
			{
				_OnEvent(eEvent.TooManyFriends, iMaxFriendNum);
				return false;
			}
		}
		
		//! @brief Remove friend entry in contact list
		public static void RemoveContact(eContactListType eType, string sContactCharacterID)
		{
			// The local entry is removed only after the server reports success. A "fail" or empty
			// result leaves the list and listeners untouched.
			CWebAPI.RemoveContact(eType, sContactCharacterID, 
			                      delegate(CWebServiceResult result)
			                      {
									DBResultSet resultSet = result.dbResultSet;
									if (resultSet.FetchRow())
									{
										string strResult = resultSet.GetField<string>("result");
										if (!string.IsNullOrEmpty(strResult) && strResult != "fail")
										{
											// Remove this friend from friend list
											m_contactListManager.RemoveEntry(eType, sContactCharacterID);
											_OnEvent(eEvent.Synced, m_contactListManager);
										}
									}
									return;
			                      });
		}
		
		//! @brief Search friend by name
		public static void SearchFriendByName(string sName)
		{
			// All three searches share _OnRecvSearchFriendResult and one dictionary, so a response
			// arriving later replaces an earlier search's results.
			CWebAPI.SearchFriendByName(sName, 
			                           delegate(CWebServiceResult result) { _OnRecvSearchFriendResult(result); });
		}
		
		//! @brief Search friend by character ID
		public static void SearchFriendByID(string sID)
		{
			CWebAPI.SearchFriendByID(sID, 
			                           delegate(CWebServiceResult result) { _OnRecvSearchFriendResult(result); });
		}

		//! @brief Search friend by System
		public static void SearchFriendBySystem()
		{
			CWebAPI.SearchFriendBySystem(
			                             delegate(CWebServiceResult result) { _OnRecvSearchFriendResult(result); });
		}

		//! @brief Update hired count
		public static void UpdateHiredCount(string sHelperCID)
		{
			CWebAPI.UpdateHiredCount(sHelperCID, null);
		}
		
		//! @brief Get hired count and get reward
		static bool m_bHasAskedHiredCount = false;

		/// <summary>
		/// Unchecked form: it always sends the request, whatever the asked-since-login flag says.
		/// </summary>
		public static void GetAndResetHiredCount()
		{
			GetAndResetHiredCount(false);
		}

		/// <summary>
		/// When bCheck is true, the call does nothing if a request was already sent since the last
		/// login. The flag is set before the request goes out, so a request that fails still counts
		/// as asked.
		/// </summary>
		public static void GetAndResetHiredCount(bool bCheck)
		{
			if ( true == bCheck)
			{
				if ( true == m_bHasAskedHiredCount)
					return;
			}
			m_bHasAskedHiredCount = true;

			// Makes sure a login resets m_bHasAskedHiredCount, so the checked form asks again in
			// the next session.
			_RegisterAccountEventHandler();
			CWebAPI.GetAndResetHiredCount(
			                              delegate(CWebServiceResult result)
			                              {
											DBResultSet resultSet = result.dbResultSet;
											if (resultSet.FetchRow())
											{
												int iFriendCount = resultSet.GetField<int>("friend_count");
												int iStrangerCount = resultSet.GetField<int>("stranger_count");
												// When both counts are zero, there is no reward, no
												// prompt and no event.
												if (iFriendCount > 0 || iStrangerCount > 0) {
													// Get Honor
													const int FriendReward = 100;
													const int StrangerReward = 50;
													// Example: 3 friend hires and 2 stranger hires give
													// 100*3 + 50*2 = 400 points.
													int iReward = FriendReward * iFriendCount + StrangerReward * iStrangerCount;
													
													// Each reward creates a new GameObject with a
													// CMainPlayer component. It loads the persisted
													// data, adds the points and saves, so the reward is
													// written to storage rather than to a live player
													// object.
													CMainPlayer pMainPlayer = new UnityEngine.GameObject("MainPlayer").AddComponent<CMainPlayer>();
													pMainPlayer.LoadData();
													pMainPlayer.AddFriendPoint(iReward);
													pMainPlayer.SaveData();
													
													// Show prompt
													string sPrompt = CUIPrompt.GetHTML(20001);
													// For the "ENG" language, two fragments from
													// CommonData.UIContent are replaced by two other
													// entries before the placeholders are filled in.
													if (MutiLanguage.GetCurLanguage() == "ENG")
													{
														sPrompt = sPrompt.Replace(CommonData.UIContent(2241), CommonData.UIContent(2244));
														sPrompt = sPrompt.Replace(CommonData.UIContent(2242), CommonData.UIContent(2245));
													}
													// The counts and the total are written into the
													// %FRIEND_COUNT, %STRANGER_COUNT and %HONOR
													// placeholders of the prompt text.
													sPrompt = sPrompt.Replace("%FRIEND_COUNT", iFriendCount.ToString());
													sPrompt = sPrompt.Replace("%STRANGER_COUNT", iStrangerCount.ToString());
													sPrompt = sPrompt.Replace("%HONOR", iReward.ToString());
													
													CUIPrompt.Popup(sPrompt);
													
													// 發出得獎賞事件
													_OnEvent(eEvent.GetHelperReward, null);
												}
											}
											return;
			                              });
		}

		public static void GetAndResetHiredCount(bool bCheck, Action PromptCallback)
		{
			// A null callback falls back to the two-argument overload, which has the same flag
			// check and reward flow but shows the popup without a callback.
			if( PromptCallback == null )
			{
				GetAndResetHiredCount(bCheck);
				return;
			}
			if ( true == bCheck)
			{
				if ( true == m_bHasAskedHiredCount)
					return;
			}
			m_bHasAskedHiredCount = true;

			_RegisterAccountEventHandler();
			CWebAPI.GetAndResetHiredCount(
			                              delegate(CWebServiceResult result)
			                              {
											DBResultSet resultSet = result.dbResultSet;
											if (resultSet.FetchRow())
											{
												int iFriendCount = resultSet.GetField<int>("friend_count");
												int iStrangerCount = resultSet.GetField<int>("stranger_count");
												if (iFriendCount > 0 || iStrangerCount > 0) {
													// Get Honor
													const int FriendReward = 100;
													const int StrangerReward = 50;
													int iReward = FriendReward * iFriendCount + StrangerReward * iStrangerCount;
													
													CMainPlayer pMainPlayer = new UnityEngine.GameObject("MainPlayer").AddComponent<CMainPlayer>();
													pMainPlayer.LoadData();
													pMainPlayer.AddFriendPoint(iReward);
													pMainPlayer.SaveData();
													
													// Show prompt
													string sPrompt = CUIPrompt.GetHTML(20001);
													if (MutiLanguage.GetCurLanguage() == "ENG")
													{
														sPrompt = sPrompt.Replace(CommonData.UIContent(2241), CommonData.UIContent(2244));
														sPrompt = sPrompt.Replace(CommonData.UIContent(2242), CommonData.UIContent(2245));
													}
													sPrompt = sPrompt.Replace("%FRIEND_COUNT", iFriendCount.ToString());
													sPrompt = sPrompt.Replace("%STRANGER_COUNT", iStrangerCount.ToString());
													sPrompt = sPrompt.Replace("%HONOR", iReward.ToString());
													
													// PromptCallback goes to the popup, unlike in the
													// two-argument overload. The reward has already been
													// saved by this point.
													CUIPrompt.Popup(sPrompt, PromptCallback);
													
													// 發出得獎賞事件
													_OnEvent(eEvent.GetHelperReward, null);
												}
											}
											return;
			                              });
		}

		static bool m_bHasRegisteredAccountEventHandler = false;
		/// <summary>
		/// The static flag makes sure the CAccount handler is added at most once. The handler is
		/// never removed.
		/// </summary>
		private static void _RegisterAccountEventHandler()
		{
			if ( true == m_bHasRegisteredAccountEventHandler)
				return;
			
			m_bHasRegisteredAccountEventHandler = true;
			
			CAccount.AddEventHandler( 
			                         delegate(CAccount.eEvent e, object o)
			                         {
										if (e == CAccount.eEvent.LoginSuccess)
										{
											// Only LoginSuccess clears the flag. Other account
											// events leave it as it is.
											m_bHasAskedHiredCount = false;
										}
										return;
			                         });
			
			return;
		}
		
		private static void _OnRecvSynchronize(CWebServiceResult result)
		{
			// A full reload: the manager parses the whole result set, then listeners are told with
			// the manager as payload.
			m_contactListManager.OnAsyncLoadDataFromDB(result.dbResultSet);
			_OnEvent(eEvent.Synced, m_contactListManager);
		}
		
		private static void _OnRecvGetHelperListResult(CWebServiceResult result)
		{
			// Friend Helper
			ContactUtility.FillContactListWithDBResult(ref m_friendHelperList, result.dbResultSet);
			// Stranger Helper
			if (result.dbResultSet.HasMoreResult()) {
				// Stranger helpers come from a second result set. If there is none,
				// m_strangerHelperList is left exactly as it was before.
				ContactUtility.FillContactListWithDBResult(ref m_strangerHelperList, result.dbResultSet);
			}
			// Index 0 of the payload holds the friend helpers and index 1 the stranger helpers.
			_OnEvent(eEvent.HelperListResult, new Dictionary<string, CContactListEntry>[]{m_friendHelperList, m_strangerHelperList});
		}
		
		private static void _OnRecvSearchFriendResult(CWebServiceResult result)
		{
			ContactUtility.FillContactListWithDBResult(ref m_searchFriendResult, result.dbResultSet);
			_OnEvent(eEvent.SearchResult, m_searchFriendResult);
		}
		
		/// <summary>
		/// The cap comes from the player level table, keyed by "PC_Lv" with a default of 1. A level
		/// missing from the table gives a cap of 0, so adding is refused. Friends plus pending
		/// invitees must stay strictly below the cap: with a cap of 20, 15 friends and 5 invitees
		/// make 20, so the check returns false.
		/// </summary>
		private static bool _IsAbleToAddFriend(out int iMaxFriendNum)
		{
			int iPCLv = MPlayerPrefab.GetInt("PC_Lv", 1);
			int iFriendCount = m_contactListManager.GetContactList(eContactListType.BEGIN).Count;
			int iFriendInviteeCount = m_contactListManager.GetContactList(eContactListType.FriendInvitee).Count;
			
			if(CommonData.m_pPlayerLevelTable.m_mapEntry.ContainsKey(iPCLv)) {
				iMaxFriendNum = CommonData.m_pPlayerLevelTable.m_mapEntry[iPCLv].m_iMaxFriendNum;
			} else {
				iMaxFriendNum = 0;
			}
			
			if (iFriendCount + iFriendInviteeCount < iMaxFriendNum) {
				return true;
			}
			return false;
		}

		///////////////////////////////////////////////////////////////////////////
		/// Debug Command
		static public int ProcessConsoleCmd(string[] cmd)
		{
			// cmd[0] is the console command itself and cmd[1] the subcommand, so argument counts
			// include both. The method returns 0 in every case.
			string strUsage = "Usage: contact [SUBCOMMAND]\n" +
				" SUBCOMMAND: invite, reply, remove, search, search_id, search_sys, dump, refresh, helper, hire, reward, hired_count";
              
            if ( cmd.Length < 2 )
			  UnityEngine.Debug.Log(strUsage);
            else if ( cmd[1] == "invite" )
			{
				if ( cmd.Length == 3 )
				{
					if (InviteFriend(cmd[2]))
						UnityEngine.Debug.Log(String.Format("You have invited character {0} to be a friend.", cmd[2]));
				} else {
					UnityEngine.Debug.Log("Usage: contact invite [inviteeCID]");
				}
			}
            else if ( cmd[1] == "reply" )
			{
				bool bParseSucceed = false;
				if ( cmd.Length == 4 )
				{
					bool bCommand = false;
					int iCommand = 0;
					// The reply flag may be "true"/"false" or an integer, where any nonzero value
					// means accept. For example, "1" accepts and "0" rejects.
					if (bool.TryParse(cmd[3], out bCommand)) {
						bParseSucceed = true;
					}
					else if (bParseSucceed = int.TryParse(cmd[3], out iCommand)) {
						bCommand = Convert.ToBoolean(iCommand);
					}
					
					if (bParseSucceed) {
						ReplyFriendInvitation(cmd[2], bCommand);
						UnityEngine.Debug.Log(String.Format("You have {0} [{1}]'s friend invitation.", bCommand ? "accepted" : "rejected", cmd[2]));
					}
				}
				if (!bParseSucceed) {
					UnityEngine.Debug.Log("Usage: contact reply [inviterCID, 0/1]");
				}
			}
			else if ( cmd[1] == "search" )
			{
				if ( cmd.Length == 3 )
				{
					SearchFriendByName( cmd[2] );
				}
				else
				{
					UnityEngine.Debug.Log("Usage: contact search [name]\n");
				}
			}
			else if ( cmd[1] == "search_id" )
			{
				if ( cmd.Length == 3 )
				{
					SearchFriendByID( cmd[2] );
				}
				else
				{
					UnityEngine.Debug.Log("Usage: contact search [name]\n");
				}
			}
			else if ( cmd[1] == "search_sys" )
			{
				if ( cmd.Length == 2 )
				{
					SearchFriendBySystem();
				}
				else
				{
					UnityEngine.Debug.Log("Usage: contact search [name]\n");
				}
			}
			else if ( cmd[1] == "dump" || cmd[1] == "list")
			{
				if ( cmd.Length == 2 )
				{
					UnityEngine.Debug.Log(String.Format("{0}\n", m_contactListManager));
				}
				else
				{
					UnityEngine.Debug.Log("Usage: contact dump\n");
				}
			}
			else if ( cmd[1] == "refresh" || cmd[1] == "r" )
			{
				if ( cmd.Length == 2 )
				{
					GetContactList();
				}
				else
				{
					UnityEngine.Debug.Log("Usage: contact refresh\n");
				}
			}
			else if ( cmd[1] == "helper" || cmd[1] == "h" )
			{
				if ( cmd.Length == 2 )
				{
					GetHelperList();
				}
				else
				{
					UnityEngine.Debug.Log("Usage: contact helper\n");
				}
			}
			else if ( cmd[1] == "hire" )
			{
				if ( cmd.Length == 3 )
				{
					HireFriend(cmd[2]);
				}
				else
				{
					UnityEngine.Debug.Log("Usage: contact hire [friendCID]\n");
				}
			}
			else if ( cmd[1] == "remove" || cmd[1] == "rm" )
			{
				if ( cmd.Length == 4 )
				{
					// The list type is given as an integer and cast to eContactListType. A
					// non-numeric argument makes Convert.ToInt32 throw a FormatException.
					RemoveContact((eContactListType)(Convert.ToInt32(cmd[2])), cmd[3]);
				}
				else
				{
					UnityEngine.Debug.Log("Usage: contact remove [type] [contactCID]\n");
				}
			}
			else if ( cmd[1] == "reward" || cmd[1] == "rw" )
			{
				if ( cmd.Length == 2 )
				{
					// Uses the unchecked overload, so the request is sent even if one was already
					// made this session.
					GetAndResetHiredCount();
				}
				else
				{
					UnityEngine.Debug.Log("Usage: contact reward\n");
				}
			}
			else if ( cmd[1] == "hired_count" || cmd[1] == "hc" )
			{
				if ( cmd.Length == 3 )
				{
					UpdateHiredCount(cmd[2]);
				}
				else
				{
					UnityEngine.Debug.Log("Usage: contact hired_count [helperCID]\n");
				}
			}
			else
            	UnityEngine.Debug.Log(strUsage);
			
			return 0;
		}
	}; // class CContactSystem
}; // namespace App
