/*
 * Builds the game's scenes in code. Register binds the Boot name to BuildBoot and the TestOffice
 * name to a map import. BuildBoot first creates the camera, canvas, event system and ground, then
 * spawns both fighters and the three battle panels. Last comes the scope object, whose installer
 * and entry point get their private fields filled by reflection. Every object a field refers to
 * exists before Assign stores it.
 */
using System.Collections.Generic;
using System.Reflection;
using Code.Game.OfficeGame;
using Code.Game.OfficeGame.BattleMode;
using Code.Infrastructure.SceneLoader;
using Code.Infrastructure.Services;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Actions.UI;
using Code.OfficeGame.BattleMode.UI;
using Reflex.Core;
using TinyGoose.Tremble;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>
    /// What the game's scenes hold, as the editor's scene files would: the host registers one builder per scene name.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The name Host.Start loads.
        /// </summary>
        public const string Boot = "Boot";

        public static void Register()
        {
            SceneManager.RegisterBuilder(Boot, _ => BuildBoot());
            // nameof keeps this name equal to the enum member, which is also the name Host.Screen
            // looks up for its map section.
            SceneManager.RegisterBuilder(nameof(SceneId.TestOffice), _ => MapImporter.Import(MapBsp.Load("Maps/TestOffice")));
        }

        /// <summary>
        /// Camera, canvas with the battle panels, event system, the ground, the player and Frank, and the scope that
        /// installs the game and starts it.
        /// </summary>
        private static void BuildBoot()
        {
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            // From (0, 8, -8) with 45° of pitch, the view ray falls 8 while going 8 forward, so it
            // meets the ground at the origin, where the player stands. CameraBattleModeState.Enter
            // reads this 45° as its starting pitch.
            camera.transform.SetPositionAndRotation(new Vector3(0f, 8f, -8f), Quaternion.Euler(45f, 0f, 0f));

            var canvasObject = new GameObject("GameplayCanvas");
            canvasObject.AddComponent<RectTransform>();
            var canvas = canvasObject.AddComponent<Canvas>();
            new GameObject("EventSystem").AddComponent<EventSystem>();

            // With a centre at -0.5 and a height of 1, the top face lies at y = 0; the 40 by 40
            // size spans -20..20 on x and z.
            var ground = new GameObject("Ground") { layer = LayerMask.NameToLayer("Environment") };
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            ground.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);

            var player = Spawn<EntityProperties>("Prefabs/Player", null, Vector3.zero, Quaternion.identity);
            // Frank stands 5 units from the origin, at (3, 0, 4), and the look vector (-3, 0, -4)
            // turns him to face the player.
            var frank = Spawn<EntityProperties>("Prefabs/Frank", null, new Vector3(3f, 0f, 4f), Quaternion.LookRotation(new Vector3(-3f, 0f, -4f)));
            // Panels get a parent, so Spawn leaves them at the prefab's placement.
            var timelinePanel = Spawn<BattleTimelinePanel>("Prefabs/UI/BattleTimelinePanel", canvas.transform);
            var decisionPanel = Spawn<BattleActionDecisionPanel>("Prefabs/UI/BattleActionDecisionPanel", canvas.transform);
            var countPanel = Spawn<WaitActionCountSelectorPanel>("Prefabs/UI/WaitActionCountSelectorPanel", canvas.transform);

            var scope = new GameObject("SceneScope");
            scope.AddComponent<SceneScope>();
            var installer = scope.AddComponent<GameInstaller>();
            // The strings must match the private field names exactly; for an unknown name GetField
            // returns null and SetValue throws.
            Assign(installer, "gameplayCamera", camera);
            Assign(installer, "gameplayCanvas", canvas);
            Assign(installer, "timelinePanel", timelinePanel);
            Assign(installer, "decisionPanel", decisionPanel);
            Assign(installer, "countSelectorPanel", countPanel);
            Assign(installer, "player", player);
            var entryPoint = scope.AddComponent<OfficeGameEntryPoint>();
            Assign(entryPoint, "player", player);
            // Both fighters, the player first; the entry point hands this list to the health bars
            // and to the battle loop.
            Assign(entryPoint, "fighters", new List<EntityProperties> { player, frank });
        }

        /// <summary>
        /// Position and rotation are applied only when there is no parent. Parentless callers pass
        /// both, because a default Quaternion is all zeros rather than identity.
        /// </summary>
        private static T Spawn<T>(string prefab, Transform parent, Vector3 position = default, Quaternion rotation = default) where T : Component
        {
            T instance = Object.Instantiate(Resources.Load<T>(prefab), parent);
            // Instantiate appends "(Clone)"; stripping it keeps names such as "Player" that Host
            // commands and screen sections match on.
            instance.name = instance.name.Replace("(Clone)", "");
            if (parent == null) instance.transform.SetPositionAndRotation(position, rotation);
            return instance;
        }

        /// <summary>
        /// A serialized field set in the scene, as the inspector does.
        /// </summary>
        private static void Assign(Object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!.SetValue(target, value);
    }
}
