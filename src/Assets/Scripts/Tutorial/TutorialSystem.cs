using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BravoVel.Tutorial;
using UnityEngine;

namespace BravoVel
{
	/// <summary>
	/// Tutorial system.
	/// </summary>
	public class TutorialSystem : MonoBehaviour
	{
		//Tutorialname casched int the PlayerPreferences
		protected static string tutorialActivePrefKey = "TutorialActive";

		[SerializeField]
		private Camera[] uiCameras;
		
		//Allows revealing the entire tutorial and resetting
		protected bool DevelopmentMode { get; set; }

		/// <summary>
		/// Modules are keyed by name. Each module's completion (0 or 1) is also stored in
		/// PlayerPrefs under that name, so a module name must not equal tutorialActivePrefKey.
		/// </summary>
		protected IDictionary<string,Module> modules;
		protected IList<ITutorial> tutorialInterfaces;
		protected uint currentIndex;
		protected string currentModuleName;

		public static TutorialSystem Instance;//Singleton to make runtime searches less expensive
		public enum TUTORIAL_STATE { UNITIALISED = -1, OFF = 0, ON = 1 }
		/// <summary>
		/// Gets the tutorial state.
		/// </summary>
		/// <value>The tutorial state.</value>
		public int TutorialState { get;protected set;}
		/// <summary>
		/// Gets or sets the index.
		/// </summary>
		/// <value>The index.</value>
		public uint CurrentIndex
		{
			get
			{ 
				return currentIndex;
			}
			protected set
			{
				if(value < modules.Count){
					currentIndex = value;
				}else{
					Debug.LogError("Attempting to set invalid tutorial index");
				}
			}
		}


		protected virtual void Initialize()
		{
			// If loading fails, modules and tutorialInterfaces stay null and TutorialState keeps
			// its default 0 (OFF), so the static entry points return early.
			Tutorials tutorials = XMLManager.LoadXMLData<Tutorials>("TutorialXMLData", "Data/Tutorials/");

			if (tutorials != null)
			{
				tutorialInterfaces = new List<ITutorial>();
				modules = new Dictionary<string, Module>();
				foreach (var t in tutorials.modules)
				{
					// A later module with the same name replaces an earlier one.
					this.modules[t.Name] = t;
				}

				//Create player prefs , if tutorial not played create it
				TutorialState = PlayerPrefs.GetInt(tutorialActivePrefKey, (int)TUTORIAL_STATE.UNITIALISED);
				//fetch completion state of all modules 
				foreach (var c in this.modules)
				{
					c.Value.Complete = PlayerPrefs.GetInt(c.Value.Name,0);
				}

				//Tutorial is on , start From index 0, and reset completion states of all modules
				if (TutorialState == (int)TUTORIAL_STATE.UNITIALISED)
				{
					TutorialState = (int)TUTORIAL_STATE.ON;
					PlayerPrefs.SetInt(tutorialActivePrefKey, TutorialState);
					foreach (var c in this.modules)
					{
						c.Value.Complete = 0;
						PlayerPrefs.SetInt(c.Value.Name, c.Value.Complete);

					}
				}
				//Tutorial is off , ensure all modules complete
				else if (TutorialState == (int)TUTORIAL_STATE.OFF)
				{
					// When the tutorial is off, the prefs are forced to complete, but Complete in
					// memory keeps the values read above.
					foreach (var c in this.modules)
					{
						PlayerPrefs.SetInt(c.Value.Name, 1);
						
					}
				}
				//Load up modules from PlayerPreferences
				else
				{
					foreach (var c in this.modules)
					{
						c.Value.Complete = PlayerPrefs.GetInt(c.Value.Name);
						
					}
				}
				
				
				Debug.Log("Tutorial initialised successfully with state:" + TutorialState);
			}
			else
			{
				Debug.LogError("Could not load XML:Data/Tutorials/ TutorialXMLData");
				return;
			}
			//TroubleShoot value above may be false , reset by debugging here , as well as modules
			if (DevelopmentMode)
			{
				TutorialState = (int)TUTORIAL_STATE.ON;
				PlayerPrefs.SetInt(tutorialActivePrefKey, TutorialState);
				foreach (var c in this.modules)
				{
					c.Value.Complete = 0;
					PlayerPrefs.SetInt(c.Value.Name, c.Value.Complete);
					
				}
			}
			//Start Tutorial from beginning
			CurrentIndex = 0;
			currentModuleName = string.Empty;
		}

