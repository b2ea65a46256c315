/*
 * A fighter's maximum and current health, serializable so Unity can store both.
 */
using System;

namespace Code.OfficeGame.BattleMode.Health
{
    [Serializable]
    public struct HealthData
    {
        public int MaxHealth;
        public int CurrentHealth;
    }
}
