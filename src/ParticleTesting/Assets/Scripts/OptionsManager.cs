/*
 * Keeps one persistent options object that loads video settings at startup. Awake keeps the first
 * instance across scene loads, destroys any later one's GameObject, and calls LoadPrefs. LoadPrefs
 * fills videoSettings from a VideoConfig.txt file or from PlayerPrefs, or writes a default config
 * from Resources and loads again. After loading, the window size is checked against the screen's
 * supported resolutions and replaced by the current screen size if it matches none.
 */
using UnityEngine;
using System;
using System.IO;

public class COptionsManager : MonoBehaviour {

	public static COptionsManager instance;
	public bool mbBackPause;

	public CVideoSettings 		videoSettings 	= new CVideoSettings();

	void Awake(){
		if( instance ){
			// Destroying the whole GameObject removes any other components on the duplicate too.
			Destroy( this.gameObject );
		} else {
			instance 		= this;
			DontDestroyOnLoad(this.gameObject);

			LoadPrefs();
		}
	}
	
	public void LoadPrefs(){
		bool asset = false;
		bool file = false;

		// Combining with an empty string leaves a bare file name, resolved against the process
		// working directory.
		string path = Path.Combine("", "VideoConfig.txt");

		try{
			if( File.Exists(path) ) {
				// Finding the file sets asset, which sends the stored size through the resolution
				// check below.
				asset = true;
				using (StreamReader sr = new StreamReader(path))
				{
					while (sr.Peek() >= 0)
					{
						sr.ReadToEnd();
					}
				}
			} else {
				Debug.Log("Config file not detected creating default");
				// The width key stands for the whole group: the other keys are read as if present,
				// and a missing one returns an empty string that Enum.Parse rejects, landing in
				// the catch with file still false.
				if(PlayerPrefs.HasKey("Pref_Video_ResolutionW")){
					videoSettings.dynamicEffects	= (EState)System.Enum.Parse( typeof(EState), PlayerPrefs.GetString("Pref_Video_Dynamics"));
					videoSettings.particleEffects	= (EState)System.Enum.Parse( typeof(EState), PlayerPrefs.GetString("Pref_Video_Particles"));
					videoSettings.windowWidth		= PlayerPrefs.GetInt("Pref_Video_ResolutionW");
					videoSettings.windowHeight		= PlayerPrefs.GetInt("Pref_Video_ResolutionH");
					videoSettings.windowMode		= (EWindowedType)System.Enum.Parse( typeof(EWindowedType), PlayerPrefs.GetString("Pref_Video_WindowMode"));
					videoSettings.msaaLevel			= (EAntiAliasing)System.Enum.Parse( typeof(EAntiAliasing), PlayerPrefs.GetString("Pref_Video_AA"));
					videoSettings.anisotropicFiltering = (AnisotropicFiltering)System.Enum.Parse( typeof(AnisotropicFiltering), PlayerPrefs.GetString("Pref_Video_Anisotropic"));
					videoSettings.targetFps			= (ETargetFPS)System.Enum.Parse( typeof(ETargetFPS), PlayerPrefs.GetString("Pref_Video_FPS"));
					videoSettings.vSync			    = (EVSync)System.Enum.Parse( typeof(EVSync), PlayerPrefs.GetString("Pref_Video_VSync"));
				} else {
					// With no file and no prefs, the default config resource is copied to disk and
					// LoadPrefs runs again, which now finds the file; a missing resource throws
					// into the catch.
					TextAsset iniFile = Resources.Load("Data/Config/VideoConfig") as TextAsset;
					File.WriteAllText(path, iniFile.text);
					LoadPrefs();
				}
				file = true;
			}
		}
		catch (Exception ex)
		{
			// Any failure only logs; the flags set before it decide which size rule runs below.
			Debug.Log(ex.Message);
		}

		if(asset || file){
			// Sizes are raised to at least 800 by 600 first, so a saved 640x480 becomes 800x600
			// before the match.
			videoSettings.windowWidth = Mathf.Max(videoSettings.windowWidth, 800);
			videoSettings.windowHeight = Mathf.Max(videoSettings.windowHeight, 600);
			Resolution[] resolutions = Screen.resolutions;
			bool correctW = false;
			bool correctH = false;
			foreach (Resolution res in resolutions)
			{
				// Both flags are set together, only for an exact width and height pair in
				// Screen.resolutions.
				if(videoSettings.windowWidth == res.width && videoSettings.windowHeight == res.height){
					correctW = true; // if this is true then a valid width was saved
					correctH = true; // if this is true then a valid height was saved
				}
			}
			if(correctW&&correctH){
				// Config Valid keep settings but make sure it is supported.
			} else {
				// An unsupported size falls back to the current screen size.
				videoSettings.windowWidth =  Screen.width;
				videoSettings.windowHeight =  Screen.height;
			}
		} else {
			videoSettings.windowWidth =  Screen.width;
			videoSettings.windowHeight =  Screen.height;
		}
	}
}

// video

public class CVideoSettings {
	public EAntiAliasing	msaaLevel			= EAntiAliasing.AA_2;		// link to QualitySettings
	public int				windowWidth;									// link to Screen.width
	public int				windowHeight;									// link to Screen.height
	public EWindowedType	windowMode;										// link to Screen.fullscreen
	public AnisotropicFiltering	anisotropicFiltering;						// link to QualitySettings.anisotropicFiltering
	public ETargetFPS		targetFps			= ETargetFPS.FPS_30;		// link to Application.targetFrameRate
	public EVSync			vSync;					// link to QualitySettings.vSyncCount
	public EState			dynamicEffects		= EState.On;
	public EState			particleEffects		= EState.On;				// no link
	public EState			playVideo			= EState.On;
}
