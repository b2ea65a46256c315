/*
 * Runs the game from typed commands. Start registers the scene builders, loads the boot scene and
 * runs one frame. Execute splits a line and dispatches it: input commands are queued as callbacks
 * that fire during one extra frame, while lookups of controls and mouse numbers happen first, so a
 * bad name fails before any frame. Screen assembles a text snapshot of fighters, UI, draws,
 * particles and the map. A static hook appends every Unity log message to the newest host's _log,
 * and Screen prints only the entries added since its previous call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Code.Game.OfficeGame.Text;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Actions.Player;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Plays the engine's part around the game: boots the scenes, runs frames, turns typed commands into device input
    /// and prints what the screen shows.
    /// </summary>
    public sealed class Host
    {
        /// <summary>
        /// Program prints this at start and the unknown-command reply repeats it, so keep it in
        /// step with the cases of Execute.
        /// </summary>
        public const string Commands =
            "frames N · press MAP/ACTION · release MAP/ACTION · mouse DX DY · click NAME · slide NAME VALUE · screen · quit";

        /// <summary>
        /// The host the static log hook writes to; each Start replaces it, so only the newest host
        /// collects messages.
        /// </summary>
        private static Host _current;
        private readonly List<string> _log = new();
        /// <summary>
        /// Count of _log entries already printed by Screen; entries from this index on are new.
        /// </summary>
        private int _shownLog;

        public IReadOnlyList<string> Log => _log;

        /// <summary>
        /// Subscribed once per process; messages raised while _current is null are dropped. Plain
        /// Log messages are kept as text, while warnings, errors, assertions and exceptions get
        /// their type as a prefix and their stack trace.
        /// </summary>
        static Host() => Application.logMessageReceived += (message, stackTrace, type) =>
            _current?._log.Add(type == LogType.Log ? message : $"{type}: {message}\n{stackTrace}");

        /// <summary>A fresh game: the boot scene is loaded and started in the first frame.</summary>
        public static Host Start()
        {
            // Set before booting so that messages logged during boot and the first frame land in
            // this host's log.
            _current = new Host();
            Engine.Boot();
            // Builders are registered before the boot scene is requested by name, since
            // Scenes.Register maps each scene name to the builder that fills it.
            Scenes.Register();
            SceneManager.LoadSceneAsync(Scenes.Boot, LoadSceneMode.Single);
            _current.RunFrames(1);
            return _current;
        }

        /// <summary>
        /// A count of zero or less runs no frame.
        /// </summary>
        public void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Engine.RunFrame();
        }

        /// <summary>Runs one command; an input command is delivered at the start of one more frame.</summary>
        public string Execute(string line)
        {
            // Empty entries are dropped, so "  press   Gameplay/Interact " gives ["press",
            // "Gameplay/Interact"]; a blank line returns at once without running a frame.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            switch (words[0])
            {
                case "frames":
                    // Runs the frames directly, with no input queued.
                    RunFrames(int.Parse(words[1], CultureInfo.InvariantCulture));
                    return "";
                case "press":
                    // The argument has the form Map/Action, and the action is looked up only when
                    // the queued callback runs.
                    return Input(() => Action(words[1]).Perform());
                case "release":
                    return Input(() => Action(words[1]).Release());
                case "mouse":
                    // Numbers are parsed before anything is queued. The same delta feeds Look and
                    // MousePositionChanged; with CameraBattleModeState's 0.1 degree per unit,
                    // "mouse 10 -5" adds 1° of yaw and raises the pitch value by 0.5°.
                    var delta = new Vector2(Number(words[1]), Number(words[2]));
                    return Input(() =>
                    {
                        EventSystem.current?.MovePointer(null);
                        Action("Gameplay/Look").Perform(delta);
                        Action("Gameplay/MousePositionChanged").Perform(delta);
                    });
                case "click":
                    // Looked up now, so an unknown or inactive name throws ArgumentException
                    // before any frame runs, and Program prints its message.
                    Button button = Control<Button>(words[1]);
                    return Input(() => Click(button));
                case "slide":
                    Slider slider = Control<Slider>(words[1]);
                    // The slider is found now, but the value is parsed only when the queued
                    // callback runs.
                    return Input(() => EventSystem.current.Drag(slider, Number(words[2])));
                case "screen":
                    return Screen();
                default:
                    // An unknown command runs no frame.
                    return $"unknown command '{words[0]}'; commands: {Commands}\n";
            }
        }

        /// <summary>
        /// Every input command costs exactly one frame and returns an empty string, so Program
        /// prints nothing for it.
        /// </summary>
        private string Input(System.Action inputEvent)
        {
            Engine.QueueInput(inputEvent);
            RunFrames(1);
            return "";
        }

        /// <summary>A mouse click on a control: the button's actions are performed, the event system clicks what the
        /// pointer is over, then the button is released.</summary>
        private static void Click(Button button)
        {
            // Every action, in any map, that has a binding to the left mouse button. These are
            // performed before the click and released after it, so the game's handlers see a mouse
            // press around the button click.
            InputAction[] mouseButton = InputActions().actionMaps.SelectMany(m => m.actions)
                .Where(a => a.bindings.Any(b => b.path == "<Mouse>/leftButton")).ToArray();
            EventSystem.current.MovePointer(button.gameObject);
            foreach (InputAction action in mouseButton) action.Perform();
            // A refused click is logged, so the message shows in the log section of the next
            // Screen.
            if (!EventSystem.current.Click(button)) Debug.Log($"{button.name} is not interactable");
            foreach (InputAction action in mouseButton) action.Release();
        }

        /// <summary>
        /// This is the asset path InputService loads, so the actions performed here reach the
        /// callbacks bound there.
        /// </summary>
        private static InputActionAsset InputActions() => Resources.Load<InputActionAsset>("Input/GameInput");

        private static InputAction Action(string path)
        {
            string[] parts = path.Split('/');
            // Only the first two parts of the path are used. Because throwIfNotFound is set, an
            // unknown map or action name throws ArgumentException.
            return InputActions().FindActionMap(parts[0], true).FindAction(parts[1], true);
        }

        /// <summary>
        /// Parsed with the invariant culture, so "0.5" reads the same on any locale.
        /// </summary>
        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>The control of that name that is on screen now.</summary>
        private T Control<T>(string name) where T : Selectable =>
            All<T>().FirstOrDefault(c => c.name == name && c.gameObject.activeInHierarchy)
            ?? throw new ArgumentException($"no {typeof(T).Name} '{name}' on screen");

        /// <summary>
        /// Includes inactive objects, in no set order; callers that want what is on screen filter
        /// by activeInHierarchy.
        /// </summary>
        public IEnumerable<T> All<T>() where T : Component =>
            Object.FindObjectsByType<T>(FindObjectsInactive.Include, FindObjectsSortMode.None);

        /// <summary>
        /// May return an inactive object; when several share the name, which one is returned is
        /// unspecified.
        /// </summary>
        public T Find<T>(string name) where T : Component => All<T>().FirstOrDefault(c => c.name == name);

        /// <summary>
        /// Each section is written only if it has lines. The log section shows only the messages
        /// logged since the previous Screen call.
        /// </summary>
        public string Screen()
        {
            var screen = new StringBuilder();
            // For example: "== frame 12 (0.20 s) · cursor Locked · scenes Boot, TestOffice".
            screen.Append($"== frame {Time.frameCount} ({Time.time:F2} s) · cursor {Cursor.lockState} · scenes ");
            screen.AppendLine(string.Join(", ", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name)));

            // All, not Active, so inactive fighters are listed too.
            Section(screen, "fighters", All<EntityProperties>().Select(f =>
                $"{f.name} {f.transform.position} facing {Facing(f.transform)} health {Health(f)}"));
            // Texts with an empty string are skipped.
            Section(screen, "texts", Active<TMP_Text>().Where(t => t.text.Length > 0).Select(Text));
            Section(screen, "sliders", Active<Slider>().Select(s =>
                $"{s.name} {s.value:0.##} [{s.minValue:0.##}..{s.maxValue:0.##}]{(s.IsInteractable() ? "" : " locked")}"));
            Section(screen, "buttons", Active<Button>().Select(b => b.name + (b.IsInteractable() ? "" : " (off)")));
            // Button images are left out. Images whose parent is named Markers report anchorMin.x,
            // their place within the parent rect, instead of a world position.
            Section(screen, "images", Active<Image>().Where(i => i.GetComponent<Button>() == null).Select(i =>
                $"{Path(i.transform)} fill {i.fillAmount:0.00} {i.color} at " +
                (i.transform.parent.name == "Markers" ? $"x {((RectTransform)i.transform).anchorMin.x:0.00}" : i.transform.position.ToString())));
            Section(screen, "markers", Active<PlayerDecisionMarker>().Select(m => $"{m.name} {m.transform.position} facing {Facing(m.transform)}"));
            // Ghosts are matched by a name fragment and must be active.
            Section(screen, "ghosts", All<Transform>().Where(t => t.name.Contains("_GhostStage_") && t.gameObject.activeInHierarchy)
                .Select(t => $"{t.name} {t.position}"));
            // Properties may be null, and then the colour part prints empty.
            Section(screen, "draws", Graphics.LastFrameDrawCalls.Select(d =>
                $"{d.Mesh.name} at {d.Matrix.GetPosition()} {d.Properties?.GetColor(Shader.PropertyToID("_BaseColor"))}"));
            Section(screen, "particles", All<ParticleSystem>().Where(p => p.particleCount > 0).Select(p =>
                $"{p.name} {p.particleCount} at {p.transform.position}"));
            // The map section appears only while TestOffice is loaded. It lists every transform in
            // the scene, inactive ones included, and Skip(1) drops the Transform component that
            // GetComponents returns first.
            Scene map = SceneManager.GetSceneByName("TestOffice");
            if (map.isLoaded)
                Section(screen, "map", map.GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t =>
                    $"{Path(t)} {t.position} layer {LayerMask.LayerToName(t.gameObject.layer)} [{string.Join(", ", t.GetComponents<Component>().Skip(1).Select(Describe))}]"));
            Section(screen, "log", _log.Skip(_shownLog));
            // Marks every entry as shown, so the next Screen starts after the ones printed here.
            _shownLog = _log.Count;
            return screen.ToString();
        }

        private IEnumerable<T> Active<T>() where T : Component => All<T>().Where(c => c.gameObject.activeInHierarchy);

        private static void Section(StringBuilder screen, string title, IEnumerable<string> lines)
        {
            // The lines are enumerated only once; an empty section writes no heading.
            string[] all = lines.ToArray();
            if (all.Length == 0) return;
            screen.AppendLine(title + ":");
            foreach (string line in all) screen.AppendLine("  " + line);
        }

        private static string Health(EntityProperties fighter)
        {
            var health = fighter.EntityHealth.HealthData.CurrentValue;
            return $"{health.CurrentHealth}/{health.MaxHealth}";
        }

        /// <summary>
        /// eulerAngles.y lies in 0..360, so 359.6 rounds to 360, and % 360 turns that into 0°.
        /// </summary>
        private static string Facing(Transform t) => $"{Mathf.RoundToInt(t.eulerAngles.y) % 360}°";

        /// <summary>
        /// Built recursively from the root down, for example
        /// "GameplayCanvas/BattleActionDecisionPanel".
        /// </summary>
        private static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

        /// <summary>
        /// Box colliders show their size and trigger flag; any other component shows only its type
        /// name.
        /// </summary>
        private static string Describe(Component c) => c is BoxCollider box
            ? $"BoxCollider {box.size}{(box.isTrigger ? " trigger" : "")}"
            : c.GetType().Name;

        /// <summary>A text as shown; an animated text also shows where it stands and each letter's alpha and scale.</summary>
        private static string Text(TMP_Text text)
        {
            string line = $"{Path(text.transform)} \"{text.text}\"";
            // A text without AnimatedTextView gets only its path and string.
            if (text.GetComponent<AnimatedTextView>() == null) return line;
            TMP_TextInfo info = text.textInfo;
            // characterInfo can be longer than characterCount, so Take limits it to the current
            // letters, and invisible ones such as spaces are skipped; each visible letter prints
            // as "H:1.00/1.00" (alpha, then x scale).
            IEnumerable<string> letters = info.characterInfo.Take(info.characterCount).Where(c => c.isVisible)
                .Select(c => $"{c.character}:{c.color.a:0.00}/{c.scale.x:0.00}");
            return $"{line} at {text.transform.position} facing {Facing(text.transform)} letters {string.Join(" ", letters)}";
        }
    }
}
