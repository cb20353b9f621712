/*
 * Cycles through SwapSpriteNames by fading the foreground sprite in over the background. Update
 * starts a swap once Time.time passes SwapTime (10 seconds at first, then every SwapGapTime).
 * While a fade runs, it advances the fade each frame until the background takes the new sprite
 * name.
 */
using UnityEngine;

public class K2UI2ImageSwapper : MonoBehaviour
{
	public UIFilledSprite Foreground;

	public UISprite Background;

	public float SwapDuration = 2f;

	public float SwapGapTime = 5f;

	private float SwapTime = 10f;

	public string[] SwapSpriteNames;

	private int ImageID;

	private float SwapPercentage;

	private bool ToSwapping;

	private void Update()
	{
		if (this.SwapTime < Time.time)
		{
			this.Swap();
		}
		if (this.ToSwapping)
		{
			this.Swapping();
		}
	}

	private void Swap()
	{
		this.SwapTime = Time.time + this.SwapGapTime;
		// The next swap time uses the gap before a non-positive gap is reset to 5, so the reset
		// affects only later swaps.
		if (this.SwapGapTime <= 0f)
		{
			this.SwapGapTime = 5f;
		}
		if (!this.Foreground || !this.Background)
		{
			return;
		}
		// With fewer than two names there is nothing to cycle, but SwapTime has already advanced.
		if (this.SwapSpriteNames.Length <= 1)
		{
			return;
		}
		this.ImageID++;
		if (this.ImageID > this.SwapSpriteNames.Length - 1)
		{
			this.ImageID = 0;
		}
		this.Foreground.color = new Color(1f, 1f, 1f, 0f);
		this.Foreground.spriteName = this.SwapSpriteNames[this.ImageID];
		this.SwapPercentage = 0f;
		this.ToSwapping = true;
	}

	private void Swapping()
	{
		// A fade longer than the gap is cut to 40% of the gap: a gap of 3 gives a duration of 1.2
		// seconds.
		if (this.SwapDuration > this.SwapGapTime)
		{
			this.SwapDuration = this.SwapGapTime * 0.4f;
		}
		// Alpha rises by 1/SwapDuration per second; with a duration of 2 it reaches 1 after about
		// 2 seconds.
		this.SwapPercentage += 1f / this.SwapDuration * Time.deltaTime;
		this.Foreground.color = new Color(1f, 1f, 1f, this.SwapPercentage);
		if (this.SwapPercentage >= 1f)
		{
			this.Background.spriteName = this.Foreground.spriteName;
			this.ToSwapping = false;
		}
	}

	private void OnDestroy()
	{
		this.Foreground = null;
		this.Background = null;
	}
}
