/*
 * Lets the player pick a ground point, and optionally a facing, by casting a ray from the camera
 * onto Environment geometry. MountDecider binds the input handlers and takes two markers from
 * MarkerManager: one follows the hovered point and one shows the locked point. UnmountDecider
 * unbinds the handlers and releases both markers. GetDecision must be called after mounting; it
 * waits until Select, Confirm or Cancel cancels its token source, then returns the stored
 * position, facing and result code.
 */
using System;
using System.Threading;
using Code.Infrastructure.Camera;
using Code.Infrastructure.Input;
using Code.OfficeGame.BattleMode.Actions.Player;
using Code.OfficeGame.BattleMode.Marker;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Code.OfficeGame.BattleMode.Actions.Deciders
{
	public class BattleActionPositionDecider : BattleActionDecider
	{
		private CameraStateMachine _cameraStateMachine;
		private IInputService _inputService;
		private Vector3 _targetPosition;
		private Quaternion _targetRotation;
		private LayerMask _navMeshMask;
		private CancellationTokenSource _waitForEnterTokenSource;
		private BattleActionDecisionResultCode _decisionResultCode;
		private MarkerManager _markerManager;
		private PlayerDecisionMarker _playerDecisionMarker;
		private PlayerDecisionMarker _playerLockedDecisionMarker;
		/// <summary>
		/// True while the rotation-change input is held; hovering then sets the facing instead of
		/// moving the marker.
		/// </summary>
		private bool _rotationChanging = false;
		/// <summary>
		/// Vector3.zero here means no point has been hovered yet, so rotation input is ignored
		/// until one has been. A real hit at the world origin is treated the same way.
		/// </summary>
		private Vector3 _lastViewedPosition = Vector3.zero;

		public BattleActionPositionDecider(CameraStateMachine cameraStateMachine, IInputService inputService,
			MarkerManager markerManager)
		{
			_markerManager = markerManager;
			_cameraStateMachine = cameraStateMachine;
			_inputService = inputService;
			// Only colliders on the Environment layer stop the ray.
			_navMeshMask = LayerMask.GetMask("Environment");
		}

		public override DeciderType DeciderType => DeciderType.Position;

		public override async UniTask<BattleActionDecisionResult> GetDecision()
		{
			if (IsMounted == false)
				throw new Exception("Decider is not mounted");

			// Each call creates a new source. The handlers use the null-conditional operator, so
			// input that arrives between decisions does nothing.
			_waitForEnterTokenSource = new CancellationTokenSource();
			_decisionResultCode = BattleActionDecisionResultCode.Deciding;
			// SuppressCancellationThrow turns the cancel into a normal return, so the code set by
			// the handler is read afterwards.
			await UniTask.WaitUntilCanceled(_waitForEnterTokenSource.Token).SuppressCancellationThrow();
			_waitForEnterTokenSource.Dispose();
			_waitForEnterTokenSource = null;

			return new PositionBattleActionDeciderResult()
			{
				ResultCode = _decisionResultCode,
				Position = _targetPosition,
				Rotation = _targetRotation
			};
		}

		public override UniTask UnmountDecider()
		{
			if (IsMounted == false)
				return UniTask.CompletedTask;

			_playerDecisionMarker.Toggle(false);

			_markerManager.ReleaseMarkerInstance(_playerDecisionMarker);
			_markerManager.ReleaseMarkerInstance(_playerLockedDecisionMarker);

			_inputService.UnbindActionPerformed(InputMap.Gameplay, GameplayInputActions.ToggleRotationChange, ActivateRotationChange);
			_inputService.UnbindActionCancelled(InputMap.Gameplay, GameplayInputActions.ToggleRotationChange, DeactivateRotationChange);
			_inputService.UnbindActionPerformed(InputMap.Gameplay, GameplayInputActions.Select, SelectPosition);
			_inputService.UnbindActionPerformed(InputMap.Gameplay, GameplayInputActions.Confirm, ConfirmPosition);
			_inputService.UnbindActionPerformed(InputMap.Gameplay, GameplayInputActions.Cancel, CancelPosition);
			_inputService.UnbindActionPerformed(InputMap.Gameplay, GameplayInputActions.MousePositionChanged, MarkPosition);
			IsMounted = false;
			return UniTask.CompletedTask;
		}

		private void ActivateRotationChange(InputAction.CallbackContext obj)
		{
			_rotationChanging = true;
		}
		
		private void DeactivateRotationChange(InputAction.CallbackContext obj)
		{
			_rotationChanging = false;
		}

		public override UniTask MountDecider(EntityProperties entityProperties)
		{
			if (IsMounted)
				return UniTask.CompletedTask;

			_inputService.BindActionPerformed(InputMap.Gameplay, GameplayInputActions.ToggleRotationChange, ActivateRotationChange);
			_inputService.BindActionCancelled(InputMap.Gameplay, GameplayInputActions.ToggleRotationChange, DeactivateRotationChange);
			_inputService.BindActionPerformed(InputMap.Gameplay, GameplayInputActions.Select, SelectPosition);
			_inputService.BindActionPerformed(InputMap.Gameplay, GameplayInputActions.Confirm, ConfirmPosition);
			_inputService.BindActionPerformed(InputMap.Gameplay, GameplayInputActions.Cancel, CancelPosition);
			_inputService.BindActionPerformed(InputMap.Gameplay, GameplayInputActions.MousePositionChanged, MarkPosition);

			_playerLockedDecisionMarker = _markerManager.GetMarkerInstance();
			_playerDecisionMarker = _markerManager.GetMarkerInstance();
			_playerDecisionMarker.Toggle(true);
			// Facing resets on each mount, so a position chosen without any rotation input comes
			// back with identity rotation.
			_targetRotation = Quaternion.identity;
			
			IsMounted = true;
			return UniTask.CompletedTask;
		}

		private void CancelPosition(InputAction.CallbackContext obj)
		{
			_decisionResultCode = BattleActionDecisionResultCode.CancelDecision;
			_waitForEnterTokenSource?.Cancel();
		}

		private void ConfirmPosition(InputAction.CallbackContext input)
		{
			_decisionResultCode = BattleActionDecisionResultCode.Decided;
			_waitForEnterTokenSource?.Cancel();
		}

		private void MarkPosition(InputAction.CallbackContext input)
		{
			Vector3 cameraPosition = _cameraStateMachine.Camera.transform.position;
			Vector3 cameraForward = _cameraStateMachine.Camera.transform.forward;

			// Raycast gives the nearest hit, so a surface behind another is never picked.
			if (!Physics.Raycast(
				cameraPosition,
				cameraForward,
				out RaycastHit hit,
				float.PositiveInfinity,
				_navMeshMask
			))
				return;

			// In normal mode the hover marker follows the hit, and the point is remembered for
			// Select and for later rotation input.
			if (_rotationChanging == false)
			{
				_playerDecisionMarker.MoveMarker(hit.point);
				_lastViewedPosition = hit.point;
			}
			else if(_lastViewedPosition != Vector3.zero)
			{
				// The facing points from the remembered point to the current hit on the flat
				// plane. A last point of (2,0,2) and a hit at (2,1,5) give (0,0,3), which faces
				// +Z.
				var result = hit.point - _lastViewedPosition;
				result.y = 0;
				// A hit straight above or below the last viewed point gives no direction, so the
				// facing already chosen is kept.
				if (result == Vector3.zero)
					return;

				_targetRotation = Quaternion.LookRotation(result.normalized, Vector3.up);
				_playerDecisionMarker.transform.rotation = _targetRotation;
				_playerLockedDecisionMarker.transform.rotation = _targetRotation;
			}
		}

		private void SelectPosition(InputAction.CallbackContext input)
		{
			// Clicks over UI elements are ignored.
			if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject())
				return;
			
			// Select locks the last hovered point and ends the wait without setting a code. The
			// result therefore keeps the Deciding code set at the start of GetDecision.
			_targetPosition = _lastViewedPosition;
			_playerLockedDecisionMarker.MoveMarker(_targetPosition);
			_playerLockedDecisionMarker.Toggle(true);
			_waitForEnterTokenSource?.Cancel();
		}
	}
}
