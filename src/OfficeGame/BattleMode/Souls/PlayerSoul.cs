/*
 * Concrete soul asset that can be created from the Configs/Soul menu.
 */
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Souls
{
    [CreateAssetMenu(fileName = "Soul", menuName = "Configs/Soul")]
    public class PlayerSoul : Soul
    {
    }
}
