// Part of the stand-in for the Unity engine: phone features. There is no movie player or vibrator here.
namespace UnityEngine
{
	public class Handheld
	{
		// Nothing to play: returns at once, as if the movie had been skipped.
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
		}
	}
}
