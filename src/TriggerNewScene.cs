/*
 * Public entry points for loading a scene by name through the SceneLoader singleton and for
 * quitting the application, usable from UI or event bindings.
 */
using AlriVia.Scripts.Core;
using AlriVia.Scripts.Core.SceneLoader;
using Unity.Cinemachine;
using UnityEngine;

public class TriggerNewScene : MonoBehaviour
{
    private async void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public async void StartNewScene(string sceneName)
    {
        await Singleton<SceneLoader>.Instance.LoadSceneAsync(sceneName);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

}
