using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Manager for spawning particle effects within minigames.
/// </summary>
public class EffectManager : PrefabSingleton<EffectManager>
{
    private const string Root = "Prefabs/Particles/";
    private const string Fight = "Prefabs/Particles/Fight/";

    // Roots
    public GameObject OffenseParticle { get; private set; }
    public GameObject DefenseParticle { get; private set; }
    public GameObject SecondaryParticle { get; private set; }
    //-------------------------

    // Specials
    [SerializeField]
    private GameObject m_SuperMove;
    //-------------------------

    // Defense
    [SerializeField]
    private GameObject m_DefenseSmall;

    [SerializeField]
    private GameObject m_DefenseLarge;

    [SerializeField]
    private GameObject m_Takedown;
    //-------------------------

    // Submissions
    [SerializeField]
    private GameObject m_Submission;
    //-------------------------

    // Strikes
    [SerializeField]
    private GameObject m_ImpactTiny;

    [SerializeField]
    private GameObject m_ImpactSmall;

    [SerializeField]
    private GameObject m_ImpactLarge;

    [SerializeField]
    private GameObject m_TrailSmall;

    [SerializeField]
    private GameObject m_TrailMedium;

    [SerializeField]
    private GameObject m_TrailLarge;
    //-------------------------

    // Evade
    [SerializeField]
    private GameObject m_Evade;
    //-------------------------
    private TwoStageParticleHandler m_SpawnedSub;

    /// <summary>
    /// Spawn a particle effect based entirely on the prefab passed.
    /// </summary>
    /// <param name="effectPrefab">Prefab to spawn.</param>
    /// <returns>Spawned object.</returns>
    public GameObject Spawn(GameObject effectPrefab)
    {
        // Every Spawn overload here relies on this clone; a null prefab is not checked before it.
        GameObject effect = effectPrefab.Clone();
        return effect;
    }

    /// <summary>
    /// Spawn a particle effect based entirely on the prefab passed parented to the object passed.
    /// </summary>
    /// <param name="effectPrefab">Prefab to spawn.</param>
    /// <returns>Spawned object.</returns>
    public GameObject Spawn(GameObject effectPrefab, Transform parent)
    {
        GameObject spawned = Spawn(effectPrefab);

        if (spawned != null)
        {
            spawned.transform.parent = parent;
            spawned.transform.localPosition = Vector3.zero;
            // World rotation is zeroed after parenting, so the effect ignores the parent's
            // rotation.
            spawned.transform.eulerAngles = Vector3.zero;
            spawned.transform.localScale = Vector3.one;
            return spawned;
        }

        return null;
    }

    /// <summary>
    /// Spawn a particle effect based entirely on the prefab passed at a position relative to the main prefab.
    /// </summary>
    /// <param name="effectPrefab">Prefab to spawn.</param>
    /// <returns>Spawned object.</returns>
    public GameObject Spawn(GameObject effectPrefab, Vector3 position)
    {
        GameObject spawned = Spawn(effectPrefab);

        if (spawned != null)
        {
            spawned.transform.position = position;
            // Parented after placement, so the world position is kept and the effect sits under
            // the manager.
            spawned.transform.parent = transform;
            return spawned;
        }

        return null;
    }

    /// <summary>
    /// Spawn a particle effect based entirely on the prefab passed at a position relative to the main prefab parented to the object passed.
    /// </summary>
    /// <param name="effectPrefab">Prefab to spawn.</param>
    /// <returns>Spawned object.</returns>
    public GameObject Spawn(GameObject effectPrefab, Vector3 position, Transform parent)
    {
        GameObject effect = effectPrefab.Clone();
        effect.transform.parent = parent;
        // Here the position is local to the parent, unlike the overload that takes no parent.
        effect.transform.localPosition = position;
        return effect;
    }

    /// <summary>
    /// Spawn a particle effect based entirely on the prefab passed at a position relative to the main prefab parented to the object passed.
    /// </summary>
    /// <param name="effectPrefab">Prefab to spawn.</param>
    /// <returns>Spawned object.</returns>
    public GameObject Spawn(GameObject effectPrefab, Vector3 position, RectTransform parent)
    {
        GameObject effect = effectPrefab.Clone();
        effect.transform.SetParent(parent);
        effect.transform.localPosition = position;
        return effect;
    }

