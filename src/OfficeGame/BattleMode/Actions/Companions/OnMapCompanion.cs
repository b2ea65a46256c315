/*
 * Empty component whose only content is the PrefabEntity attribute.
 */
using TinyGoose.Tremble;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions.Companions
{
    [PrefabEntity]
    public class OnMapCompanion : MonoBehaviour
    {
    }
}
