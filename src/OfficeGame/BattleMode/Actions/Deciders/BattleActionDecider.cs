/*
 * Base for battle action deciders: each names its DeciderType, produces a decision asynchronously
 * and has async mount and unmount hooks, and IsMounted starts false for subclasses to manage.
 */
using Cysharp.Threading.Tasks;

namespace Code.OfficeGame.BattleMode.Actions.Deciders
{
    public abstract class BattleActionDecider
    {
        public abstract DeciderType DeciderType { get; }
        protected bool IsMounted = false;
        public abstract UniTask<BattleActionDecisionResult> GetDecision();
        public abstract UniTask UnmountDecider();
        public abstract UniTask MountDecider(EntityProperties entityProperties);
    }
}
