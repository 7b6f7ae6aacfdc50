/*
 * Component that destroys its own GameObject in Start, so it and any other components on that
 * object are removed as soon as it starts.
 */
using UnityEngine;

public class ParticleTesting : MonoBehaviour
{
	public bool isActive = true;
	public bool fps = true;
	float deltaTime;
	public float buttonWidth = 150f;
	public float buttonHeight= 18f;
	float startY = 10f;
	GameObject[] prefabs;
	GameObject currentPrefab;
	bool showList;
	int prefabIndex = 0;
	bool prefabSelected;
	bool toggleTxt;
	GUIContent[] list;
	GUIStyle listStyle;
	GameObject screenTarget;
	GameObject effectTarget;

	void Start()
	{
		Destroy(this.gameObject);
	}
}