    /// <summary>
    /// Spawn a particle effect based entirely on the prefab passed at a position relative to the main prefab parented to the object passed.
    /// </summary>
    /// <param name="effectPrefab">Prefab to spawn.</param>
    /// <returns>Spawned object.</returns>
    public GameObject Spawn(GameObject effectPrefab, Vector3 position, Transform parent, Vector3 rotation)
    {
        GameObject effect = Spawn(effectPrefab, position, parent);
        effect.transform.localRotation = Quaternion.Euler(rotation);
        return effect;
    }

    /// <summary>
    /// Use a skill to spawn the correct particle effects.
    /// </summary>
    /// <param name="skill">Skill which has been used.</param>
    /// <param name="fighters">Fighters this effect is being used on.</param>
    /// <param name="onLeft">Is it the player using the skill?</param>
    /// <param name="damage">How much damage is this skill doing?</param>
    public void SpawnMoveParticle(Skill skill, CombatFighterManager fighters, bool onLeft, int damage)
    {
        ParticleInfo info = skill.MoveInfo.Particle;
        List<Transform> parents = fighters.GetAttachment(onLeft, info.AttachPoints);
        SpawnCorrectParticle(info, parents, damage);
    }

    /// <summary>
    /// Use a skill to spawn the correct particle effects.
    /// </summary>
    /// <param name="fighter">MinigameFighter this effect is being used on.</param>
    /// <param name="minigame">Which is the current minigame type.</param>
    /// <param name="discipline">Which is the current discipline.</param>
    /// <param name="state">What is the current state.</param>
    public void SpawnMinigameParticle(MinigameFighterController fighter, MinigameType minigame, Discipline discipline, int state)
    {
        string key = minigame.ToString().ToLower() + "-" + discipline.ToString().ToLower() + "-" + state;
        ParticleInfo info = Data.Instance.Combat.GetParticleInfo(key);

        if (info != null)
        {
            List<Transform> parents = info.AttachPoints.Extract(l => fighter.GetAttachPoint(l));
            SpawnCorrectParticle(info, parents, 1);
        }
    }

    /// <summary>
    /// Spawn the correct particle effect based on type and damage.
    /// </summary>
    /// <param name="info">Particle info.</param>
    /// <param name="parents">Parents for spawned effects.</param>
    /// <param name="damage">Amount of damage.</param>
    private void SpawnCorrectParticle(ParticleInfo info, List<Transform> parents, int damage)
    {
        // Cancels every pending timed spawn from earlier moves, including an unspawned submission,
        // so a new move wipes its predecessor's queued effects.
        StopAllCoroutines();
        switch (info.Type)
        {
            case ParticleType.Defense:
                // One defence effect per impact time; ImpactTimes, Offsets and parents must be
                // index-aligned or the timed callback throws.
                for (int i = 0; i < info.ImpactTimes.Count; i++)
                {
                    // Copied into locals so each delayed lambda captures its own index, not the
                    // shared loop variable.
                    int index = i;
                    ParticleInfo temp = info;
                    // Damage below 5 uses the small defence effect, 5 or more the large one.
                    GameObject mainParticle = damage < 5 ? m_DefenseSmall : m_DefenseLarge;
                    this.WaitFor(temp.ImpactTimes[index],
                        () =>
                        {
                            GameObject impact = Spawn(mainParticle, temp.Offsets[index], parents[index]);
                            impact.GetComponent<ParticleHandler>().Play();
                        }
                        );
                }
                break;
            case ParticleType.Submission:
                // Only one submission effect lives at a time; later submission moves are ignored
                // until StopSubmission clears it.
                if (m_SpawnedSub == null)
                {
                    this.WaitFor(info.ImpactTimes[0],
                        () =>
                        {
                            GameObject impact = Spawn(m_Submission, info.Offsets[0], parents[0]);
                            m_SpawnedSub = impact.GetComponent<TwoStageParticleHandler>();
                            m_SpawnedSub.Play();
                        }
                        );
                }
                break;
            case ParticleType.SuperMove:
                // Super moves are turned 180 degrees about Y.
                Impacts(info, parents, m_SuperMove, new Vector3(0, 180, 0), true);
                break;
            case ParticleType.Takedown:
                Debug.Log("Starting Takedown anim");

                this.WaitFor(info.ImpactTimes[0],
                        () =>
                        {
                            Debug.Log("Playing Takedown effect : " + info.AttachPoints[0] + " - " + parents[0].name);
                            GameObject impact = Spawn(m_Takedown, info.Offsets[0], parents[0]);
                            if (impact != null)
                            {
                                ParticleHandler handler = impact.GetComponent<ParticleHandler>();
                                if (handler != null)
                                {
                                    handler.Play();
                                    handler.LongStop();
                                }
                                else
                                {
                                    Debug.Log("handler is null");
                                }
                            }
                        }
                        );

                break;
            case ParticleType.Trail:
                // Trails are de-duplicated per attach point, so three hits on one hand give one
                // trail, while impacts still use the full list.
                List<Transform> trailParents = parents.Clone().Distinct().ToList();
                GameObject trail = m_TrailSmall;
                GameObject impactSolo = null;
                // Damage 0 or below: small trail with no impact; 1 to 4: medium trail and small
                // impact; 5 or more: large trail and large impact.
                if (damage > 0 && damage < 5)
                {
                    trail = m_TrailMedium;
                    impactSolo = m_ImpactSmall;
                }
                else if (damage >= 5)
                {
                    trail = m_TrailLarge;
                    impactSolo = m_ImpactLarge;
                }

                for (int i = 0; i < trailParents.Count; i++)
                {
                    Spawn(trail, Vector3.zero, trailParents[i]);
                }

                if (impactSolo != null)
                {
                    Impacts(info, parents, impactSolo, Vector3.zero, true);
                }
                break;
            case ParticleType.Basic:
                trailParents = parents.Clone().Distinct().ToList();
                for (int i = 0; i < trailParents.Count; i++)
                {
                    // Basic always shows a small trail and tiny impacts whatever the damage.
                    Spawn(m_TrailSmall, Vector3.zero, trailParents[i]);
                }
                Impacts(info, parents, m_ImpactTiny, Vector3.zero, true);
                break;
            case ParticleType.Evade:
                // Same timed, index-aligned spawning as Defense, using the evade effect.
                for (int i = 0; i < info.ImpactTimes.Count; i++)
                {
                    int index = i;
                    ParticleInfo temp = info;
                    this.WaitFor(temp.ImpactTimes[index],
                        () =>
                        {
                            GameObject impact = Spawn(m_Evade, temp.Offsets[index], parents[index]);
                            impact.GetComponent<ParticleHandler>().Play();
                        }
                        );
                }
                break;
        }
    }

