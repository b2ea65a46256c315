using Code.Game.Locations;
using UnityEngine;

namespace Code.Game.OfficeGame.Location
{
    /// <summary>
    /// Where the player was last: the location and the pose inside it.
    /// </summary>
    public struct PlayerLastPositionData
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public LocationIDs LocationID;
    }
}
