// Stand-in for NGUI (widgets, panels, tables, scroll views, tooltip): components that hold their state.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	bool mChanged = true;

	public float alpha { get { return color.a; } set { Color c = color; c.a = Mathf.Clamp01(value); color = c; } }
	public bool hasChanged { get { return mChanged; } }

	public void MarkAsChanged() { mChanged = true; }
	protected virtual void LateUpdate() { mChanged = false; }
}

public class UILabel : UIWidget
{
	string mText = "";

	public string text { get { return mText; } set { value = value ?? ""; if (mText != value) { mText = value; MarkAsChanged(); } } }
}

public class UISprite : UIWidget
{
	string mSpriteName;

	public string spriteName { get { return mSpriteName; } set { if (mSpriteName != value) { mSpriteName = value; MarkAsChanged(); } } }
}

public class UITexture : UIWidget
{
	Texture mTexture;

	public Texture mainTexture { get { return mTexture; } set { if (mTexture != value) { mTexture = value; MarkAsChanged(); } } }
}

public class UIPanel : MonoBehaviour
{
	float mAlpha = 1f;

	/// <summary>
	/// This only stores the clamped value; NGUI's panel alpha also fades the widgets under the
	/// panel.
	/// </summary>
	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public void SetDirty()
	{
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true)) w.MarkAsChanged();
	}
}

public class UITable : MonoBehaviour
{
	public bool repositionNow;

	void Start() { Reposition(); }
	void LateUpdate() { if (repositionNow) Reposition(); }

	public void Reposition()
	{
		repositionNow = false;
		NGUITools.Arrange(transform, 100f);
	}
}

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 200f;
	public bool repositionNow;

	void Start() { Reposition(); }
	void Update() { if (repositionNow) Reposition(); }

	public void Reposition()
	{
		repositionNow = false;
		NGUITools.Arrange(transform, cellHeight);
	}
}

public class UIScrollView : MonoBehaviour
{
	Vector3 mStart;

	void Awake() { mStart = transform.localPosition; }

	public void ResetPosition() { transform.localPosition = mStart; }
	// Keeps the content within bounds and the scroll bars in step: no bounds or scroll bars are drawn here.
	public void UpdatePosition() { }
	public void UpdateScrollbars() { }
}

public class UITooltip : MonoBehaviour
{
	public static string currentText { get; private set; }

	/// <summary>
	/// This only records the text; NGUI's UITooltip shows it on screen, and empty text hides it.
	/// </summary>
	public static void ShowText(string text) { currentText = string.IsNullOrEmpty(text) ? null : text; }
}
