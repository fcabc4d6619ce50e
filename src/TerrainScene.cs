using UnityEngine;
using UnityEngine.UI;

public class TerrainScene : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Initializes the terrain manager singleton when the scene starts.
        KJSingleton<TerrainManager>.Initialize();
    }

    // Update is called once per frame
    void Update()
    {
    }
}
