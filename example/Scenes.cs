// The project's scenes as Unity would hold them, built in code from the project's classes and prefabs
// (the engine's scene files are not written). Registered in build order: Landing is index 0.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Landing", Landing);
        Engine.RegisterScene("Terrain", Terrain);
    }

    private static void Landing()
    {
        MainCamera();
        Add(null, "AppStart", typeof(KJAppStart));
    }

    private static void Terrain()
    {
        MainCamera();
        Add(null, "TerrainScene", typeof(TerrainScene));
    }

    private static Camera MainCamera()
    {
        GameObject go = Add(null, "Main Camera", typeof(Camera));
        go.transform.position = new Vector3(0f, 0f, -10f);
        Camera camera = go.GetComponent<Camera>();
        camera.orthographicSize = 5.4f;
        return camera;
    }

    private static GameObject Add(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if(parent != null)
            go.transform.SetParent(parent.transform, false);
        foreach(Type type in components)
            go.AddComponent(type);
        return go;
    }
}
