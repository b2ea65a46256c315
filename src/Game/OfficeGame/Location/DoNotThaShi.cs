/*
 * An empty component marked with the PointEntity attribute; it defines no behaviour.
 */
using TinyGoose.Tremble;
using UnityEngine;

namespace Code.Game.OfficeGame.Location
{
    [PointEntity]
    public class DoNotThaShi : MonoBehaviour
    {
    }
}
