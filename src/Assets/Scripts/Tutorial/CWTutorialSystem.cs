/*
 * Drives the tutorial on screen. When the base system reports a module whose condition fired, it
 * activates the matching scene object and its highlights, parents the shared popup overlay under
 * that object and fills in its text and buttons. The Ok button hides the popup and, at the end of
 * the frame, marks the module complete, saves it, advances the index for relative modules and
 * notifies registered listeners; Skip hides the module's object and turns the tutorial off. Static
 * helpers let other code hide, reshow or query the shown module. Start must run before any module
 * update, since it sets the singleton and finds the overlay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BravoVel;
using System.Linq;
using BravoVel.Tutorial;

namespace BravoVel
{
	public class CWTutorialSystem : TutorialSystem
	{
		private TutorialPopupOverlay tutorialPopupOverlay;
		private string popupOverlayName;
		/// <summary>
		/// The standalone objects are only deactivated at start; every lookup afterwards uses the
		/// mobile array.
		/// </summary>
		[SerializeField]
		private TutorialModuleObject[] tutorialStandaloneModuleObjects;
		[SerializeField]
		private TutorialModuleObject[] tutorialMobileModuleObjects;

		// Use this for initialization
		void Start ()
		{
			//Initialise base class and fetch all modules
			base.Initialize();
			//Setup Singleton
			Instance = this;
			// The overlay under this name must be a TutorialPopupOverlay, since the cast result is
			// used directly on the next line.
			popupOverlayName = "Sub_Tutorial_Mobile";

			tutorialPopupOverlay = (UIManager.instance.GetOverlay(popupOverlayName) as TutorialPopupOverlay);
			tutorialPopupOverlay.RegisterClickCallbacks(OnOkButtonClick, OnSkipButtonClick);
			// All module objects start hidden, and OnModuleUpdate shows only the current one.
			foreach (TutorialModuleObject tutorialModuleObject in tutorialStandaloneModuleObjects)
			{
				tutorialModuleObject.gameObject.SetActive(false);
			}
			foreach (TutorialModuleObject tutorialModuleObject in tutorialMobileModuleObjects)
			{
				tutorialModuleObject.gameObject.SetActive(false);
			}
		}



		/// <summary>
		/// Called through CheckModule once a module's condition holds, and it reads only the
		/// module's first popup. SingleOrDefault throws when two mobile objects share a name, so
		/// module names must be unique in that array.
		/// </summary>
		protected override void OnModuleUpdate(BravoVel.Tutorial.Module module)
		{
			BravoVel.Tutorial.Popup p = module.Popup[0];
			//Get Popup dependant on module
			TutorialModuleObject tutorialMobileModuleObject = tutorialMobileModuleObjects.SingleOrDefault(x => x.moduleName == module.Name);
			if(tutorialMobileModuleObject!=null && tutorialMobileModuleObject.moduleName==module.Name)
			{
				tutorialMobileModuleObject.gameObject.SetActive(true);
				// Reparenting and then resetting the local position and scale puts the shared
				// popup at this module's anchor at its own size.
				tutorialPopupOverlay.transform.parent = tutorialMobileModuleObject.tutorialPopupTransform;
				tutorialPopupOverlay.transform.localPosition = Vector3.zero;
				tutorialPopupOverlay.transform.localScale = Vector3.one;
				if(tutorialMobileModuleObject.tutorialHighlightTransforms!=null)
				{
					foreach(Transform t in tutorialMobileModuleObject.tutorialHighlightTransforms)
					{
						t.gameObject.SetActive(true);
					}
				}
			}
			else
			{

				// Returning before the base call leaves currentModuleName unchanged, so no module
				// counts as shown.
				Debug.LogError("Could not find module :" + module.Name + " therefore not updating");
				return;
			}
			//Set UI and enable buttons dependant on ModuleType

			if(module.Name == "Tutorial")
			{
				// The module named Tutorial needs two buttons, skip first and ok second, and
				// passes true with the skip label; every other module needs at least one button
				// and passes false with an empty label.
				BravoVel.Tutorial.Button skipButton = p.Buttons[0];
				BravoVel.Tutorial.Button okButton = p.Buttons[1];
				this.tutorialPopupOverlay.SetUI(okButton.Description,module.Name,p.Description,true,skipButton.Description);
			}else{

				BravoVel.Tutorial.Button button = p.Buttons[0];
				this.tutorialPopupOverlay.SetUI(button.Description,module.Name,p.Description,false,string.Empty);
			}

			// The base call records the module name before the overlay appears, and the Ok and
			// Skip handlers and the static queries find the module by that name.
			base.OnModuleUpdate(module);
			UIManager.instance.ShowOverlay(tutorialPopupOverlay,-1f);
		}

		/// <summary>
		/// Saving the state and zeroing every module's completion happens only while the tutorial
		/// is on; in any state the index rewinds, the shown module clears and the popup hides.
		/// </summary>
		public override void ResetAndRewind()
		{
			if (TutorialState == (int)TUTORIAL_STATE.ON)
			{
				PlayerPrefs.SetInt(tutorialActivePrefKey, TutorialState);
				foreach (var c in this.modules)
				{
					c.Value.Complete = 0;
					PlayerPrefs.SetInt(c.Value.Name, c.Value.Complete);

				}
			}
			//Reset tutorial
			CurrentIndex = 0;
			currentModuleName = string.Empty;
			UIManager.instance.HideOverlay (tutorialPopupOverlay, -1f);

		}

		private void OnOkButtonClick()
		{
			UIManager.instance.HideOverlay (tutorialPopupOverlay, -1f);
			//Grab the currentmodule object and update the tutorial when Ok is clicked
			StartCoroutine(UpdateTutorial());
		}

		private void OnSkipButtonClick()
		{
			//Clear the module when skip is clicked
			UIManager.instance.HideOverlay (tutorialPopupOverlay, -1f);
			if (currentModuleName != string.Empty)
			{
				BravoVel.Tutorial.Module currentModule;
				// TryGetValue leaves currentModule null when the name is missing, and the next
				// lines read it, so the recorded name must exist in modules.
				modules.TryGetValue(currentModuleName, out currentModule);
				TutorialModuleObject currentModuleObject=null;
				//Get popup dependant on module
				currentModuleObject = tutorialMobileModuleObjects.SingleOrDefault(x => x.moduleName == currentModule.Name);
				if(currentModuleObject!=null && currentModuleObject.moduleName==currentModule.Name)
				{
					currentModuleObject.gameObject.SetActive(false);
					if(currentModuleObject.tutorialHighlightTransforms!=null)
					{
						foreach(Transform t in currentModuleObject.tutorialHighlightTransforms)
						{
							t.gameObject.SetActive(false);
						}
					}

				}
				else
				{
					Debug.LogError("Could not find module :" + currentModule.Name + " to disable");
				}
			}
			//Disable the tutorial completely
			TutorialSystem.DisableTutorial();
		}

		/// <summary>
		/// Order matters after the wait: completion is set and saved before Refresh, so finishing
		/// the last pending module makes Refresh disable the tutorial, and the name is cleared
		/// first so that DisableTutorial sends no skip callback for it.
		/// </summary>
		private IEnumerator UpdateTutorial()
		{

			yield return new WaitForEndOfFrame();
			//Set Index and tutorial state for the module that is active 
			if (currentModuleName != string.Empty)
			{
				BravoVel.Tutorial.Module currentModule;
				modules.TryGetValue(currentModuleName, out currentModule);
				//Update Index
				if (currentModule.Order == ModuleOrder.Relative)
				{
					// Relative modules move the shared index on, so finishing index 2 lets the
					// module with Index 3 pass CheckModule; the setter refuses a value equal to
					// the module count and logs an error.
					CurrentIndex++;
				}
				currentModule.Complete = 1;
				PlayerPrefs.SetInt(currentModule.Name,currentModule.Complete);
				currentModuleName = string.Empty;
				Refresh();
				TutorialModuleObject currentModuleObject=null;
				currentModuleObject = tutorialMobileModuleObjects.SingleOrDefault(x => x.moduleName == currentModule.Name);
				if(currentModuleObject!=null && currentModuleObject.moduleName==currentModule.Name)
				{
					currentModuleObject.gameObject.SetActive(false);
					if(currentModuleObject.tutorialHighlightTransforms!=null)
					{
						foreach(Transform highlight in currentModuleObject.tutorialHighlightTransforms)
						{
							highlight.gameObject.SetActive(false);
						}
					}
				
				}
				else{
					Debug.LogError("Could not find module :" + currentModule.Name + " to disable");
				}
				// Listeners are told even when Refresh has just turned the tutorial off.
				foreach (ITutorial tut in tutorialInterfaces)
				{
					tut.OnTutorialComplete(currentModule);
				}

			}

		}

		//Suppress the active tutorial popup
		public static void SuspendActiveTutorial()
		{
			// Hides the shown module's object without touching tutorial state or highlight
			// objects, so ResumeActiveTutorial can show it again.
			var tut = TutorialSystem.Instance as CWTutorialSystem;
			if (tut == null || tut.TutorialState!=(int)TUTORIAL_STATE.ON) return;

			if (tut.currentModuleName != string.Empty)
			{
				TutorialModuleObject currentModuleObject=null;
				// FirstOrDefault takes the first matching object and never throws on duplicate
				// names.
				currentModuleObject = tut.tutorialMobileModuleObjects.FirstOrDefault(x => x.moduleName == tut.currentModuleName);
				if(currentModuleObject!=null)
				{
					currentModuleObject.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Reactivates the object that SuspendActiveTutorial hid; it does nothing while the
		/// tutorial is off or no module is shown.
		/// </summary>
		public static void ResumeActiveTutorial()
		{
			var tut = TutorialSystem.Instance as CWTutorialSystem;
			if (tut == null || tut.TutorialState!=(int)TUTORIAL_STATE.ON) return;

			if (tut.currentModuleName != string.Empty)
			{
				TutorialModuleObject currentModuleObject=null;
				
				currentModuleObject = tut.tutorialMobileModuleObjects.FirstOrDefault(x => x.moduleName == tut.currentModuleName);
				if(currentModuleObject!=null)
				{
					currentModuleObject.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// True only while the tutorial is on and a module has been shown but not yet completed,
		/// skipped or reset.
		/// </summary>
		public static bool IsAnyModuleShown()
		{
			var tut = TutorialSystem.Instance as CWTutorialSystem;
			if (tut == null || tut.TutorialState != (int)TUTORIAL_STATE.ON)
				return false;

			if (tut.currentModuleName != string.Empty)
			{
				return true;
			}
			return false;
		}
	}
}
