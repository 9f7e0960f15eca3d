/*
 * Pre-builds inactive copies of particle effects for fight animations and hands them out by
 * action, growing a pool whenever all its copies are active. SetPrefabs runs as a coroutine: it
 * sorts each SpiritAnimation's particle definitions into per-action lists, creates one copy per
 * frame, builds shared impact-effect pools for projectiles found among them, and sets isReady when
 * done. GetObject and GetProjectileImpact then return the first inactive copy or clone a new one.
 * JinRai actions go through GetJinraiPolled, which picks a list from the player's last chosen
 * symbol.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using UnityEngine;

public class ObjectPooler : MonoBehaviour {
    /// <summary>
    /// One pooled effect: a clone of the ParticleAnimation that GetObject matches against, its
    /// pre-built instances, and a spawn position that is Vector3.zero when none was recorded.
    /// </summary>
    public class PolledParticle {
        #region Public-Variables

        public ParticleAnimation particleAnim = new ParticleAnimation();
        public List<GameObject> instantiedObjects = new List<GameObject>();
        public Vector3 originalPosition = Vector3.zero;

        #endregion
    }

    #region Public-Variables

    /// <summary>
    /// Set only at the end of SetPrefabs, so it stays false until every animation's instances and
    /// impacts have been built over the frames.
    /// </summary>
    public bool isReady;

    #endregion


    #region Private-Variables

    /// <summary>
    /// Keyed by the name of an instantiated projectile object; each list holds impact effect copies
    /// handed out by GetProjectileImpact.
    /// </summary>
    public Dictionary<string, List<GameObject>> projectileImpacts = new Dictionary<string, List<GameObject>>();

    public List<PolledParticle> atkOk = new List<PolledParticle>(),
        atknOk = new List<PolledParticle>(),
        eqOk = new List<PolledParticle>(),
        eqNok = new List<PolledParticle>();

    public List<PolledParticle> jinRai1 = new List<PolledParticle>();
    public List<PolledParticle> jinRai2 = new List<PolledParticle>();
    public List<PolledParticle> jinRai3 = new List<PolledParticle>();

    public List<PolledParticle> hurt = new List<PolledParticle>(),
        def = new List<PolledParticle>(),
        ko = new List<PolledParticle>();

    public List<PolledParticle> hammer = new List<PolledParticle>();
    public List<PolledParticle> shield = new List<PolledParticle>();

    #endregion

    /// <summary>
    /// Must be run with StartCoroutine, because it creates one instance per frame through
    /// InstantiateObjectArray.
    /// </summary>
    public IEnumerator SetPrefabs(SpiritAnimation[] animations) {
        for (int i = 0; i < animations.Length; i++) {
            List<PolledParticle> polled = new List<PolledParticle>();
            // Actions without a case keep this count and the local list created above, which no
            // field holds; so do JinRai actions once all three JinRai lists are filled.
            int instanceCount = 1;
            switch (animations[i].action) {
                case SpiritAnimation.Actions.AtkOk:
                    polled = atkOk;
                    instanceCount = 8;
                    break;

                case SpiritAnimation.Actions.Hammer:
                    polled = hammer;
                    instanceCount = 1;
                    break;

                case SpiritAnimation.Actions.Shield:
                    polled = shield;
                    instanceCount = 1;
                    break;

                case SpiritAnimation.Actions.AtkNok:
                    polled = atknOk;
                    instanceCount = 8;
                    break;

                case SpiritAnimation.Actions.Def:
                    polled = def;
                    instanceCount = 8;
                    break;

                case SpiritAnimation.Actions.Hurt:
                    polled = hurt;
                    instanceCount = 8;
                    break;

                case SpiritAnimation.Actions.EqOk:
                    polled = eqOk;
                    instanceCount = 1;
                    break;

                case SpiritAnimation.Actions.EqNok:
                    polled = eqNok;
                    instanceCount = 1;
                    break;

                case SpiritAnimation.Actions.JinRaiAtk:
                    // Each JinRai animation takes the first of jinRai1, jinRai2 and jinRai3 that
                    // is still empty. GetJinraiPolled reads these back as Rock, Paper and
                    // Scissors, so JinRai animations have to arrive in that order. An animation
                    // without particles still adds a null entry and so uses up a list.
                    if (jinRai1.Count == 0) {
                        polled = jinRai1;
                    } else if (jinRai2.Count == 0) {
                        polled = jinRai2;
                    } else if (jinRai3.Count == 0) {
                        polled = jinRai3;
                    } else {
                        instanceCount = 1;
                    }

                    break;

                case SpiritAnimation.Actions.JinRaiDef:
                    if (jinRai1.Count == 0) {
                        polled = jinRai1;
                    } else if (jinRai2.Count == 0) {
                        polled = jinRai2;
                    } else if (jinRai3.Count == 0) {
                        polled = jinRai3;
                    } else {
                        instanceCount = 1;
                    }

                    break;

                case SpiritAnimation.Actions.JinRaiMag:
                          if (jinRai1.Count == 0) {
                              polled = jinRai1;
                          } else if (jinRai2.Count == 0) {
                              polled = jinRai2;
                          } else if (jinRai3.Count == 0) {
                              polled = jinRai3;
                          } else {
                              instanceCount = 1;
                          }

                        break;

                    case SpiritAnimation.Actions.JinRaiClass:
                          if (jinRai1.Count == 0) {
                              polled = jinRai1;
                          } else if (jinRai2.Count == 0) {
                              polled = jinRai2;
                          } else if (jinRai3.Count == 0) {
                              polled = jinRai3;
                          } else {
                              instanceCount = 1;
                          }

                          break;

                case SpiritAnimation.Actions.Ko:
                    polled = ko;
                    instanceCount = 1;
                    break;
            }

            if (animations[i].particles != null) {
                List<GameObject> particleObjects = null;
                Projectile projTemp = null;
                Vector3 localOriginalPosition = Vector3.zero;
                for (int j = 0; j < animations[i].particles.Count; j++) {
                    for (int k = 0; k < animations[i].particles[j].particleList.Count; k++) {
                        // Yielding the nested enumerator makes this coroutine wait until all
                        // copies exist; the callback then hands them over as a list.
                        yield return InstantiateObjectArray(instanceCount,
                            animations[i].particles[j].particleList[k].Particle,
                            delegate(GameObject[] array) { particleObjects = array.ToList(); });

                        // With denyBone, the prefab's own world position is kept for later clones
                        // to spawn at; otherwise zero marks that no fixed position applies.
                        if (animations[i].particles[j].particleList[k].denyBone) {
                            localOriginalPosition = animations[i].particles[j].particleList[k].Particle.transform.position;
                        } else {
                            localOriginalPosition = Vector3.zero;
                        }
                        
                        for (int pO = 0; pO < particleObjects.Count; ++pO) {
                            // Clones of one prefab share a name. So impact copies are built once
                            // per projectile name, by the first clone whose Projectile has a
                            // particleShock, and every later clone with that name reuses them.
                            if (particleObjects[pO] != null &&
                                projectileImpacts.ContainsKey(particleObjects[pO].name) == false) {
                                projTemp = particleObjects[pO].GetComponent<Projectile>();
                                if (projTemp != null && projTemp.particleShock != null) {
                                    GameObject[] projObjectTemp = null;
                                    yield return InstantiateObjectArray(instanceCount, projTemp.particleShock,
                                        delegate(GameObject[] array) { projObjectTemp = array; });

                                    if (projObjectTemp != null) {
                                        // projTemp.name is its GameObject's name, the same key
                                        // checked above.
                                        projectileImpacts.Add(projTemp.name, projObjectTemp.ToList());
                                    }
                                }
                            }
                        }

                        // One entry per particle definition, all added to the list chosen for this
                        // animation's action.
                        polled.Add(new PolledParticle() {
                            particleAnim = animations[i].particles[j].particleList[k].Clone(),
                            instantiedObjects = particleObjects,
                            originalPosition = localOriginalPosition
                        });
                    }
                }
            } else {
                // The null entry keeps the slot taken; GetObject's search skips null entries.
                polled.Add(null);
            }
        }

        isReady = true;
        yield return null;
    }

    /// <summary>
    /// Builds count inactive copies parked at (1000, 1000, 0), one per frame, and tags each copy's
    /// textures if it has a TextureMemoryTagger. When obj is null the callback still gets an array
    /// of count null entries.
    /// </summary>
    private IEnumerator InstantiateObjectArray(int count, GameObject obj, Action<GameObject[]> copyFunction) {
        GameObject[] objectArray = new GameObject[count];
        if (obj != null) {
            for (int j = 0; j < count; j++) {
                objectArray[j] =
                    Instantiate(obj, new Vector3(1000, 1000, 0), Quaternion.identity) as GameObject;
                objectArray[j].SetActive(false);
                TextureMemoryTagger Tagger = objectArray[j].GetComponent<TextureMemoryTagger>();
                if (Tagger != null) {
                    Tagger.TagTextures();
                }

                // Waiting for end of frame after each copy spreads the instantiation cost across
                // frames.
                yield return new WaitForEndOfFrame();
            }
        }

        copyFunction(objectArray);
        yield return null;
    }

    /// <summary>
    /// Returns the first inactive instance in the entry matching the action and animation, or
    /// appends and returns a new clone of that entry's last instance. An instance counts as free
    /// only while inactive, so a caller has to activate it while it is in use and deactivate it to
    /// give it back.
    /// </summary>
    public GameObject GetObject(SpiritAnimation.Actions action, ParticleAnimation animation, Player player) {
        List<PolledParticle> polled = new List<PolledParticle>();
        switch (action) {
            case SpiritAnimation.Actions.AtkOk:
                polled = atkOk;
                break;

            case SpiritAnimation.Actions.Hammer:
                polled = hammer;
                break;

            case SpiritAnimation.Actions.Shield:
                polled = shield;
                break;

            case SpiritAnimation.Actions.AtkNok:
                polled = atknOk;
                break;

            case SpiritAnimation.Actions.Def:
                polled = def;
                break;

            case SpiritAnimation.Actions.Hurt:
                polled = hurt;
                break;

            case SpiritAnimation.Actions.EqOk:
                polled = eqOk;
                break;

            case SpiritAnimation.Actions.EqNok:
                polled = eqNok;
                break;

            case SpiritAnimation.Actions.JinRaiAtk:
                polled = GetJinraiPolled(player);
                break;

            case SpiritAnimation.Actions.JinRaiDef:
                polled = GetJinraiPolled(player);
                break;

            case SpiritAnimation.Actions.JinRaiMag:
                polled = GetJinraiPolled(player);
                break;

            case SpiritAnimation.Actions.JinRaiClass:
                polled = GetJinraiPolled(player);
                break;

            case SpiritAnimation.Actions.Ko:
                polled = ko;
                break;
        }

        try {
            // Matching uses ParticleAnimation.Equals against the clones stored by SetPrefabs. No
            // match, a null JinRai list or an action without a case each raise an exception; the
            // catch below logs it and the method returns null.
            PolledParticle polledParticle = polled.Find(p => p != null && p.particleAnim.Equals(animation));
            List<GameObject> gameObjects = polledParticle.instantiedObjects;
            for (int g = 0; g < gameObjects.Count; ++g) {
                if (gameObjects[g] != null && !gameObjects[g].activeInHierarchy) {
                    return gameObjects[g];
                }
            }

            // The pool grows by one each time every instance is active; the new clone starts at
            // (1000, 1000, 0).
            gameObjects.Add(
                Instantiate(gameObjects[gameObjects.Count - 1], new Vector3(1000, 1000, 0), Quaternion.identity) as
                    GameObject);

            // A zero originalPosition is read as none recorded, so a recorded position exactly at
            // the origin is ignored too.
            if (polledParticle.originalPosition != Vector3.zero) {
                gameObjects[gameObjects.Count - 1].transform.position = polledParticle.originalPosition;
            }
            return gameObjects[gameObjects.Count - 1];
        } catch (Exception e) {
            Debug.LogError("Failed to find Animation Object of " + action + " for " + player + ". Reason = " +
                           e.Message + "\n" + e.StackTrace);
        }

        return null;
    }

    /// <summary>
    /// Uses the same reuse rule as GetObject: the first inactive copy, or else a clone of the last
    /// copy appended to the list. A name with no list throws NotExistException instead of returning
    /// null.
    /// </summary>
    public GameObject GetProjectileImpact(string projectileScriptName) {
        List<GameObject> polled;
        projectileImpacts.TryGetValue(projectileScriptName, out polled);

        if (polled == null) {
            throw new NotExistException();
        }

        for (int e = 0; e < polled.Count; ++e) {
            if (!polled[e].activeInHierarchy) {
                return polled[e];
            }
        }

        projectileImpacts[projectileScriptName].Add(
            Instantiate(polled[polled.Count - 1], new Vector3(1000, 1000, 0), Quaternion.identity) as
                GameObject);
        // polled is the same list stored in the dictionary, so its last element is the clone just
        // added.
        return polled[polled.Count - 1];
    }

    /** JINRAI ANIMATIONS **/
    private List<PolledParticle> GetJinraiPolled(Player player) {
        // Any player value other than P1 reads the P2 choice. A symbol other than Rock, Paper or
        // Scissors gives null, which GetObject's catch handles.
        Symbol.SymbolType choosen = player == Player.P1 ? FightSystem.instance.LastChoosenJinraiP1 : FightSystem.instance.LastChoosenJinraiP2;
        switch (choosen) {
            case Symbol.SymbolType.Rock:
                return jinRai1;
            case Symbol.SymbolType.Paper:
                return jinRai2;
            case Symbol.SymbolType.Scissors:
                return jinRai3;
        }

        return null;
    }

    /// <summary>
    /// Empties all twelve pool lists and the impact dictionary, dropping references only; the
    /// pooled GameObjects are not destroyed here.
    /// </summary>
    private void OnDestroy() {
        for (int i = 0; i < atkOk.Count; ++i) {
            atkOk[i] = null;
        }

        atkOk.Clear();

        for (int i = 0; i < atknOk.Count; ++i) {
            atknOk[i] = null;
        }

        atknOk.Clear();

        for (int i = 0; i < eqOk.Count; ++i) {
            eqOk[i] = null;
        }

        eqOk.Clear();

        for (int i = 0; i < eqNok.Count; ++i) {
            eqNok[i] = null;
        }

        eqNok.Clear();

        for (int i = 0; i < jinRai1.Count; ++i) {
            jinRai1[i] = null;
        }

        jinRai1.Clear();

        for (int i = 0; i < jinRai2.Count; ++i) {
            jinRai2[i] = null;
        }

        jinRai2.Clear();

        for (int i = 0; i < jinRai3.Count; ++i) {
            jinRai3[i] = null;
        }

        jinRai3.Clear();

        for (int i = 0; i < hurt.Count; ++i) {
            hurt[i] = null;
        }

        hurt.Clear();

        for (int i = 0; i < def.Count; ++i) {
            def[i] = null;
        }

        def.Clear();

        for (int i = 0; i < ko.Count; ++i) {
            ko[i] = null;
        }

        ko.Clear();

        for (int i = 0; i < hammer.Count; ++i) {
            hammer[i] = null;
        }

        hammer.Clear();

        for (int i = 0; i < shield.Count; ++i) {
            shield[i] = null;
        }

        shield.Clear();

        foreach (var kv in projectileImpacts) {
            for (int i = 0; i < kv.Value.Count; ++i) {
                kv.Value[i] = null;
            }

            kv.Value.Clear();
        }

        projectileImpacts.Clear();
    }
}
