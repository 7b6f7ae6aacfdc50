// Stand-in for UnityEngine (Unity cannot be had here): immediate-mode GUI that draws nothing (no IMGUI screen is shown).
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FocusType { Passive = 2, Keyboard = 1 }
	public enum EventType { MouseDown = 0, MouseUp = 1, Repaint = 7, Layout = 8, mouseDown = 0, mouseUp = 1, repaint = 7, layout = 8 }

	public class GUIContent
	{
		public string text = "";
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
	}
	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}
	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { alignment = other.alignment; fontSize = other.fontSize; normal.textColor = other.normal.textColor; }
		public float CalcHeight(GUIContent content, float width) { return fontSize > 0 ? fontSize : 16f; }
		public static implicit operator GUIStyle(string name) { return new GUIStyle(); }
	}

	public class Event
	{
		public EventType type = EventType.Repaint;
		public Vector2 mousePosition;
		/// <summary>
		/// Each read builds a new Repaint event, while Unity returns the event that is being
		/// processed.
		/// </summary>
		public static Event current { get { return new Event { mousePosition = Input.mousePosition }; } }
		public EventType GetTypeForControl(int controlID) { return type; }
	}
	public static class GUIUtility
	{
		public static int hotControl;
		static int nextId;
		public static int GetControlID(int hint, FocusType focus) { return ++nextId; }
	}

	public static class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style = null) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style = null) { }
		public static void Box(Rect position, string text, GUIStyle style = null) { }
		/// <summary>
		/// This never reports a click, while Unity returns true on the frame the button is clicked.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style = null) { return false; }
		public static int SelectionGrid(Rect position, int selected, GUIContent[] contents, int xCount, GUIStyle style = null) { return selected; }
	}
}
