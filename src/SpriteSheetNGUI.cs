/*
 * Cycles a UISprite through the sprite names 1 to 4, either looping or playing once and then
 * holding the last frame.
 */
using UnityEngine;

public class SpriteSheetNGUI : MonoBehaviour {

	public float _fps = 10;	
	private int _lastFrame = -1;
	private bool FirstTime = true;


	public int TimePlaying;
	public bool IsLoop;
	public bool ShowDebug;

	private int NumberFrames = 4;
	private string[] spriteNames = new string[] { "1", "2", "3", "4" };
	private int CurrentFrame;
	private float MyTime;

	private UISprite mySprite;
	private Vector2 _size;

	
	void Start ()
	{
		mySprite = GetComponent<UISprite>();
		mySprite.spriteName = spriteNames[CurrentFrame];
		mySprite.MarkAsChanged();
		NumberFrames = spriteNames.Length;

		if (TimePlaying > 0) {
			// 4 frames over 2 s gives 2 fps, over 5 s 0.8 fps.
			_fps = (float)NumberFrames / TimePlaying;
				}
		else {
			// With the default _fps of 10, TimePlaying becomes (int)(4 / 10) = 0.
			TimePlaying = (int)(NumberFrames / _fps);
		}

	}


	void Update ()
	{
		if (!FirstTime && !IsLoop)
			return;

		mySprite.spriteName = spriteNames[CurrentFrame];
		mySprite.MarkAsChanged();
		
		MyTime += Time.deltaTime;
		// The frame comes from accumulated time: at _fps 2 and 1.3 s, (int)2.6 = 2, and 2 % 4 =
		// frame 2.
		CurrentFrame = ((int)(MyTime * _fps)) % NumberFrames;

		// When not looping, showing the last name clears FirstTime, and Update then stops at that
		// frame.
		if (!IsLoop && mySprite.spriteName == spriteNames[NumberFrames - 1])
						FirstTime = false;


		if (ShowDebug)
						Debug.Log ("Frame:"+CurrentFrame);
	}


	/// <summary>
	/// Passing true clears IsLoop, so playback stops at the last frame, or at once if that frame
	/// was already shown; passing false resumes looping.
	/// </summary>
	public void StopAnimation(bool _value){
		IsLoop = !_value;
	}
}
