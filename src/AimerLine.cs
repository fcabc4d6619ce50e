/*
 * Builds a column of fifty arrows and scrolls them along their local Y axis, fading each by its
 * distance from the line's ends so the line appears to flow. Start creates and anchors the arrows
 * once. Set takes a length and redraws. Draw advances a shared phase on every call and reapplies
 * each arrow's position and color. Draw walks aimerArrowList, which only Start creates.
 */
using System.Collections.Generic;
using UnityEngine;

public class AimerLine : MonoBehaviour
{
    [SerializeField] private GameObject aimerArrowPrefab;

    private List<AimerArrow> aimerArrowList;
    private float lineLength;

    private float gap = 20;
    private float gapPadding = 30;
    private float progress;
    private float progressSpeed = 8;

    public Color color;

	private void Start()
    {
        aimerArrowList = new List<AimerArrow>();

		int count = 50;

        int i = count;
		while (i > 0)
		{
			i--;
            AimerArrow aimerArrow = GameObject.Instantiate(aimerArrowPrefab).GetComponent<AimerArrow>();
            aimerArrowList.Add(aimerArrow);

            aimerArrow.transform.SetParent(transform);
            aimerArrow.transform.localScale = Vector3.one;
            aimerArrow.transform.localPosition = Vector3.zero;

			// With count 50, d runs from -24 (i = 49) up to 25 (i = 0), so anchors span -480 to
			// 500 in steps of gap.
			float d = (count * 0.5f - i);
			aimerArrow.anchor = d * gap;
            aimerArrow.anchorIndex = d;
        }

        Set();
    }

    public void Set(float lineLength = 0)
    {
        // Sixty units come off the given length, clamped at zero, so any length up to 60 leaves
        // every arrow at alpha 0.
        lineLength -= 60;

        if (lineLength < 0)
        {
            lineLength = 0;        
        }

        this.lineLength = lineLength;

		Draw();
    }

    public void Draw()
    {
        // The loop wraps progress back into 0 to 1, so arrows shift by at most one gap and the
        // pattern repeats without a jump.
        progress += progressSpeed * Time.smoothDeltaTime;
        while (progress > 1)
        {
            progress -= 1;
        }

        float halfLineLength = lineLength * 0.5f;

        foreach (AimerArrow aimerArrow in aimerArrowList)
        {
			float pos = aimerArrow.anchor + (progress * gap);
			KJMath.SetY(aimerArrow, pos);

			// Alpha ramps over gapPadding: with halfLineLength 100, pos 85 gives distToDot 15 and
			// alpha 0.5, pos 70 or less gives 1, and anything beyond 100 gives 0.
			float distToDot = halfLineLength - Mathf.Abs(pos);
			float alpha = distToDot / gapPadding;

            if (alpha > 1)
            {
                alpha = 1;
            }

            if (distToDot < 0)
            {
                alpha = 0;
            }

			Color c = color;
            c.a = alpha;
            aimerArrow.SetAlpha(c);
        }

    }
}
