// Stand-in for the EasyTouch touch package: the host raises a touch or a drag on an object; no screen.
using System.Collections.Generic;
using UnityEngine;

/// <summary>One touch or drag as the subscribers see it.</summary>
public class Gesture
{
	public int fingerIndex;
	public GameObject pickObject;
	public Vector2 deltaPosition;
}

public class EasyTouch : MonoBehaviour
{
	public delegate void GestureHandler(Gesture gesture);

	public static event GestureHandler On_TouchStart;
	public static event GestureHandler On_TouchDown;
	public static event GestureHandler On_TouchUp;
	public static event GestureHandler On_DragStart;
	public static event GestureHandler On_Drag;
	public static event GestureHandler On_DragEnd;

	// The object under each finger in the current touch.
	private static readonly Dictionary<int, GameObject> pickedByFinger = new Dictionary<int, GameObject>();

	static EasyTouch()
	{
		StandIn.Host.AtReset += () =>
		{
			pickedByFinger.Clear();
			On_TouchStart = null;
			On_TouchDown = null;
			On_TouchUp = null;
			On_DragStart = null;
			On_Drag = null;
			On_DragEnd = null;
		};
	}

	public static GameObject GetCurrentPickedObject(int fingerIndex)
	{
		GameObject go;
		return pickedByFinger.TryGetValue(fingerIndex, out go) ? go : null;
	}

	// Host side: each call puts the finger on the object and raises the event. A delegate is
	// immutable, so a subscriber that unsubscribes meanwhile does not change this raise.

	public static void RaiseTouchStart(GameObject picked, int finger = 0)
	{
		Raise(On_TouchStart, picked, new Vector2(0f, 0f), finger);
	}

	public static void RaiseTouchDown(GameObject picked, int finger = 0)
	{
		Raise(On_TouchDown, picked, new Vector2(0f, 0f), finger);
	}

	/// <summary>The finger leaves the screen after the event.</summary>
	public static void RaiseTouchUp(GameObject picked, int finger = 0)
	{
		Raise(On_TouchUp, picked, new Vector2(0f, 0f), finger);
		pickedByFinger.Remove(finger);
	}

	public static void RaiseDrag(GameObject picked, Vector2 delta, int finger = 0)
	{
		Raise(On_Drag, picked, delta, finger);
	}

	public static void RaiseDragEnd(GameObject picked, Vector2 delta, int finger = 0)
	{
		Raise(On_DragEnd, picked, delta, finger);
	}

	private static void Raise(GestureHandler handler, GameObject pickObject, Vector2 delta, int finger)
	{
		pickedByFinger[finger] = pickObject;
		if (handler == null) return;
		Gesture gesture = new Gesture();
		gesture.fingerIndex = finger;
		gesture.pickObject = pickObject;
		gesture.deltaPosition = delta;
		handler(gesture);
	}
}
