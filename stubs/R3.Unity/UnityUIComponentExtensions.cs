// Stand-in for R3's Unity integration (not in the R3 NuGet package): observables over uGUI controls.
using UnityEngine.Events;
using UnityEngine.UI;

namespace R3
{
    internal static class UnityLogging
    {
        /// <summary>An exception thrown inside a subscription goes to the engine's log, as the Unity integration sets up.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Install() => ObservableSystem.RegisterUnhandledExceptionHandler(UnityEngine.Debug.LogException);
    }

    public static class UnityUIComponentExtensions
    {
        /// <summary>Sends the current value on subscribe, then each change.</summary>
        public static Observable<float> OnValueChangedAsObservable(this Slider slider) =>
            Observable.Create<float>(observer =>
            {
                observer.OnNext(slider.value);
                UnityAction<float> handler = observer.OnNext;
                slider.onValueChanged.AddListener(handler);
                return Disposable.Create(() => slider.onValueChanged.RemoveListener(handler));
            });

        public static Observable<Unit> OnClickAsObservable(this Button button) =>
            Observable.Create<Unit>(observer =>
            {
                UnityAction handler = () => observer.OnNext(Unit.Default);
                button.onClick.AddListener(handler);
                return Disposable.Create(() => button.onClick.RemoveListener(handler));
            });
    }
}

namespace R3.Triggers
{
    /// <summary>R3's Unity integration keeps its MonoBehaviour triggers here; the project imports the namespace
    /// but calls none of them.</summary>
    internal static class ObservableTriggers { }
}
