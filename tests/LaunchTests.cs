/*
 * Checks where a launch lands: a first-time player goes to the tutorial and a returning one to the
 * lobby, with the first ball and swipe arrow already set.
 */
using DorreMex.DontLetItFall;
using Xunit;

namespace DorreMex.Tests
{
    public class LaunchTests : Game
    {
        [Fact]
        public void NewPlayerGoesToTutorialAndReturningPlayerToLobby()
        {
            Launch();

            Assert.True(Active("Tutorial"));
            Assert.False(Active("Home"));
            Assert.Equal("0", Score);

            LaunchReturning();

            Assert.True(Active("Home"));
            Assert.False(Active("Tutorial"));
            FallingObject firstBall = Scene.SpawnZone.GetFirstObject();
            Assert.Equal(-2f, firstBall.transform.position.y, 0.15f);
            Assert.True(Find(WaitingSide() == Sides.Left ? "SwipeLeftArrow" : "SwipeRightArrow").activeInHierarchy);
            // 1.5 is the panel offset while ads are shown; StoreTests sees it drop to 0 once ads
            // are removed.
            Assert.Equal(1.5f, Scene.Panels.m_PanelZone.anchoredPosition.y);
        }
    }
}
