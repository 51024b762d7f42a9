/*
 * Two screen orientations, Portrait and LandScape, valued 0 and 1.
 */
using UnityEngine;

public enum UniWebViewOrientation
{
    Portrait,
    LandScape,
}
