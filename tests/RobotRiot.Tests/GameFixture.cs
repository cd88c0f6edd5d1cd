using System.Reflection;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace RobotRiot.Tests
{
    /// <summary>
    /// One Game1 for the whole run, created as Program creates it and run frame by frame to the
    /// title screen. Textures keeps the first GraphicsDevice it sees, and disposing a Game shuts
    /// MonoGame's audio down for the process, so every test that needs a device shares this one
    /// and it is never disposed.
    /// </summary>
    public class GameFixture
    {
        public const int TitleScreen = 2;

        public readonly Game1 Game = new Game1();

        public GameFixture()
        {
            for (int frame = 0; frame < 600 && State != TitleScreen; frame++)
            {
                Game.RunOneFrame();
            }
        }

        public GraphicsDevice Device
        {
            get { return Game.GraphicsDevice; }
        }

        public int State
        {
            get { return (int)Field("GameState").GetValue(Game); }
        }

        public static FieldInfo Field(string name)
        {
            return typeof(Game1).GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    [Collection("Game")]
    public class GameStartTests
    {
        private readonly GameFixture fixture;

        public GameStartTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void TheGameStartsIntoTheTitleScreenWithTheMenuThemePlaying()
        {
            Assert.Equal(GameFixture.TitleScreen, fixture.State);
            Assert.True(fixture.Game.MenuMusic.IsPlaying);
        }
    }
}
