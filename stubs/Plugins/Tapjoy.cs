// Stand-in for the Tapjoy plug-in's Unity binding (TapjoyUnity): logs each call and keeps it in events.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TapjoyUnity
{
    public static class ApiBindingAndroid
    {
        public static void Install() { UnityDependency.Keep("Install"); }
    }

    public static class UnityDependency
    {
        public static List<string> events = new List<string>();

        public static Func<int> sceneCount;
        public static Func<int, Scene> GetSceneAt;
        public static Func<object, string> ToJson;

        internal static void Keep(string e)
        {
            events.Add(e);
            Debug.Log("Tapjoy " + e);
        }

        public static void OnSceneLoaded(Scene scene, int buildIndex, string name, string path, int mode)
        {
            Keep("OnSceneLoaded " + name);
        }

        public static void OnSceneUnloaded(Scene scene, int buildIndex, string name, string path)
        {
            Keep("OnSceneUnloaded " + name);
        }
    }
}
