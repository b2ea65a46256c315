/*
 * Spawns pooled world-space text views that animate a string letter by letter, and hands each view
 * back to the pool once its animation ends or is cancelled. LoadConfigs must finish first: it
 * loads the settings asset through Addressables, then the text prefab that the settings reference,
 * and builds the pool from them. Each CreateAnimatedText overload takes a view from the pool,
 * places it, sets its text, and returns a task that plays the animation and releases the view in a
 * finally block. Dispose cancels running animations, empties the pool and releases both
 * Addressable handles.
 */
using System.Threading;
using Cysharp.Text;
using Cysharp.Threading.Tasks;
using Code.Infrastructure.Camera;
using Code.Infrastructure.Configs;
using Code.Infrastructure.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Pool;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Code.Game.OfficeGame.Text
{
    public class AnimatedTextService : IAnimatedTextService, IAnimatedTextServiceInitializer, System.IDisposable
    {
        /// <summary>
        /// Cancelled in Dispose. Every animation's token is either this one or linked to it, so
        /// disposal stops all running text.
        /// </summary>
        private readonly CancellationTokenSource _disposeCts = new();
        private readonly IUIFactory _uiFactory;
        private readonly AssetReference _settingsReference;
        /// <summary>
        /// Both handles are kept so Dispose can release the loaded assets.
        /// </summary>
        private AsyncOperationHandle<AnimatedTextSettings> _settingsHandle;
        private AsyncOperationHandle<GameObject> _prefabHandle;

        private AnimatedTextSettings _settings;
        private AnimatedTextView _prefab;
        /// <summary>
        /// Null until LoadConfigs completes, so any create call made earlier fails when it reaches
        /// the pool.
        /// </summary>
        private ObjectPool<AnimatedTextView> _pool;
        private CameraStateMachine _cameraStateMachine;

        public AnimatedTextService(IUIFactory uiFactory, IConfigLocator configLocator,
            CameraStateMachine cameraStateMachine)
        {
            _cameraStateMachine = cameraStateMachine;
            _uiFactory = uiFactory;
            _settingsReference = configLocator.TryGetConfigAssetReference<AnimatedTextSettings>();
        }

        public async UniTask LoadConfigs()
        {
            // The settings are loaded first because the prefab reference comes from them.
            _settingsHandle = Addressables.LoadAssetAsync<AnimatedTextSettings>(_settingsReference);
            _settings = await _settingsHandle.ToUniTask();
            _prefabHandle = Addressables.LoadAssetAsync<GameObject>(_settings.TextPrefab);
            var prefabGo = await _prefabHandle.ToUniTask();
            // The prefab root must carry an AnimatedTextView; that component is what
            // CreatePooledView clones.
            _prefab = prefabGo.GetComponent<AnimatedTextView>();
            // Views are activated on get, and reset and hidden on release. Collection checks are
            // off and the pool starts with room for InitialPoolCapacity views. A view released
            // while MaxPoolSize are already stored is destroyed instead of kept, and the destroy
            // action checks that the view is still alive.
            _pool = new ObjectPool<AnimatedTextView>(
                CreatePooledView,
                view => view.gameObject.SetActive(true), // OnGet
                view => { view.ResetState(); view.gameObject.SetActive(false); }, // OnRelease
                view => { if (view) Object.Destroy(view.gameObject); },
                false,
                _settings.InitialPoolCapacity,
                _settings.MaxPoolSize
            );
        }

        /// <summary>
        /// The returned task finishes after the last letter has faded and the view is back in the
        /// pool. An unset letter delay or rect size falls back to the settings defaults.
        /// </summary>
        public UniTask CreateAnimatedText(
            string text,
            float letterLeadDuration,
            float letterDissolveDuration,
            float letterLifetime,
            Color color,
            Vector3 position, Quaternion rotation,
            TextAppearType appearType       = TextAppearType.Dissolve,
            TextDisappearType disappearType = TextDisappearType.Dissolve,
            Vector2? textRectSize           = null,
            float? letterDelay              = null,
            TextBehaviourType behaviourType = TextBehaviourType.Steel,
            CancellationToken ct = default)
        {
            AnimatedTextView view = AcquireAndConfigureView(position, rotation, textRectSize);
            view.SetText(text);
            return RunAndReleaseAsync(view, letterLeadDuration, letterDissolveDuration, letterLifetime,
                letterDelay ?? _settings.DefaultLetterDelay,
                color, appearType, disappearType, 
                behaviourType,
                ct);
        }

        /// <summary>
        /// Same flow, except the text comes from a string builder passed by reference instead of a
        /// string.
        /// </summary>
        public UniTask CreateAnimatedText(
            ref Utf16ValueStringBuilder textBuilder,
            float letterLeadDuration,
            float letterDissolveDuration,
            float letterLifetime,
            Color color,
            Vector3 position, Quaternion rotation,
            TextAppearType appearType       = TextAppearType.Dissolve,
            TextDisappearType disappearType = TextDisappearType.Dissolve,
            Vector2? textRectSize           = null,
            float? letterDelay              = null,
            TextBehaviourType behaviourType = TextBehaviourType.Steel,
            CancellationToken ct = default)
        {
            AnimatedTextView view = AcquireAndConfigureView(position, rotation, textRectSize);
            view.SetText(ref textBuilder);
            return RunAndReleaseAsync(view, letterLeadDuration, letterDissolveDuration, letterLifetime,
                letterDelay ?? _settings.DefaultLetterDelay,
                color, appearType, disappearType, 
                behaviourType,
                ct);
        }

        public UniTask CreateAnimatedTextFormat<T1>(
            string format, T1 arg1,
            float letterLeadDuration,
            float letterDissolveDuration,
            float letterLifetime,
            Color color,
            Vector3 position, Quaternion rotation,
            TextAppearType appearType       = TextAppearType.Dissolve,
            TextDisappearType disappearType = TextDisappearType.Dissolve,
            Vector2? textRectSize           = null,
            float? letterDelay              = null,
            TextBehaviourType behaviourType = TextBehaviourType.Steel,
            CancellationToken ct = default)
        {
            AnimatedTextView view = AcquireAndConfigureView(position, rotation, textRectSize);
            view.SetTextFormat(format, arg1);
            return RunAndReleaseAsync(view, letterLeadDuration, letterDissolveDuration, letterLifetime,
                letterDelay ?? _settings.DefaultLetterDelay,
                color, appearType, disappearType, 
                behaviourType,
                ct);
        }

        /// <summary>
        /// Pool Get activates the view; position, rotation and rect size are then set before any
        /// text is applied.
        /// </summary>
        private AnimatedTextView AcquireAndConfigureView(Vector3 position, Quaternion rotation, Vector2? textRectSize)
        {
            AnimatedTextView view = _pool.Get();
            view.ConfigureTransform(position, rotation, textRectSize ?? _settings.DefaultRectSize);
            return view;
        }
        
        private async UniTask RunAndReleaseAsync(
            AnimatedTextView view,
            float letterLeadDuration,
            float letterDissolveDuration,
            float letterLifetime,
            float letterDelay,
            Color color,
            TextAppearType appearType,
            TextDisappearType disappearType,
            TextBehaviourType behaviourType,
            CancellationToken ct)
        {
            // The finally block returns the view to the pool whether playback completes, is
            // cancelled or throws.
            try
            {
                // A linked source is made only when the caller's token can actually be cancelled;
                // otherwise the dispose token alone is passed and no extra source is created. The
                // using disposes the linked source when the await ends.
                if (ct.CanBeCanceled)
                {
                    using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(ct, _disposeCts.Token);
                    await view.PlayAsync(
                        letterLeadDuration, letterDissolveDuration, letterLifetime,
                        letterDelay, color, appearType, disappearType,
                        _settings.FallDistance, _settings.MaxFallRotationAngle, behaviourType,
                        linkedCts.Token);
                }
                else
                {
                    await view.PlayAsync(
                        letterLeadDuration, letterDissolveDuration, letterLifetime,
                        letterDelay, color, appearType, disappearType,
                        _settings.FallDistance, _settings.MaxFallRotationAngle, behaviourType,
                        _disposeCts.Token);
                }
            }
            finally
            {
                // The Unity lifetime check skips views that were already destroyed, for example
                // together with their parent canvas, so a dead object never goes back into the
                // pool.
                if (view) { _pool.Release(view); }
            }
        }

        private AnimatedTextView CreatePooledView()
        {
            // Called by the pool when it has no stored view. The clone is parented to the gameplay
            // canvas and starts hidden, and the camera transform it faces is captured once, at
            // creation.
            AnimatedTextView view = Object.Instantiate(_prefab, _uiFactory.GameplayCanvas.transform);
            view.gameObject.SetActive(false);
            view.SetTarget(_cameraStateMachine.Camera.transform);
            return view;
        }

        public void Dispose()
        {
            // Cancels first so running animations stop, then destroys the stored views and
            // releases the assets. The null check covers Dispose before LoadConfigs, and the
            // IsValid checks cover handles that were never loaded.
            _disposeCts.Cancel();
            _disposeCts.Dispose();
            _pool?.Clear();
            if (_prefabHandle.IsValid())    Addressables.Release(_prefabHandle);
            if (_settingsHandle.IsValid())  Addressables.Release(_settingsHandle);
        }

    }
}
