/*
 * Sets up a temporary scene that builds a main player, loads its data and pops the login reward
 * dialog, then moves to NGUIMain when that dialog closes.
 */
using UnityEngine;

public class LoginRewardPage : MonoBehaviour
{
    private CMainPlayer m_PC;

    //////////////////////////////////////////////////////////////
    // Destroy
    //////////////////////////////////////////////////////////////
    void OnDestroy()
    {
        m_PC = null;

        MRelease.ClearAllObjectPoint(this);
    }

    ////////////////////////////////////////////////////////
    // start
    ////////////////////////////////////////////////////////
    void Start ()
    {
        // A new GameObject named "MainPlayer" carries the CMainPlayer that the reward dialog uses.
        GameObject _player = new GameObject("MainPlayer");
        if (_player != null)
            m_PC = _player.AddComponent<CMainPlayer>();

        if (m_PC != null)
            m_PC.LoadData();

        // OnClose is passed as the close callback.
        CUILoginReward.PopUp(m_PC,OnClose);
    }

    //---------------------------------------------------------------
    // 关闭按钮按下
    private void OnClose()
    {
        // Closing the reward dialog goes straight to the NGUIMain scene.
        CommonData.LoadScene("NGUIMain");
    }

    ////////////////////////////////////////////////////////
    // update
    ////////////////////////////////////////////////////////
    void Update ()
    {
    }
}
