/*
 * Serializable pairing of an index with a particle GameObject; it has no logic.
 */
using UnityEngine;
using System;
[System.Serializable]
public class PercheminParticle : BaseC
{
    public int index;
    public GameObject Particles;
}
