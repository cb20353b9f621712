using UnityEngine;
using System;

[Serializable]
public class LineDrawingManager
{
	private Texture2D lineTex;

	public LineDrawingManager ()
	{
	}

	private void DrawPoints (Array points, Color color, float width)
	{
		// Save the current GUI matrix
		Matrix4x4 matrix = GUI.matrix;

		// Generate a single pixel texture if it doesn't exist
		if (!lineTex) {
			lineTex = new Texture2D (1, 1);
			lineTex.SetPixel (0, 0, Color.white);
			lineTex.Apply ();
		}
		
		// Store current GUI color, so we can switch it back later,
		// and set the GUI color to the color parameter
		Color savedColor = GUI.color;
		GUI.color = color;
		
		Vector2 lastPoint = new Vector2 (0, 0);
		bool first = true;

		// Elements must be Vector2, or the cast throws.
		foreach (Vector2 var in points) {


			if (first) {
				lastPoint = var;
				GUI.DrawTexture (new Rect (var.x, var.y, width, width), lineTex);
				first = false;
			} else {
				int counter = 0;
				Vector2 o_vec = var - lastPoint;
				// Dots sit a tenth of the width apart, at most 1000 per segment. Width 4 gives 0.4
				// px steps, so a 100 px segment takes 250 dots. The cap also ends the loop when
				// width is 0.
				for (float q = width * 0.1f; o_vec.magnitude > q && counter < 1000; counter++) {
					lastPoint += (o_vec * (q / o_vec.magnitude));
					o_vec = var - lastPoint;

					GUI.DrawTexture (new Rect (lastPoint.x, lastPoint.y, width, width), lineTex);
				}
				lastPoint = var;

				GUI.DrawTexture (new Rect (var.x, var.y, width, width), lineTex);
			}
		}

		// Restore the GUI matrix
		GUI.matrix = matrix;
		
		// Restore the GUI color
		GUI.color = savedColor;
	}
}
