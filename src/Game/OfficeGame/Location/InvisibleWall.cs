/*
 * A brush entity imported with the Invisible brush type; on import its object is moved to the
 * Environment layer.
 */
using TinyGoose.Tremble;
using UnityEngine;

namespace Code.Game.OfficeGame.Location
{
    [BrushEntity(null, null, BrushType.Invisible)]
    public class InvisibleWall : MonoBehaviour, IOnImportFromMapEntity
    {
        public void OnImportFromMapEntity(MapBsp mapBsp, BspEntity entity)
        {
            gameObject.layer = LayerMask.NameToLayer("Environment");
        }
    }
}
