using UnityEngine;
using System.Collections.Generic;

public class Terrain : MonoBehaviour {
    // A peak is at most this far from the next one.
    const float kMaxPeakGap = (TerrainManager.kPeakIntervalMin + TerrainManager.kPeakIntervalVariance) * TerrainManager.kSegmentSize;
    // How far a valley sinks below the lower of the two peaks around it.
    const float kValleyDepthMin = 60f;
    const float kValleyDepthMax = 200f;

    public float xStart;
    public float xEnd;

    // Height of the ground at each segment point, from xStart to xEnd.
    float[] points;

    // The peaks and the valleys between them that shape this piece; the first ones are
    // carried over from the previous piece so that the two join without a step.
    List<Vector2> keys = new List<Vector2>();
    List<Vector2> peaks = new List<Vector2>();

    public void Deploy(Terrain previous) {
        keys.Clear();
        peaks.Clear();

        if (previous == null) {
            xStart = 0;
            AddKey(new Vector2(xStart, PeakHeight()), true);
        } else {
            xStart = previous.xEnd;
            float carryFrom = xStart - kMaxPeakGap;
            foreach (Vector2 key in previous.keys) {
                if (key.x >= carryFrom) {
                    AddKey(key, previous.peaks.Contains(key));
                }
            }
        }
        xEnd = xStart + TerrainManager.kTerrainSize;

        while (keys[keys.Count - 1].x < xEnd) {
            AddNextPeak();
        }

        points = new float[TerrainManager.kTerrainIntervalCount + 1];
        for (int i = 0; i < points.Length; i++) {
            points[i] = KeyHeightAt(xStart + i * TerrainManager.kSegmentSize);
        }
    }

    void AddNextPeak() {
        Vector2 lastPeak = peaks[peaks.Count - 1];
        int gap = (int)TerrainManager.kPeakIntervalMin + Random.Range(0, (int)TerrainManager.kPeakIntervalVariance + 1);

        Vector2 peak = new Vector2(lastPeak.x + gap * TerrainManager.kSegmentSize, PeakHeight());

        float valleyY = Mathf.Min(lastPeak.y, peak.y) - Random.Range(kValleyDepthMin, kValleyDepthMax);
        Vector2 valley = new Vector2(lastPeak.x + (gap / 2) * TerrainManager.kSegmentSize,
            Mathf.Max(valleyY, TerrainManager.kPeakMin));

        AddKey(valley, false);
        AddKey(peak, true);
    }

    float PeakHeight() {
        float height = TerrainManager.kPeakY + Random.Range(-TerrainManager.kPeakVariance, TerrainManager.kPeakVariance);
        return Mathf.Max(height, TerrainManager.kPeakMin);
    }

    void AddKey(Vector2 key, bool isPeak) {
        keys.Add(key);
        if (isPeak) {
            peaks.Add(key);
        }
    }

    // Eases from one key to the next, so that peaks and valleys are flat at their key points.
    float KeyHeightAt(float x) {
        for (int i = 1; i < keys.Count; i++) {
            Vector2 from = keys[i - 1];
            Vector2 to = keys[i];
            if (x <= to.x) {
                float progress = Mathf.Clamp01((x - from.x) / (to.x - from.x));
                float eased = (1f - Mathf.Cos(progress * Mathf.PI)) * 0.5f;
                return from.y + (to.y - from.y) * eased;
            }
        }
        return keys[keys.Count - 1].y;
    }

    public float SegmentYValue(float x) {
        float position = (x - xStart) / TerrainManager.kSegmentSize;
        int index = Mathf.Clamp(Mathf.FloorToInt(position), 0, points.Length - 2);
        float progress = Mathf.Clamp01(position - index);
        return points[index] + (points[index + 1] - points[index]) * progress;
    }

    public float NearestPeakTo(float x) {
        return NearestTo(peaks, x);
    }

    public float NearestKeyTo(float x) {
        return NearestTo(keys, x);
    }

    float NearestTo(List<Vector2> list, float x) {
        float nearest = list[0].x;
        foreach (Vector2 key in list) {
            if (Mathf.Abs(key.x - x) < Mathf.Abs(nearest - x)) {
                nearest = key.x;
            }
        }
        return nearest;
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
}
