/*
 * Logs its configured text on each interaction and shows that text as animated floating text at a
 * chosen transform. The text service comes from Reflex injection, and the last animation task is
 * kept so overlapping shows can be held back.
 */
using Code.Game.OfficeGame.Text;
using Cysharp.Threading.Tasks;
using LitMotion;
using LitMotion.Extensions;
using Reflex.Attributes;
using TinyGoose.Tremble;
using UnityEngine;

namespace Code.Game.OfficeGame.Entities
{
    [PrefabEntity]
    public class TestInteractableEntity : InteractableEntity
    {
        [SerializeField] private string    testText = "Interaction";
        [SerializeField] private Transform textPosition;

        private UniTask _textHandle;
        private IAnimatedTextService _animatedTextService;
        
        [Inject]
        private void Construct(IAnimatedTextService animatedTextService)
        {
            _animatedTextService = animatedTextService;
        }
        
        public override void Interact()
        {
            Debug.Log(testText);

            // The stored task is default, which counts as finished, until the first call. It is
            // replaced only once the previous animation is no longer pending, so interactions made
            // while text is still showing just log and never stack a second copy.
            if (_textHandle.Status != UniTaskStatus.Pending)
                _textHandle = _animatedTextService.CreateAnimatedText(testText, 1f, 1f, 3f, Color.mediumAquamarine,
                    textPosition.position, textPosition.rotation, TextAppearType.Pop, TextDisappearType.Shrink, null,
                    null, TextBehaviourType.RotateHorizontal);
        }
    }
}
