/*
 * Connects Unity's scene manager and JsonUtility to the Tapjoy plugin's UnityDependency hooks.
 * Only the first Awake of any instance does this work, guarded by a static flag. It installs the
 * Android binding and forwards every scene load and unload with its build index, name and path,
 * adding the load mode as an int for loads. It also exposes scene count, scene lookup and ToJson
 * as delegates.
 */
using TapjoyUnity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace TapjoyUnity.Internal
{
    public sealed class TapjoyUnityInit : MonoBehaviour
    {
        static bool initialized = false;

        void Awake()
        {
            if (!initialized)
            {
                initialized = true;

                // Ensure the class constructor is run at startup
                ApiBindingAndroid.Install();

                SceneManager.sceneLoaded += delegate(Scene scene, LoadSceneMode mode)
                {
                    UnityDependency.OnSceneLoaded(scene, scene.buildIndex, scene.name, scene.path, (int)mode);
                };

                SceneManager.sceneUnloaded += delegate(Scene scene)
                {
                    UnityDependency.OnSceneUnloaded(scene, scene.buildIndex, scene.name, scene.path);
                };

                UnityDependency.sceneCount = () => SceneManager.sceneCount;
                UnityDependency.GetSceneAt = (int index) => SceneManager.GetSceneAt(index);

                UnityDependency.ToJson = JsonUtility.ToJson;
            }
        }
    }
}
