using Cysharp.Threading.Tasks;

namespace Code.Game.OfficeGame.Text
{
    public interface IAnimatedTextServiceInitializer
    {
        /// <summary>
        /// Loads the settings and the text prefab; must finish before any text is created.
        /// </summary>
        UniTask LoadConfigs();
    }
}
