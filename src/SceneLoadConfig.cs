/*
 * A ScriptableObject asset holding one scene's loading settings: name, tip text, loading-screen
 * flag, timings and fade.
 */
using UnityEngine;

public class SceneLoadConfig : ScriptableObject
{   
    public string sceneName;
    public string loadingTip;

    public bool showLoadingScreen = true;
    public float minimumLoadTime = 0.5f;
    public Color fadeColor = Color.black;
    public float fadeSpeed = 1f;
    public float fakeLoadTime = 5f;
}
