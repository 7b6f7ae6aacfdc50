/*
 * Builds the settings panel from the stored GameSettings and writes each change back, saving on
 * every edit. Audio sliders use 0–1 while settings keep 0–100. Video controls (resolution rows,
 * window mode, v-sync, anti-aliasing) exist only when isMobile is false, and every hookup for them
 * is guarded the same way. A resolution change stores the previous label in a static field,
 * applies the new size and opens a confirm overlay. That overlay later calls the static
 * UpdateResolution, which reverts or keeps the change through Instance, so Initialise must have
 * run first.
 */
using BravoVel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SettingsOverlay : GameScreen
{
    /// <summary>
    /// Must match the layout. When true, none of the video controls or the fast-roll toggle are
    /// touched or wired.
    /// </summary>
    public bool isMobile = false;

    public UIButton cancelButton;
    public UISlider sfxVolume;
    public UILabel sfxLabel;
    public UISlider musicVolume;
    public UILabel musicLabel;

    public UILabel resolutionLabel;
    public UITable resolutionTable;
    public GameObject resolutionObject;
    /// <summary>
    /// Rows created for the current resolution list. They are destroyed and rebuilt each time the
    /// UI is filled, so the list holds only the latest set.
    /// </summary>
    public List<GameObject> resolutionObjects;
    public UIToggle resolutionToggle;
    public GameObject resolutionBoxObj;
    public UILabel windowLabel;
    public UIPopupList windowList;
    public UILabel vSyncLabel;
    public UIPopupList vSyncList;
    public UILabel antiAliasingLabel;
    public UIPopupList antiAliasingList;

    public UIToggle tutorialToggle;
    public UIToggle rollToggle;

    /// <summary>
    /// Set in Initialise and used by the static UpdateResolution. It stays null until this overlay
    /// has been initialised.
    /// </summary>
    public static SettingsOverlay Instance = null;
    /// <summary>
    /// The resolution label text from before the last pick. Reverting looks it up in the
    /// supported-resolution map, so it must be a key of that map.
    /// </summary>
    public static string currentResolution;

    public override void  Initialise()
    {
        base.Initialise();
        Instance = this;
    }

    public override void  InitialiseUIFromData()
    {
        base.InitialiseUIFromData();

        GameSettings settings = GameSettingsObject.Instance.GameSettings;
        if (settings != null)
        {
            // Settings store 0–100. For example, a stored 75 gives a slider of 0.75, which the
            // label shows again as "75".
            sfxVolume.value = settings.AudioSettings.SFXVolume / 100f;
            int volume = (int) (sfxVolume.value * 100);
            sfxLabel.text = volume.ToString();
            musicVolume.value = settings.AudioSettings.MusicVolume / 100f;
            volume = (int)(musicVolume.value * 100);
            musicLabel.text = volume.ToString();

            if (!this.isMobile)
            {
                foreach (GameObject obj in resolutionObjects)
                {
                    // Old rows are destroyed before new ones are made, so repeated filling does
                    // not duplicate the list.
                    Destroy(obj);
                }

                resolutionObjects.Clear();

                IList<string> resolutions = settings.VideoSettings.GetSupportedResolutions();
                foreach (string res in resolutions)
                {
                    GameObject newRes = (GameObject)Instantiate(resolutionObject);
                    // Set replaces any earlier handlers on the cloned row's button. SetResolution
                    // later finds the clicked row through UIButton.current.
                    EventDelegate.Set(newRes.transform.FindChild("Item_Button").GetComponent<UIButton>().onClick, SetResolution);
                    newRes.transform.parent = resolutionTable.transform;
                    newRes.transform.localScale = Vector3.one;
                    // This text is also the lookup key in SetResolution, so the list and map from
                    // VideoSettings must use the same strings.
                    newRes.transform.FindChild("Text_Item_Name").GetComponent<UILabel>().text = res;
                    resolutionObjects.Add(newRes);
                    // Flagged inside the loop; the table lays out its children once it processes
                    // the flag.
                    resolutionTable.repositionNow = true;
                }

                resolutionLabel.text = settings.VideoSettings.CurrentResolution;

                // window mode 
                windowList.items.Clear();
                // Items are rebuilt from localised text each time. The setters below compare
                // against the same Text calls, so language changes stay consistent.
                windowList.items.Add(LocalisationManager.Text("Menu_Settings_WindowMode"));
                windowList.items.Add(LocalisationManager.Text("Menu_Settings_Fullscreen"));
                // EState.On for WindowMode is shown as the windowed option, and anything else as
                // fullscreen.
                if (settings.VideoSettings.WindowMode == EState.On)
                {
                    windowList.value = LocalisationManager.Text("Menu_Settings_WindowMode");
                }
                else
                {
                    windowList.value = LocalisationManager.Text("Menu_Settings_Fullscreen");
                }

                windowLabel.text = windowList.value;

                // v-sync 
                vSyncList.items.Clear();
                vSyncList.items.Add(LocalisationManager.Text("Menu_Settings_VSync_On"));
                vSyncList.items.Add(LocalisationManager.Text("Menu_Settings_VSync_Off"));
                vSyncList.value = ((settings.VideoSettings.VSync == EState.On) ? LocalisationManager.Text("Menu_Settings_VSync_On") : LocalisationManager.Text("Menu_Settings_VSync_Off"));

                vSyncLabel.text = vSyncList.value;

                // anti-aliasing
                antiAliasingList.items.Clear();
                antiAliasingList.items.Add(LocalisationManager.Text("Menu_Settings_MSAA_0x"));
                antiAliasingList.items.Add(LocalisationManager.Text("Menu_Settings_MSAA_2x"));
                antiAliasingList.items.Add(LocalisationManager.Text("Menu_Settings_MSAA_4x"));
                antiAliasingList.items.Add(LocalisationManager.Text("Menu_Settings_MSAA_8x"));
                switch (settings.VideoSettings.AntiAliasing)
                {
                    case EAntiAliasing.AA_0:
                        antiAliasingList.value = LocalisationManager.Text("Menu_Settings_MSAA_0x");
                        break;
                    case EAntiAliasing.AA_2:
                        antiAliasingList.value = LocalisationManager.Text("Menu_Settings_MSAA_2x");
                        break;
                    case EAntiAliasing.AA_4:
                        antiAliasingList.value = LocalisationManager.Text("Menu_Settings_MSAA_4x");
                        break;
                    case EAntiAliasing.AA_8:
                        antiAliasingList.value = LocalisationManager.Text("Menu_Settings_MSAA_8x");
                        break;
                    default:
                        // An unrecognised anti-aliasing value is displayed as 0x, but the stored
                        // setting is not changed here.
                        antiAliasingList.value = LocalisationManager.Text("Menu_Settings_MSAA_0x");
                        break;
                }

                antiAliasingLabel.text = antiAliasingList.value;
            }

            TutorialSystem tutorialSystem = TutorialSystem.Instance;
            if (tutorialSystem != null)
            {
                // The tutorial shows as enabled when it is on or not yet initialised. Any other
                // state shows it as off.
                if (tutorialSystem.TutorialState == (int) TutorialSystem.TUTORIAL_STATE.ON || tutorialSystem.TutorialState == (int)TutorialSystem.TUTORIAL_STATE.UNITIALISED)
                {
                    tutorialToggle.value = true;
                }
                else
                {
                    tutorialToggle.value = false;
                }
            }

            rollToggle.value = (settings.fastRolls == EState.On) ? true : false;
        }
    }

    public override void  AddEventDelegates()
    {
        EventDelegate.Add(cancelButton.onClick, CancelClicked);
        EventDelegate.Add(sfxVolume.onChange, SetSoundVolume);
        EventDelegate.Add(musicVolume.onChange, SetMusicVolume);
        // Each desktop-only handler is guarded by isMobile. RemoveEventDelegates mirrors these
        // checks exactly, so each Add has a matching Remove.
        if (!this.isMobile)
        {
            EventDelegate.Add(windowList.onChange, SetWindowMode);
        }
        if (!this.isMobile)
        {
            EventDelegate.Add(vSyncList.onChange, SetVSync);
        }
        if (!this.isMobile)
        {
            EventDelegate.Add(antiAliasingList.onChange, SetAntiAliasing);
        }
        EventDelegate.Add(tutorialToggle.onChange, OnToggleTutorial);
        if (!this.isMobile)
        {
            EventDelegate.Add(rollToggle.onChange, OnToggleFastRolls);
        }

        if (!this.isMobile)
        {
            EventDelegate.Add(resolutionToggle.onChange, ToggleResolutionBox);
        }

        // Binds the cancel action to this overlay's GameObject. The matching removal below uses
        // the same arguments.
        ActionManager.instance.AddListener("A_Cancel", OnEscapeButtonClick, gameObject);
    }

    public override void RemoveEventDelegates()
    {
        EventDelegate.Remove(cancelButton.onClick, CancelClicked);
        EventDelegate.Remove(sfxVolume.onChange, SetSoundVolume);
        EventDelegate.Remove(musicVolume.onChange, SetMusicVolume);
        if (!this.isMobile)
        {
            EventDelegate.Remove(windowList.onChange, SetWindowMode);
        }
        if (!this.isMobile)
        {
            EventDelegate.Remove(vSyncList.onChange, SetVSync);
        }
        if (!this.isMobile)
        {
            EventDelegate.Remove(antiAliasingList.onChange, SetAntiAliasing);
        }
        EventDelegate.Remove(tutorialToggle.onChange, OnToggleTutorial);
        if (!this.isMobile)
        {
            EventDelegate.Remove(rollToggle.onChange, OnToggleFastRolls);
        }

        if (!this.isMobile)
        {
            EventDelegate.Remove(resolutionToggle.onChange, ToggleResolutionBox);
        }

        ActionManager.instance.RemoveListener("A_Cancel", OnEscapeButtonClick, gameObject);
    }

    private void OnDisable()
    {
        if (!this.isMobile)
        {
            // Leaves the resolution dropdown toggle unchecked, so the next showing starts
            // collapsed.
            this.resolutionToggle.value = false;
        }
    }

    private void ToggleResolutionBox()
    {
        if (!this.isMobile)
        {
            // The box's visibility simply follows the toggle state.
            this.resolutionBoxObj.SetActive(this.resolutionToggle.value);
        }
    }

    private void OnEscapeButtonClick(ActionManager.ActionType type)
    {
        // Reacts only to digital input of the cancel action.
        if (type == ActionManager.ActionType.Digital)
        {
            CancelClicked();
        }
    }

    private void CancelClicked()
    {
        UIManager.instance.HideOverlay(this);
        // Hides the panel, then restores the menu trail saved before it opened.
        UIManager.instance.ReloadBreadCrumb();
    }

    private void SetSoundVolume()
    {
        // The slider gives 0–1, while settings and label use whole numbers 0–100. For example, 0.5
        // becomes 50, and the cast truncates any fraction.
        int volume = (int) (sfxVolume.value * 100);
        SoundManager.instance.SetVolumeSFX(sfxVolume.value);
        this.sfxLabel.text = volume.ToString();

        GameSettings settings = GameSettingsObject.Instance.GameSettings;
        if (settings != null)
        {
            settings.AudioSettings.SFXVolume = volume;
        }

        // Saved even when settings are null, as with most handlers here.
        GameSettingsObject.Save();
    }

    private void SetMusicVolume()
    {
        int volume = (int) (musicVolume.value * 100);
        SoundManager.instance.SetVolumeMusic(musicVolume.value);
        this.musicLabel.text = volume.ToString();

        GameSettings settings = GameSettingsObject.Instance.GameSettings;
        if (settings != null)
        {
            settings.AudioSettings.MusicVolume = volume;
        }

        GameSettingsObject.Save();
    }

    private void SetResolution()
    {
        // UIButton.current is the button being clicked. Its parent is the row that holds the
        // resolution label.
        Transform parent = UIButton.current.transform.parent;
        // Captured before the label changes, so a revert can restore the resolution shown before
        // this pick.
        currentResolution = resolutionLabel.text;
        GameSettings settings = GameSettingsObject.Instance.GameSettings;
        if (settings != null)
        {
            IDictionary<string, VideoSettings.Resolution> resMap = settings.VideoSettings.GetSupportedResolutionMap();
            // The dictionary indexer throws KeyNotFoundException if the row text is not a key in
            // the map.
            VideoSettings.Resolution res = resMap[parent.FindChild("Text_Item_Name").GetComponent<UILabel>().text];
            settings.VideoSettings.SetResolution(res.Width, res.Height);

            // update mptk imgui transforms and draw rects.
            CancelInvoke("UpdateMPTK");
            Invoke("UpdateMPTK", 0.2f);
        }

        // The trail is saved before the confirm overlay opens, so accept, cancel or timeout can
        // return here through ReloadBreadCrumb. Settings are not saved here; UpdateResolution
        // saves them.
        UIManager.instance.SaveOverlayBreadCrumb(this);
        UIManager.instance.ShowOverlay("Sub_Video_Confirm");

        resolutionToggle.value = false;
        resolutionLabel.text = settings.VideoSettings.CurrentResolution;

        StartCoroutine(UpdateTables());
    }

    private void UpdateMPTK()
    {
        // FindObjectsOfType returns only active objects, so inactive ones keep their previous
        // specifics.
        GameObject[] objects = (GameObject[])FindObjectsOfType(typeof(GameObject));
    
        foreach(GameObject go in objects)
        {            
            PlatformSpecifics specs = go.GetComponent<PlatformSpecifics>();
            if( specs != null )
            {
                specs.ApplySpecifics(Platform.Standalone);
            }
        }     
    }

    /// <summary>
    /// Called from the confirm overlay. When revert is true, it looks up the stored previous
    /// resolution, applies it and restores the label. Either way it relayouts the table and saves
    /// the settings.
    /// </summary>
    public static void UpdateResolution(bool revert = false)
    {
        GameSettings settings = GameSettingsObject.Instance.GameSettings;
        if (settings != null)
        {
            if (revert)
            {
                IDictionary<string, VideoSettings.Resolution> resMap = settings.VideoSettings.GetSupportedResolutionMap();
                VideoSettings.Resolution res = resMap[SettingsOverlay.currentResolution];
                settings.VideoSettings.SetResolution(res.Width, res.Height);

                SettingsOverlay.Instance.resolutionLabel.text = SettingsOverlay.currentResolution;
            }

            // Runs the coroutine on the shared instance because this method is static.
            SettingsOverlay.Instance.StartCoroutine(SettingsOverlay.Instance.UpdateTables());
            GameSettingsObject.Save();
        }
    }

    private void SetWindowMode()
    {
        GameSettings settings = GameSettingsObject.Instance.GameSettings;
        if (settings != null)
        {
            // Compares against the localised text, so the choice depends on the label strings
            // matching those used to fill the list.
            if (windowList.value == LocalisationManager.Text("Menu_Settings_WindowMode"))
            {
                settings.VideoSettings.WindowMode = EState.On;
            }
            else
            {
                settings.VideoSettings.WindowMode = EState.Off;
            }
        }

        windowLabel.text = windowList.value;
        GameSettingsObject.Save();
    }

    private void OnToggleTutorial()
    {
        // UIToggle.current is the toggle raising this change.
        Debug.Log("Tutorial Toggled :" + UIToggle.current.value);

        if (UIToggle.current.value)
        {
            TutorialSystem.EnableTutorial();
        }
        else
        {
            TutorialSystem.DisableTutorial();
        }

        GameSettingsObject.Save();
    }

    private void OnToggleFastRolls()
    {
        GameSettings settings = GameSettingsObject.Instance.GameSettings;
        if (settings != null)
        {
            // Unlike most handlers here, this one saves only when settings exist.
            settings.fastRolls = (UIToggle.current.value) ? EState.On : EState.Off;
            GameSettingsObject.Save();
        }
    }

    private void SetVSync()
    {
        GameSettings settings = GameSettingsObject.Instance.GameSettings;
        if (settings != null)
        {
            if (vSyncList.value == LocalisationManager.Text("Menu_Settings_VSync_On"))
            {
                settings.VideoSettings.VSync = EState.On;
            }
            else
            {
                settings.VideoSettings.VSync = EState.Off;
            }
        }

        vSyncLabel.text = vSyncList.value;
        GameSettingsObject.Save();
    }

    private void SetAntiAliasing()
    {
        GameSettings settings = GameSettingsObject.Instance.GameSettings;
        if (settings != null)
        {
            // If none of the four labels match, the stored setting is left unchanged, but the
            // label and save still happen.
            if (antiAliasingList.value == LocalisationManager.Text("Menu_Settings_MSAA_0x"))
            {
                settings.VideoSettings.AntiAliasing = EAntiAliasing.AA_0;
            }
            else if (antiAliasingList.value == LocalisationManager.Text("Menu_Settings_MSAA_2x"))
            {
                settings.VideoSettings.AntiAliasing = EAntiAliasing.AA_2;
            }
            else if (antiAliasingList.value == LocalisationManager.Text("Menu_Settings_MSAA_4x"))
            {
                settings.VideoSettings.AntiAliasing = EAntiAliasing.AA_4;
            }
            else if (antiAliasingList.value == LocalisationManager.Text("Menu_Settings_MSAA_8x"))
            {
                settings.VideoSettings.AntiAliasing = EAntiAliasing.AA_8;
            }
        }

        antiAliasingLabel.text = antiAliasingList.value;
        GameSettingsObject.Save();
    }

    IEnumerator UpdateTables()
    {
        // Waits 0.1 seconds so the resolution change can settle before the table lays out its rows
        // again.
        yield return new WaitForSeconds(0.1f);
        resolutionTable.Reposition();
    }
}
