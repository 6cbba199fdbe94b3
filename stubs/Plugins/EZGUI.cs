// Stand-in for the EZ GUI user-interface plug-in: sprites, texts, buttons, radio and toggle buttons,
// scroll lists, panels and the UI manager. Nothing is drawn; texts, colours, animation indices and
// states are kept. A finger's tap reaches a control through AutoSpriteControlBase.OnInput.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		NO_CHANGE,
		TAP
	}

	public INPUT_EVENT evt;
}

public class SpriteText : MonoBehaviour
{
	public enum Anchor_Pos
	{
		Middle_Center,
		Middle_Right
	}

	public enum Alignment_Type
	{
		Center,
		Right
	}

	public string text = "";
	public Color color = Color.white;
	public float maxWidth;
	public Anchor_Pos anchor;
	public Alignment_Type alignment;

	public string Text
	{
		get { return text; }
		set { text = value ?? ""; }
	}

	public Color Color
	{
		get { return color; }
	}

	public Anchor_Pos Anchor
	{
		get { return anchor; }
		set { anchor = value; }
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	/// <summary>
	/// Does nothing here; EZ GUI's SpriteText resizes its characters to the given size.
	/// </summary>
	public void SetCharacterSize(float size)
	{
	}

	public void SetAlignment(Alignment_Type a)
	{
		alignment = a;
	}
}

[RequireComponent(typeof(MeshRenderer))]
public class SpriteRoot : MonoBehaviour
{
	public Color color = Color.white;

	public Color Color
	{
		get { return color; }
	}

	public void SetColor(Color c)
	{
		color = c;
	}
}

public class AutoSpriteBase : SpriteRoot
{
	// The sprite's animations by name; their index is what PlayAnim(int) takes.
	public List<string> animations = new List<string>();
	protected int curAnimIndex;

	public int CurAnimIndex
	{
		get { return curAnimIndex; }
	}

	public void PlayAnim(int index)
	{
		curAnimIndex = index;
	}

	/// <summary>
	/// An unknown name is appended as a new animation and played; EZ GUI plays only an animation
	/// the sprite already has.
	/// </summary>
	public void PlayAnim(string name)
	{
		int index = animations.IndexOf(name);
		if (index < 0)
		{
			animations.Add(name);
			index = animations.Count - 1;
		}
		PlayAnim(index);
	}

	public void PlayAnim()
	{
		PlayAnim(curAnimIndex);
	}
}

public class PackedSprite : AutoSpriteBase
{
}

public class AutoSpriteControlBase : AutoSpriteBase
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	protected bool m_controlIsEnabled = true;

	public virtual bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	// What a finger does to the control. A disabled control, or any control while
	// UIManager.blockInput is set, ignores it.
	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (!m_controlIsEnabled || UIManager.InputBlocked)
		{
			return;
		}
		UIManager.PointerHit();
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Tapped();
		}
	}

	protected virtual void Tapped()
	{
		InvokeMethod(new object[0]);
	}

	// Calls methodToInvoke on scriptWithMethodToInvoke by name, with the arguments given or else
	// with none, as a Unity message does.
	protected void InvokeMethod(object[] args)
	{
		if (scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke))
		{
			return;
		}
		MethodInfo method = FindMethod(args.Length);
		if (method == null && args.Length > 0)
		{
			args = new object[0];
			method = FindMethod(0);
		}
		if (method == null)
		{
			Debug.LogError("Trying to invoke method: " + scriptWithMethodToInvoke.GetType().Name + "." + methodToInvoke + " couldn't be called.");
			return;
		}
		try
		{
			method.Invoke(scriptWithMethodToInvoke, args.Length == 0 ? null : args);
		}
		catch (TargetInvocationException e)
		{
			// As Unity does with a script's exception: logged, and the game goes on.
			EngineLoop.Exceptions.Add(e.InnerException);
			Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
		}
	}

	MethodInfo FindMethod(int paramCount)
	{
		for (System.Type t = scriptWithMethodToInvoke.GetType(); t != null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name == methodToInvoke && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition)
				{
					return m;
				}
			}
		}
		return null;
	}
}

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE
	{
		NORMAL
	}

	public bool invokeWithParameter;
	public int invokationParameter1;

	public void SetControlState(CONTROL_STATE s)
	{
		PlayAnim((int)s);
	}

	protected override void Tapped()
	{
		InvokeMethod(invokeWithParameter ? new object[] { invokationParameter1 } : new object[0]);
	}
}

public class UIRadioBtn : AutoSpriteControlBase
{
	static readonly List<UIRadioBtn> buttons = new List<UIRadioBtn>();

	// Buttons with the same number form one group.
	public int radioGroup;
	protected bool btnValue;

	protected virtual void Awake()
	{
		buttons.RemoveAll(b => b == null);
		if (!buttons.Contains(this))
		{
			buttons.Add(this);
		}
	}

	public bool Value
	{
		get { return btnValue; }
		set
		{
			btnValue = value;
			SetState(value ? 0 : 1);
			if (value)
			{
				PopOtherButtonsInGroup();
			}
		}
	}

	public void SetState(int s)
	{
		PlayAnim(s);
	}

	protected void PopOtherButtonsInGroup()
	{
		buttons.RemoveAll(b => b == null);
		foreach (UIRadioBtn b in buttons.ToArray())
		{
			if (b != this && b.radioGroup == radioGroup && b.btnValue)
			{
				b.btnValue = false;
				b.SetState(1);
			}
		}
	}

	protected override void Tapped()
	{
		Value = true;
		base.Tapped();
	}
}

