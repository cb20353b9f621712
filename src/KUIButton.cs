using UnityEngine;

public class KUIButton : KUIBase {
	//****************************************************************
	//		Class declarations
	//****************************************************************
	
	// 按鍵事件
	public delegate void ClickEvent(KUIButton ui);

	//****************************************************************
	//		Variable declarations
	//****************************************************************

	public string m_strCaption;
	
	
	// 事件
	public ClickEvent OnClick;


	/// <summary>
	/// OnClick runs inside the IMGUI pass in the frame the button reports a release, and only while
	/// visible.
	/// </summary>
	protected override void UIUpdate(){
		if(m_bVisible == false){
			return;
		}
		// button Status
		if(GUI.Button(CalTargetRect(),m_strCaption)){
			// Call Event
			if(OnClick != null)
			{
				OnClick(this);
			}
		}
	}

	public override GUI.WindowFunction GetWindowUpdateFun(){
		return new GUI.WindowFunction(UIWindowUpdate);
	}

	void OnDestroy(){
		// 清理分配的 内存资源
		MRelease.ClearAllObjectPoint(this);
	}
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
