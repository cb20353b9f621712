/*
 * Holds a name and three integer values set in the inspector; Start and Update are empty.
 */
using UnityEngine;

public class FakeDataFriendBar : MonoBehaviour {

    public string m_strName;
    public int m_ExpValue;
    public int m_FriendshipValue;
    public int m_LevelValue;

    void Start () {
        
    }
    
	void Update () {
        
    }
}
