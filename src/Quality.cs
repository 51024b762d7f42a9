/*
 * Quality tiers with explicit values that rise from Lowest (100) to Highest (500).
 */
using UnityEngine;

public enum Quality
{
    Lowest = 100,
    Poor = 190,
    Low = 200,
    Medium = 210,
    High = 300,
    Highest = 500,
}
