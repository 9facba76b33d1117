/*
 * Holds eight fixed one-step Vector2 directions, four along the axes and four diagonal; the
 * diagonals are not normalized, so their length is about 1.41, not 1.
 */
using UnityEngine;

class CardinalDirection
{
    public static readonly Vector2 Up = new Vector2(0f, 1f);
    public static readonly Vector2 Down = new Vector2(0f, -1f);
    public static readonly Vector2 Right = new Vector2(1f, 0f);
    public static readonly Vector2 Left = new Vector2(-1f, 0f);
    public static readonly Vector2 UpRight = new Vector2(1f, 1f);
    public static readonly Vector2 UpLeft = new Vector2(-1f, 1f);
    public static readonly Vector2 DownRight = new Vector2(1f, -1f);
    public static readonly Vector2 DownLeft = new Vector2(-1f, -1f);
}
