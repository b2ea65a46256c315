using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Code.Game.OfficeGame.Text
{
    /// <summary>
    /// Shows a text whose letters appear, live and disappear one after another; the task ends when the text is gone.
    /// </summary>
    public interface IAnimatedTextService
    {
        UniTask CreateAnimatedText(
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
            CancellationToken ct = default);
    }
}
