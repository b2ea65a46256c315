/*
 * Lets the player choose a count on a slider panel. MountDecider binds Confirm and Cancel, opens
 * the panel with a range of 1 to 150 and subscribes to slider changes. GetDecision enables the
 * slider and waits until one of these ends the wait, then returns the count and result code.
 * UnmountDecider disposes the subscription and closes the panel.
 */
using System;
using System.Threading;
using Code.Infrastructure.Input;
using Code.OfficeGame.BattleMode.Actions.UI;
using Cysharp.Threading.Tasks;
using R3;
using UnityEngine.InputSystem;

namespace Code.OfficeGame.BattleMode.Actions.Deciders
{
	public class CountBattleActionDecider : BattleActionDecider
	{
		private WaitActionCountSelectorPanel _countSelectorPanel;
		private int _decidedCount;
		private BattleActionDecisionResultCode _resultCode;
		private IDisposable _sliderDisposable;
		private IInputService _inputService;
		public override DeciderType DeciderType => DeciderType.Count;
		private CancellationTokenSource _waitForEnterTokenSource = new();

		public CountBattleActionDecider(WaitActionCountSelectorPanel countSelectorPanel, IInputService inputService)
		{
			_inputService = inputService;
			_countSelectorPanel = countSelectorPanel;
		}

		public override async UniTask<BattleActionDecisionResult> GetDecision()
		{
			if (IsMounted == false)
				throw new Exception("Decider is not mounted");

			_waitForEnterTokenSource = new CancellationTokenSource();
			_resultCode = BattleActionDecisionResultCode.Deciding;
			// The slider accepts input only while a decision is pending.
			_countSelectorPanel.CountSlider.enabled = true;

			await UniTask.WaitUntilCanceled(_waitForEnterTokenSource.Token).SuppressCancellationThrow();

			_countSelectorPanel.CountSlider.enabled = false;
			_waitForEnterTokenSource.Dispose();
			_waitForEnterTokenSource = null;

			return new CountBattleActionDeciderResult()
			{
				Count = _decidedCount,
				ResultCode = _resultCode
			};
		}

		private void Cancel(InputAction.CallbackContext obj)
		{
			_resultCode = BattleActionDecisionResultCode.CancelDecision;
			_waitForEnterTokenSource?.Cancel();
		}

		private void Confirm(InputAction.CallbackContext obj)
		{
			_resultCode = BattleActionDecisionResultCode.Decided;
			_waitForEnterTokenSource?.Cancel();
		}

		public override async UniTask UnmountDecider()
		{
			if (IsMounted == false)
				return;

			_inputService.UnbindActionPerformed(InputMap.Gameplay, GameplayInputActions.Confirm, Confirm);
			_inputService.UnbindActionPerformed(InputMap.Gameplay, GameplayInputActions.Cancel, Cancel);

			// Disposing the subscription stops slider changes from touching the count or the token
			// after unmount.
			_sliderDisposable.Dispose();
			await _countSelectorPanel.Close();
			IsMounted = false;
		}

		public override async UniTask MountDecider(EntityProperties entityProperties)
		{
			if (IsMounted)
				return;

			_inputService.BindActionPerformed(InputMap.Gameplay, GameplayInputActions.Confirm, Confirm);
			_inputService.BindActionPerformed(InputMap.Gameplay, GameplayInputActions.Cancel, Cancel);

			// Reset on each mount, so a decision made without moving the slider reports 0, which
			// is below the slider range.
			_decidedCount = 0;
			await _countSelectorPanel.Open();
			_countSelectorPanel.SetRange(1, 150);
			_sliderDisposable = _countSelectorPanel.CountSlider.OnValueChangedAsObservable().Subscribe(val =>
				{
					_decidedCount = (int)val;
					// A slider change also ends the wait. The code is then still Deciding unless
					// Confirm or Cancel has set another.
					_waitForEnterTokenSource?.Cancel();
				}
			);

			IsMounted = true;
		}
	}
}
