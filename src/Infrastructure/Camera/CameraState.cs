/*
 * Camera behaviours switched by CameraStateMachine, which exits the old state before entering the
 * next.
 */
namespace Code.Infrastructure.Camera
{
    public abstract class CameraState
    {
        public abstract void Enter(UnityEngine.Camera camera);
        public abstract void Exit();
    }
}
