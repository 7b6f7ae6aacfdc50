/*
 * Base for full-screen UI panels that own groups of sub-screens, keeping at most one active
 * sub-screen per category. Initialise registers sub-screens by name and shows the initial ones.
 * SetActive(true) either replays history or swaps in overrideSubScreens or the initial set, then
 * re-wires event handlers through a coroutine. Subclasses override AddEventDelegates,
 * RemoveEventDelegates and InitialiseUIFromData, which that coroutine calls in a fixed order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameScreen : MonoBehaviour
{
	/// <summary>
	/// One-shot list used instead of initialSubScreens the next time the screen is shown, then
	/// reset to null.
	/// </summary>
	internal List<GameSubScreen> overrideSubScreens;
    public UIPanel mainPanel;
    public List<GameSubScreen> subScreens = new List<GameSubScreen>();
    public List<GameSubScreen> initialSubScreens = new List<GameSubScreen>();
	/// <summary>
	/// When set, the next activation calls UIManager.GoBack instead of showing sub-screens, and the
	/// flag is cleared.
	/// </summary>
	internal bool reloadHistory = false;

    /// <summary>
    /// Maps a category, with empty or null treated as main, to the sub-screen shown in it.
    /// </summary>
    protected Dictionary<string, GameSubScreen> currentSubScreen = new Dictionary<string, GameSubScreen>();
    protected Dictionary<string, GameSubScreen> subScreenLookup = new Dictionary<string, GameSubScreen>();

	public float mfFadeOutTime = -1;
	public float mfFadeInTime = -1;

    public virtual void Initialise()
    {
        // Falls back to a UIPanel on this object, then to one on its first child; GetChild throws
        // if there are no children.
        if (!mainPanel)
        {
            mainPanel = GetComponent<UIPanel>();
            if (!mainPanel)
            {
                mainPanel = transform.GetChild(0).GetComponent<UIPanel>();
            }
        }

        foreach (GameSubScreen g in subScreens)
        {
            // A later sub-screen with the same name replaces an earlier one in the lookup.
            subScreenLookup[g.name] = g;
            g.Initialise(this);

            if (initialSubScreens.Contains(g))
            {
                SetActiveSubScreen(g);
            }
            else
            {
                g.SetActive(false);
            }
        }
    }

    public virtual void Setup()
    {
        foreach (GameSubScreen g in subScreens)
        {
            g.Setup();
        }
    }

    public virtual void Refresh()
    {
        foreach (KeyValuePair<string, GameSubScreen> k in currentSubScreen)
        {
            if (k.Value)
            {
                k.Value.Refresh();
            }
        }
    }

    public virtual void AddEventDelegates()
    {
    }

    public virtual void RemoveEventDelegates()
    {
    }

    public virtual void InitialiseUIFromData()
    {
    }

    public virtual void SetActive(bool b)
    {
        NGUITools.SetActive(gameObject, b);

        if (b)
        {
		    if(reloadHistory)
		    {
			    reloadHistory = false;
			    UIManager.instance.GoBack();
            }
            else
            {
                if (overrideSubScreens == null)
                {
                    overrideSubScreens = initialSubScreens;
                }

                // Passing null fades out every current sub-screen before the chosen set is shown.
                SetActiveSubScreen(null);

                foreach(GameSubScreen g in overrideSubScreens)
                {
                    SetActiveSubScreen(g);
                }

                overrideSubScreens = null;
            }

            StartCoroutine(CoSetActive());
        }
		else
		{
			UITooltip.ShowText(null);
		}
    }

    IEnumerator CoSetActive()
    {
        // Handlers are removed before being added again, so repeated activations do not register
        // them twice. They are only attached a frame after the UI is filled from data.
        RemoveEventDelegates();
        InitialiseUIFromData();
        yield return null;
        AddEventDelegates();
    }

    public void DestroySelf()
    {
        DestroyImmediate(gameObject);
    }

    public virtual void SetActiveSubScreen(GameSubScreen subScreen)
    {
        if( subScreen != null )
        {
            string categ = subScreen.category;
            if (string.IsNullOrEmpty(categ))
            {
                categ = "main";
            }

            // A destroyed sub-screen tests false, so it is replaced without a FadeOut call, while
            // showing the one already current does nothing.
            if (currentSubScreen.ContainsKey(categ) && currentSubScreen[categ])
            {
                if (currentSubScreen[categ] == subScreen)
                {
                    return;
                }
                else
                {
                    currentSubScreen[categ].FadeOut();
                }
            }

            subScreen.FadeIn();
            currentSubScreen[categ] = subScreen;
        }
        else
        {
            // Fade everything out
            foreach (KeyValuePair<string, GameSubScreen> k in currentSubScreen)
            {
                if (k.Value)
                {
                    k.Value.FadeOut();
                }
            }

            currentSubScreen.Clear();
        }
    }

    public virtual void HideSubScreen(string category)
    {
        if (string.IsNullOrEmpty(category))
        {
            category = "main";
        }

        if (currentSubScreen.ContainsKey(category) && currentSubScreen[category])
        {
            currentSubScreen[category].FadeOut();
            currentSubScreen.Remove(category);
        }
    }

    public virtual GameSubScreen GetActiveSubScreen(string category)
    {
        if (string.IsNullOrEmpty(category))
        {
            category = "main";
        }

        // Can return an entry whose object has been destroyed, since only the presence of the key
        // is checked.
        if (currentSubScreen.ContainsKey(category))
        {
            return currentSubScreen[category];
        }

        return null;
    }

    public virtual void ShowInitialSubScreen()
    {
    }

    public virtual GameSubScreen GetSubScreen(string name)
    {
        if (subScreenLookup.ContainsKey(name))
        {
            return subScreenLookup[name];
        }

        return null;
    }

    public virtual float Alpha
    {
        get { return mainPanel.alpha; }
        set { mainPanel.alpha = value; }
    }
}