    /// <summary>
    /// Have the effect spawn from each parent that it came with.
    /// </summary>
    /// <param name="info">Particle info.</param>
    /// <param name="parents">Parents for spawned effects.</param>
    /// <param name="prefab">Effect prefab to spawn.</param>
    /// <param name="drop">Drop the spawned effect from its parent after spawning.</param>
    private void Impacts(ParticleInfo info, List<Transform> parents, GameObject prefab, Vector3 rotation, bool drop = true)
    {
        List<Transform> impactParents = new List<Transform>();
        if (parents.Count == 1)
            info.ImpactTimes.ForEach(i => impactParents.Add(parents[0]));
        else
            impactParents = parents;

        for (int i = 0; i < info.ImpactTimes.Count; i++)
        {
            int index = i;
            ParticleInfo temp = info;
            List<Transform> tempRents = impactParents;
            this.WaitFor(temp.ImpactTimes[index], () =>
            {
                // If there are fewer offsets or parents than impact times, that hit is logged and
                // skipped instead of throwing.
                if (temp.Offsets.Count <= index || tempRents.Count <= index)
                {
                    Debug.LogError(("PARTICLE FAIL : " + temp.Offsets + " offsets - " + temp.AttachPoints + " Attach"));
                    return;
                }
                GameObject impact = Spawn(prefab, temp.Offsets[index], tempRents[index], rotation);
                if (impact != null)
                {
                    // Dropped effects stay where they hit instead of following the moving limb.
                    if (drop)
                        impact.transform.SetParent(null);

                    // The prefab must carry an EffectHandler on its root.
                    impact.GetComponent<EffectHandler>().Play();
                }
                else Debug.LogError("No Particle Available!!!");

            }
            );
        }
    }

    /// <summary>
    /// Stops the previously spawned submission particle effect.
    /// </summary>
    public void StopSubmission()
    {
        // Play advances the two-stage effect to its next stage; the field is cleared so a new
        // submission can spawn.
        if (m_SpawnedSub != null)
        {
            m_SpawnedSub.Play();
            m_SpawnedSub = null;
        }
    }
}
