using UnityEngine;

/// <summary>
/// Native Android dialog box. The dialog is shown by the Android plug-in, which answers by
/// sending CBPositiveClick to this object; OnPositiveClick then runs.
/// </summary>
public class UIAndroidDialogBox : MonoBehaviour
{
	public delegate void DialogBoxClickEvent();

	public DialogBoxClickEvent OnPositiveClick = null;

	private static UIAndroidDialogBox	m_Instance		= null;
	private static GameObject			m_ObjAttached	= null;

	public static UIAndroidDialogBox Instance
	{
		get
		{
			if(m_Instance == null)
			{
				if(m_ObjAttached == null)
				{
					m_ObjAttached = new GameObject("UIAndroidDialogBox");
					DontDestroyOnLoad(m_ObjAttached);
				}
				m_Instance = m_ObjAttached.AddComponent<UIAndroidDialogBox>();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// Two-button dialog: sOK answers with CBPositiveClick, sCancel just closes.
	/// </summary>
	public void ShowDialogBox(string sTitle, string sText, string sOK, string sCancel)
	{
		AndroidJavaClass plugin = new AndroidJavaClass("android.plugin.AndroidPlugin");
		plugin.CallStatic("showDialogBox", gameObject.name, sTitle, sText, sOK, sCancel);
	}

	/// <summary>
	/// Message box with a single close button.
	/// </summary>
	public void ShowDialogBox(string sTitle, string sText)
	{
		AndroidJavaClass plugin = new AndroidJavaClass("android.plugin.AndroidPlugin");
		plugin.CallStatic("showMessageBox", sTitle, sText);
	}

	//Call by native code
	public void CBPositiveClick(string sResult)
	{
		if(OnPositiveClick != null)
		{
			OnPositiveClick();
		}
	}
}
