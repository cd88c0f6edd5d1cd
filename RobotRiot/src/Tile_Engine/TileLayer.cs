using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using NorriNex;

namespace RobotRiot.Tile_Engine
{
    /// <summary>
    /// One drawable grid of tiles, indexed map[column, row].
    /// </summary>
    public class TileLayer
    {
        /* Indexes into the tile atlas that make up the map */
        public Tile[,] map;
        /* Masterfile that contains this layter*/
        public TileMap Master;
        /* All of the required tiles, loaded as a texture */
        private Texture2D tileset;
        /* How wide is the map, in tiles? */
        private int mapWidth;
        /* How high is the map, in tiles? */
        private int mapHeight;
        /* What is the width and height of a tile, in pixels? */
        private byte tileSize;

        public TileLayer() {}
        public void Init(Texture2D tiles, int width, int height, byte tilesize, TileMap master)
        {
            Master = master;
            tileset = tiles;
            // Adds a reference to the shared tileset texture.
            tileset.addReference();

            map = new Tile[width, height];

            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    map[i, j].walkable = Walkability.Unknown;
                    // tile_id 0 means empty; drawn ids are 1-based, so id 1 is atlas cell 0.
                    map[i, j].tile_id = 0;
                    map[i, j].animating_index = -1;
                }
            }

            mapWidth = width;
            mapHeight = height;
            tileSize = tilesize;
        }

        public int GetWidthInPixels()
        {
            return mapWidth * tileSize;
        }

        public int GetHeightInPixels()
        {
            return mapHeight * tileSize;
        }

        public int GetWidth()
        {
            return mapWidth;
        }

        public int GetHeight()
        {
            return mapHeight;
        }

        public Tile GetCellIndex(int x, int y)
        {
            return map[x, y];
        }

        private Walkability GetCellIndexFlags(int x, int y)
        {
            return map[x, y].walkable;
        }

        /// <summary>
        /// Draws this layer based on the given camera offset and screen bounds.
        /// </summary>
        /// <param name="cam">Used to offset the camera position.</param>
        /// <param name="min">The minimum bounds of the screen, in tiles.</param>
        /// <param name="max">The maximum bounds of the screen, in tiles.</param>
        public void DrawLayer(Camera cam, Point min, Point max)
        {
            min.X = Math.Max(min.X, 0);
            min.Y = Math.Max(min.Y, 0);
            max.X = Math.Min(max.X, mapWidth);
            max.Y = Math.Min(max.Y, mapHeight);

            DRRectangle source = new DRRectangle();
            source.Width = 32;
            source.Height = 32;
            DRRectangle dest = new DRRectangle();
            dest.Width = 32;
            dest.Height = 32;
            int index = -1;

            for (int x = min.X; x < max.X; x++)
            {
                for (int y = min.Y; y < max.Y; y++)
                {
                    // An animating_index from 0 up to 19999 takes the frame from the map's
                    // animated tile list instead of tile_id.
                    if (map[x, y].animating_index >= 0 && map[x, y].animating_index < 20000)
                    {
                        index = Master.AnimatedTileTypes[map[x, y].animating_index].GetFrameID(DataRegistry.DeltaCount) - 1;
                    }
                    else
                    {
                        index = map[x, y].tile_id - 1;
                    }

                    if (index >= 0 && index <= 20000)
                    {

                        // The atlas is 32 tiles wide with 32-pixel tiles; index 35 maps to source
                        // (96, 32).
                        source.X = (index % 32) * 32;
                        source.Y = (int)(Math.Floor((double)index / 32)) * 32;

                        dest.X = (x * 32 - cam.position.X);
                        dest.Y = (y * 32 - cam.position.Y);

                        Textures.draw(tileset, dest, source, new Color(255, 255, 255, 255));
                    } 
                }
            }
        }
    }

    /// <summary>
    /// A tile that cycles through a list of tile ids
    /// </summary>
    public class AnimatedTile
    {
        public List<int> tile_ids = new List<int>();

        public AnimatedTile() {}

        /// <summary>
        /// Loops through the ids by frame counter; an empty list divides by zero.
        /// </summary>
        public int GetFrameID(int framecounter)
        {
            return tile_ids[framecounter % tile_ids.Count];
        }
    }
}
