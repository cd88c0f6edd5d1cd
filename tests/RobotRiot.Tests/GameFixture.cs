using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NorriNex;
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
        public const int MainGame = 7;
        public const int ShipSelect = 8;
        public const int LevelSelect = 9;

        public readonly Game1 Game = new Game1();

        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        // The pressed keys MonoGame's DesktopGL Keyboard reads; its SDL loop fills them while it
        // runs, and RunOneFrame does not run that loop.
        private static readonly List<Keys> PressedKeys = (List<Keys>)typeof(Keyboard)
            .GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        public GameFixture()
        {
            Game.RunOneFrame();
            Until(() => State == TitleScreen, 600);
        }

        /// <summary>
        /// One fixed step as Game.Tick takes it (Update, then Draw, one TargetElapsedTime on),
        /// without waiting for the clock.
        /// </summary>
        public void Frame()
        {
            GameTime time = (GameTime)typeof(Game).GetField("_gameTime", Private).GetValue(Game);
            time.ElapsedGameTime = Game.TargetElapsedTime;
            time.TotalGameTime += Game.TargetElapsedTime;
            typeof(Game).GetMethod("DoUpdate", Private).Invoke(Game, new object[] { time });
            typeof(Game).GetMethod("DoDraw", Private).Invoke(Game, new object[] { time });
        }

        public void Frames(int count)
        {
            for (int frame = 0; frame < count; frame++)
            {
                Frame();
            }
        }

        /// <summary>
        /// Runs frames until the condition holds, at most the given number; says whether it held.
        /// </summary>
        public bool Until(Func<bool> condition, int maxFrames)
        {
            for (int frame = 0; frame < maxFrames && !condition(); frame++)
            {
                Frame();
            }
            return condition();
        }

        /// <summary>
        /// Runs frames until the game is in the state and its screen transition has played out:
        /// a new transition, and so each menu's next step, waits for that (Game1.cs:514).
        /// </summary>
        public bool Reach(int state, int maxFrames)
        {
            OdinAnimationSet transition = Get<OdinAnimationSet>("ScreenTransition");
            return Until(() => State == state && !Get<bool>("DoingTransition") && transition.IsFinished(), maxFrames);
        }

        public void Hold(Keys key)
        {
            PressedKeys.Add(key);
        }

        public void Release(Keys key)
        {
            PressedKeys.Remove(key);
        }

        /// <summary>
        /// A key pressed for one frame, then released for one.
        /// </summary>
        public void Press(Keys key)
        {
            Hold(key);
            Frame();
            Release(key);
            Frame();
        }

        public Sprite Bot
        {
            get { return Get<Sprite>("Bot"); }
        }

        /// <summary>
        /// Title to ship select: Enter on Start, then the intro plays to its end.
        /// </summary>
        public void ToShipSelect()
        {
            Press(Keys.Enter);
            Assert.True(Reach(ShipSelect, 900));
        }

        /// <summary>
        /// Title to play: ship select, Escape to the ship's page, then its current level.
        /// </summary>
        public void Launch(int page)
        {
            ToShipSelect();
            while (Get<int>("ShipSelectPage") != page)
            {
                Press(Keys.Escape);
            }
            LaunchCurrentLevel();
        }

        /// <summary>
        /// Ship select to play: Z to the ship's level select, Z to its current level, until the
        /// bot has come out of the start checkpoint.
        /// </summary>
        public void LaunchCurrentLevel()
        {
            Press(Keys.Z);
            Assert.True(Reach(LevelSelect, 200));
            Press(Keys.Z);
            Assert.True(Reach(MainGame, 200));
            Assert.True(Until(() => Bot.Alive && !Get<bool>("isRespawning"), 300));
        }

        /// <summary>
        /// Pause menu, Main menu, back at the title; progress reset as the game resets it.
        /// </summary>
        public void QuitToTitle()
        {
            Press(Keys.Escape);
            Assert.True(Until(() => Get<bool>("PauseMenuUp"), 100));
            Press(Keys.Right);
            Press(Keys.Right);
            Press(Keys.Z);
            Assert.True(Reach(TitleScreen, 200));
            Call("ResetProgress");
        }

        public T Get<T>(string field)
        {
            return (T)Field(field).GetValue(Game);
        }

        public void Call(string method)
        {
            typeof(Game1).GetMethod(method, Private).Invoke(Game, null);
        }

        public GraphicsDevice Device
        {
            get { return Game.GraphicsDevice; }
        }

        public int State
        {
            get { return Get<int>("GameState"); }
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
