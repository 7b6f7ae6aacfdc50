using UnityEngine;

[System.Serializable]
public class UpgradeObject
{
	public GameObject go;
	public UILabelAutoTranslate auto;

	public void SetUpgrade(string tag)
	{
		auto.SetTag(tag, true);
	}

	public void SetActive(bool b)
	{
		go.SetActive(b);
	}
}
