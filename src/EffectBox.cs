/*
 * Holds one prefab reference per effect, assigned on the component. Initialize exposes them as a
 * map from EffectType to prefab. EffectManager instantiates this object from a prefab, calls
 * Initialize once, and then asks TryGetResources for the source prefab it clones into its pools.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectBox : MonoBehaviour 
{
    /// <summary>
    /// Initialize registers each field below under the EffectType member of the same name. A field
    /// left unassigned is stored as null, and a lookup for it then returns null, the same as a
    /// missing key.
    /// </summary>
    public GameObject DefaultExplosion;
    public GameObject NormalExplosion;
    public GameObject Missile;
    public GameObject BombExplosion;
    public GameObject MissileMissileAnimation;
    public GameObject SuperBombExplosion;
    public GameObject SuperBombAnimation;
    public GameObject BombMissile;
    public GameObject BombMissileAnimation;
    public GameObject Light;
    public GameObject LightningSource;
    public GameObject TrailParticle;
    public GameObject SuperNova;
    public GameObject BubbleExplosion;
    public GameObject Icemoke1;
    public GameObject Icemoke2;
    public GameObject FlyingToast;
    public GameObject ToasterOverlayAnimation;
    public GameObject TimebombExplosion;
    public GameObject FlyingBeachball;
    public GameObject FlyingBubble;
    public GameObject SiloSmoke;
    public GameObject ScoreEffect;
    public GameObject TeleportEffect;
    public GameObject MultiLifeTileExplosion;
    public GameObject MagicBoxExplosion;
    public GameObject DefaultWrapperExplosion;
    public GameObject BigMultilayeredObjectDecrease;
    public GameObject BigMultilayeredObjectFlying;
    public GameObject BigMultilayeredObjectExplosion;
    public GameObject NormalLightObjectExplosion;
    public GameObject IceExplosion;
    public GameObject SinglelayeredHeavyObjectExplosion;
    /// <summary>
    /// The heavy-object explosions exist as a base entry and as per-variant entries, each under its
    /// own EffectType key. The caller must pick the variant key itself; nothing here falls back to
    /// the base entry.
    /// </summary>
    public GameObject SinglelayeredHeavyObjectExplosionMyMelody;
    public GameObject SinglelayeredHeavyObjectExplosionKeroppi;
    public GameObject SinglelayeredHeavyObjectExplosionTuxedoSam;
    public GameObject SinglelayeredHeavyObjectExplosionXO;
    public GameObject SinglelayeredHeavyObjectExplosionPurin;
    public GameObject SinglelayeredHeavyObjectExplosionKitty;
    public GameObject DurableLightObjectExplosion;
    public GameObject MergeObjectExplosion;
    /// <summary>
    /// The numbered light-object explosions are three separate keys; nothing here picks among them.
    /// </summary>
    public GameObject MultilayeredLightObjectExplosion1;
    public GameObject MultilayeredLightObjectExplosion2;
    public GameObject MultilayeredLightObjectExplosion3;
    /// <summary>
    /// The in-game item effects are registered like every other field, one key each.
    /// </summary>
    public GameObject IngameItemHammer;
    public GameObject IngameItemCupid;
    public GameObject IngameItemMagicHat;
    public GameObject IngameItemMirrorBall;
    public GameObject IngameItemRandomItem;
    public GameObject CupidTrailParticle;
    public GameObject NormalTileToItem;
    public GameObject UnderlayerExplosion;
    public GameObject Change;
    public GameObject MultilayeredHeavyObjectExplosion;
    public GameObject MultilayeredHeavyObjectExplosionMyMelody;
    public GameObject MultilayeredHeavyObjectExplosionKeroppi;
    public GameObject MultilayeredHeavyObjectExplosionTuxedoSam;
    public GameObject MultilayeredHeavyObjectExplosionXO;
    public GameObject MultilayeredHeavyObjectExplosionPurin;
    public GameObject MultilayeredHeavyObjectExplosionKitty;
    public GameObject GoalEffect;
    public GameObject TrailParticleAfterBlackhole;
    public GameObject GoalEffectAfterBlackhole;
    public GameObject AppleDecreaseEffect;
    public GameObject AwesomeEffect;
    public GameObject FlyingMissionObject;
    public GameObject FlyingMissionObjectArrived;
    public GameObject SkillUseBackgroundEffect;
    public GameObject SkillTrailEffect;
    public GameObject SkillTargetEffect;

    /// <summary>
    /// Created at declaration, so the map exists but is empty until Initialize runs. The public
    /// field and the property return the same instance, so a caller can change the registered
    /// prefabs.
    /// </summary>
    public Dictionary<EffectType, GameObject> m_effects = new Dictionary<EffectType, GameObject>();

    /// <summary>
    /// Returns the same dictionary as m_effects, not a copy.
    /// </summary>
    public Dictionary<EffectType, GameObject> Effects
    {
        get { return m_effects; }
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException on an existing key. A second call therefore fails on
    /// its first line and leaves the map as the first call filled it, so call this once. Adding an
    /// effect needs a field, an EffectType member and a line here; without the line, lookups for
    /// that type return null.
    /// </summary>
    public void Initialize()
    {
        m_effects.Add(EffectType.DefaultExplosion, DefaultExplosion);
        m_effects.Add(EffectType.NormalExplosion, NormalExplosion);
        m_effects.Add(EffectType.Missile, Missile);
        m_effects.Add(EffectType.BombExplosion, BombExplosion);
        m_effects.Add(EffectType.MissileMissileAnimation, MissileMissileAnimation);
        m_effects.Add(EffectType.SuperBombExplosion, SuperBombExplosion);
        m_effects.Add(EffectType.SuperBombAnimation, SuperBombAnimation);
        m_effects.Add(EffectType.BombMissile, BombMissile);
        m_effects.Add(EffectType.BombMissileAnimation, BombMissileAnimation);
        m_effects.Add(EffectType.Light, Light);
        m_effects.Add(EffectType.LightningSource, LightningSource);
        m_effects.Add(EffectType.TrailParticle, TrailParticle);
        m_effects.Add(EffectType.SuperNova, SuperNova);
        m_effects.Add(EffectType.BubbleExplosion, BubbleExplosion);
        m_effects.Add(EffectType.Icemoke1, Icemoke1);
        m_effects.Add(EffectType.Icemoke2, Icemoke2);
        m_effects.Add(EffectType.FlyingToast, FlyingToast);
        m_effects.Add(EffectType.ToasterOverlayAnimation, ToasterOverlayAnimation);
        m_effects.Add(EffectType.TimebombExplosion, TimebombExplosion);
        m_effects.Add(EffectType.FlyingBeachball, FlyingBeachball);
        m_effects.Add(EffectType.FlyingBubble, FlyingBubble);
        m_effects.Add(EffectType.SiloSmoke, SiloSmoke);
        m_effects.Add(EffectType.ScoreEffect, ScoreEffect);
        m_effects.Add(EffectType.TeleportEffect, TeleportEffect);
        m_effects.Add(EffectType.MultiLifeTileExplosion, MultiLifeTileExplosion);
        m_effects.Add(EffectType.MagicBoxExplosion, MagicBoxExplosion);
        m_effects.Add(EffectType.DefaultWrapperExplosion, DefaultWrapperExplosion);
        m_effects.Add(EffectType.BigMultilayeredObjectDecrease, BigMultilayeredObjectDecrease);
        m_effects.Add(EffectType.BigMultilayeredObjectFlying, BigMultilayeredObjectFlying);
        m_effects.Add(EffectType.BigMultilayeredObjectExplosion, BigMultilayeredObjectExplosion);
        m_effects.Add(EffectType.NormalLightObjectExplosion, NormalLightObjectExplosion);
        m_effects.Add(EffectType.IceExplosion, IceExplosion);
        m_effects.Add(EffectType.SinglelayeredHeavyObjectExplosion, SinglelayeredHeavyObjectExplosion);
        m_effects.Add(EffectType.SinglelayeredHeavyObjectExplosionMyMelody, SinglelayeredHeavyObjectExplosionMyMelody);
        m_effects.Add(EffectType.SinglelayeredHeavyObjectExplosionKeroppi, SinglelayeredHeavyObjectExplosionKeroppi);
        m_effects.Add(EffectType.SinglelayeredHeavyObjectExplosionTuxedoSam, SinglelayeredHeavyObjectExplosionTuxedoSam);
        m_effects.Add(EffectType.SinglelayeredHeavyObjectExplosionXO, SinglelayeredHeavyObjectExplosionXO);
        m_effects.Add(EffectType.SinglelayeredHeavyObjectExplosionPurin, SinglelayeredHeavyObjectExplosionPurin);
        m_effects.Add(EffectType.SinglelayeredHeavyObjectExplosionKitty, SinglelayeredHeavyObjectExplosionKitty);
        m_effects.Add(EffectType.DurableLightObjectExplosion, DurableLightObjectExplosion);
        m_effects.Add(EffectType.MergeObjectExplosion, MergeObjectExplosion);
        m_effects.Add(EffectType.MultilayeredLightObjectExplosion1, MultilayeredLightObjectExplosion1);
        m_effects.Add(EffectType.MultilayeredLightObjectExplosion2, MultilayeredLightObjectExplosion2);
        m_effects.Add(EffectType.MultilayeredLightObjectExplosion3, MultilayeredLightObjectExplosion3);
        m_effects.Add(EffectType.IngameItemHammer, IngameItemHammer);
        m_effects.Add(EffectType.IngameItemCupid, IngameItemCupid);
        m_effects.Add(EffectType.IngameItemMagicHat, IngameItemMagicHat);
        m_effects.Add(EffectType.IngameItemMirrorBall, IngameItemMirrorBall);
        m_effects.Add(EffectType.IngameItemRandomItem, IngameItemRandomItem);
        m_effects.Add(EffectType.CupidTrailParticle, CupidTrailParticle);
        m_effects.Add(EffectType.NormalTileToItem, NormalTileToItem);
        m_effects.Add(EffectType.UnderlayerExplosion, UnderlayerExplosion);
        m_effects.Add(EffectType.Change, Change);
        m_effects.Add(EffectType.MultilayeredHeavyObjectExplosion, MultilayeredHeavyObjectExplosion);
        m_effects.Add(EffectType.MultilayeredHeavyObjectExplosionMyMelody, MultilayeredHeavyObjectExplosionMyMelody);
        m_effects.Add(EffectType.MultilayeredHeavyObjectExplosionKeroppi, MultilayeredHeavyObjectExplosionKeroppi);
        m_effects.Add(EffectType.MultilayeredHeavyObjectExplosionTuxedoSam, MultilayeredHeavyObjectExplosionTuxedoSam);
        m_effects.Add(EffectType.MultilayeredHeavyObjectExplosionXO, MultilayeredHeavyObjectExplosionXO);
        m_effects.Add(EffectType.MultilayeredHeavyObjectExplosionPurin, MultilayeredHeavyObjectExplosionPurin);
        m_effects.Add(EffectType.MultilayeredHeavyObjectExplosionKitty, MultilayeredHeavyObjectExplosionKitty);
        m_effects.Add(EffectType.GoalEffect, GoalEffect);
        m_effects.Add(EffectType.TrailParticleAfterBlackhole, TrailParticleAfterBlackhole);
        m_effects.Add(EffectType.GoalEffectAfterBlackhole, GoalEffectAfterBlackhole);
        m_effects.Add(EffectType.AppleDecreaseEffect, AppleDecreaseEffect);
        m_effects.Add(EffectType.AwesomeEffect, AwesomeEffect);
        m_effects.Add(EffectType.FlyingMissionObject, FlyingMissionObject);
        m_effects.Add(EffectType.FlyingMissionObjectArrived, FlyingMissionObjectArrived);
        m_effects.Add(EffectType.SkillUseBackgroundEffect, SkillUseBackgroundEffect);
        m_effects.Add(EffectType.SkillTrailEffect, SkillTrailEffect);
        m_effects.Add(EffectType.SkillTargetEffect, SkillTargetEffect);
    }

    /// <summary>
    /// Returns null for a type that was never registered and also for a registered field with no
    /// prefab. EffectManager treats both as "no effect".
    /// </summary>
    public GameObject TryGetResources(EffectType effectType)
    {
        GameObject effect = null;
        if (!m_effects.TryGetValue(effectType, out effect))
        {
        }

        return effect;
    }
}
