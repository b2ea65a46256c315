using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace Code.Infrastructure.SceneLoader
{
    public interface ISceneLoader
    {
        /// <summary>
        /// Loads the scene named as the id; setActive makes it the active scene once loaded.
        /// </summary>
        UniTask LoadSceneAsync(SceneId sceneId, LoadSceneMode mode, bool setActive);
    }
}
