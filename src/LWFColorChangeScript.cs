/*
 * Tints an LWF sprite's root movie by the global money colour state and tracks changes through a
 * singleton delegate. Also holds plain data types for animation frame ranges, frame events and
 * playable clips. The non-generic classes fix the generic type to LWFSprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class LWFColorChangeScript : LWFColorChangeScript<LWFSprite> {
}

public class LWFColorChangeScript<T> : MonoBehaviour where T : LWFObject  {

	T sprite;
	public Color lwfColor = Color.white;

	void Start() {
		// Subscribes before reading the current colour so later changes are applied.
		Singleton<MoneyStateController>.instance.allMoneyColorChangedDelegate += OnMoneyColorChangedHandler;
		sprite = GetComponent<T>();
		// Applies the current state at once rather than waiting for the next change.
		OnMoneyColorChangedHandler(Singleton<MoneyStateController>.instance.CurrentColor);
	}

	void OnDestroy() {
		// Unsubscribes so the singleton does not call a destroyed component.
		Singleton<MoneyStateController>.instance.allMoneyColorChangedDelegate -= OnMoneyColorChangedHandler;
	}

	public void SetColor(Color newColor) {
		lwfColor = newColor;
		// Tinted through the current money colour, so Normal and Special keep their override.
		OnMoneyColorChangedHandler(Singleton<MoneyStateController>.instance.CurrentColor);
	}
	
	/// <summary>
	/// None uses lwfColor. Normal and Special use fixed constants and ignore it. Any other value
	/// leaves the transform as it was.
	/// </summary>
	void OnMoneyColorChangedHandler(MoneyColor newColor) {
		switch (newColor) {
			case MoneyColor.None:
				sprite.lwf.rootMovie.SetColorTransform(new LWF.ColorTransform(lwfColor.r, lwfColor.g, lwfColor.b, lwfColor.a, 0, 0, 0, 0));
				break;
			case MoneyColor.Normal:
				sprite.lwf.rootMovie.SetColorTransform(new LWF.ColorTransform(GHConst.MONEY_COLOR.r, GHConst.MONEY_COLOR.g, GHConst.MONEY_COLOR.b, GHConst.MONEY_COLOR.a, 0, 0, 0, 0));
				break;
			case MoneyColor.Special:
				sprite.lwf.rootMovie.SetColorTransform(new LWF.ColorTransform(GHConst.GOLD_MONEY_COLOR.r, GHConst.GOLD_MONEY_COLOR.g, GHConst.GOLD_MONEY_COLOR.b, GHConst.GOLD_MONEY_COLOR.a, 0, 0, 0, 0));
				break;
		}
	}
}

/// <summary>
/// A frame range, startFrame plus frameCount, with an optional animation name.
/// </summary>
public class LWFAnimationInfo {

	public int startFrame;
	public int frameCount;
	public string animation;
	public List<LWFEventInfo> eventList = new List<LWFEventInfo>();

	public LWFAnimationInfo() { }

	public LWFAnimationInfo(int startFrame, int frameCount, string animation = null) {
		this.startFrame = startFrame;
		this.frameCount = frameCount;
		this.animation = animation;
	}
}

public class LWFEventInfo {

	public string eventID;
	public int eventStart;

	public LWFEventInfo(string eventID, int eventStart) {
		this.eventID = eventID;
		this.eventStart = eventStart;
	}
}

public class LWFAnimationClip {

	public LWFAnimationInfo animInfo;
	public LWFAnimationClipType clipType;
	public int playValue;
	public List<LWFEventInfo> eventList = new List<LWFEventInfo>();
	public Queue<LWFEventInfo> eventQueue = new Queue<LWFEventInfo>();

	/// <summary>
	/// When events are given, the list and queue are built as separate copies, so the caller's list
	/// is not changed by dequeuing.
	/// </summary>
	public LWFAnimationClip(LWFAnimationInfo animInfo, LWFAnimationClipType clipType, int playValue = 0, List<LWFEventInfo> events = null) {
		this.animInfo = animInfo;
		this.clipType = clipType;
		this.playValue = playValue;
		if (events != null) {
			eventList = new List<LWFEventInfo>(events);
			eventQueue = new Queue<LWFEventInfo>(events);
		}
	}

	/// <summary>
	/// Builds an unnamed frame range with no events.
	/// </summary>
	public LWFAnimationClip(int startFrame, int frameCount, LWFAnimationClipType clipType, int playValue = 0) : this(new LWFAnimationInfo(startFrame, frameCount, null), clipType, playValue) { }
}

public class LWFSprite : LWFSprite<System.Enum> { }
