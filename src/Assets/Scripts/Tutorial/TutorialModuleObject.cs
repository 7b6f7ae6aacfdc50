/*
 * Scene marker that links a tutorial module name to its highlight objects and to the anchor where
 * the popup is placed.
 */
using UnityEngine;


public class TutorialModuleObject : MonoBehaviour 
{
	public string moduleName;
	public Transform[] tutorialHighlightTransforms;
	public Transform tutorialPopupTransform;
}
