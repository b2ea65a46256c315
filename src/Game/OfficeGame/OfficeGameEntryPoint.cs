/*
 * Starts the office once injection has filled the services. Start launches RunAsync with the
 * object's destroy token. Each step is awaited in turn: text configs first, as text creation needs
 * them; then the player location manager over the player's motor; the battle camera state; one
 * health bar per fighter; and finally the battle loop over the same fighters.
 */
using System.Collections.Generic;
using System.Threading;
using Code.Game.OfficeGame.Location;
using Code.Game.OfficeGame.Text;
using Code.Infrastructure.Camera;
using Code.Infrastructure.SceneLoader;
using Code.Infrastructure.UI;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Health;
using Code.OfficeGame.BattleMode.Timeline;
using Cysharp.Threading.Tasks;
using Reflex.Attributes;
using UnityEngine;

namespace Code.Game.OfficeGame
{
    /// <summary>
    /// Starts the office: text configs, the start location with the player in it, the battle camera, the health
    /// bars, then the battle loop with the scene's fighters until this object is destroyed.
    /// </summary>
    public class OfficeGameEntryPoint : MonoBehaviour
    {
        /// <summary>
        /// Both serialized fields are set by Scenes.Assign; fighters holds the player and Frank.
        /// </summary>
        [SerializeField] private EntityProperties player;
        [SerializeField] private List<EntityProperties> fighters;

        private IAnimatedTextServiceInitializer _animatedTextInitializer;
        private ISceneLoader _sceneLoader;
        private CameraStateMachine _cameraStateMachine;
        private CameraBattleModeState _battleCameraState;
        private HealthPanelsHolder _healthPanelsHolder;
        private IUIFactory _uiFactory;
        private BattleTimeline _battleTimeline;

        [Inject]
        private void Construct(IAnimatedTextServiceInitializer animatedTextInitializer, ISceneLoader sceneLoader,
            CameraStateMachine cameraStateMachine, CameraBattleModeState battleCameraState,
            HealthPanelsHolder healthPanelsHolder, IUIFactory uiFactory, BattleTimeline battleTimeline)
        {
            _animatedTextInitializer = animatedTextInitializer;
            _sceneLoader = sceneLoader;
            _cameraStateMachine = cameraStateMachine;
            _battleCameraState = battleCameraState;
            _healthPanelsHolder = healthPanelsHolder;
            _uiFactory = uiFactory;
            _battleTimeline = battleTimeline;
        }

        private void Start()
        {
            // Forget lets the task run on its own. The destroy token stops the battle loop when
            // this object is destroyed.
            RunAsync(destroyCancellationToken).Forget();
        }

        private async UniTaskVoid RunAsync(CancellationToken ct)
        {
            // Must finish before any animated text is created.
            await _animatedTextInitializer.LoadConfigs();
            new PlayerLocationManager(_sceneLoader, player.KinematicCharacterMotor);
            // Entering reads the camera's current angles as the start of yaw and pitch, and from
            // then on binds Look.
            _cameraStateMachine.EnterBaseState(_battleCameraState);
            // Only the battle loop receives the token.
            await _healthPanelsHolder.SpawnHealthBars(_uiFactory, fighters);
            await _battleTimeline.RunBattleLoopAsync(fighters, ct);
        }
    }
}
