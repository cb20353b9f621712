using UnityEngine;

public class KUIBox : KUIBase {

	public string m_strCaption;
	
	/// <summary>
	/// Drawn with GUI.Box, so it takes no clicks.
	/// </summary>
	protected override void UIUpdate(){
		if(m_bVisible == false){
			return;
		}
		// 目前改单纯显示,不可点击
		GUI.Box(CalTargetRect(),m_strCaption);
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
