/*
 * The action menu works like this: SetEntityInfo rebuilds the buttons, and each click pushes its
 * action type into _picked. GetDecision awaits the first value pushed after it is called. Open and
 * Close only switch the panel object on and off.
 */
using System.Collections.Generic;
using System.Threading;
using Code.Infrastructure.UI;
using Code.OfficeGame.BattleMode.Actions;
using Cysharp.Threading.Tasks;
using R3;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Game.OfficeGame.BattleMode
{
    /// <summary>
    /// The action menu: one button per action type of the fighter that decides; a click is the decision.
    /// </summary>
    public class BattleActionDecisionPanel : UIPanel
    {
        [SerializeField] private RectTransform buttonsContainer;
        [SerializeField] private Button actionButtonPrefab;

        private readonly List<Button> _buttons = new();
        private readonly Subject<BattleActionType> _picked = new();

        /// <summary>
        /// Replaces the buttons of the previous fighter; each is named and labelled after its action type.
        /// </summary>
        public void SetEntityInfo(BattleActionType[] actionTypes)
        {
            // Destroy takes effect at the end of the frame, but the list is cleared right away.
            foreach (Button button in _buttons)
                Destroy(button.gameObject);
            _buttons.Clear();

            foreach (BattleActionType actionType in actionTypes)
            {
                Button button = Instantiate(actionButtonPrefab, buttonsContainer);
                // Named after the action type, so Host's click command can find the button by that
                // name.
                button.name = actionType.ToString();
                button.GetComponentInChildren<TMP_Text>(true).SetText(actionType.ToString());
                // The foreach variable is fresh for each pass, so every button reports its own
                // action type.
                button.onClick.AddListener(() => _picked.OnNext(actionType));
                _buttons.Add(button);
            }
        }

        public async UniTask<BattleActionType> GetDecision(CancellationToken ct)
        {
            // Subject keeps no past values, so a click that came before this call is not seen.
            return await _picked.FirstAsync(ct);
        }

        public override UniTask Open(CancellationToken cts = default)
        {
            gameObject.SetActive(true);
            return UniTask.CompletedTask;
        }

        public override UniTask Close(CancellationToken cts = default)
        {
            gameObject.SetActive(false);
            return UniTask.CompletedTask;
        }

        private void OnDestroy()
        {
            // The subject lives exactly as long as the panel.
            _picked.Dispose();
        }
    }
}
