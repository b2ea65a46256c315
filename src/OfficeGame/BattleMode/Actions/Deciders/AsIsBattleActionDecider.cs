/*
 * Decides at once: GetDecision waits one player-loop frame and then reports Decided with no
 * further data. Mounting and unmounting do nothing and leave IsMounted false.
 */
using Cysharp.Threading.Tasks;

namespace Code.OfficeGame.BattleMode.Actions.Deciders
{
    public class AsIsBattleActionDecider : BattleActionDecider
    {
        public override DeciderType DeciderType => DeciderType.AsIs;
        public override async UniTask<BattleActionDecisionResult> GetDecision()
        {
            await UniTask.Yield();
            return new AsIsBattleActionDeciderResult
            {
                ResultCode = BattleActionDecisionResultCode.Decided
            };
        }

        public override UniTask UnmountDecider()
        {
            return UniTask.CompletedTask;
        }
        
        public override UniTask MountDecider(EntityProperties entityProperties)
        {
            return UniTask.CompletedTask;
        }
    }
}
