// Stand-in for the NGUI 2.x plug-in: the UI* widgets and helpers the game's scripts use, without drawing.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of the drawn widgets: a colour whose alpha is also exposed on its own.</summary>
public abstract class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	/// <summary>NGUI resizes the widget to its source pixels; nothing is drawn here.</summary>
	public void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISprite : UIWidget
{
	public string spriteName = string.Empty;
}

/// <summary>
/// Sends functionName to target (its own object when target is null) with its own GameObject as the
/// argument. The host clicks it with SendMessage("OnClick"), as NGUI's UICamera does.
/// </summary>
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		(target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>Lays its active children out in a row, in child order, when repositionNow is set (checked each Update) and at Start.</summary>
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public bool repositionNow = false;

	void Start() { Reposition(); }

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	void Reposition()
	{
		int x = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf) continue;
			t.localPosition = new Vector3(cellWidth * x++, 0, t.localPosition.z);
		}
	}
}

/// <summary>A scrollable panel; dragging is not simulated.</summary>
public class UIDraggablePanel : MonoBehaviour
{
}

/// <summary>Forwards drags on its object to a draggable panel.</summary>
public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}

/// <summary>
/// A drop-down list. Setting selection to a new value sends functionName with that value to
/// eventReceiver; nothing else happens.
/// </summary>
public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";

	string mSelectedItem;

	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem != value)
			{
				mSelectedItem = value;
				if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
					eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}

public class UISlider : MonoBehaviour
{
	public float sliderValue = 1f;
}

/// <summary>Plays a sprite's frames while enabled; no frames are drawn here.</summary>
public class UISpriteAnimation : MonoBehaviour
{
}

/// <summary>NGUI's input camera. Its state stays at the defaults unless the host sets it.</summary>
public class UICamera : MonoBehaviour
{
	/// <summary>The UI object under the pointer, or null when the pointer is over no UI.</summary>
	public static GameObject hoveredObject;
}
