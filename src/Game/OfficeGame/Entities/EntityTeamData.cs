using System;
using Code.OfficeGame.BattleMode.Actions.AI;

namespace Code.Game.OfficeGame.Entities
{
    /// <summary>
    /// The side a fighter is on and, for fighters that decide by themselves, which enemy decider picks their actions.
    /// </summary>
    [Serializable]
    public struct EntityTeamData
    {
        public EntityTeam Team;
        public EnemyDeciderTypes DeciderType;
    }
}
