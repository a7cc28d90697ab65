// Stand-in for the NGUI interface package: widgets hold their values; no rendering.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A callback kept in a widget's onChange list.</summary>
public class EventDelegate
{
	public delegate void Callback();

	public Callback callback;

	public EventDelegate(Callback callback)
	{
		this.callback = callback;
	}

	public void Execute()
	{
		if (callback != null) callback();
	}

	/// <summary>Adds the callback to the list, once.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		foreach (EventDelegate d in list)
			if (d.callback == callback) return d;
		EventDelegate added = new EventDelegate(callback);
		list.Add(added);
		return added;
	}

	/// <summary>Runs every callback of the list (on a copy, so a callback may change the list).</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
			d.Execute();
	}
}

/// <summary>Unscaled time: the loop's own clock.</summary>
public static class RealTime
{
	public static float time { get { return Time.realtimeSinceStartup; } }
}

public class UIWidget : MonoBehaviour
{
	public Color color = new Color(1f, 1f, 1f, 1f);
	public int width = 100;
	public int height = 100;

	/// <summary>Nothing to redraw here.</summary>
	public void MarkAsChanged()
	{
	}
}

public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
	}

	public string text = string.Empty;
	public Overflow overflowMethod = Overflow.ShrinkContent;
}

public class UISprite : UIWidget
{
	public string spriteName = string.Empty;
}

public class UIPanel : MonoBehaviour
{
	public Vector2 clipOffset;
}

public class UIRoot : MonoBehaviour
{
}

public class UIImageButton : MonoBehaviour
{
	public bool isEnabled = true;
}

public class UISlider : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField]
	private float mValue = 1f;

	// A copy made by Instantiate gets its own list, as Unity's serialized lists do.
	void Awake()
	{
		onChange = new List<EventDelegate>(onChange);
	}

	/// <summary>Between 0 and 1; a change runs onChange.</summary>
	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField]
	private bool mValue;

	// A copy made by Instantiate gets its own list, as Unity's serialized lists do.
	void Awake()
	{
		onChange = new List<EventDelegate>(onChange);
	}

	/// <summary>A change runs onChange.</summary>
	public bool value
	{
		get { return mValue; }
		set
		{
			if (value == mValue) return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}

	/// <summary>A click (sent by the host) flips the toggle.</summary>
	void OnClick()
	{
		if (enabled) value = !value;
	}
}

public class UIInput : MonoBehaviour
{
	[SerializeField]
	private string mValue = string.Empty;
	[SerializeField]
	private UILabel mLabel;

	/// <summary>The label that shows the text: on this object, among its children, or made as a child.</summary>
	public UILabel label
	{
		get
		{
			if (mLabel == null) mLabel = GetComponent<UILabel>();
			if (mLabel == null) mLabel = GetComponentInChildren<UILabel>();
			if (mLabel == null)
			{
				GameObject go = new GameObject("Label");
				go.transform.parent = transform;
				mLabel = go.AddComponent<UILabel>();
			}
			return mLabel;
		}
		set { mLabel = value; }
	}

	/// <summary>The typed text; setting it shows it on the label.</summary>
	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? string.Empty;
			label.text = mValue;
		}
	}
}

/// <summary>Lays the active children out in a column, cellHeight apart.</summary>
public class UIGrid : MonoBehaviour
{
	public float cellHeight = 100f;
	public bool repositionNow;

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		int i = 0;
		foreach (Transform child in transform)
		{
			if (child == null || !child.gameObject.activeSelf) continue;
			child.localPosition = new Vector3(0f, -i * cellHeight, 0f);
			i++;
		}
	}
}

/// <summary>Finds the child nearest to the centre of the panel that clips it.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public GameObject centeredObject;

	public void Recenter()
	{
		UIPanel panel = null;
		for (Transform t = transform; t != null && panel == null; t = t.parent)
			panel = t.GetComponent<UIPanel>();
		if (panel == null) return;

		Vector3 p = panel.transform.position;
		float cx = p.x + panel.clipOffset.x;
		float cy = p.y + panel.clipOffset.y;
		float cz = p.z;

		GameObject nearest = null;
		float best = float.MaxValue;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf) continue;
			Vector3 c = child.position;
			float d = (c.x - cx) * (c.x - cx) + (c.y - cy) * (c.y - cy) + (c.z - cz) * (c.z - cz);
			if (d < best)
			{
				best = d;
				nearest = child.gameObject;
			}
		}
		centeredObject = nearest;
	}
}

/// <summary>Moves its content; the panel's clip region stays where it is.</summary>
public class UIDraggablePanel : MonoBehaviour
{
	public void MoveRelative(Vector3 relative)
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(p.x + relative.x, p.y + relative.y, p.z + relative.z);
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
			panel.clipOffset = new Vector2(panel.clipOffset.x - relative.x, panel.clipOffset.y - relative.y);
	}
}
