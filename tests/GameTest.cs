using System.Collections.Generic;
using System.Linq;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Timeline;
using Example;
using Reflex.Core;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the game as the host does, then plays it with the host's commands.
    /// </summary>
    public abstract class GameTest
    {
        protected readonly Host Host = Host.Start();

        protected void Do(params string[] commands)
        {
            foreach (string command in commands)
                Host.Execute(command);
        }

        /// <summary>Opens Wait from the menu, sets the count once the panel is in, and confirms.</summary>
        protected void WaitFrames(int count) =>
            Do("click Wait", "frames 20", $"slide CountSlider {count}", "press Gameplay/Confirm");

        protected EntityProperties Player => Host.Find<EntityProperties>("Player");
        protected EntityProperties Frank => Host.Find<EntityProperties>("Frank");
        protected Container Container => Host.Find<SceneScope>("SceneScope").Container;
        protected BattleTimeline Timeline => Container.Resolve<BattleTimeline>();

        protected string Text(string name) => Host.Find<TMP_Text>(name).text;

        protected IEnumerable<string> MenuButtons() =>
            Host.All<UnityEngine.UI.Button>().Where(b => b.gameObject.activeInHierarchy && b.transform.parent.name == "Buttons").Select(b => b.name);

        protected static float FlatDistance(Vector3 a, Vector3 b) => Vector3.Distance(new Vector3(a.x, 0f, a.z), new Vector3(b.x, 0f, b.z));
    }
}
