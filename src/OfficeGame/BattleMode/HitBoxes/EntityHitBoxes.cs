/*
 * Maps an entity's body parts to box colliders and finds which hit-box colliders of other entities
 * overlap a given attacking part. Awake builds lookups in both directions from the serialized
 * list. CheckHitsForCurrentFrame records the attacking box for display, runs a box overlap on the
 * HitBox layer, and reports each foreign collider with its part.
 */
using System;
using Code.OfficeGame.BattleMode.Timeline;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.HitBoxes
{
    public class EntityHitBoxes : MonoBehaviour
    {
        [Serializable]
        private struct BodyPart
        {
            public HitBoxPartType partType;
            public BoxCollider collider;
        }

        // Unity serializes no dictionary, so the parts are a list and the lookups are built in Awake.
        [SerializeField] private BodyPart[] bodyParts;

        private readonly System.Collections.Generic.Dictionary<HitBoxPartType, BoxCollider> _partToCollider = new();
        private readonly System.Collections.Generic.Dictionary<Collider, HitBoxPartType> _colliderToPart = new();
        /// <summary>
        /// The overlap fills at most these 8 slots, so any overlaps past eight in one check go
        /// unreported.
        /// </summary>
        private readonly Collider[] _hitResults = new Collider[8];
        private LayerMask _hitBoxLayerMask;

        /// <summary>
        /// Entries with no collider are skipped, and a repeated part or collider keeps the last
        /// entry.
        /// </summary>
        private void Awake()
        {
            _hitBoxLayerMask = LayerMask.GetMask("HitBox");
            if (bodyParts != null)
            {
                foreach (var part in bodyParts)
                    if (part.collider != null)
                    {
                        _partToCollider[part.partType] = part.collider;
                        _colliderToPart[part.collider] = part.partType;
                    }
            }
        }
        
        public bool TryGetPartType(Collider col, out HitBoxPartType partType)
            => _colliderToPart.TryGetValue(col, out partType);
        
        
        public void CheckHitsForCurrentFrame(Timeline.IBattleSimulationContext simContext, Action<Collider, Collider, HitBoxPartType> onTargetHit, HitBoxPartType attackingBodyPart)
        {
            if (!(_partToCollider.TryGetValue(attackingBodyPart, out var attackBox) && attackBox != null)) return;
            simContext?.RecordHitboxVisual(attackBox, Color.red);

            var transform = attackBox.transform;
            var center = transform.TransformPoint(attackBox.center);
            // A size of 2 under a scale of 3 gives a half extent of 3.
            var halfExtents = Vector3.Scale(attackBox.size * 0.5f, transform.lossyScale);
            var hitsCount = Physics.OverlapBoxNonAlloc(center, halfExtents, _hitResults, transform.rotation, _hitBoxLayerMask, QueryTriggerInteraction.Collide);

            for (int i = 0; i < hitsCount; i++)
            {
                var hit = _hitResults[i];
                // Colliders under this entity's own root are its own parts. base.transform is
                // needed here because the local named transform is the attack box's transform.
                if(hit.transform.root == base.transform.root) continue;

                var defenderHitBoxes = hit.GetComponentInParent<EntityHitBoxes>();
                var hitPart = HitBoxPartType.Chest;

                // TryGetPartType leaves hitPart at its default when it fails, so Chest is set
                // again. Colliders with no EntityHitBoxes above them also count as Chest.
                if (defenderHitBoxes != null && !defenderHitBoxes.TryGetPartType(hit, out hitPart))
                    hitPart = HitBoxPartType.Chest;
                
                onTargetHit?.Invoke(attackBox, hit, hitPart);
            }
        }
    }
}
