using GTAttack.Logic;
using GTAttack.Sessions;
using Xunit;

namespace HDRExample.Tests
{
    /// <summary>
    /// The jobs of the title and the menus, played on the running game with a virtual pad.
    /// </summary>
    [Collection("Game")]
    [TestCaseOrderer("HDRExample.Tests.ByOrder", "HDRExample.Tests")]
    public partial class GameJobs
    {
        private readonly GameHarness _game;

        public GameJobs(GameHarness game)
        {
            _game = game;
        }

        [Fact, Order(10)]
        public void J1_SplashThenTitleWithPressStart()
        {
            Assert.Equal("IntroductionGameState", _game.State);
            _game.WaitForState("MainMenuGameState");
            _game.WaitUntil(() => _game.VisibleTexts().Contains("PRESS START"), 10, "PRESS START");
        }

        [Fact, Order(20)]
        public void J2_StartIdentifiesPlayerOneAndShowsTheMenu()
        {
            _game.ToMainMenu();
            Assert.NotNull(_game.Get(() => SessionManager.GetIdentifiedPlayer(LogicalPlayerIndex.One)));
            Assert.Equal(new[] { "QUICK RACE", "SPLITSCREEN", "CAREER", "ONLINE", "CONTROLS", "FULL GAME", "HOW TO PLAY", "EXIT" },
                _game.VisibleTexts().FindAll(t => t == t.ToUpperInvariant() && t != "NOT IN DEMO"));
        }
    }
}
