/*
 * Keeps an ordered list of terrain pieces, each kTerrainSize wide, and extends it on demand so a
 * queried x has a piece beneath it. AddTerrain deploys a new piece after the last one and hands it
 * to the Environment given in Set, so Set must come first. Queries map x to a list index and
 * delegate peak, key and height lookups to that piece. DisplayTerrain keeps only the pieces around
 * one index visible.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class TerrainManager : KJSingleton<TerrainManager>
{
    public const int kTerrainIntervalCount = 120;
    public const float kSegmentSize = 16f;

    public const float kPeakIntervalMin = 12;
    public const float kPeakIntervalVariance = 12;

    public const float kPeakY = 300;
    public const float kPeakVariance = 30;
    public const float kPeakMin = 10;
    public const float kTerrainSize = 1920;
    public const float kTerrainDisplayOffset = 400;

	private Environment environment;
    public List<Terrain> terrainList;

	private int terrainDisplayId = -1;

	//===========================
	// Init
	//===========================

	protected override void OnInitialize()
	{
		base.OnInitialize();
	}

	//===========================
	// Terrain
	//===========================

	public void Set(Environment environment)
	{
		this.environment = environment;
	}

    public void Reset()
    {
        // Replaces the list with an empty one without destroying the existing pieces' objects,
        // unlike Clear.
        terrainList = new List<Terrain>();
    }

	public void Clear()
    {
		// Resetting to -1 makes the next DisplayTerrain call refresh visibility even for an
		// unchanged index.
		terrainDisplayId = -1;

		if (terrainList == null)
        {
            terrainList = new List<Terrain>();
        }
        else
		{
			for (int i = terrainList.Count - 1; i > -1; i--)
            {
                Terrain terrain = terrainList[i];
				GameObject.Destroy(terrain.gameObject);
			}
            terrainList.Clear();
		}
    }

    public void Generate()
    {
		Clear();
        AddTerrain();
    }

    public void AddTerrain()
    {
        Terrain previousTerrain = null;
        float start = 0;

        // The first piece is deployed with no predecessor, and later ones follow on from the last
        // piece in the list.
        if (terrainList.Count != 0)
        {
            previousTerrain = terrainList[terrainList.Count - 1];
            start = previousTerrain.xEnd;
        }

        Terrain terrain = ((GameObject)GameObject.Instantiate(Resources.Load("Terrain"))).GetComponent<Terrain>();
        terrain.Deploy(previousTerrain);
        environment.AddTerrain(terrain);

        terrainList.Add(terrain);
    }

	public float NearestPeakTo(float xPoint)
	{
		Terrain terrain = TerrainAtX(xPoint);
		return terrain.NearestPeakTo(xPoint);
	}

    public float NearestKeyTo(float xPoint)
    {
        Terrain terrain = TerrainAtX(xPoint);
		return terrain.NearestKeyTo(xPoint);
    }

    public float YPointForX(float xPoint)
    {
		Terrain terrain = TerrainAtX(xPoint);

		float yPoint = terrain.SegmentYValue(xPoint);
		// Subtracting 400 matches the 400 units Environment.AddTerrain moves each piece down.
		return yPoint - kTerrainDisplayOffset;
    }

    public Terrain TerrainAtX(float xPoint)
    {
        int index = TerrainIndexAtX(xPoint);

        // For x 5000, the index is floor(5000 / 1920) = 2, so pieces are added until the list
        // holds three.
        while (terrainList.Count <= index)
        {
            AddTerrain();
		}

        return terrainList[index];
    }

    public int TerrainIndexAtX(float xPoint)
    {
        return Mathf.FloorToInt(xPoint / kTerrainSize);
    }

    public void DisplayTerrain(int index)
    {
        // Nothing happens while the camera stays on the same piece. On a change, the list grows to
        // include index + 1, and only pieces index - 1 through index + 1 are shown.
        if (terrainDisplayId != index)
        {
            terrainDisplayId = index;

            while (terrainList.Count <= index + 1)
            {
                AddTerrain();
            }

            for (int i = 0; i < terrainList.Count; i++)
            {
                Terrain terrain = terrainList[i];

                if (i == index || i == (index - 1) || i == (index + 1))
                {
                    terrain.Show();
                }
                else
                {
                    terrain.Hide();
                }
            }
        }
    }

    private void ShowTerrain(int index)
    {
        if (index >= 0)
        {
            terrainList[index].Show();
        }
    }

}
