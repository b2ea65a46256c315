/*
 * Creates one health panel per battle entity that has a HealthBarTarget child, records which
 * entity each panel belongs to, and later subscribes each such panel to the battle timeline.
 * SpawnHealthBars must run before BindToTimeline, because the panel-to-entity pairs it fills are
 * what the binding walks. Dispose disposes the panels and empties both lists.
 */
using System;
using System.Collections.Generic;
using Code.Infrastructure.Camera;
using Code.Infrastructure.UI;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Health.UI;
using Code.OfficeGame.BattleMode.Timeline;
using Cysharp.Threading.Tasks;
using R3;
using Reflex.Attributes;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Health
{
    public class HealthPanelsHolder : IDisposable
    {
        public List<EntityHealthPanel> PanelList { get; private set; } = new();
        
        // Храним связки (Панель -> ID Сущности) для последующей подписки на таймлайн
        private readonly List<(EntityHealthPanel panel, EntityId entityId)> _bindings = new();

        [Inject]
        private void Construct(CameraStateMachine cameraStateMachine)
        {
            // Only panels already in PanelList when injection happens receive the camera.
            foreach (var entityHealthBar in PanelList)
                entityHealthBar.Construct(cameraStateMachine);
        }
        
        public async UniTask SpawnHealthBars(IUIFactory factory, List<EntityProperties> entities)
        {
            // The list is replaced rather than cleared, and old pairs are dropped, so a second
            // spawn starts from nothing. Panels load one at a time, each awaited before the next
            // entity is handled.
            PanelList = new List<EntityHealthPanel>();
            _bindings.Clear();

            foreach (var entity in entities)
            {
                var bar = entity.GetComponentInChildren<HealthBarTarget>();
                if (!bar) continue;

                var panel = (EntityHealthPanel) await factory.LoadPanel(UIPanelType.EntityHealthBar, false, null);
                panel.SetTarget(bar.transform);
                PanelList.Add(panel);
                
                // Запоминаем, к какому EntityId принадлежит этот бар
                _bindings.Add((panel, entity.GetEntityId()));
            }
        }
        
        public IDisposable BindToTimeline(BattleTimeline timeline)
        {
            // Disposing the returned value disposes every panel's timeline subscription at once.
            DisposableBag bag = default;

            foreach (var binding in _bindings)
            {
                var panel = binding.panel;
                var entityId = binding.entityId;

                // Делегируем панели "свой" поток, привязанный к её личному EntityId
                panel.BindToTimeline(timeline, entityId).AddTo(ref bag);
            }

            return bag;
        }

        public void Dispose()
        {
            foreach (var panel in PanelList)
                panel.Dispose();

            PanelList.Clear();
            _bindings.Clear();
        }
    }
}
