using UnityEngine;


// Gear UI 渲染物件
#pragma warning disable 0219
public class KUIGear : MonoBehaviour {

	public Texture[] m_tGear;
	public Rect[] m_rGear;
	
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}
	
	void OnGUI(){
		// Textures without a matching rect are skipped; extra rects are ignored.
		for(int i = 0 ; i < m_tGear.Length ; i++){
			if(m_rGear.Length > i){
				GUI.DrawTexture(m_rGear[i],m_tGear[i]);
			}
		}
	}
}
