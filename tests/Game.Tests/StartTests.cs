/*
 * Checks that a fresh run, ten seconds in, has left the splash screen for the main menu, with the
 * create-profile window open and the first-play and credits buttons present.
 */
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashEndsInMainMenuWithCreateProfileOpen()
        {
            string shown = new GameRun().Play("wait 10", "show");

            Assert.DoesNotContain("Exception", shown);
            Assert.Matches("MainMenu\\(Clone\\)", shown);
            Assert.Matches("m_firstPlayButton \\[button\\]", shown);
            Assert.Matches("OnCreditsButtonClick \\[button\\]", shown);
            Assert.Matches("CreateProfile\\(Clone\\)", shown);
            Assert.DoesNotMatch("SplashScreen", shown);
        }
    }
}
