/*
 * Describes spirit animations and the particles attached to them. SpiritAnimation holds lists of
 * animation types, cycles, speeds, loop flags and particle lists, and each ParticleAnimationList
 * holds ParticleAnimation entries that load their prefab lazily from Resources by path. CleanUp
 * walks down this chain and clears every cached prefab, so the next access loads it again.
 */
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class ParticleAnimationList
{
    public List<ParticleAnimation> particleList;

    /// <summary>
    /// Fills the list with `length` new entries, so indices 0 to length-1 can be used right away.
    /// </summary>
    public ParticleAnimationList(int length)
    {
        particleList = new List<ParticleAnimation>();

        for (int i = 0; i < length; i++)
            particleList.Add(new ParticleAnimation());
    }

    public void CleanUp()
    {
        for (int i = 0; i < particleList.Count; i++)
        {
            // Null entries are skipped; setting Particle to null clears the cached prefab but
            // keeps the path string.
            if (particleList[i] != null)
                particleList[i].Particle = null;
        }
    }
}

[System.Serializable]
public class ParticleAnimation
{
    public string particle;
    private GameObject _particle;
    public bool denyBone;
    public string bone;
    public bool attached;
    public int boneSelectorId;
    public int keyEvent;
    public Vector3 position = Vector3.zero;

    public GameObject Particle
    {
        get
        {
            // Loads on first access and again after CleanUp; a null result is not kept, so each
            // later read tries the load again.
            if (_particle == null)
                _particle = Resources.Load<GameObject>(particle);
            return _particle;
        }
        set
        {
            _particle = value;
        }
    }

    public ParticleAnimation Clone()
    {
        // Shallow copy: the clone shares the same cached prefab reference.
        return this.MemberwiseClone() as ParticleAnimation;
    }

    public override bool Equals(object obj)
    {
        ParticleAnimation p = (ParticleAnimation)obj;
        // Reading Particle on both sides can trigger a Resources load during the comparison.
        return particle == p.particle && bone == p.bone && attached == p.attached && denyBone == p.denyBone && boneSelectorId == p.boneSelectorId && keyEvent == p.keyEvent && position == p.position && Particle == p.Particle;
    }

    public override int GetHashCode()
    {
        return 0;
    }
}

[System.Serializable]
public class SpiritAnimation : BaseC
{
    public enum Animations { Atk, Def, Hurt, SuperHurt, JinRaiAtk, JinRaiMag, CorpToCorp, Dash, DashBack, Run, Chain, Idle, Ko, Boost, Revive, JinRaiDef, Custom, HammerJump, Shield, JinRaiMagBad,HammerDash};
    public enum Actions { AtkOk, AtkNok, Def, Hurt, EqOk, EqNok, Ko, JinRaiAtk, JinRaiDef, JinRaiMag, JinRaiClass, Wait, Tap, Hammer, Shield,Revive, Atk, ShougekiAtk, ShougekiDef }
    public List<Animations> animationsType;
    public bool isInvocation;
    public Actions action;
    public List<int> cycles;
    public List<float> speeds;
    public List<ParticleAnimationList> particles;
    public int animationsCount;
    public List<bool> infiniteLoop;
    public bool needMove;

    public void CleanUp()
    {
        for (int i = 0; i < particles.Count; i++)
            particles[i].CleanUp();
    }
}
