using UnityEngine;

/// <summary>
/// One spline control point, known by Index, with position and tangents in plain and Local forms,
/// plus a Smooth flag.
/// </summary>
public interface ISplinePoint
{
    int Index { get; }
    Vector3 Position { get; set; }
    Vector3 InTangent { get; set; }
    Vector3 OutTangent { get; set; }
    Vector3 PositionLocal { get; set; }
    Vector3 InTangentLocal { get; set; }
    Vector3 OutTangentLocal { get; set; }
    bool Smooth { get; set; }
}
