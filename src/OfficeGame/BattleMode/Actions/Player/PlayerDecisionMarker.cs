/*
 * A config asset holds the marker prefab. The marker component only shows or hides its whole
 * GameObject and moves it to a world position.
 */
using Code.Infrastructure.Generators;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions.Player
{
    [Config("Configs/PlayerDecisionMarker")]
    [CreateAssetMenu(
        fileName = "PlayerDecisionMarkerConfig",
        menuName = "Configs/PlayerDecisionMarker"
    )]
    public class PlayerDecisionMarkerConfig : ScriptableObject
    {
        public PlayerDecisionMarker PlayerDecisionMarkerPrefab;
    }
    
    public class PlayerDecisionMarker : MonoBehaviour
    {
        public void Toggle(bool onOff)
        {
            gameObject.SetActive(onOff);
        }

        public void MoveMarker(Vector3 position)
        {
            transform.position = position;
        }
    }    
}
