/*
 * Treats an effect's child PlaneAnimation and SelfDisable components as one unit: Enable starts
 * them all, Init stops them all, and IsEnable reports whether any is still running. Each call
 * searches the hierarchy anew, so components added later are included.
 */
using UnityEngine;

public class SFXManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
    /// <summary>
    /// 插件是否被使用
    /// </summary>
    /// <returns></returns>
	public bool IsEnable()
	{
		// Returns true as soon as one plane animation is playing or one SelfDisable is still
		// enabled; it returns false when none are, including when there are no such components.
		PlaneAnimation[] planeanis = this.gameObject.GetComponentsInChildren<PlaneAnimation>();
		for(int i = 0 ; i < planeanis.Length ; i++)
		{
			if(planeanis[i].IsEnable)
				return true;
		}
		
		SelfDisable[] selfdisables = this.gameObject.GetComponentsInChildren<SelfDisable>();
		for(int i = 0 ; i < selfdisables.Length ; i++)
		{
			if(selfdisables[i].IsEnable)
				return true;
		}		
		return false;
	}
    public void Enable()
    {
        _Enable();
    }
    /// <summary>
    /// Init stops every part rather than starting it, so an effect stays off until Enable is
    /// called.
    /// </summary>
    public void Init()
    {
        _Disable();
    }
    private void _Enable()
    {
        PlaneAnimation[] planeanis = this.gameObject.GetComponentsInChildren<PlaneAnimation>();
        for (int i = 0; i < planeanis.Length; i++)
        {
            planeanis[i].Enable();
        }

        SelfDisable[] selfdisables = this.gameObject.GetComponentsInChildren<SelfDisable>();
        for (int i = 0; i < selfdisables.Length; i++)
        {
            selfdisables[i].Enable();
        }
    }
    private void _Disable()
    {
        PlaneAnimation[] planeanis = this.gameObject.GetComponentsInChildren<PlaneAnimation>();
        for (int i = 0; i < planeanis.Length; i++)
        {
            planeanis[i].Disable();
        }

        SelfDisable[] selfdisables = this.gameObject.GetComponentsInChildren<SelfDisable>();
        for (int i = 0; i < selfdisables.Length; i++)
        {
            selfdisables[i].Disable();
        }
    }
}
