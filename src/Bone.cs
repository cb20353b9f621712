using UnityEngine;

public class Bone : MonoBehaviour {
    public	string	BoneName=string.Empty;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// -1 keeps the bone; any other value destroys it after that many seconds.
	/// </summary>
	public float DestroyTime{
		set{
			if(value != -1)
				Destroy(gameObject,value);
		}
	}
	
}
