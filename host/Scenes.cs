// The scene and prefab builders: what the Unity scenes and prefabs hold, built in code.
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        public static void Register() {
            Engine.RegisterScene("LoadingScene", () => { new GameObject("LoadingScene"); });
        }
    }
}
