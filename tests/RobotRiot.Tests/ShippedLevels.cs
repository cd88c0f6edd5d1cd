using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NorriNex;
using RobotRiot.Tile_Engine;
using Xunit;

namespace RobotRiot.Tests
{
    /// <summary>
    /// Loads a shipped level the way InitLevel does (Game1.cs:572-724): the ship's tile set, its
    /// theme sheet, and the map becomes the current one.
    /// </summary>
    public static class ShippedLevels
    {
        public static TileMap Load(string level, string tileSet, string theme)
        {
            Texture2D tiles = Textures.getTexture(@"Data\Art\" + tileSet + ".png");
            SpriteSheet sheet = new SpriteSheet(@"Data\Art\" + theme + ".png", @"Data\Art\" + theme + ".dat");
            // Its finalizer would release the shared texture off the game's thread (SpriteSheet.cs:34-37).
            GC.SuppressFinalize(sheet);
            DataRegistry.ActiveCheckPoint = null;
            TileMap map = TileMap.LoadMap(level, "xmap", tiles, sheet);
            DataRegistry.CurrentTileMap = map;
            return map;
        }

        // The top of the first layer-0 cell with walkability below the point, in world pixels.
        public static int SurfaceBelow(TileMap map, Vector2 point)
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
    }

    [Collection("Game")]
    public class ShippedLevelTests
    {
        private readonly GameFixture fixture;

        public ShippedLevelTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        // Ship 0, 1 and 2: Game1's level list, tile set and theme sheet.
        public static IEnumerable<object[]> Ships()
        {
            yield return new object[] { "GreyLevels", 2, "Tiles_Green", "ThemeGreen" };
            yield return new object[] { "PurpleLevels", 5, "Tiles_purple", "ThemePurple" };
            yield return new object[] { "RedLevels", 5, "Tiles_Red", "ThemeRed" };
        }

        [Theory]
        [MemberData(nameof(Ships))]
        public void EachLevelOfTheShipLoadsWithItsStartCheckPointAndAPowerCore(string levelList, int count, string tileSet, string theme)
        {
            List<string> levels = (List<string>)GameFixture.Field(levelList).GetValue(fixture.Game);
            Assert.Equal(count, levels.Count);
            foreach (string level in levels)
            {
                TileMap map = ShippedLevels.Load(level, tileSet, theme);

                Assert.Equal(32, map.tileSize);
                // Only a start checkpoint (id 15) registers itself while loading (CheckPoint.cs:65-71).
                CheckPoint start = DataRegistry.ActiveCheckPoint;
                Assert.NotNull(start);
                Assert.Contains(start, map.Creatures);
                Assert.True(ShippedLevels.SurfaceBelow(map, start.Position) > 0, level + ": no ground under the start");
                PowerCore core = Assert.Single(map.Creatures.OfType<PowerCore>());
                Assert.True(ShippedLevels.SurfaceBelow(map, core.Position) > 0, level + ": no floor below the core");
            }
        }
    }
}