		/// <summary>
		/// Shows a module only when the tutorial is on, the module exists and is not complete, a
		/// Relative module's index matches, and withCondition returns true. The condition is
		/// checked last, so it runs only after every other check passes.
		/// </summary>
		public static void CheckModule(System.Func<bool> withCondition, string moduleName)
		{
			var tutorialSystem = TutorialSystem.Instance;
			if (tutorialSystem == null || tutorialSystem.TutorialState!=(int)TUTORIAL_STATE.ON)
				return;

			Module currentModule;
			tutorialSystem.modules.TryGetValue(moduleName,out currentModule);
			if (currentModule == null)
			{
				Debug.LogError("Could not find module :" + moduleName + " to evaluate condition");
				return;
			}
			//Cash now potentially updated value
			currentModule.Complete = PlayerPrefs.GetInt(moduleName, currentModule.Complete);

			if (currentModule.Complete == 1)
			{
				Debug.LogWarning("Tutorial :" + currentModule.Name + " already complete");
				return;
			}

			if (currentModule.Order == ModuleOrder.Relative && currentModule.Index != tutorialSystem.CurrentIndex)
			{
				Debug.LogWarning("Current Index does not match checked module index");
				return;
			}

			if (withCondition())
			{
				tutorialSystem.OnModuleUpdate(currentModule);
			}

		}

		/// <summary>
		/// Refresh the tutorials completion state.
		/// </summary>
		public void Refresh()
		{
			// Refresh can only switch the tutorial off, never back on.
			var anyRemainingModules = this.modules.Any(x => x.Value.Complete == 0);

			if (!anyRemainingModules)
			{
				//All tutorial modules have been displayed , clear up
				DisableTutorial();
			}
		}

		/// <summary>
		/// Resets and rewinds.
		/// </summary>
		public virtual void ResetAndRewind()
		{
		}


		public static void DisableTutorial()
		{
			var tutorialSystem = TutorialSystem.Instance;

			if (tutorialSystem == null ||tutorialSystem.TutorialState != (int)TUTORIAL_STATE.ON) return;
			//Disable tutorial completely
			tutorialSystem.TutorialState = (int)TUTORIAL_STATE.OFF;
			PlayerPrefs.SetInt(tutorialActivePrefKey,tutorialSystem.TutorialState);
			foreach (var c in tutorialSystem.modules)
			{
				PlayerPrefs.SetInt(c.Value.Name, 1);
				c.Value.Complete = 1;
			}
			// Listeners hear of a skip only when a module was showing. The name and index are
			// cleared after they have been told.
			if (!string.IsNullOrEmpty(tutorialSystem.currentModuleName))
			{
				Module currentModule;
				tutorialSystem.modules.TryGetValue(tutorialSystem.currentModuleName, out currentModule);
				foreach (ITutorial tut in tutorialSystem.tutorialInterfaces)
				{
					tut.OnTutorialSkip(currentModule);
				}
			}
			tutorialSystem.currentModuleName = string.Empty;
			tutorialSystem.CurrentIndex = 0u;
		}

		public static void EnableTutorial()
		{
			var tutorialSystem = TutorialSystem.Instance;

			if (tutorialSystem == null || tutorialSystem.TutorialState!=(int)TUTORIAL_STATE.OFF)
				return;
			//Enable tutorial completely
			tutorialSystem.TutorialState = (int)TUTORIAL_STATE.ON;
			PlayerPrefs.SetInt(tutorialActivePrefKey, tutorialSystem.TutorialState);
			foreach (var c in tutorialSystem.modules)
			{
				PlayerPrefs.SetInt(c.Value.Name, 0);
				c.Value.Complete = 0;
			}
			tutorialSystem.currentModuleName = string.Empty;
			tutorialSystem.CurrentIndex = 0u;
		}


		protected virtual void OnModuleUpdate(BravoVel.Tutorial.Module module)
		{
			this.currentModuleName = string.Copy(module.Name);
		}

		/// <summary>
		/// Register generic tutorial interfaces to callback object
		/// </summary>
		/// <param name="tutorialInterface">Tutorial interface.</param>
		public static void RegisterInterface(ITutorial tutorialInterface)
		{
			var tutorialSystem = Instance;
			// A duplicate registration is ignored silently. A missing instance is logged, but a
			// list that was never created is not.
			if (tutorialSystem != null && tutorialSystem.tutorialInterfaces != null && !tutorialSystem.tutorialInterfaces.Contains(tutorialInterface))
			{
				tutorialSystem.tutorialInterfaces.Add(tutorialInterface);
			}
			else if (tutorialSystem == null)
			{
				Debug.LogError("Could not register:" + tutorialInterface);
			}
		}

		public static bool IsModuleActive(string moduleName)
		{
			var tutorialSystem = TutorialSystem.Instance;
			if(tutorialSystem==null||tutorialSystem.TutorialState != (int)TUTORIAL_STATE.ON)
				return false;

			if (tutorialSystem.currentModuleName == moduleName)
				return true;
			return false;
		}

		/// <summary>
		/// This reads the prefs directly, so it works without an instance and in any tutorial
		/// state. Any non-zero value counts as complete.
		/// </summary>
		public static bool IsModuleComplete(string moduleName)
		{
			var moduleState = PlayerPrefs.GetInt (moduleName, 0);
			return moduleState != 0;
		}
	}
}
