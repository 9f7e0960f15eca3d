// Missing game type, written from its callers: the parts of a spirit's mesh; while the spirit swings its hammer
// (or dashes) they are drawn on the hammer's sorting layer, above the opponent.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FightHammerLayering : MonoBehaviour
{
    [Serializable]
    public class Submesh
    {
        public MeshRenderer MeshRenderer;
        [NonSerialized]
        public string defaultLayer;
    }

    public List<Submesh> submeshes = new List<Submesh>();
    public string hammerLayer = "Hammer";

    void Awake()
    {
        // The prefab lists its parts; a bare spirit uses its own mesh renderers.
        if (submeshes.Count == 0)
        {
            foreach (MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>())
                submeshes.Add(new Submesh { MeshRenderer = meshRenderer });
        }
        foreach (Submesh submesh in submeshes)
            submesh.defaultLayer = submesh.MeshRenderer.sortingLayerName;
    }

    public void SetToHammerLayer()
    {
        foreach (Submesh submesh in submeshes)
            submesh.MeshRenderer.sortingLayerName = hammerLayer;
    }

    public void SetToDefaultLayer()
    {
        foreach (Submesh submesh in submeshes)
            submesh.MeshRenderer.sortingLayerName = submesh.defaultLayer;
    }
}
