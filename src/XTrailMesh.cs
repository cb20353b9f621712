/*
 * Plain holder for a mesh's vertex, colour, UV and triangle arrays.
 */
using UnityEngine;

class XTrailMesh
{
	public Vector3[] vertices;
	public Color[] colors;
	public Vector2[] uv;
	public int[] triangles;
}
