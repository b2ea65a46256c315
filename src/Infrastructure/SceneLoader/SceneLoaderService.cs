/*
 * Loads a scene by its enum value's name and can then make it the active scene.
 */
using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace Code.Infrastructure.SceneLoader
{
    public class SceneLoaderService : ISceneLoader
    {
        public async UniTask LoadSceneAsync(SceneId sceneId, LoadSceneMode mode, bool setActive)
        {
            string sceneName = sceneId.ToString();
            await SceneManager.LoadSceneAsync(sceneName, mode);
            // This runs after the await because a scene can only be made active once it has
            // loaded.
            if (setActive)
                SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
        }
    }
}
