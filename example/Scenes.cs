// The project's scenes as Unity would hold them, built in code from the project's classes and prefabs
// (the engine's scene files are not written). Registered in build order: Landing is index 0.
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Landing", Landing);
        
    }

    private static void Landing()
    {
        MainCamera();
        new GameObject("AppStart").AddComponent<KJAppStart>();
    }

    private static void Terrain()
    {
        MainCamera();
        
    }

    private static Camera MainCamera()
    {
        GameObject go = new GameObject("Main Camera");
        go.transform.position = new Vector3(0f, 0f, -10f);
        Camera camera = go.AddComponent<Camera>();
        camera.orthographicSize = 5.4f;
        return camera;
    }
}
