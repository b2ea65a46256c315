/*
 * Lets the player choose a facing for the entity by casting a ray from the camera onto Environment
 * geometry and turning toward the hit point at the entity's height. MountDecider binds input,
 * takes two markers and records the entity's current position and rotation. GetDecision is valid
 * only after mounting; it waits until Select, Confirm or Cancel cancels its token, then returns
 * the facing and code. Select locks the hovered facing; without it, the last hovered facing is
 * used.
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
	public class RotationBattleActionDecider : BattleActionDecider
	{
		private CameraStateMachine _cameraStateMachine;
		private IInputService _inputService;
		/// <summary>
		/// Facing under the cursor; it starts as the entity's current rotation when the decider is
		/// mounted.
		/// </summary>
		private Quaternion _targetRotation;
		/// <summary>
		/// Facing locked by Select. The default quaternion means no facing has been locked.
		/// </summary>
		private Quaternion _chosenRotation;
		private LayerMask _navMeshMask;
		private CancellationTokenSource _waitForEnterTokenSource;
		private BattleActionDecisionResultCode _decisionResultCode;
		private MarkerManager _markerManager;
		private PlayerDecisionMarker _playerDecisionMarker;
		private PlayerDecisionMarker _playerLockedDecisionMarker;
		private Vector3 _entityPosition;

		public RotationBattleActionDecider(CameraStateMachine cameraStateMachine, IInputService inputService,
			MarkerManager markerManager)
		{
			_markerManager = markerManager;
			_cameraStateMachine = cameraStateMachine;
			_inputService = inputService;
			// Only colliders on the Environment layer stop the ray.
			_navMeshMask = LayerMask.GetMask("Environment");
		}

		public override DeciderType DeciderType => DeciderType.Rotation;

		public override async UniTask<BattleActionDecisionResult> GetDecision()
		{
			if (IsMounted == false)
				throw new Exception("Decider is not mounted");

			_waitForEnterTokenSource = new CancellationTokenSource();
			_decisionResultCode = BattleActionDecisionResultCode.Deciding;
			await UniTask.WaitUntilCanceled(_waitForEnterTokenSource.Token).SuppressCancellationThrow();
			_waitForEnterTokenSource.Dispose();
			_waitForEnterTokenSource = null;

			// With no Select, the hovered facing is returned. That is the entity's mount-time
			// rotation if the cursor never hit anything.
			if (_chosenRotation.Equals(default(Quaternion)))
				_chosenRotation = _targetRotation;

			return new RotationBattleActionDeciderResult()
			{
				ResultCode = _decisionResultCode,
				Rotation = _chosenRotation
			};
		}

		public override UniTask UnmountDecider()
		{
			if (IsMounted == false)
				return UniTask.CompletedTask;

			_playerDecisionMarker.Toggle(false);

			_markerManager.ReleaseMarkerInstance(_playerDecisionMarker);
			_playerLockedDecisionMarker.Toggle(false);
			_markerManager.ReleaseMarkerInstance(_playerLockedDecisionMarker);

			_inputService.UnbindActionPerformed(InputMap.Gameplay, GameplayInputActions.Select, SelectRotation);
			_inputService.UnbindActionPerformed(InputMap.Gameplay, GameplayInputActions.Confirm, ConfirmRotation);
			_inputService.UnbindActionPerformed(InputMap.Gameplay, GameplayInputActions.Cancel, CancelRotation);
			_inputService.UnbindActionPerformed(InputMap.Gameplay, GameplayInputActions.MousePositionChanged, MarkPosition);
			IsMounted = false;
			return UniTask.CompletedTask;
		}

		public override UniTask MountDecider(EntityProperties entityProperties)
		{
			if (IsMounted)
				return UniTask.CompletedTask;

			_inputService.BindActionPerformed(InputMap.Gameplay, GameplayInputActions.Select, SelectRotation);
			_inputService.BindActionPerformed(InputMap.Gameplay, GameplayInputActions.Confirm, ConfirmRotation);
			_inputService.BindActionPerformed(InputMap.Gameplay, GameplayInputActions.Cancel, CancelRotation);
			_inputService.BindActionPerformed(InputMap.Gameplay, GameplayInputActions.MousePositionChanged, MarkPosition);

			_playerLockedDecisionMarker = _markerManager.GetMarkerInstance();
			_playerDecisionMarker = _markerManager.GetMarkerInstance();
			_playerDecisionMarker.Toggle(true);
			// A facing selected in an earlier decision is not carried over.
			_chosenRotation = default;
			// Position and rotation are read once here, so later entity movement does not change
			// the aim origin.
			_targetRotation = entityProperties.KinematicCharacterMotor.TransientRotation;
			_entityPosition = entityProperties.KinematicCharacterMotor.TransientPosition;
			
			IsMounted = true;
			return UniTask.CompletedTask;
		}

		private void CancelRotation(InputAction.CallbackContext obj)
		{
			_decisionResultCode = BattleActionDecisionResultCode.CancelDecision;
			_waitForEnterTokenSource?.Cancel();
		}

		private void ConfirmRotation(InputAction.CallbackContext input)
		{
			_decisionResultCode = BattleActionDecisionResultCode.Decided;
			_waitForEnterTokenSource?.Cancel();
		}

		private void MarkPosition(InputAction.CallbackContext input)
		{
			Vector3 cameraPosition = _cameraStateMachine.Camera.transform.position;
			Vector3 cameraForward = _cameraStateMachine.Camera.transform.forward;

			if (!Physics.Raycast(
				cameraPosition,
				cameraForward,
				out RaycastHit hit,
				float.PositiveInfinity,
				_navMeshMask
			))
				return;

			Vector3 flatTarget = hit.point;
			// The hit is moved to the entity's height so the facing stays level. An entity at
			// (0,0,0) and a hit at (3,2,4) give the direction (3,0,4).
			flatTarget.y = _entityPosition.y;

			Vector3 dir = flatTarget - _entityPosition;
			// A hit right over the entity gives no direction, so the hovered facing is kept.
			if (dir == Vector3.zero)
				return;
			
			_targetRotation = Quaternion.LookRotation(dir.normalized, Vector3.up);
			_playerDecisionMarker.transform.rotation = _targetRotation;
			// The hover marker sits on the raw hit point while turned to the facing.
			_playerDecisionMarker.transform.position = hit.point;
		}

		private void SelectRotation(InputAction.CallbackContext input)
		{
			// Clicks over UI elements are ignored.
			if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject())
				return;
			
			// The locked marker is placed on the entity and shows the selected facing there.
			_playerLockedDecisionMarker.MoveMarker(_entityPosition);
			_playerLockedDecisionMarker.transform.rotation = _targetRotation;
			_playerLockedDecisionMarker.Toggle(true);
			_chosenRotation = _targetRotation;
			// Select ends the wait without setting a code, so the result carries Deciding along
			// with the locked facing.
			_waitForEnterTokenSource?.Cancel();
		}
	}
}
