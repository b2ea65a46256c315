/*
 * Creates player decision markers from the configured prefab, hidden and kept across scene loads,
 * and destroys them on release. Each call to GetMarkerInstance makes a new instance.
 */
using Code.Infrastructure.Utils;
using Code.OfficeGame.BattleMode.Actions.Player;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Marker
{
    public class MarkerManager
    {
        private PlayerDecisionMarkerConfig _playerDecisionMarkerConfig;

        public MarkerManager(SingleConfig<PlayerDecisionMarkerConfig> config)
        {
            _playerDecisionMarkerConfig = config.Config;
        }

        public PlayerDecisionMarker GetMarkerInstance()
        {
            var instance = Object.Instantiate(_playerDecisionMarkerConfig.PlayerDecisionMarkerPrefab);
            instance.Toggle(false);
            // The marker outlives scene changes, so it stays until ReleaseMarkerInstance or other
            // code destroys it.
            Object.DontDestroyOnLoad(instance);
            return instance;
        }

        public void ReleaseMarkerInstance(PlayerDecisionMarker marker)
            => Object.Destroy(marker.gameObject);
    }
}
