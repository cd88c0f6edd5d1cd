/*
 * Plays green-ship levels through the keyboard on the shared game: movement, jumping, shooting,
 * kill tiles, pausing, death and respawn, and finishing levels up to ship select and the credits.
 * The tests stage situations by writing DataRegistry statics directly, such as lives, health and
 * finished ship lines, and by reading private game fields by name through fixture.Get. They then
 * wait on those fields or on the game state with Until or Reach. Each test ends back on the title,
 * and where it changed progress it calls ResetProgress, because every test in the "Game"
 * collection shares one game.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NorriNex;
using RobotRiot.Tile_Engine;
using Xunit;

namespace RobotRiot.Tests
{
    /// <summary>
    /// Play, pause, death and the end of a level, on the green ship's levels, played through the
    /// keyboard on the shared game.
    /// </summary>
    [Collection("Game")]
    public class PlayLoopTests
    {
        /// <summary>
        /// Green is a ship index passed to Launch; the other three are game state numbers passed to
        /// Reach.
        /// </summary>
        private const int Green = 0;
        private const int CaptureGreen = 16;
        private const int Credits = 14;
        private const int Outro = 19;

        private readonly GameFixture fixture;

        public PlayLoopTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Read anew on each use, since launching a level may replace the map object.
        /// </summary>
        private TileMap Map
        {
            get { return fixture.Get<TileMap>("tileMap"); }
        }

        /// <summary>
        /// True only once the bot is alive and neither respawning nor dying, which is when play has
        /// resumed.
        /// </summary>
        private bool Respawned()
        {
            return fixture.Bot.Alive && !fixture.Get<bool>("isRespawning") && !fixture.Get<bool>("isDieing");
        }

        [Fact]
        public void RightMovesTheBotZLiftsItAndXFiresAShot()
        {
            fixture.Launch(Green);
            Sprite bot = fixture.Bot;
            // Waits for the bot to land, so the walk and jump below start from the ground.
            Assert.True(fixture.Until(() => fixture.Get<bool>("isOnGround"), 60));
            float startX = bot.Position.X;
            fixture.Hold(Keys.Right);
            fixture.Frames(20);
            fixture.Release(Keys.Right);
            Assert.True(bot.Position.X > startX + 10);

            fixture.Frames(20);
            float groundY = bot.Position.Y;
            fixture.Hold(Keys.Z);
            fixture.Frames(10);
            fixture.Release(Keys.Z);
            // Screen Y grows downward, so a smaller Y after holding Z means the bot rose.
            Assert.True(bot.Position.Y < groundY - 10);
            Assert.False(fixture.Get<bool>("isOnGround"));

            Assert.True(fixture.Until(() => fixture.Get<bool>("isOnGround"), 120));
            List<GenericBullet> shots = fixture.Get<List<GenericBullet>>("MyBotShots");
            // No shot is live before X is pressed, so any live shot found afterwards is the new
            // one.
            Assert.DoesNotContain(shots, shot => shot.Alive);
            fixture.Press(Keys.X);
            // The bot last walked right, so the new shot must appear to the right of it.
            Assert.True(fixture.Until(() => shots.Any(shot => shot.Alive && shot.Location.X > bot.Position.X), 30));

            fixture.QuitToTitle();
        }

        [Fact]
        public void AKillTileOnTheRightThrowsTheBotBackToTheLeft()
        {
            fixture.Launch(Green);
            Sprite bot = fixture.Bot;
            Assert.True(fixture.Until(() => fixture.Get<bool>("isOnGround"), 60));
            // The ground tile under the cell just right of the bot, made a kill tile there.
            TileLayer ground = Map.mapLayers[0];
            // Cells are 32 px, so >> 5 gives a cell index; the + 19 reaches past the bot's right
            // side, for example X 100 gives (100 + 19) >> 5 = 3, and row + 1 is the ground the bot
            // stands on.
            int column = ((int)bot.Position.X + 19) >> 5;
            int row = (int)bot.Position.Y >> 5;
            Tile kill = ground.map[column, row + 1];
            kill.walkable = Walkability.Kill;
            ground.map[column, row] = kill;
            float x = bot.Position.X;

            // The bot is thrown back 2 px a frame until friction stops it.
            Assert.True(fixture.Until(() => fixture.Get<bool>("IsRebounding"), 100));
            fixture.Frames(5);
            // Five frames after the rebound starts, the bot must have moved left by more than 2
            // px.
            Assert.True(bot.Position.X < x - 2);

            fixture.QuitToTitle();
        }

        [Fact]
        public void EscapePausesAndContinueRestartAndMainMenuDoWhatTheySay()
        {
            fixture.Launch(Green);
            Sprite bot = fixture.Bot;
            float startX = bot.Position.X;
            fixture.Hold(Keys.Right);
            fixture.Frames(20);
            fixture.Release(Keys.Right);

            // Play counts frames and the level timer; both stand still while paused.
            uint played = fixture.Get<uint>("elapsedTime");
            fixture.Press(Keys.Escape);
            Assert.True(DataRegistry.PAUSED);
            Assert.True(fixture.Until(() => fixture.Get<bool>("PauseMenuUp"), 100));
            // DeltaCount staying unchanged over 300 paused frames shows the pause stops the frame
            // counter.
            int frames = DataRegistry.DeltaCount;
            fixture.Frames(300);
            Assert.Equal(frames, DataRegistry.DeltaCount);
            fixture.Press(Keys.Z);
            Assert.True(fixture.Until(() => !DataRegistry.PAUSED, 100));
            fixture.Frames(30);
            Assert.True(DataRegistry.DeltaCount > frames);
            // The 300 paused frames are 10 s; about 1.5 s has been played since.
            Assert.InRange(fixture.Get<uint>("elapsedTime") - played, 1000u, 3000u);

            Assert.True(bot.Position.X > startX + 10);
            fixture.Press(Keys.Escape);
            Assert.True(fixture.Until(() => fixture.Get<bool>("PauseMenuUp"), 100));
            // Right moves the pause menu to its second entry; Z picks it, restarting the level, so
            // the bot returns exactly to startX.
            fixture.Press(Keys.Right);
            fixture.Press(Keys.Z);
            Assert.True(fixture.Until(() => !DataRegistry.PAUSED && !fixture.Get<bool>("EndLevel") && Respawned(), 300));
            Assert.Equal(startX, bot.Position.X);

            fixture.QuitToTitle();
            Assert.Equal(GameFixture.TitleScreen, fixture.State);
        }

        [Fact]
        public void DeathRespawnsAtTheLastCheckpointAndTheLastLifeBringsTheFailedMenu()
        {
            fixture.Launch(Green);
            Sprite bot = fixture.Bot;
            CheckPoint start = DataRegistry.ActiveCheckPoint;
            // Any checkpoint other than the start one; moving the bot onto it must make it active
            // within 10 frames.
            CheckPoint reached = Map.Creatures.OfType<CheckPoint>().First(checkPoint => checkPoint != start);
            GreyBot1 enemy = Map.Creatures.OfType<GreyBot1>().First();
            bot.Position = reached.Position;
            Assert.True(fixture.Until(() => DataRegistry.ActiveCheckPoint == reached, 10));

            // With three lives one death leaves two, and the respawn is at the reached checkpoint,
            // not the start.
            DieOn(enemy, lives: 3);
            Assert.True(fixture.Until(Respawned, 300));
            Assert.Equal(2, DataRegistry.Lifes);
            Assert.Equal(reached.Position.X, bot.Position.X);

            DieOn(enemy, lives: 1);
            Assert.True(fixture.Until(() => fixture.Get<bool>("MissionFailedMenuUp"), 300));
            Assert.Equal(0, DataRegistry.Lifes);
            // Z picks the failed menu's first entry: lives go back to three and the bot respawns
            // at the same checkpoint.
            fixture.Press(Keys.Z);
            Assert.True(fixture.Until(() => !fixture.Get<bool>("MissionFailedMenuUp") && Respawned(), 300));
            Assert.Equal(3, DataRegistry.Lifes);
            Assert.Equal(reached.Position.X, bot.Position.X);

            DieOn(enemy, lives: 1);
            Assert.True(fixture.Until(() => fixture.Get<bool>("MissionFailedMenuUp"), 300));
            // Right then Z picks Quit, which leaves the level for the title.
            fixture.Press(Keys.Right);
            fixture.Press(Keys.Z);
            Assert.True(fixture.Reach(GameFixture.TitleScreen, 200));

            // The failed menu shares the title's selection, so Quit leaves it on Exit.
            fixture.Press(Keys.Up);
            // Restores the level progress this test changed.
            fixture.Call("ResetProgress");
        }

        // The bot, with the given lives and one health left, walks into the enemy.
        private void DieOn(GreyBot1 enemy, int lives)
        {
            // With one health left, a single touch of the enemy kills the bot.
            DataRegistry.Lifes = lives;
            DataRegistry.PlayerHealth = 1;
            fixture.Bot.Position = enemy.Position;
            Assert.True(fixture.Until(() => fixture.Get<bool>("isDieing"), 10));
        }

        [Fact]
        public void ADestroyedCoreBringsThePassedMenuAndNextPlaysOnToTheCaptureScene()
        {
            fixture.Launch(Green);
            Assert.Equal(0, DataRegistry.WasOnGreyLevel);
            DestroyTheCore();
            fixture.Press(Keys.Z);
            // Next from the first level's passed menu plays the second level, WasOnGreyLevel 1,
            // while the state stays MainGame.
            Assert.True(fixture.Until(() => DataRegistry.WasOnGreyLevel == 1 && Respawned(), 300));
            Assert.Equal(GameFixture.MainGame, fixture.State);

            DestroyTheCore();
            fixture.Press(Keys.Z);
            Assert.True(fixture.Reach(CaptureGreen, 300));
            // The second level is the green ship's last, so the capture scene leads to ship select
            // with both levels marked done.
            Assert.True(fixture.Reach(GameFixture.ShipSelect, 900));
            Assert.Equal(2, DataRegistry.CurrentGreyLevel);

            fixture.Call("ResetProgress");
            fixture.Call("BackToMainMenu");
        }

        [Fact]
        public void ShipGoesToShipSelectAndTheLastShipsLineEndsTheGame()
        {
            // The purple and red ships' lines are done.
            DataRegistry.CurrentPurpleLevel = 5;
            // Five is the level count of each of these two ships, so the green line is the last
            // one left.
            DataRegistry.CurrentRedLevel = 5;
            fixture.Launch(Green);
            DestroyTheCore();
            // Right then Z picks the passed menu's second entry, going to ship select instead of
            // the next level; the finished level still counts.
            fixture.Press(Keys.Right);
            fixture.Press(Keys.Z);
            Assert.True(fixture.Reach(GameFixture.ShipSelect, 300));
            Assert.Equal(1, DataRegistry.CurrentGreyLevel);

            fixture.LaunchCurrentLevel();
            Assert.Equal(1, DataRegistry.WasOnGreyLevel);
            DestroyTheCore();
            fixture.Press(Keys.Z);
            Assert.True(fixture.Reach(CaptureGreen, 300));
            // Finishing the last ship's line runs capture scene, outro and credits in that order,
            // ending on the title.
            Assert.True(fixture.Reach(Outro, 900));
            Assert.True(fixture.Reach(Credits, 900));
            Assert.True(fixture.Reach(GameFixture.TitleScreen, 900));
            // The game's end resets progress, seen here on the red ship's level.
            Assert.Equal(0, DataRegistry.CurrentRedLevel);
        }

        // The bot, on the floor left of the level's core, fires until it is destroyed and the
        // passed menu is up.
        private void DestroyTheCore()
        {
            // Single also checks that the level has exactly one core.
            PowerCore core = Map.Creatures.OfType<PowerCore>().Single();
            fixture.Bot.Position = new Vector2(core.Position.X - 64, core.Position.Y);
            // The camera catches up with the moved bot 10 px a frame; a shot off the screen is
            // dropped (Game1.ContentAndBullets.cs:354).
            Assert.True(fixture.Until(() => core.Position.X - DataRegistry.MainCamera.position.X < 400, 400));
            Assert.True(fixture.Get<bool>("isOnGround"));
            // Fires up to ten shots 15 frames apart, stopping early once the core is destroyed.
            for (int shot = 0; shot < 10 && !DataRegistry.PowerCoreDestroyed; shot++)
            {
                fixture.Press(Keys.X);
                fixture.Frames(15);
            }
            Assert.True(fixture.Until(() => fixture.Get<bool>("MissionPassedMenuUp"), 200));
        }
    }
}
