// Stand-in for NGUI 2.x's NGUITools helpers, written from the game's callers: AddChild, SetActive,
// FindInParents and StripSymbols.
using System.Text;
using UnityEngine;

public static class NGUITools
{
	// A copy of the prefab (or a new empty object when prefab is null) under parent, with a fresh local
	// transform and the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (prefab != null) ? (GameObject)Object.Instantiate(prefab) : new GameObject();
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// Turns the object and all of its children on or off.
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActiveRecursively(state);
	}

	// The first T on the object or on one of its parents, or null.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	// The text without NGUI's colour codes: "[ff0000]red[-]" gives "red".
	public static string StripSymbols(string text)
	{
		if (text == null) return null;
		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; )
		{
			if (text[i] == '[')
			{
				if (i + 2 < text.Length && text[i + 1] == '-' && text[i + 2] == ']')
				{
					i += 3;
					continue;
				}
				if (i + 7 < text.Length && text[i + 7] == ']' && IsHex(text, i + 1, 6))
				{
					i += 8;
					continue;
				}
			}
			sb.Append(text[i]);
			++i;
		}
		return sb.ToString();
	}

	static bool IsHex(string s, int start, int count)
	{
		for (int i = start; i < start + count; ++i)
		{
			if (!System.Uri.IsHexDigit(s[i])) return false;
		}
		return true;
	}
}
