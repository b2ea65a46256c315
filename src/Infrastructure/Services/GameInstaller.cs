/*
 * Registers with the Reflex container every singleton the game uses. Scene objects set in the
 * inspector and the Frank decider are bound as ready-made instances. Everything else is bound by
 * type, and the container builds it once from the constructor parameters these same bindings can
 * supply. Infrastructure services are bound under their interfaces. Several battle actions share
 * the BattleAction contract, and several deciders share BattleActionDecider, so each contract
 * carries more than one registration. Reflex calls InstallBindings while it builds the container.
 */
using Code.Game.OfficeGame.BattleMode;
using Code.Game.OfficeGame.Text;
using Code.Infrastructure.Camera;
using Code.Infrastructure.Configs;
using Code.Infrastructure.Input;
using Code.Infrastructure.Particles;
using Code.Infrastructure.SceneLoader;
using Code.Infrastructure.UI;
using Code.Infrastructure.Utils;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Actions.AI;
using Code.OfficeGame.BattleMode.Actions.AI.EnemyDeciders;
using Code.OfficeGame.BattleMode.Actions.Attacks;
using Code.OfficeGame.BattleMode.Actions.Deciders;
using Code.OfficeGame.BattleMode.Actions.Player;
using Code.OfficeGame.BattleMode.Actions.UI;
using Code.OfficeGame.BattleMode.CursorControl;
using Code.OfficeGame.BattleMode.Health;
using Code.OfficeGame.BattleMode.Marker;
using Code.OfficeGame.BattleMode.Timeline;
using Code.OfficeGame.BattleMode.UI;
using Reflex.Core;
using UnityEngine;

namespace Code.Infrastructure.Services
{
    /// <summary>
    /// Binds the game's services, configs, battle actions and deciders, and the scene's camera, canvas and panels.
    /// </summary>
    public class GameInstaller : MonoBehaviour, IInstaller
    {
        [SerializeField] private UnityEngine.Camera gameplayCamera;
        [SerializeField] private Canvas gameplayCanvas;
        [SerializeField] private BattleTimelinePanel timelinePanel;
        [SerializeField] private BattleActionDecisionPanel decisionPanel;
        [SerializeField] private WaitActionCountSelectorPanel countSelectorPanel;
        /// <summary>
        /// The player fighter is handed to the Frank decider at construction, not resolved from the
        /// container.
        /// </summary>
        [SerializeField] private EntityProperties player;

        public void InstallBindings(ContainerBuilder builder)
        {
            // Instance bindings give every consumer this same scene object; UIFactory, for one,
            // receives gameplayCanvas through its constructor.
            builder.AddSingleton(gameplayCamera);
            builder.AddSingleton(gameplayCanvas);
            builder.AddSingleton(timelinePanel);
            builder.AddSingleton(decisionPanel);
            builder.AddSingleton(countSelectorPanel);

            // From here on, each type is built once by the container; UIFactory's Canvas comes
            // from the instance binding above, and its Container comes from Reflex.
            builder.AddSingleton(typeof(InputService), typeof(IInputService));
            builder.AddSingleton(typeof(ConfigLocator), typeof(IConfigLocator));
            // Both config holders take IConfigLocator, bound just above, and load their assets as
            // soon as they are built.
            builder.AddSingleton(typeof(SingleConfig<PlayerDecisionMarkerConfig>));
            builder.AddSingleton(typeof(MultipleConfig<BattleActionParameters>));
            builder.AddSingleton(typeof(UIFactory), typeof(IUIFactory));
            builder.AddSingleton(typeof(SceneLoaderService), typeof(ISceneLoader));
            builder.AddSingleton(typeof(ParticleService), typeof(IParticleService));
            builder.AddSingleton(typeof(CameraStateMachine));
            builder.AddSingleton(typeof(CameraBattleModeState));
            // One AnimatedTextService object answers both its interfaces, so whoever initialises
            // it sets up the instance the other users call.
            builder.AddSingleton(typeof(AnimatedTextService), typeof(IAnimatedTextService), typeof(IAnimatedTextServiceInitializer));
            builder.AddSingleton(typeof(MarkerManager));

            // Five actions share the BattleAction contract, one for each BattleActionType value.
            builder.AddSingleton(typeof(BattleActionNone), typeof(BattleAction));
            builder.AddSingleton(typeof(BattleActionMove), typeof(BattleAction));
            builder.AddSingleton(typeof(BattleActionWait), typeof(BattleAction));
            builder.AddSingleton(typeof(BattleActionPlayerAttackMMA), typeof(BattleAction));
            builder.AddSingleton(typeof(BattleActionStugger), typeof(BattleAction));

            // Four deciders share BattleActionDecider, one for each DeciderType value.
            builder.AddSingleton(typeof(AsIsBattleActionDecider), typeof(BattleActionDecider));
            builder.AddSingleton(typeof(BattleActionPositionDecider), typeof(BattleActionDecider));
            builder.AddSingleton(typeof(RotationBattleActionDecider), typeof(BattleActionDecider));
            builder.AddSingleton(typeof(CountBattleActionDecider), typeof(BattleActionDecider));

            // This decider is created here rather than by the container because it needs the
            // scene's player; it is still bound under EnemyDecider.
            builder.AddSingleton(new FrankAttackDecider(player), typeof(EnemyDecider));
            builder.AddSingleton(typeof(BattleAiResolver), typeof(IBattleAiResolver));

            builder.AddSingleton(typeof(HealthPanelsHolder));
            builder.AddSingleton(typeof(BattleModeCursorController));
            builder.AddSingleton(typeof(BattleTimeline));
        }
    }
}
