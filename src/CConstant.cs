/// <summary>
/// Names detected asset categories, closed by a count member, and the friend-add modes numbered
/// from one.
/// </summary>
enum EDetected
{
	eAllGameObjects = 0,
	eAllMaterials,
	eAllTextures,
	eAllScripts,
	eAllAudioClips,
	eAllGUISkins,
	eCount
}

enum ADDFRIENDMODE
{
    eByNickNmae = 1, 
    eByID,
}