public class UIStateToggleBtn : AutoSpriteControlBase
{
	public int stateCount = 2;
	protected int curStateIndex;

	public int StateNum
	{
		get { return curStateIndex; }
	}

	/// <summary>
	/// suppressTransition is ignored and no transition plays; in EZ GUI it decides whether the
	/// state change runs the control's transition.
	/// </summary>
	public void SetToggleState(int s, bool suppressTransition)
	{
		curStateIndex = s;
		PlayAnim(s);
	}

	public void SetToggleState(int s)
	{
		SetToggleState(s, false);
	}

	protected override void Tapped()
	{
		SetToggleState((curStateIndex + 1) % stateCount);
		base.Tapped();
	}
}

public class UITextField : AutoSpriteControlBase
{
	public bool customKeyboard;
	protected bool hasFocus;

	public virtual bool GotFocus()
	{
		hasFocus = m_controlIsEnabled;
		return m_controlIsEnabled;
	}

	protected override void Tapped()
	{
		GotFocus();
	}
}

public interface IUIListObject
{
	GameObject gameObject { get; }
}

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
}

public class UIListItem : AutoSpriteControlBase, IUIListObject
{
	public string text = "";

	// The item's label is the SpriteText under it.
	public string Text
	{
		get { return text; }
		set
		{
			text = value ?? "";
			SpriteText label = GetComponentInChildren<SpriteText>();
			if (label != null)
			{
				label.Text = text;
			}
		}
	}
}

public class UIScrollList : MonoBehaviour
{
	public bool controlIsEnabled = true;
	protected List<IUIListObject> items = new List<IUIListObject>();
	protected float scrollPos;

	public float ScrollPosition
	{
		get { return scrollPos; }
		set { scrollPos = value; }
	}

	// Scrolling is instant here: nothing is drawn.
	public void ScrollListTo(float pos)
	{
		ScrollPosition = pos;
	}

	/// <summary>
	/// scrollTime is ignored and the position is the index's share of the list, so item 2 of 5
	/// gives 0.5; EZ GUI scrolls there over that time.
	/// </summary>
	public void ScrollToItem(int index, float scrollTime)
	{
		if (items.Count <= 1)
		{
			ScrollPosition = 0f;
			return;
		}
		ScrollPosition = Mathf.Clamp01(index / (float)(items.Count - 1));
	}

	public IUIListObject CreateItem(GameObject prefab)
	{
		GameObject go = Instantiate(prefab) as GameObject;
		go.transform.SetParent(transform, false);
		IUIListObject item = go.GetComponent<IUIListObject>();
		if (item == null)
		{
			Debug.LogError("The prefab " + prefab.name + " has no list item on it.");
			Destroy(go);
			return null;
		}
		items.Add(item);
		return item;
	}

	public IUIListObject GetItem(int index)
	{
		if (index < 0 || index >= items.Count)
		{
			return null;
		}
		return items[index];
	}

	public void ClearList(bool destroy = true)
	{
		if (destroy)
		{
			foreach (IUIListObject item in items)
			{
				Destroy(item.gameObject);
			}
		}
		items.Clear();
		ScrollPosition = 0f;
	}

	public virtual void OnInput(POINTER_INFO ptr)
	{
		if (controlIsEnabled && !UIManager.InputBlocked)
		{
			UIManager.PointerHit();
		}
	}
}

public class UIPanelBase : MonoBehaviour
{
	/// <summary>
	/// Only switches the object on; EZ GUI also plays the panel's bring-in transition.
	/// </summary>
	public virtual void BringIn()
	{
		gameObject.SetActive(true);
	}

	public virtual void Dismiss()
	{
		gameObject.SetActive(false);
	}
}

public class UIPanel : UIPanelBase
{
}

// Shows one of the panels under it at a time; a panel is known by its object's name.
public class UIPanelManager : MonoBehaviour
{
	public enum MENU_DIRECTION
	{
		Forwards
	}

	protected UIPanelBase curPanel;

	public void BringIn(string panelName)
	{
		UIPanelBase target = null;
		foreach (UIPanelBase panel in GetComponentsInChildren<UIPanelBase>(true))
		{
			if (panel.gameObject.name == panelName && target == null)
			{
				target = panel;
			}
			else if (panel.gameObject.activeSelf)
			{
				panel.Dismiss();
			}
		}
		if (target == null)
		{
			Debug.LogWarning("No panel named " + panelName + " under " + name);
			return;
		}
		target.BringIn();
		curPanel = target;
	}

	public void Dismiss()
	{
		if (curPanel != null)
		{
			curPanel.Dismiss();
			curPanel = null;
		}
	}

	/// <summary>
	/// The direction is ignored; EZ GUI picks the dismiss transition by it.
	/// </summary>
	public void Dismiss(MENU_DIRECTION dir)
	{
		Dismiss();
	}
}

public class UIManager : MonoBehaviour
{
	static UIManager s_Instance;
	static int lastHitFrame = -1;

	public bool blockInput;

	public static UIManager instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType<UIManager>();
			}
			if (s_Instance == null)
			{
				s_Instance = new GameObject("UIManager").AddComponent<UIManager>();
			}
			return s_Instance;
		}
	}

	internal static bool InputBlocked
	{
		get { return s_Instance != null && s_Instance.blockInput; }
	}

	internal static void PointerHit()
	{
		lastHitFrame = Time.frameCount;
	}

	void Awake()
	{
		s_Instance = this;
	}

	// True when a control took the pointer this frame.
	public bool DidAnyPointerHitUI()
	{
		return lastHitFrame == Time.frameCount;
	}
}
