/*
 * On construction, starts an additive load of the starting location's scene and places the
 * character motor at that location's position and rotation.
 */
using Code.Infrastructure.SceneLoader;
using KinematicCharacterController;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Code.Game.OfficeGame.Location
{
    public class PlayerLocationManager
    {
        private ISceneLoader _sceneLoader;

        public PlayerLocationManager(ISceneLoader sceneLoader,
            KinematicCharacterMotor kinematicCharacterController)
        {
            _sceneLoader = sceneLoader;

            // The start point is fixed here to the origin, identity rotation and the TestOffice
            // location.
            var lastLocation = new PlayerLastPositionData
            {
                Position = Vector3.zero,
                Rotation = Quaternion.identity,
                LocationID = Locations.LocationIDs.TestOffice
            };

            // The location ID is cast straight to a scene ID, so both enums must share numeric
            // values. The constructor does not wait for the load, so the motor is moved right
            // away.
            _sceneLoader.LoadSceneAsync((SceneId)lastLocation.LocationID, LoadSceneMode.Additive, false);

            kinematicCharacterController.SetPositionAndRotation(lastLocation.Position, lastLocation.Rotation, true);
        }
    }
}
