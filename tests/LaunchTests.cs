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
            Assert.Equal(1.5f, Scene.Panels.m_PanelZone.anchoredPosition.y);
        }

        [Fact]
        public void ProgramShowsTheTutorialAndEndsOnQuitOrEndOfInput()
        {
            System.IO.StringWriter output = new System.IO.StringWriter();
            System.Console.SetOut(output);
            try
            {
                System.Console.SetIn(new System.IO.StringReader("show\nquit\nshow\n"));
                DorreMex.DontLetItFall.Example.Program.Main();
                System.Console.SetIn(new System.IO.StringReader("show\n"));
                DorreMex.DontLetItFall.Example.Program.Main();
            }
            finally
            {
                System.Console.SetOut(new System.IO.StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
            }

            string text = output.ToString();
            Assert.Contains("screens: Tutorial", text);
            Assert.Contains("GameCanvas/Score: 0", text);
            Assert.Equal(2, text.Split("screens:").Length - 1);
        }
    }
}
