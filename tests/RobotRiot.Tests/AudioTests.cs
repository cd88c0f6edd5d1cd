using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using NorriNex;
using Xunit;

namespace RobotRiot.Tests
{
    /// <summary>
    /// Loads the shipped XACT files through AudioManager, as Game1.LoadContent does, and checks
    /// the cues the game names and the way the two themes replace each other.
    /// </summary>
    [Collection("Game")]
    public class AudioTests
    {
        private readonly GameFixture fixture;

        public AudioTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        private static readonly string[] Themes = { "menutheme", "maintheme" };
        private static readonly string[] Effects = { "botshot", "laser", "hit1", "death", "smallexplosion", "bigexplosion", "rockets" };

        // The shipped waves last 0.4 s (themes) and 0.2 s (effects).
        private const double PastWaveLengthSeconds = 1.2;

        /// <summary>
        /// Hosted by the run's one game: a second Game would open a second SDL window and GL
        /// context in the process. Only the AudioManager component is disposed, which also disposes
        /// the streaming bank.
        /// </summary>
        private GameComponent Initialize()
        {
            Game game = fixture.Game;
            AudioManager.Initialize(game, "Content//Data//Sound//Sound.xgs", "Content/Data//Sound//Music Bank.xwb", "Content/Data//Sound//Wave Bank.xwb", "Content/Data//Sound//Sound Bank.xsb");
            return game.Components.OfType<AudioManager>().Last();
        }

        /// <summary>
        /// Runs the component's per-frame update for the given time, as the game loop would.
        /// </summary>
        private static void RunFor(GameComponent audio, double seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                audio.Update(new GameTime());
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void EveryCueTheGameNamesCanBeFetchedAndPlayed()
        {
            using (GameComponent audio = Initialize())
            {
                foreach (string name in Themes.Concat(Effects))
                {
                    Assert.NotNull(AudioManager.GetCue(name));
                }
                foreach (string name in Effects)
                {
                    AudioManager.PlayCue(name);
                }
                audio.Update(new GameTime());
            }
        }

        [Fact]
        public void AnEffectPlaysOnceAndEnds()
        {
            using (GameComponent audio = Initialize())
            {
                Cue shot = AudioManager.GetCue("botshot");
                shot.Play();
                Assert.True(shot.IsPlaying);
                RunFor(audio, PastWaveLengthSeconds);
                Assert.False(shot.IsPlaying);
            }
        }

        [Fact]
        public void ThemeLoopsUntilTheOtherThemeReplacesIt()
        {
            using (GameComponent audio = Initialize())
            {
                Cue menu = AudioManager.GetCue("menutheme");
                menu.Play();
                RunFor(audio, PastWaveLengthSeconds);
                Assert.True(menu.IsPlaying);

                // Effects are in another category and leave the theme playing.
                AudioManager.PlayCue("laser");
                Assert.True(menu.IsPlaying);

                // As Game1.InitLevel: a fresh maintheme cue is played and the menu theme is not stopped.
                Cue main = AudioManager.GetCue("maintheme");
                main.Play();
                Assert.False(menu.IsPlaying);
                RunFor(audio, PastWaveLengthSeconds);
                Assert.True(main.IsPlaying);

                // And back, as Game1.BackToMainMenu does.
                menu = AudioManager.GetCue("menutheme");
                menu.Play();
                Assert.False(main.IsPlaying);
                Assert.True(menu.IsPlaying);
            }
        }
    }
}
