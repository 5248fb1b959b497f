// Stands in for the Unity engine: loading a scene by build index, built by the code the start registered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public int buildIndex;
}

public static class SceneManager
{
    // What the start registers: the code that builds each scene, by build index.
    public static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
    internal static int active = -1;
    internal static bool loading;

    public static Scene GetActiveScene() => new Scene { buildIndex = active };

    public static void LoadScene(int buildIndex)
    {
        Engine.Unload();
        active = buildIndex;
        loading = true;
        scenes[buildIndex]();
        loading = false;
        Engine.Wake(Engine.objects.SelectMany(g => g.components.OfType<MonoBehaviour>()));
    }
}
