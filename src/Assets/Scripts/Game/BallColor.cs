/*
 * Pairs a numeric color index, compared and queued elsewhere, with its display color.
 */
using UnityEngine;

[System.Serializable]
public class BallColor
{
    public int colorIndex;
    public Color color;
}
