namespace Code.Infrastructure.Camera
{
    /// <summary>
    /// Holds the gameplay camera and the base state that drives it; entering a state exits the one before.
    /// </summary>
    public class CameraStateMachine
    {
        public UnityEngine.Camera Camera { get; }
        public CameraState CurrentBaseState { get; private set; }

        public CameraStateMachine(UnityEngine.Camera camera)
        {
            Camera = camera;
        }

        public void EnterBaseState(CameraState state)
        {
            CurrentBaseState?.Exit();
            CurrentBaseState = state;
            state.Enter(Camera);
        }
    }
}
