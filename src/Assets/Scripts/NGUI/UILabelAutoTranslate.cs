using System;
using System.Collections.Generic;
using UnityEngine;

public class UILabelAutoTranslate : MonoBehaviour
{
	public UILabel label;

	private string language;
	private string tag;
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
		tag = newTag;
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
		ParamPair pair = new ParamPair(textParam, textReplacement, autoTranslate);
		tagParams.Add(pair);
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
		if (string.IsNullOrEmpty(tag))
		{
			tag = label.text;
		}
		if (force || language != LocalisationManager.languageSymbol)
		{
			language = LocalisationManager.languageSymbol;
			string result = LocalisationManager.Text(tag);
			foreach (ParamPair pair in tagParams)
			{
				int num = result.IndexOf(pair.tag);
				if (num >= 0)
				{
					int length = pair.tag.Length;
					result = result.Remove(num, length);
					string toInsert = pair.replacement;

					if (pair.autoTranslate)
					{
						toInsert = LocalisationManager.Text(toInsert);
					}
					result = result.Insert(num, toInsert);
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
