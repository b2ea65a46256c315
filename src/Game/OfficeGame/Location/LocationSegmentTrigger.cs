/*
 * A trigger brush imported from the map. Import puts it on the LocationTrigger layer, and the map
 * preprocessor fills its segment field.
 */
using TinyGoose.Tremble;
using UnityEngine;

namespace Code.Game.OfficeGame.Location
{
    [BrushEntity("LocationSegmentTrigger", null, BrushType.Trigger)]
    public class LocationSegmentTrigger : MonoBehaviour, IOnImportFromMapEntity
    {
        public LocationSegment segment;

        public void OnImportFromMapEntity(MapBsp mapBsp, BspEntity entity)
        {
            gameObject.layer = LayerMask.NameToLayer("LocationTrigger");
        }
    }
}
