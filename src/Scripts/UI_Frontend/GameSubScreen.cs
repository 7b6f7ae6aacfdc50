/*
 * Base for a panel inside a GameScreen, shown and hidden by category through its parent.
 * Initialise must run first, so that ShowSubScreen and HideSubScreen have a parent to call. FadeIn
 * and FadeOut here just toggle the object, and FadeIn also refreshes it.
 */
using UnityEngine;

public class GameSubScreen : MonoBehaviour
{
    public UIPanel panel;
    public string category;

    protected GameScreen gameScreen;

    public virtual void Initialise(GameScreen parentScreen)
    {
        if (!panel)
        {
            panel = GetComponent<UIPanel>();
        }

        gameScreen = parentScreen;
    }

    public virtual void Setup()
    {
    }

    public virtual void SetActive(bool b)
    {
        NGUITools.SetActive(gameObject, b);
    }

    public virtual bool isActive
    {
        // False when any parent is inactive, even if this object itself is active.
        get { return gameObject.activeInHierarchy; }
    }

    public virtual void Refresh()
    {
    }

    public virtual void FadeOut()
    {
        SetActive(false);
    }

    public virtual void FadeIn()
    {
        SetActive(true);
        Refresh();
    }

    public virtual void SetAlpha(float f)
    {
        if (panel)
        {
            panel.alpha = f;
        }
    }

    public void ShowSubScreen()
    {
        gameScreen.SetActiveSubScreen(this);
    }

    public void HideSubScreen()
    {
        gameScreen.HideSubScreen(category);
    }
}
