/*
 * Base for immediate-mode GUI elements. Each element has a rectangle plus two offsets and draws
 * itself in UIUpdate, which subclasses override. ExplorUpdateUI walks a Transform hierarchy depth
 * first. It sets each element's ModifyPos from the KUIBase on its parent Transform, plus that
 * parent's KUIDragPoint offset, and then updates the element. The walk skips subtrees under
 * invisible parents and does not go below elements flagged as windows. The name-lookup helpers
 * search every descendant.
 */
using UnityEngine;

public class KUIBase : MonoBehaviour
{
	//****************************************************************
	//		Variable declarations
	//****************************************************************

	public Rect		m_Rect;			// 初始画框大小

	public bool		m_bVisible;		// 显示状态

	protected bool  m_bIsWindow;	// 窗口标记(不允许用SetActiveRecursively,用m_bVisble 来管理显示;有窗口标记的)



	/// <summary>
	/// Set by ExplorUpdateUI from the parent's target rect; used by both CalTargetRect and
	/// CalScreenRect.
	/// </summary>
	private Vector2 m_ModifyPos = new Vector2(0,0);		// 修正坐标(非本物件本身造成的位置修正值)
	/// <summary>
	/// Added only in CalScreenRect. For example, with m_Rect.x 10, ModifyPos.x 20 and WindowPos.x
	/// 100, the target x is 30 and the screen x is 130.
	/// </summary>
	private Vector2 m_WindowPos = new Vector2(0,0);		// 窗口坐标


	
	//****************************************************************
	//		Property declarations
	//****************************************************************

	// 设置类：
	// 修正坐标
	public Vector2 ModifyPos{
		set{
			m_ModifyPos = value;
		}
		get{
			return m_ModifyPos;
		}
	}
	// 窗口坐标
	public Vector2 WindowPos{
		set{
			m_WindowPos = value;
		}
		get{
			return m_WindowPos;
		}
	}

	// 查询类：
	// 是窗口标记
	public bool IsWindow{
		get{
			return m_bIsWindow;
		}
	}

	//****************************************************************
	//		Global function defines
	//****************************************************************

	// 计算当前屏幕座标
	public Rect CalScreenRect(){
		float x = m_Rect.x + this.ModifyPos.x+m_WindowPos.x;
		float y = m_Rect.y + this.ModifyPos.y+m_WindowPos.y;	

		float width	= m_Rect.width;
		float height= m_Rect.height;

		return new Rect(x,y,width,height);
	}

	// 计算当前物件座标		以任视图为基准座标
	public Rect CalTargetRect(){
		float x = m_Rect.x + this.ModifyPos.x;
		float y = m_Rect.y + this.ModifyPos.y;	

		float width	= m_Rect.width;
		float height= m_Rect.height;

		return new Rect(x,y,width,height);
	}

	//---------------------------------------
	// UI 框架变量更新
	//---------------------------------------
	// 1.CalTargetRect		需要此物件的座标资讯经常直接调用
	// 子物件变量最终做修正(漂亮的做法)
	protected virtual void UIUpdate(){
	}

	// UI 框架内部使用
	public void UIFrameUpdate(){
		UIUpdate();
	}
	/// <summary>
	/// windowID is ignored; every window callback runs the same update.
	/// </summary>
	public void UIWindowUpdate(int windowID){
		UIFrameUpdate();
	}

	public virtual GUI.WindowFunction GetWindowUpdateFun(){
		return new GUI.WindowFunction(UIWindowUpdate);
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	//---------------------------------------
	// UI 框架 Transform 资源递弧更新
	//---------------------------------------

	public delegate bool ExplorTransform(KUIBase currentUI,KUIBase parentUI,KUIBase startUI);

	/// <summary>
	/// Returns false only when the parent is invisible, which makes ExplorUI skip this element and
	/// its whole subtree. With no parent KUIBase, ModifyPos keeps its previous value. For example,
	/// a parent target rect at (40,60) with a drag offset of (-100,0) gives the child a ModifyPos
	/// of (-60,60).
	/// </summary>
	public static bool ExplorUpdateUI(KUIBase currentUI,KUIBase parentUI,KUIBase startUI){
		if(parentUI!=null){
			if(parentUI.m_bVisible == false){
				return false;
			}

			Vector2 DragValue = new Vector2(0,0);
			// 抓父物件是否有(拖移物件)来做修正座标
			KUIDragPoint dragPoint = parentUI.gameObject.GetComponent<KUIDragPoint>();
			if(dragPoint != null){
				DragValue = dragPoint.DragValue;
			}


			Rect rect = parentUI.CalTargetRect();
			currentUI.ModifyPos = new Vector2(rect.x+DragValue.x,rect.y+DragValue.y);
		}
		currentUI.UIFrameUpdate();
		return true;
	}
	
	/// <summary>
	/// startUI is passed down unchanged. Children get this node's KUIBase as their parent, or null
	/// if the node has none, so grandparent offsets do not carry across a node that lacks a
	/// KUIBase.
	/// </summary>
	public static void ExplorUI(Transform trans,ExplorTransform fn, KUIBase parentUI, KUIBase startUI){
		GameObject goTrans = trans.gameObject;
		if(goTrans == null){
			return;
		}
		KUIBase ui = goTrans.GetComponent<KUIBase>();
		// 有 UI Base 组件
		if(ui != null){
			// 變數更新到 UI Base 本身
			if(!fn(ui,parentUI,startUI)){
				return;
			}
			// UI Base 是窗口类 终止在往下递弧
			if(ui.IsWindow){
				return;
			}
		}
		for(int i = 0 ; i < trans.childCount ; ++i){
			ExplorUI(trans.GetChild(i),fn,ui,startUI);
		}
	}

	
	public static void ExplorUpdateUI(Transform trans){
		ExplorUI(trans,ExplorUpdateUI,null,null);
	}

	// 遍历查询子物件是否有该名称
	public static Transform FindAllChilds(Transform trans,string name){
		Transform tResult = null;
		for(int i = 0 ; i < trans.childCount ; ++i){
			Transform child = trans.GetChild(i);
			if(child.name == name){
				tResult = child;
				break;
			}
			tResult = FindAllChilds(child,name);
			if(tResult){
				break;
			}
		}
		return tResult;
	}

	/// <summary>
	/// Returns null when no descendant matches or when the match lacks the component; the same
	/// holds for the two lookups below.
	/// </summary>
	public static KUIBase FindUIBaseInAllChilds(Transform trans,string name){
		Transform tResult = FindAllChilds(trans,name);
		if(tResult == null){
			return null;
		}
		return tResult.GetComponent<KUIBase>();
	}

	public static KUILabel FindUILabelInAllChilds(Transform trans,string name){
		Transform tResult = FindAllChilds(trans,name);
		if(tResult == null){
			return null;
		}
		return tResult.GetComponent<KUILabel>();
	}

	public static KUITexture FindUITextureInAllChilds(Transform trans,string name){
		Transform tResult = FindAllChilds(trans,name);
		if(tResult == null){
			return null;
		}
		return tResult.GetComponent<KUITexture>();
	}
}
