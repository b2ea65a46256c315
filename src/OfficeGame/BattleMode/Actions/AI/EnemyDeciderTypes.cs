/*
 * Kinds of enemy decider; FrankAttack is the only one so far.
 */
namespace Code.OfficeGame.BattleMode.Actions.AI
{
    public enum EnemyDeciderTypes
    {
        FrankAttack
    }
}
