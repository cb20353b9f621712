/*
 * Android version of IGameCenter in which the constructor and every override are empty, so these
 * calls do nothing on Android.
 */
using UnityEngine;

class IGameCenterAndroid : IGameCenter {

    public IGameCenterAndroid()
    {
    }

    public override void Init()
    {
    }
    
    public override void ExecuteCheckVersion()
    {
    }

	public override void InviteFriends()
	{
	}
	
	public override void AuthenticateLocalPlayerWithFriends() 
	{	
	}
}
