/*
 * Holds an entity's health as a reactive HealthData value seeded from the serialized data in
 * Awake, so listeners of HealthData see each change. Damage is scaled by a per-hit-part multiplier
 * table built from the serialized list, and negative damage becomes a heal. Each change writes a
 * fresh HealthData that keeps MaxHealth and replaces CurrentHealth.
 */
using System;
using System.Collections.Generic;
using Code.OfficeGame.BattleMode.HitBoxes;
using R3;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Health
{
    public class EntityHealth : MonoBehaviour
    {
        [SerializeField] private HealthData healthData;
        
        private ReactiveProperty<HealthData> _healthData;
        
        public ReadOnlyReactiveProperty<HealthData> HealthData => _healthData;
        public bool IsDead => _healthData.CurrentValue.CurrentHealth <= 0;
        
        [Serializable]
        private struct PartModifier
        {
            public HitBoxPartType partType;
            public int modifier;
        }

        // Unity serializes no dictionary, so the modifiers are a list put into the table in Awake.
        [SerializeField] private PartModifier[] partModifiers;

        public Dictionary<HitBoxPartType, int> hitBoxPartModifier = new();
        
        /// <summary>
        /// _healthData is created here, so HealthData, IsDead and the damage methods must not be
        /// used before Awake has run. A part listed twice keeps its last modifier.
        /// </summary>
        private void Awake()
        {
            _healthData = new ReactiveProperty<HealthData>(healthData);
            if (partModifiers != null)
                foreach (var part in partModifiers)
                    hitBoxPartModifier[part.partType] = part.modifier;
        }
        
        public virtual void GetDamage(int damage, HitBoxPartType hitBoxPart)
        {
            if (damage < 0)
            {
                GetHeal(-damage);
                return;
            }
            
            // Parts missing from the table use a multiplier of 1. For example, 10 damage on a part
            // with modifier 2 removes 20 health. The result is not clamped, so health can drop
            // below zero, which IsDead counts as dead.
            var modifier = hitBoxPartModifier.GetValueOrDefault(hitBoxPart, 1);
            var newHealth = _healthData.CurrentValue.CurrentHealth - damage * modifier;
            
            _healthData.Value = new HealthData()
            {
                MaxHealth = _healthData.CurrentValue.MaxHealth,
                CurrentHealth = newHealth
            };
            
            Debug.Log($"{GetEntityId()} got {damage} damage in {hitBoxPart} and have {newHealth} health");
        }

        public virtual void GetHeal(int heal)
        {
            if (heal < 0) return;
            
            var newHealth = _healthData.CurrentValue.CurrentHealth + heal;
            _healthData.Value = new HealthData()
            {
                MaxHealth = _healthData.CurrentValue.MaxHealth,
                CurrentHealth = newHealth
            };
        }

        public virtual void SetHealthData(HealthData newHealthData)
        {
            _healthData.Value = newHealthData;
        }
    }
}
