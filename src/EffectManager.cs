/*
 * Shows pooled effect instances by type. Pop reuses an inactive child of that type's pool object,
 * or clones the EffectBox prefab into the pool. ShowEffect then restarts the effect's first
 * particle system and, in its overloads, moves the effect. Initialize must create and initialize
 * the EffectBox before any effect is requested. While QualityManager reports effects off, every
 * ShowEffect returns null.
 */
using PelbeLor.Library;
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : TMonoSingleton<EffectManager>
{
    public EffectBox m_effectBox;
    public Dictionary<EffectType, GameObject> m_effects = new Dictionary<EffectType, GameObject>();
    public Dictionary<EffectType, Transform> m_effectPools = new Dictionary<EffectType, Transform>();

    public override void Initialize()
    {
        // The box is loaded from Resources by path and kept as a child of this manager.
        GameObject effectBoxObject = Object.Instantiate(Resources.Load<GameObject>("Prefabs/EffectBox"));
        effectBoxObject.transform.SetParent(transform);
        m_effectBox = effectBoxObject.GetComponent<EffectBox>();
        m_effectBox.Initialize();
    }
    public override void Destroy()
    {
    }

    public virtual GameObject ShowEffect(EffectType effectType, Vector3 targetPosition)
    {
        GameObject effect = ShowEffect(effectType);
        if (effect == null)
        {
            return null;
        }

        effect.transform.position = targetPosition;
        return effect;
    }

    public virtual GameObject ShowEffect(EffectType effectType, Transform targetTransform)
    {
        GameObject effect = ShowEffect(effectType);
        if (effect == null)
        {
            return null;
        }

        // Only the position is copied once; the effect is not parented to the target, so it does
        // not follow the target afterwards.
        effect.transform.position = targetTransform.position;
        return effect;
    }

    public virtual GameObject ShowEffect(EffectType effectType)
    {
        GameObject effect = Pop(effectType);
        if (effect == null)
        {
            return null;
        }

        // Resetting time before Play makes a reused instance start from the beginning. Only the
        // first ParticleSystem found under the effect is restarted.
        ParticleSystem particle = effect.GetComponentInChildren<ParticleSystem>();
        if (particle != null)
        {
            particle.time = 0;
            particle.Play();
        }

        return effect;
    }

    private GameObject Pop(EffectType effectType)
    {
        if (!QualityManager.Instance.IsEffectOn()) {
            return null;
        }
        Transform effectPool = null;
        // Each effect type's pool is created on first request, named after the type and parented
        // under this manager.
        if (!m_effectPools.TryGetValue(effectType, out effectPool))
        {
            effectPool = new GameObject(effectType.ToString()).transform;
            effectPool.transform.SetParent(transform);
            m_effectPools.Add(effectType, effectPool);
        }

        // An instance returns to the pool by being deactivated elsewhere. The first inactive child
        // is reactivated with its transform reset, and the pool never shrinks.
        foreach (Transform effect in effectPool)
        {
            if (!effect.gameObject.activeSelf)
            {
                effect.gameObject.SetActive(true);
                effect.transform.position = Vector3.zero;
                effect.transform.rotation = Quaternion.identity;
                effect.transform.localScale = Vector3.one;
                return effect.gameObject;
            }
        }

        // When no pooled instance is free, a new one is cloned from the box's prefab. A missing or
        // null prefab yields null and creates nothing.
        GameObject source = m_effectBox.TryGetResources(effectType);
        if (source == null)
        {
            return null;
        }
        GameObject newEffect = Object.Instantiate(source);
        newEffect.transform.SetParent(effectPool);
        // A fresh clone gets the same reset as a reused one, so callers always start from the
        // origin with identity rotation and unit scale.
        newEffect.transform.position = Vector3.zero;
        newEffect.transform.rotation = Quaternion.identity;
        newEffect.transform.localScale = Vector3.one;
        return newEffect;
    }
}
