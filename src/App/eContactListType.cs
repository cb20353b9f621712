/*
 * Contact list kinds, numbered 1 to 3. BEGIN aliases Friend, and END is 4, one past the last kind.
 */
namespace App
{
	public enum eContactListType
	{
		BEGIN = 1,
		Friend = BEGIN,
		FriendInvitee,
		FriendInviter,
		END,
	}
}
