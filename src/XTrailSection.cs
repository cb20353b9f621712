using UnityEngine;


// collection of time point to time and
// reserve the path between 4 point
// try to make a relative smooth view from the orgninal movement

class XTrailSection
{
	public Vector3 pointS;
	public Vector3 pointE;
	
	public float time;
	
	
	
	// sort the 4point as catmullrom point
	public static XTrailSection Catmull_Rom(XTrailSection p0,XTrailSection p1,XTrailSection p2,XTrailSection p3,float t)
	{
        XTrailSection p = new XTrailSection();
		
		float t2 = t * t;
		float t3 = t2 * t;
		
		float n0 = -1.0f * t3 + 2.0f * t2 - 1.0f * t;
		
		float n1 =  3.0f * t3 - 5.0f * t2 + 2.0f;
		
		float n2 = -3.0f * t3 + 4.0f * t2 + 1.0f * t;
		
		float n3 =  1.0f * t3 - 1.0f * t2;
		
		p.pointS    = (n0 * p0.pointS + n1 * p1.pointS + n2 * p2.pointS + n3 * p3.pointS) * 0.5f;
		p.pointE    = (n0 * p0.pointE + n1 * p1.pointE + n2 * p2.pointE + n3 * p3.pointE) * 0.5f;
		p.time 	= (n0 * p0.time   + n1 * p1.time   + n2 * p2.time   + n3 * p3.time  ) * 0.5f;
		return p;
	}
}
