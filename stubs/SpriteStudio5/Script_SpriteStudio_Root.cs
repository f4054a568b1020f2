// Stand-in for the SpriteStudio 5 player's Script_SpriteStudio_Root: the root of an animation prefab; plays its animations for the length the prefab data gives and draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Script_SpriteStudio_Root : MonoBehaviour
{
	/// <summary>
	/// One animation of the prefab: its name and its length as frames at a frame rate.
	/// </summary>
	[Serializable]
	public class AnimationInformation
	{
		public string Name;
		public int CountFrame;
		public int FramePerSecond = 60;

		public float Length
		{
			get { return (FramePerSecond > 0) ? (float)CountFrame / FramePerSecond : 0.0f; }
		}
	}

	public GameObject InstanceGameObjectControl;
	public Script_SpriteStudio_ManagerDraw InstanceManagerDraw;

	/// <summary>
	/// The prefab's animations, in the order of their indexes.
	/// </summary>
	public List<AnimationInformation> ListAnimation = new List<AnimationInformation>();

	private int indexPlaying = -1;
	private int timesPlay;
	private double timeElapsed;

	/// <summary>
	/// True from AnimationPlay until the animation has run its times or AnimationStop is called.
	/// </summary>
	public bool IsPlaying
	{
		get { return indexPlaying >= 0; }
	}

	/// <summary>
	/// Index of the animation that plays, or -1.
	/// </summary>
	public int IndexAnimationPlaying
	{
		get { return indexPlaying; }
	}

	/// <summary>
	/// Index of the animation of that name, or -1.
	/// </summary>
	public int IndexGetAnimation(string name)
	{
		return ListAnimation.FindIndex(a => a.Name == name);
	}

	/// <summary>
	/// Plays the animation at that index from its start. timesPlay 0 loops until stopped; n > 0
	/// plays it n times and stops. False (and nothing plays) for an index out of range.
	/// </summary>
	public bool AnimationPlay(int indexAnimation, int timesPlay)
	{
		if (indexAnimation < 0 || indexAnimation >= ListAnimation.Count)
		{
			return false;
		}
		indexPlaying = indexAnimation;
		this.timesPlay = Math.Max(timesPlay, 0);
		timeElapsed = 0.0;
		return true;
	}

	/// <summary>
	/// Plays the animation of that name, as AnimationPlay(int, int).
	/// </summary>
	public bool AnimationPlay(string nameAnimation, int timesPlay)
	{
		return AnimationPlay(IndexGetAnimation(nameAnimation), timesPlay);
	}

	public void AnimationStop()
	{
		indexPlaying = -1;
		timeElapsed = 0.0;
	}

	void Update()
	{
		if (indexPlaying < 0)
		{
			return;
		}
		timeElapsed += Time.deltaTime;
		if (timesPlay > 0 && timeElapsed >= ListAnimation[indexPlaying].Length * timesPlay)
		{
			AnimationStop();
		}
	}
}
