/*
 * Marker component whose transform anchors an entity's health panel.
 */
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Health.UI
{
    public class HealthBarTarget : MonoBehaviour
    {
    }
}
