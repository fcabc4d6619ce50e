/*
 * Scrolls the ground and a two-tile background opposite to the camera each frame and asks
 * TerrainManager to show the terrain pieces around the camera's x. Start loads two BG copies, the
 * second placed bgSize to the right. Update moves the background at half the camera's horizontal
 * speed and wraps it with modulo so the pair repeats, while vertical movement is heavily damped.
 */
using UnityEngine;
using System;

public class Environment : MonoBehaviour
{
    [SerializeField] private GameObject groundHolder;
    [SerializeField] private GameObject bgHolder;

    private int bgSize = 1920;
    private bool isJimpMode = true;

    // Use this for initialization
    void Start()
    {
        CreateBG();
    }

    public void AddTerrain(Terrain terrain)
    {
        terrain.transform.parent = groundHolder.transform;
        // Each piece sits at its own xStart, 400 units down inside groundHolder, which Update
        // shifts by the negated camera position.
        terrain.transform.localPosition = new Vector3(terrain.xStart, -400, 0);
    }

    public void CreateBG()
    {
        GameObject BG = (GameObject)GameObject.Instantiate(Resources.Load("BG"));
        GameObject BG2 = (GameObject)GameObject.Instantiate(Resources.Load("BG"));

        BG.transform.parent = bgHolder.transform;
        BG2.transform.parent = bgHolder.transform;

        BG2.transform.localPosition = new Vector2(bgSize, 0);
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 pos = new Vector3();
        pos.x = -KJCamera.Singleton.finalPosition.x;
        pos.y = -KJCamera.Singleton.finalPosition.y;
        groundHolder.transform.localPosition = pos;

        // generating terrain
        int terrainIndex = KJSingleton<TerrainManager>.Singleton.TerrainIndexAtX(KJCamera.Singleton.finalPosition.x);
        KJSingleton<TerrainManager>.Singleton.DisplayTerrain(terrainIndex);

        bgHolder.transform.localPosition = new Vector2(-KJCamera.Singleton.finalPosition.x * 0.5f % bgSize, 70 - KJCamera.Singleton.finalPosition.y * 0.08f);
    }
}
