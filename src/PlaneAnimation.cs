using UnityEngine;

public class PlaneAnimation : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    /// <summary>
    /// Without an Animation component this reports false, and Enable and Disable do nothing.
    /// </summary>
    public	bool IsEnable{
        get{
            if(animation)
                return animation.isPlaying;
            return false;
        }
    }
	
	public	void Enable()
	{
        if(animation)
			animation.Play();
	}
	public	void Disable()
	{
        if(animation)
			animation.Stop();
	}
}
