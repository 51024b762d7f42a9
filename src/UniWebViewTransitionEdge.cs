/*
 * Transition edges, with None as the zero value and four sides.
 */
using UnityEngine;

public enum UniWebViewTransitionEdge
{
    None,
    Top,
    Left,
    Bottom,
    Right
}
