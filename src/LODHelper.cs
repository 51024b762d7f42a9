/*
 * Editor context-menu helper that gives each active child renderer its own LODGroup, with one LOD
 * level per entry in percents.
 */
using UnityEngine;
using System;


public class LODHelper : MonoBehaviour {

    [Range(0, 1)]
    public float[] percents;

    [ContextMenu("Auto Set")]
    void Excute()
    {
        var renders = GetComponentsInChildren<Renderer>();
        foreach (var render in renders)
        {
            SetLOD(render);
        }
    }

    void SetLOD(Renderer render)
    {
        var lodGroup = GetOrAddLODGroup(render.gameObject);
        var lods = new LOD[percents.Length];
        // Every level holds the same single renderer, so only the transition heights taken from
        // percents differ between levels.
        for (int i = 0; i < lods.Length; i++)
        {
            lods[i] = new LOD(percents[i], new Renderer[] { render });
        }
        lodGroup.SetLODs(lods);
           
        
    }

    LODGroup GetOrAddLODGroup(GameObject g)
    {
        var lodGroup = g.GetComponent<LODGroup>();
        if (lodGroup == null)
        {
            lodGroup = g.AddComponent<LODGroup>();
        }
        return lodGroup;
    }
}
