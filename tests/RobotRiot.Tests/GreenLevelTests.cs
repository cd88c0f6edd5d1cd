using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NorriNex;
using RobotRiot.Tile_Engine;
using Xunit;

namespace RobotRiot.Tests
{
    /// <summary>
    /// Loads the green ship's shipped levels the way InitLevel does for ship 0
    /// (Game1.cs:597, 607, 722-723): Tiles_Green.png as the tileset and ThemeGreen as the sheet.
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

        private static TileMap Load(string level)
        {
            Texture2D tiles = Textures.getTexture(@"Data\Art\Tiles_Green.png");
            SpriteSheet theme = new SpriteSheet(@"Data\Art\ThemeGreen.png", @"Data\Art\ThemeGreen.dat");
            // Its finalizer would release the shared texture off the game's thread (SpriteSheet.cs:34-37).
            GC.SuppressFinalize(theme);
            DataRegistry.ActiveCheckPoint = null;
            return TileMap.LoadMap(level, "xmap", tiles, theme);
        }

        // The top of the first layer-0 cell with walkability below the point, in world pixels.
        private static int SurfaceBelow(TileMap map, Vector2 point)
        {
            int column = (int)point.X >> 5;
            for (int row = (int)point.Y >> 5; row < map.mapHeight; row++)
            {
                if (map.mapLayers[0].map[column, row].walkable != 0)
                {
                    return row * 32;
                }
            }
            return -1;
        }

        [Fact]
        public void EachGreenLevelLoadsWithItsStartCheckPointAndAPowerCore()
        {
            Assert.NotNull(fixture.Device);
            foreach (string level in Levels)
            {
                TileMap map = Load(level);

                Assert.Equal(32, map.tileSize);
                Assert.True(map.mapWidth >= 15 && map.mapHeight >= 10, level);
                // Only a start checkpoint (id 15) registers itself while loading (CheckPoint.cs:65-71).
                CheckPoint start = DataRegistry.ActiveCheckPoint;
                Assert.NotNull(start);
                Assert.Contains(start, map.Creatures);
                Assert.True(SurfaceBelow(map, start.Position) > 0, level + ": no ground under the start");
                Assert.Single(map.Creatures.OfType<PowerCore>());
            }
        }

        [Fact]
        public void ThePowerCoreDiesOnTheFifthShotFiredFromTheFloorBeforeIt()
        {
            Assert.NotNull(fixture.Device);
            foreach (string level in Levels)
            {
                TileMap map = Load(level);
                PowerCore core = map.Creatures.OfType<PowerCore>().Single();
                // A bot standing on the floor left of the core has Y = surface - 25 and fires
                // from Y + 4 (Game1.3.cs:969-976, Game1.5.cs:164).
                // The 7x3 shot is tested where it has just entered the core's 64-px-wide box.
                int shotY = SurfaceBelow(map, new Vector2(core.Position.X - 64, core.Position.Y)) - 21;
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
