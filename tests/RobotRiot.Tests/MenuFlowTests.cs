/*
 * Drives the title menu and ship select through simulated key presses on the shared game, checking
 * the game state number and private menu fields read by name after each step. Tests in the "Game"
 * collection share one game, so each test starts from the title and returns to it before it ends.
 */
using Microsoft.Xna.Framework.Input;
using NorriNex;
using Xunit;

namespace RobotRiot.Tests
{
    /// <summary>
    /// The title and ship select, played through the keyboard on the shared game.
    /// </summary>
    [Collection("Game")]
    public class MenuFlowTests
    {
        /// <summary>
        /// State number the game holds while the intro plays, compared with fixture.State.
        /// </summary>
        private const int Intro = 15;

        private readonly GameFixture fixture;

        public MenuFlowTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void TitleMovesOverItsThreeTrialEntriesAndStartPlaysTheIntroIntoShipSelect()
        {
            Assert.Equal(GameFixture.TitleScreen, fixture.State);
            // Down moves the selection from 0 to 1 to 2 and then holds at 2, so the last entry
            // does not wrap.
            foreach (int selection in new[] { 1, 2, 2 })
            {
                fixture.Press(Keys.Down);
                Assert.Equal(selection, fixture.Get<int>("GamePadMenuSelection"));
            }
            // Up walks back the same way and holds at 0, leaving the first entry chosen for Enter.
            foreach (int selection in new[] { 1, 0, 0 })
            {
                fixture.Press(Keys.Up);
                Assert.Equal(selection, fixture.Get<int>("GamePadMenuSelection"));
            }

            fixture.Press(Keys.Enter);
            Assert.True(fixture.Until(() => fixture.State == Intro, 100));
            // The intro runs 600 frames, then fades to ship select by itself (Game1.MovieDraw.cs:125-126).
            Assert.False(fixture.Until(() => fixture.State != Intro, 590));
            // Not leaving in 590 frames, then reaching ship select within 100 more, brackets the
            // intro's length.
            Assert.True(fixture.Reach(GameFixture.ShipSelect, 100));

            fixture.Call("BackToMainMenu");
        }

        [Fact]
        public void ShipSelectTurnsPagesRefusesADoneShipAndLaunchesTheCurrentLevel()
        {
            fixture.ToShipSelect();
            // Whatever page it opens on, three X presses step back one page each, (first + 2) % 3,
            // then (first + 1) % 3, returning to first; Escape steps forward.
            int first = fixture.Get<int>("ShipSelectPage");
            foreach (int step in new[] { 2, 1, 0 })
            {
                fixture.Press(Keys.X);
                Assert.Equal((first + step) % 3, fixture.Get<int>("ShipSelectPage"));
            }
            foreach (int step in new[] { 1, 2, 0 })
            {
                fixture.Press(Keys.Escape);
                Assert.Equal((first + step) % 3, fixture.Get<int>("ShipSelectPage"));
            }

            // Page 0 is the green ship.
            while (fixture.Get<int>("ShipSelectPage") != 0)
            {
                fixture.Press(Keys.Escape);
            }
            // The green ship's two levels are done.
            DataRegistry.CurrentGreyLevel = 2;
            fixture.Press(Keys.Z);
            // Two done levels leave the green ship nothing to play, so Z does nothing and the
            // state holds for 100 frames.
            Assert.False(fixture.Until(() => fixture.State != GameFixture.ShipSelect, 100));

            // Two of the purple ship's levels are done: its third is the current one.
            DataRegistry.CurrentPurpleLevel = 2;
            // Escape turns to page 1, the purple ship, whose Z opens level select.
            fixture.Press(Keys.Escape);
            fixture.Press(Keys.Z);
            Assert.True(fixture.Reach(GameFixture.LevelSelect, 200));
            Assert.Equal(1, DataRegistry.SelectedShip);
            fixture.Press(Keys.Escape);
            Assert.True(fixture.Reach(GameFixture.ShipSelect, 200));
            // Launches the level recorded as current, so WasOnPurpleLevel equals the 2 set above.
            fixture.LaunchCurrentLevel();
            Assert.Equal(2, DataRegistry.WasOnPurpleLevel);

            fixture.QuitToTitle();
        }
    }
}
