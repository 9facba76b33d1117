/*
 * Outline settings for a spline, with a uniform Width, a per-index GetWidth and an antialiasing
 * width.
 */
using UnityEngine;

public interface ISplineOutline
{
    Spline.OutlineType Type { get; set; }
    Color StartColor { get; set; }
    Color EndColor { get; set; }
    float Width { get; set; }
    float GetWidth(int index);
    float AntialiasingWidth { get; set; }
    Spline.CornerType CornerType { get; set; }
}
