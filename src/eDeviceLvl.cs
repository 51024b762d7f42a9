/*
 * Two device levels: low is 0 and high is 1.
 */
using UnityEngine;

public enum eDeviceLvl
{
    low = 0,
    high = 1
}
