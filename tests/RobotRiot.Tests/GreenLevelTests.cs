using System.Linq;
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Tile_Engine;
using Xunit;

namespace RobotRiot.Tests
{
    /// <summary>
    /// The power core, on the green ship's shipped levels.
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
            Assert.NotNull(fixture.Device);
            foreach (string level in Levels)
            {
                TileMap map = ShippedLevels.Load(level, "Tiles_Green", "ThemeGreen");
                PowerCore core = map.Creatures.OfType<PowerCore>().Single();
                // A bot standing on the floor left of the core has Y = surface - 25 and fires
                // from Y + 4 (Game1.3.cs:969-976, Game1.5.cs:164).
                // The 7x3 shot is tested where it has just entered the core's 64-px-wide box.
                int shotY = ShippedLevels.SurfaceBelow(map, new Vector2(core.Position.X - 64, core.Position.Y)) - 21;
                DRRectangle shot = new DRRectangle((int)core.Position.X - 30, shotY, 7, 3);
                DataRegistry.PowerCoreDestroyed = false;

                for (int hit = 1; hit < 5; hit++)
                {
                    Assert.True(core.HandlePlayerAttackCollision(shot, true, 14, 1), level);
                    Assert.False(DataRegistry.PowerCoreDestroyed, level);
                }
                Assert.True(core.HandlePlayerAttackCollision(shot, true, 14, 1), level);
                Assert.True(DataRegistry.PowerCoreDestroyed, level);
                Assert.False(core.HandlePlayerAttackCollision(shot, true, 14, 1), level);
                DataRegistry.PowerCoreDestroyed = false;
                DataRegistry.AlphaFade = 0f;
            }
        }
    }
}
