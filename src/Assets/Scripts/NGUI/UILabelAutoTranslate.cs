/*
 * Keeps a UILabel showing the localised text for a tag, with placeholder parameters replaced. On
 * enable, the text is rebuilt only if the language has changed since the last build; SetTag and a
 * forced AutoTranslate rebuild it at once. SetTag clears the parameters, so call SetTag with
 * doAutoTranslate false, then AddParams, then AutoTranslate(true).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILabelAutoTranslate : MonoBehaviour
{
	public UILabel label;

	private string language;
	private string localisationTag;
	private List<ParamPair> tagParams = new List<ParamPair>();

	private void OnEnable()
	{
		AutoTranslate();
	}

	private bool GetLabel()
	{
		if (label != null)
		{
			return true;
		}
		label = GetComponent<UILabel>();
		return label != null;
	}

	public void SetTag(string newTag, bool doAutoTranslate = true)
	{
		ClearParams();
		localisationTag = newTag;
		if (doAutoTranslate)
		{
			AutoTranslate(true);
		}
	}

	public void AddParams(string textParam, string textReplacement, bool autoTranslate)
	{
		if (string.IsNullOrEmpty(textParam))
		{
			return;
		}
		tagParams.Add(new ParamPair(textParam, textReplacement, autoTranslate));
	}

	public void ClearParams()
	{
		tagParams.Clear();
	}

	public void AutoTranslate(bool force = false)
	{
		if (!GetLabel())
		{
			return;
		}
		if (string.IsNullOrEmpty(localisationTag))
		{
			// With no tag set, the label's current text is used as the tag.
			localisationTag = label.text;
		}
		// language starts null, so the first call builds the text whenever languageSymbol is
		// non-null.
		if (force || language != LocalisationManager.languageSymbol)
		{
			language = LocalisationManager.languageSymbol;
			string result = LocalisationManager.Text(localisationTag);
			foreach (ParamPair pair in tagParams)
			{
				// Only the first occurrence of each tag is replaced, in the order the tags were
				// added; for example, Deal {0} with {0} mapped to 5 gives Deal 5.
				int index = result.IndexOf(pair.tag);
				if (index >= 0)
				{
					result = result.Remove(index, pair.tag.Length);
					string toInsert = pair.replacement;

					if (pair.autoTranslate)
					{
						toInsert = LocalisationManager.Text(toInsert);
					}
					result = result.Insert(index, toInsert);
				}
			}
			label.text = result;
		}
	}

	class ParamPair
	{
		public string tag;
		public string replacement;
		public bool autoTranslate;

		public ParamPair(string t, string r, bool a)
		{
			tag = t;
			replacement = r;
			autoTranslate = a;
		}
	}
}
