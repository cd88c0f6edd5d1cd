/*
 * Loads the green ship's two shipped levels and drives single creatures from them by hand. The
 * power core is shot with a fixed rectangle, and the stomper and a pickup are stepped frame by
 * frame. Shared static DataRegistry state is cleared around the core and stomper checks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Tile_Engine;
using Xunit;

namespace RobotRiot.Tests
{
    /// <summary>
    /// The power core, stomper and pickups, on the green ship's shipped levels.
    /// </summary>
    [Collection("Game")]
    public class GreenLevelTests
    {
        private static readonly string[] Levels = { @"Data\Levels\greenlevel1", @"Data\Levels\greenlevel2" };

        private readonly GameFixture fixture;

        public GreenLevelTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ThePowerCoreDiesOnTheFifthShotFiredFromTheFloorBeforeIt()
        {
            // Makes sure the shared game and its device exist before loading, since Textures keeps
            // the first device it sees.
            Assert.NotNull(fixture.Device);
            foreach (string level in Levels)
            {
                TileMap map = ShippedLevels.Load(level, "Tiles_Green", "ThemeGreen");
                PowerCore core = map.Creatures.OfType<PowerCore>().Single();
                // A bot standing on the floor left of the core has Y = surface - 25 and fires
                // from Y + 4 (Game1.Collisions.cs:968-975, Game1.ContentAndBullets.cs:163).
                // The 7x3 shot is tested where it has just entered the core's 64-px-wide box.
                int shotY = ShippedLevels.SurfaceBelow(map, new Vector2(core.Position.X - 64, core.Position.Y)) - 21;
                DRRectangle shot = new DRRectangle((int)core.Position.X - 30, shotY, 7, 3);
                // This static flag is shared by every level in the loop, so it is cleared first
                // and only this core's hits can set it.
                DataRegistry.PowerCoreDestroyed = false;

                // Hits one to four land and return true without destroying the core.
                for (int hit = 1; hit < 5; hit++)
                {
                    Assert.True(core.HandlePlayerAttackCollision(shot, true, 14, 1), level);
                    Assert.False(DataRegistry.PowerCoreDestroyed, level);
                }
                Assert.True(core.HandlePlayerAttackCollision(shot, true, 14, 1), level);
                Assert.True(DataRegistry.PowerCoreDestroyed, level);
                // A sixth hit on the destroyed core no longer lands.
                Assert.False(core.HandlePlayerAttackCollision(shot, true, 14, 1), level);
                DataRegistry.PowerCoreDestroyed = false;
                // Puts the shared static values back for the next level and for later tests.
                DataRegistry.AlphaFade = 0f;
            }
        }

        [Fact]
        public void TheStomperStartsEachLegFromRestAndItsLandingShakesTheScreenAboutItsCentre()
        {
            Assert.NotNull(fixture.Device);
            TileMap map = ShippedLevels.Load(Levels[0], "Tiles_Green", "ThemeGreen");
            Stomper stomper = map.Creatures.OfType<Stomper>().Single();
            FieldInfo crusher = typeof(Stomper).GetField("CrusherLocation", BindingFlags.NonPublic | BindingFlags.Instance);
            // A bare sprite at the stomper's own position, so the landing counts as next to the
            // player.
            Sprite player = new Sprite(null, stomper.Position, Vector2.Zero, 0);
            // Ends any quake left over, so the samples below come from this run's landing.
            DataRegistry.QuakeMang.EndQuake();

            // greenlevel1's stomper accelerates by 2 on the way down and by 1 on the way up.
            List<int> legStarts = new List<int>();
            int y = ((Point)crusher.GetValue(stomper)).Y;
            int previous = 0;
            for (int frame = 0; frame < 400; frame++)
            {
                stomper.UpdateCreature(player);
                int step = ((Point)crusher.GetValue(stomper)).Y - y;
                y += step;
                // A leg starts on the first moving frame after a still one, and its first step
                // equals the acceleration; for example, steps 0, 2, 4 record 2.
                if (step != 0 && previous == 0)
                {
                    legStarts.Add(step);
                }
                previous = step;
            }
            // The landing next to the player shook the screen: 0.4 gives up to 4 px either way.
            List<Vector2> shakes = Enumerable.Range(0, 100).Select(i => DataRegistry.QuakeMang.quake.QuakeVector()).ToList();
            DataRegistry.QuakeMang.EndQuake();

            // Down legs (positive Y) start at 2 and up legs at -1, alternating over the first
            // four.
            Assert.Equal(new[] { 2, -1, 2, -1 }, legStarts.Take(4));
            Assert.All(shakes, shake => Assert.InRange(shake.X, -4f, 4f));
            Assert.All(shakes, shake => Assert.InRange(shake.Y, -4f, 4f));
            // A negative sample on each axis shows that the shake goes both ways about the centre,
            // not to one side only.
            Assert.Contains(shakes, shake => shake.X < 0);
            Assert.Contains(shakes, shake => shake.Y < 0);
        }

        [Fact]
        public void AFadedPickupComesBackVisibleWhereItSpawnedOnAFreshReset()
        {
            Assert.NotNull(fixture.Device);
            TileMap map = ShippedLevels.Load(Levels[0], "Tiles_Green", "ThemeGreen");
            PowerUp pickup = map.Creatures.OfType<PowerUp>().First();
            OdinAnimationSet animation = (OdinAnimationSet)typeof(PowerUp).GetField("PowerUpAnimation", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pickup);
            Vector2 spawn = pickup.Position;

            // An uncollected pickup drifts up and fades out in about 220 updates.
            for (int frame = 0; frame < 250; frame++)
            {
                // No player is given, so the pickup is never collected and only drifts and fades.
                pickup.UpdateCreature(null);
            }
            Assert.False(pickup.Alive);
            // Smaller Y is higher on screen, so the pickup rose more than 50 px.
            Assert.True(pickup.Position.Y < spawn.Y - 50);

            pickup.Reset(true);
            Assert.True(pickup.Alive);
            Assert.Equal(spawn, pickup.Position);
            // Reset also restores full opacity on the private animation read above.
            Assert.Equal(1f, animation.GetAlpha());
        }
    }
}
