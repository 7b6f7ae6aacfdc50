/*
 * Draws an immediate-mode GUI button that opens a one-column selection list over itself on mouse
 * down and reports a finished choice on mouse up.
 */
using UnityEngine;

public class Popup
{
	private static int popupListHash = "PopupList".GetHashCode();
	
	public static bool List(Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, GUIContent[] listContent, GUIStyle listStyle) {
		// The string style names convert to GUIStyles taken from the current GUI skin.
		return List(position, ref showList, ref listEntry, buttonContent, listContent, "button", "box", listStyle);
	}
	
	public static bool List(Rect position, ref bool showList, ref int listEntry, GUIContent buttonContent, GUIContent[] listContent, GUIStyle buttonStyle, GUIStyle boxStyle, GUIStyle listStyle)
	{
		int controlID = GUIUtility.GetControlID(popupListHash, FocusType.Passive);
		bool done = false;
		switch (Event.current.GetTypeForControl(controlID))
		{
			case EventType.mouseDown:
				if (position.Contains(Event.current.mousePosition))
				{
					// Taking hotControl routes the following mouse-up to this control even if it
					// is released outside the button.
					GUIUtility.hotControl = controlID;
					showList = true;
				}
				break;
			case EventType.mouseUp :
				if (showList)
				{
					done = true;
				}
				break;
		}
		
		// Make the button
		GUI.Label(position, buttonContent, buttonStyle);
		
		if (showList)
		{
			// Height is the first entry's height times the count, so listContent must hold at
			// least one entry while the list is shown.
			Rect listRect = new Rect(position.x, position.y, position.width, listStyle.CalcHeight(listContent[0], 1.0f) * listContent.Length);
			GUI.Box(listRect, string.Empty, boxStyle);
			listEntry = GUI.SelectionGrid(listRect, listEntry, listContent, 1, listStyle);
		}
		
		// The list is still drawn in the mouse-up pass that records the choice, then closes.
		if (done)
			showList = false;
		
		return done;													// true if the selection is made
	}
}
