/*
 * Spawns named UI effects as children of the card this component sits on. At most one instance of
 * each name is active at a time. Prefabs are looked up by their GameObject name, live instances
 * are kept in m_ActiveEffects, and Stop and StopAllEffects take them back out of that list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Combat effect spawner, for sending off stuff you want to be a child of a card
///
/// </summary>
public class CombatCardEffects : MonoBehaviour
{
    [SerializeField] List<GameObject> m_Prefabs;

    Dictionary<string, GameObject> m_Effects;
    RectTransform m_Parent;

    List<UiEffect> m_ActiveEffects;

    private void Awake()
    {
        this.m_Parent = this.transform.ToRect();
        m_Effects = new Dictionary<string, GameObject>();
        // Dictionary.Add throws on a duplicate key, so two prefabs with the same name fail here.
        m_Prefabs.ForEach(p =>
        {
            m_Effects.Add(p.name, p);
        });

        m_ActiveEffects = new List<UiEffect>();
    }

    public void Play(string name)
    {
        // An unknown name is silently ignored.
        if (m_Effects.ContainsKey(name))
        {
            var effect = SpawnEffect(m_Effects[name]);
            if (effect != null)
            {
                effect.Play();
            }
        }
    }

    public void Stop(string name)
    {
        // Each StopEffect removes the effect it finds from the list, so the search eventually
        // returns null and the loop ends.
        for (var effect = FindEffect(name);
            effect != null;
            effect = FindEffect(name))
        {
            StopEffect(effect);
        }
    }

    public void StopAllEffects()
    {
        // The list is copied because StopEffect removes items from m_ActiveEffects, and changing a
        // list during its own ForEach throws.
        new List<UiEffect>(m_ActiveEffects).ForEach(fx => StopEffect(fx));
    }

    UiEffect FindEffect(string name)
    {
        return m_ActiveEffects.Find(fx => fx.name == name);
    }

    UiEffect SpawnEffect(GameObject prefab)
    {
        // Returns null when an active effect already matches the prefab's name, which keeps to one
        // instance per name.
        if (FindEffect(prefab.name) == null)
        {
            var effect = prefab.Clone<UiEffect>();
            var rect = effect.GetRect();
            rect.SetParent(m_Parent, false);
            // Zero position and size delta make the effect fill the card's rect exactly.
            rect.anchoredPosition = Vector2.zero;
            rect.sizeDelta = Vector2.zero;

            m_ActiveEffects.Add(effect);
            return effect;
        }

        return null;
    }

    void StopEffect(UiEffect fx)
    {
        if (fx != null)
        {
            m_ActiveEffects.Remove(fx);
            GameObject.Destroy(fx.gameObject);
            fx.Stop();
        }
    }
}
