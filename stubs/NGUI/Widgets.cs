// Stand-in for NGUI's widgets (not NGUI's code), with only the members that the game's scripts call.
// Nothing is drawn: what would only move pixels does nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public float alpha = 1;
	public Vector2 localSize;
	public AnchorPoint leftAnchor, rightAnchor;

	public struct AnchorPoint {
		public Transform target;
	}
}

public class UILabel : UIWidget {
	public string text = "";
	public Color color = Color.white;
}

public class UIAtlas {
	public List<string> spriteNames = new List<string>();

	public List<string> GetListOfSprites(){
		return spriteNames;
	}
}

public class UISprite : UIWidget {
	public string spriteName;
	public UIAtlas atlas;
}

/// <summary>Toggles of one group under one parent: switching one on switches the others off, each change calls onChange.</summary>
public class UIToggle : MonoBehaviour {
	public static UIToggle current;
	public int group;
	public System.Action onChange;
	private bool _value;

	public bool value {
		get { return _value; }
		set {
			if (_value == value) return;
			_value = value;
			if (value && group != 0){
				for (int i = 0; i < transform.parent.childCount; i++){
					UIToggle other = transform.parent.GetChild(i).GetComponent<UIToggle>();
					if (other != null && other != this && other.group == group) other.value = false;
				}
			}
			UIToggle previous = current;
			current = this;
			if (onChange != null) onChange();
			current = previous;
		}
	}
}

/// <summary>A text field: its submit and its changed value reach the object's OnSubmit and OnChange.</summary>
public class UIInput : MonoBehaviour {
	public UILabel label;
	public bool isSelected;
	private string _value = "";

	public string value {
		get { return _value; }
		set {
			if (_value == value) return;
			_value = value;
			label.text = value;
			SendMessage("OnChange", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void Submit(){
		SendMessage("OnSubmit", SendMessageOptions.DontRequireReceiver);
	}

	void OnSelect(bool selected){
		isSelected = selected;
	}
}

public class UIScrollView : MonoBehaviour {
	public void ResetPosition(){}
	public void UpdatePosition(){}
	public void UpdateScrollbars(bool recalculateBounds){}
}

public class UIDragScrollView : MonoBehaviour {
	public UIScrollView scrollView;
}

public class TweenAlpha : MonoBehaviour {
	public float to = 1;

	public void PlayForward(){
		GetComponent<UIWidget>().alpha = to;
	}
}

public static class NGUITools {
	public static GameObject AddChild(GameObject parent, GameObject prefab){
		GameObject child = Object.Instantiate(prefab) as GameObject;
		child.transform.parent = parent.transform;
		child.layer = parent.layer;
		return child;
	}
}
