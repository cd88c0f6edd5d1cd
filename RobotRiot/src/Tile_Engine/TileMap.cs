/*
 * Loads a level from a binary content file and holds it as tile layers, lists of creatures, crates
 * and animated tile types, and an array of platform records; it also draws the visible part of
 * every layer. LoadMap reads the file strictly in sequence: header strings, dimensions, per-cell
 * tile data, animated tiles, platforms, id-coded creatures, then name-coded objects. It builds the
 * map through the constructor as soon as the dimensions are known. Draw turns the camera rectangle
 * into a cell range with ConvertPositionToCell and hands it to each layer. A list of event ids is
 * set, queried and cleared by game code, and queries stay false until DataRegistry.EventScrollDone
 * is true.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NorriNex;

namespace RobotRiot.Tile_Engine
{
    public class TileMap
    {        
        public TileLayer[] mapLayers;
        public int tileSize;
        public int layerCount;
        public Texture2D tileSet;
        public int mapWidth;
        public int mapHeight;
        /// <summary>
        /// Stays null, with PlatformCount 0, unless the file lists at least one platform, so check
        /// PlatformCount before indexing.
        /// </summary>
        public PlatformData[] Platforms;
        public int PlatformCount;
        /// <summary>
        /// Filled at the end of LoadMap from Creatures, so every entry here is also in Creatures.
        /// </summary>
        public List<Crate> Crates;
        public List<Creature> Creatures;
        public List<AnimatedTile> AnimatedTileTypes;
        
        /// <summary>
        /// The layers are created first, and each Init is passed the tileset, the dimensions and
        /// this map. tileSize, tileSet, the dimensions and SetEvents are assigned only afterwards,
        /// so Init runs while they still hold their defaults and SetEvents is still null. The tile
        /// size is cast to byte for the layers, so a value above 255 wraps (256 becomes 0), while
        /// the map's own tileSize keeps the full int.
        /// </summary>
        public TileMap(Texture2D tex, int width, int height, int tilesize, int layers)
        {
            Platforms = null;
            PlatformCount = 0;
            mapLayers = new TileLayer[layers];
            Creatures = new List<Creature>();
            Crates = new List<Crate>();
            AnimatedTileTypes = new List<AnimatedTile>();

            for (int i = 0; i < layers; i++)
            {
                mapLayers[i] = new TileLayer();
                mapLayers[i].Init(tex, width, height, (byte)tilesize, this);
            }

            SetEvents = new List<int>();
            tileSize = tilesize;
            tileSet = tex;
            tileSet.addReference();
            mapWidth = width;
            mapHeight = height;
            layerCount = layers;
        }
        
        /// <summary>
        /// Shifting right by 5 divides by 32, so the cell size here is fixed at 32 pixels, matching
        /// DataRegistry.TileSize; for example (100, 70) becomes (3, 2). For negative coordinates
        /// the arithmetic shift rounds down, so -1 maps to cell -1 rather than 0.
        /// </summary>
        public Point ConvertPositionToCell(Point position, int tileSize)
        {
            return new Point(position.X >> 5, position.Y >> 5);
        }
        
        /// <summary>
        /// Start is the cell under the camera's top-left corner. End adds one tile past the
        /// screen's right and bottom edges, so a tile only partly on screen is still drawn. With
        /// the camera at (0, 0), an 800 by 480 screen and tileSize 32, End is (832 &gt;&gt; 5, 512
        /// &gt;&gt; 5) = (26, 16). Neither point is clamped to the map size here, and layers are
        /// drawn in index order.
        /// </summary>
        public void Draw(Camera camera, int screenWidth, int screenHeight)
        {           
            Point Start = ConvertPositionToCell(camera.position, tileSize);        
            Point End = ConvertPositionToCell(new Point(camera.position.X + screenWidth + (tileSize), camera.position.Y + screenHeight + tileSize), tileSize);

            for (int i = 0; i < layerCount; i++)
            {
                mapLayers[i].DrawLayer(camera, Start, End);
            }
        }

        public List<int> SetEvents;

        /// <summary>
        /// Appends without checking, so setting an id twice stores it twice.
        /// </summary>
        public void SetEvent(int eventid)
        {
            SetEvents.Add(eventid);
        }

        /// <summary>
        /// Returns false for every id until DataRegistry.EventScrollDone is true, even when the id
        /// is in the list; after that it scans for an equal entry.
        /// </summary>
        public bool EventIsSet(int eventid)
        {
            if (DataRegistry.EventScrollDone == false)
                return false;

            if (SetEvents.Count == 0)
                return false;

            for (int i = 0; i < SetEvents.Count; i++)
            {
                if (SetEvents[i] == eventid)
                    return true; 
            }
            return false;
        }

        /// <summary>
        /// Overwrites only the first matching entry with -255 and stops, rather than removing it,
        /// so the list keeps its length. If the same id was set twice, one clear leaves the other
        /// copy, and EventIsSet keeps returning true for that id.
        /// </summary>
        public void ClearEvent(int eventid)
        {
            if (SetEvents.Count == 0)
                return;

            for (int i = 0; i < SetEvents.Count; i++)
            {
                if(SetEvents[i] == eventid)
                {
                    SetEvents[i] = -255;
                    break;
                }
            }
        }
        
        /// <summary>
        /// Reads a map from Content\&lt;filename&gt;.&lt;extension&gt; through TitleContainer.
        /// Every field sits in a fixed order and the stream advances after each read, so a field
        /// added to or removed from the file must be mirrored here at the same position, or every
        /// later value is misread. Skipped strings are an Int32 length followed by that many bytes,
        /// passed over by moving Position. The SpriteSheet is handed to every creature built, and
        /// tex becomes the tileset of every layer.
        /// </summary>
        public static TileMap LoadMap(string filename, string extension, Texture2D tex, SpriteSheet sheet)
        {
            int width, height, layers;
            TileMap map;

            #region * READER *
            using (Stream stream = TitleContainer.OpenStream("Content\\" + filename + "." + extension))
            {
                BinaryReader reader = new BinaryReader(stream);

                #region * MAPNAME *
                // The map name, the region string and the texture name are all length-prefixed and
                // skipped; the tileset comes from tex instead.
                int strLength = reader.ReadInt32();
                reader.BaseStream.Position += strLength;
                #endregion

                #region * COORDS OR REGION *

                strLength = reader.ReadInt32();
                reader.BaseStream.Position += strLength;

                #endregion

                #region * TEXTURE NAME *

                strLength = reader.ReadInt32();
                reader.BaseStream.Position += strLength;

                #endregion

                #region * LAYERS AND WIDTH AND HEIGHT *

                // These four values must come before the cell data, because the constructor sizes
                // the layers from them and the cell loops below run to the same counts.
                layers = reader.ReadInt32();
                width = reader.ReadInt32();
                height = reader.ReadInt32();

                int tileSize = reader.ReadInt32();

                map = new TileMap(tex, width, height, tileSize, layers);

                #region * ARRAY READER PROCESS *

                // Cells are stored column by column within each layer: j runs over the width
                // outermost and k over the height, so the second cell read is map[0, 1], not
                // map[1, 0]. Each cell takes 5 bytes (a UInt16 tile id, an Int16 animation index,
                // then one walkability byte). A 2-layer 100 by 20 map therefore holds 2 × 100 × 20
                // × 5 = 20000 bytes of cell data.
                for (int i = 0; i < layers; i++)
                {
                    for (int j = 0; j < width; j++)
                    {
                        for (int k = 0; k < height; k++)
                        {
                            // 2 bytes
                            int value = 0;

                            // 1 byte
                            byte originvalue;
                            
                            // 2 bytes
                            int animindex = 0;

                            // The file order is tile id, animation index, then walkability; the
                            // assignments could be reordered, but these three reads cannot.
                            value = reader.ReadUInt16();

                            map.mapLayers[i].map[j, k].tile_id = value;

                            // This is read as a signed Int16, so a stored 0xFFFF becomes -1.
                            animindex = reader.ReadInt16();

                            originvalue = reader.ReadByte();

                            map.mapLayers[i].map[j, k].animating_index = animindex;

                            // Any byte value is accepted, and one with no named Walkability member
                            // is kept as that number.
                            map.mapLayers[i].map[j, k].walkable = (Walkability)originvalue;
                                             
                        }
                    }
                }                
                
                #endregion

                #endregion

                #region * ANIMATED TILES *

                // Each animated tile type is a skipped name string, an Int32 count, then that many
                // Int32 tile ids. A type count of 0 or less reads nothing further in this section.
                int animtile_count = reader.ReadInt32();

                if (animtile_count > 0)
                {
                    // for each animated tile type, we do
                    for (int t = 0; t < animtile_count; t++)
                    {
                        AnimatedTile NewAnimTile = new AnimatedTile();

                        // read texture name
                        int animtile_strLength = reader.ReadInt32();
                        reader.BaseStream.Position += animtile_strLength;

                        // read tile_ids
                        animtile_strLength = reader.ReadInt32();
                        
                        // for as many tileids, we do
                        for (int i = 0; i < animtile_strLength; i++)
                        {
                            int tileid = reader.ReadInt32();
                            NewAnimTile.tile_ids.Add(tileid);
                        }

                        // Types are appended in file order, so their positions in
                        // AnimatedTileTypes follow the file.
                        map.AnimatedTileTypes.Add(NewAnimTile);
                    }
                } // end of if animated tiles

                #endregion

                #region * PLATFORMS *

                // With a count of 0 or less, Platforms stays null and PlatformCount stays 0, as
                // set by the constructor.
                int platform_count = reader.ReadInt32();

                if (platform_count > 0)
                {
                    map.PlatformCount = platform_count;
                    map.Platforms = new PlatformData[platform_count];

                    for (int i = 0; i < platform_count; i++)
                    {
                        // A Boolean and an Int32 are read and discarded, and a string is skipped,
                        // to reach the texture name.
                        reader.ReadBoolean();
                        reader.ReadInt32();

                        int plat_strLength = reader.ReadInt32();
                        reader.BaseStream.Position += plat_strLength;

                        plat_strLength = reader.ReadInt32();
                        // ReadChars counts characters in the reader's encoding (UTF-8 by default),
                        // while the skipped strings above are counted in bytes; the two agree only
                        // for single-byte characters.
                        char[] filenamechars = reader.ReadChars(plat_strLength);

                        map.Platforms[i].TextureName = new string(filenamechars);

                        #region * DATA READING *

                        // The fields follow in exactly this order and width: four Int32 for the
                        // collision rectangle, two for the location, two move delays, a Boolean,
                        // two speeds, the distance, a Boolean, the initial delay, two Singles,
                        // then five Booleans.
                        map.Platforms[i].CollisionRect.X = reader.ReadInt32();
                        map.Platforms[i].CollisionRect.Y = reader.ReadInt32();
                        map.Platforms[i].CollisionRect.Width = reader.ReadInt32();
                        map.Platforms[i].CollisionRect.Height = reader.ReadInt32();

                        map.Platforms[i].Location.X = reader.ReadInt32();
                        map.Platforms[i].Location.Y = reader.ReadInt32();

                        map.Platforms[i].MoveDelay1 = reader.ReadInt32();
                        map.Platforms[i].MoveDelay2 = reader.ReadInt32();

                        map.Platforms[i].Moves = reader.ReadBoolean();

                        map.Platforms[i].MoveSpeed1 = reader.ReadInt32();
                        map.Platforms[i].MoveSpeed2 = reader.ReadInt32();

                        map.Platforms[i].DistanceToMove = reader.ReadInt32();
                        map.Platforms[i].VerticalMover = reader.ReadBoolean();
                        map.Platforms[i].InitialDelay = reader.ReadInt32();

                        map.Platforms[i].Acceleration1 = reader.ReadSingle();
                        map.Platforms[i].Acceleration2 = reader.ReadSingle();

                        map.Platforms[i].NoJumpThru = reader.ReadBoolean();
                        map.Platforms[i].NoCollison = reader.ReadBoolean();
                        map.Platforms[i].NoRender = reader.ReadBoolean();
                        map.Platforms[i].IsBackground = reader.ReadBoolean();
                        map.Platforms[i].Centered = reader.ReadBoolean();

                        #endregion

                        #region * INITIALIZE *

                        // Runtime state is not stored in the file and starts at zero.
                        // InitialLocation keeps the loaded Location, so the starting point is
                        // still known after the platform moves.
                        map.Platforms[i].InitialDelayDelta = 0;
                        map.Platforms[i].MoveDelayDelta1 = 0;
                        map.Platforms[i].MoveDelayDelta2 = 0;

                        map.Platforms[i].Velocity = 0;
                        map.Platforms[i].DistanceTraveled = 0;
                        map.Platforms[i].OnReturnTrip = false;

                        map.Platforms[i].InitialLocation = map.Platforms[i].Location;

                        #endregion
                    }
                } // end of platform count > 0

                #endregion

                // Each creature record has a fixed shape: a discarded Boolean, the Int32 type id,
                // a skipped string, a name string, 16 skipped bytes, X and Y as Int32, 17 skipped
                // bytes, an Int32 data value, then 18 skipped bytes. The whole record is consumed
                // before the id is examined, so an id with no branch below adds nothing but still
                // leaves the stream on the next record.
                int creature_count = reader.ReadInt32();

                for (int i = 0; i < creature_count; i++)
                {
                    #region * NEW CREATURE PARSE *

                    reader.ReadBoolean();                    

                    int name_id = reader.ReadInt32();

                    int cr_strLength = reader.ReadInt32();
                    reader.BaseStream.Position += cr_strLength;

                    cr_strLength = reader.ReadInt32();

                    char[] namechars = reader.ReadChars(cr_strLength);

                    string name = new string(namechars);

                    reader.BaseStream.Position += 16; 

                    int xPos = reader.ReadInt32();
                    int yPos = reader.ReadInt32();

                    reader.BaseStream.Position += 17;

                    int datavalue = reader.ReadInt32();

                    reader.BaseStream.Position += 18;
                    
                    #endregion

                    #region * IF BOX *
                    // Positions are the record's X and Y as a Vector2, and most types also receive
                    // the data value. Doors, keys and purple doors each use one class and differ
                    // only in the third argument, 0, 1 or 2. PowerUp uses 0 to 3 for ids 25, 26,
                    // 28 and 29.
                    if (name_id == 1)
                    {
                        RedEnemyBot1 redbot1 = new RedEnemyBot1(sheet, new Vector2(xPos, yPos), datavalue);
                        map.Creatures.Add(redbot1);
                    }             
                    else if (name_id == 2)
                    {
                        KeyDoor blue_door = new KeyDoor(sheet, new Vector2(xPos, yPos), 0);
                        map.Creatures.Add(blue_door);
                    }
                    else if (name_id == 3)
                    {
                        KeyDoor red_door = new KeyDoor(sheet, new Vector2(xPos, yPos), 1);
                        map.Creatures.Add(red_door);
                    }
                    else if (name_id == 4)
                    {
                        KeyDoor yellow_door = new KeyDoor(sheet, new Vector2(xPos, yPos), 2);
                        map.Creatures.Add(yellow_door);
                    }
                    else if (name_id == 5)
                    {
                        KeyCode blue_key = new KeyCode(sheet, new Vector2(xPos, yPos), 0);
                        map.Creatures.Add(blue_key);
                    }
                    else if (name_id == 6)
                    {
                        KeyCode red_key = new KeyCode(sheet, new Vector2(xPos, yPos), 1);
                        map.Creatures.Add(red_key);
                    }
                    else if (name_id == 7)
                    {
                        KeyCode yellow_key = new KeyCode(sheet, new Vector2(xPos, yPos), 2);
                        map.Creatures.Add(yellow_key);
                    }                   
                    // This starts a fresh if chain, but the ids tested above never match those
                    // tested from here on, so each id still builds at most one object.
                    if (name_id == 10)
                    {
                        BlueDiamond diamond = new BlueDiamond(sheet, new Vector2(xPos, yPos), false);
                        map.Creatures.Add(diamond);
                    }
                    else if (name_id == 11)
                    {
                        RedEnemyBot3 redbot2 = new RedEnemyBot3(sheet, new Vector2(xPos, yPos), datavalue);
                        map.Creatures.Add(redbot2);
                    }
                    else if (name_id == 12)
                    {
                        CameraEventDestination dest = new CameraEventDestination(sheet, new Vector2(xPos, yPos), datavalue);
                        map.Creatures.Add(dest);
                    }
                    else if (name_id == 13)
                    {
                        Wrench wrench = new Wrench(sheet, new Vector2(xPos, yPos));
                        map.Creatures.Add(wrench);
                    }   
                    else if (name_id == 14)
                    {
                        // Ids 14 and 15 both build a CheckPoint and differ only in the Boolean
                        // passed.
                        CheckPoint cp = new CheckPoint(sheet, new Vector2(xPos, yPos), false, datavalue);
                        map.Creatures.Add(cp);
                    }                    
                    else if (name_id == 15)
                    {
                        CheckPoint cp = new CheckPoint(sheet, new Vector2(xPos, yPos), true, datavalue);
                        map.Creatures.Add(cp);
                    }
                    else if (name_id == 16)
                    {
                        GunFloor gunfloor = new GunFloor(sheet, new Vector2(xPos, yPos));
                        map.Creatures.Add(gunfloor);
                    }
                    else if (name_id == 17)
                    {
                        RedEnemyBot2 redbot3 = new RedEnemyBot2(sheet, new Vector2(xPos, yPos), datavalue);
                        map.Creatures.Add(redbot3);
                    }
                    else if (name_id == 19)
                    {
                        OneUp oneup = new OneUp(sheet, new Vector2(xPos, yPos));
                        map.Creatures.Add(oneup);
                    }
                    else if (name_id == 20)
                    {
                        TriggeredGate gate = new TriggeredGate(sheet, new Vector2(xPos, yPos), datavalue);
                        map.Creatures.Add(gate);
                    }
                    else if (name_id == 21)
                    {
                        KeyDoorPurple purple_door = new KeyDoorPurple(sheet, new Vector2(xPos, yPos), 0);
                        map.Creatures.Add(purple_door);
                    }
                    else if (name_id == 22)
                    {
                        KeyDoorPurple purple_door = new KeyDoorPurple(sheet, new Vector2(xPos, yPos), 1);
                        map.Creatures.Add(purple_door);
                    }
                    else if (name_id == 23)
                    {
                        KeyDoorPurple purple_door = new KeyDoorPurple(sheet, new Vector2(xPos, yPos), 2);
                        map.Creatures.Add(purple_door);
                    }
                    else if (name_id == 24)
                    {
                        RedSwitch rsw = new RedSwitch(sheet, new Vector2(xPos, yPos), datavalue);
                        map.Creatures.Add(rsw);
                    }
                    else if (name_id == 25)
                    {
                        PowerUp pu = new PowerUp(sheet, new Vector2(xPos, yPos), 0);
                        map.Creatures.Add(pu);
                    }
                    else if (name_id == 26)
                    {
                        PowerUp pu = new PowerUp(sheet, new Vector2(xPos, yPos), 1);
                        map.Creatures.Add(pu);
                    }
                    else if (name_id == 28)
                    {
                        PowerUp pu = new PowerUp(sheet, new Vector2(xPos, yPos), 2);
                        map.Creatures.Add(pu);
                    }
                    else if (name_id == 29)
                    {
                        PowerUp pu = new PowerUp(sheet, new Vector2(xPos, yPos), 3);
                        map.Creatures.Add(pu);
                    }                    
                    else if (name_id == 50)
                    {
                        PurpleEnemyBot1 purbot1 = new PurpleEnemyBot1(sheet, new Vector2(xPos, yPos), datavalue);
                        map.Creatures.Add(purbot1);
                    }
                    else if (name_id == 51)
                    {
                        PurpleEnemyBot2 purbot2 = new PurpleEnemyBot2(sheet, new Vector2(xPos, yPos), datavalue);
                        map.Creatures.Add(purbot2);
                    }
                    else if (name_id == 52)
                    {
                        PurpleFlyerBot1 purbot3 = new PurpleFlyerBot1(sheet, new Vector2(xPos, yPos), datavalue);
                        map.Creatures.Add(purbot3);
                    }
                    else if (name_id == 53)
                    {
                        // The boss is given a fixed 200 instead of the record's data value.
                        PurpleBoss boss = new PurpleBoss(sheet, new Vector2(xPos, yPos), 200);
                        map.Creatures.Add(boss);
                    }
                    else if (name_id == 102)
                    {
                        // YellowCrate ids 102 to 106 pass variants 0 to 4, and RedCrate ids 107
                        // and 108 pass 0 and 1, each together with the data value.
                        YellowCrate yc = new YellowCrate(sheet, new Vector2(xPos, yPos), datavalue, 0);
                        map.Creatures.Add(yc);
                    }
                    else if (name_id == 103)
                    {
                        YellowCrate yc = new YellowCrate(sheet, new Vector2(xPos, yPos), datavalue, 1);
                        map.Creatures.Add(yc);
                    }
                    else if (name_id == 104)
                    {
                        YellowCrate yc = new YellowCrate(sheet, new Vector2(xPos, yPos), datavalue, 2);
                        map.Creatures.Add(yc);
                    }
                    else if (name_id == 105)
                    {
                        YellowCrate yc = new YellowCrate(sheet, new Vector2(xPos, yPos), datavalue, 3);
                        map.Creatures.Add(yc);
                    }
                    else if (name_id == 106)
                    {
                        YellowCrate yc = new YellowCrate(sheet, new Vector2(xPos, yPos), datavalue, 4);
                        map.Creatures.Add(yc);
                    }
                    else if (name_id == 107)
                    {
                        RedCrate rc = new RedCrate(sheet, new Vector2(xPos, yPos), datavalue, 0);
                        map.Creatures.Add(rc);
                    }
                    else if (name_id == 108)
                    {
                        RedCrate rc = new RedCrate(sheet, new Vector2(xPos, yPos), datavalue, 1);
                        map.Creatures.Add(rc);
                    }
                    else if (name_id == 200)
                    {
                        CameraLocker cl = new CameraLocker(sheet, new Vector2(xPos, yPos), datavalue, 0);
                        map.Creatures.Add(cl);
                    }
                    else if (name_id == 201)
                    {
                        RedBoss1 boss1 = new RedBoss1(sheet, new Vector2(xPos, yPos));
                        map.Creatures.Add(boss1);
                    }
                    else if (name_id == 202)
                    {
                        RedBoss2 boss2 = new RedBoss2(sheet, new Vector2(xPos, yPos));
                        map.Creatures.Add(boss2);
                    }
                    else if (name_id == 203)
                    {
                        RedBoss3 boss3 = new RedBoss3(sheet, new Vector2(xPos, yPos));
                        map.Creatures.Add(boss3);
                    }
                    else if (name_id == 204)
                    {
                        DoorPurpleOneWay purpledoor = new DoorPurpleOneWay(sheet, new Vector2(xPos, yPos), datavalue);
                        map.Creatures.Add(purpledoor);
                    }
                    else if (name_id == 205)
                    {
                        PowerCore core = new PowerCore(sheet, new Vector2(xPos, yPos));
                        map.Creatures.Add(core);
                    }
                    else if (name_id == 300)
                    {
                        GreyBot1 greybot1 = new GreyBot1(sheet, new Vector2(xPos, yPos), datavalue);
                        map.Creatures.Add(greybot1);
                    }
                    else if (name_id == 301)
                    {
                        GreenFlameThrower greenflame = new GreenFlameThrower(sheet, new Vector2(xPos, yPos), datavalue);
                        map.Creatures.Add(greenflame);
                    }
                    #endregion
                }

                // Each object here is an Int32 length and a name string, followed by a body that
                // the matched constructor reads itself from the same reader. The next iteration
                // reads the following name length exactly where that constructor stopped, so each
                // constructor must consume its whole body and no more. An unmatched name reads no
                // body.
                int crate_count = reader.ReadInt32();

                for (int i = 0; i < crate_count; i++)
                {
                    int cr_strLength = reader.ReadInt32();
                    char[] namechars = reader.ReadChars(cr_strLength);

                    string name = new string(namechars);

                    // Names are compared exactly and are case-sensitive, including the spaces in
                    // "Msg Terminal" and "Twirling Platform".
                    if (name == "AntiGravGenerator")
                    {
                        GravityElevator elevator = new GravityElevator(sheet, reader);
                        map.Creatures.Add(elevator);
                    }
                    else if (name == "PulseBarrier")
                    {
                        PulseBarrier barrier = new PulseBarrier(sheet, reader);
                        map.Creatures.Add(barrier);
                    }
                    else if (name == "Msg Terminal")
                    {
                        MsgTerminal terminal = new MsgTerminal(sheet, reader);
                        map.Creatures.Add(terminal);
                    }               
                    else if(name == "CeilingTurret")
                    {
                        CeilingTurret turret = new CeilingTurret(sheet, reader);
                        map.Creatures.Add(turret);
                    }
                    else if(name == "FlyingPlatform")
                    {
                        FlyingPlatform platform = new FlyingPlatform(sheet, reader);
                        map.Creatures.Add(platform);
                    }
                    else if (name == "Mine")
                    {
                        Mine mine = new Mine(sheet, reader);
                        map.Creatures.Add(mine);
                    }
                    else if (name == "Stomper")
                    {
                        Stomper stomper = new Stomper(sheet, reader);
                        map.Creatures.Add(stomper);
                    }
                    else if (name == "RP")
                    {
                        RotatingPlatform rp = new RotatingPlatform(sheet, reader);
                        map.Creatures.Add(rp);
                    }
                    else if (name == "WallGun")
                    {
                        PurpleWallGun wallgun = new PurpleWallGun(sheet, reader);
                        map.Creatures.Add(wallgun);
                    }
                    else if (name == "PurplePlatformBig")
                    {
                        PurplePlatformBig ppb = new PurplePlatformBig(sheet, reader);
                        map.Creatures.Add(ppb);
                    }
                    else if (name == "PurplePlatformSmall")
                    {
                        PurplePlatformSmall pps = new PurplePlatformSmall(sheet, reader);
                        map.Creatures.Add(pps);
                    }
                    else if (name == "ConveyorBelt")
                    {
                        ConveyorBelt convey = new ConveyorBelt(sheet, reader);
                        map.Creatures.Add(convey);
                    }
                    else if (name == "Twirling Platform")
                    {
                        // A Twirling Platform is read inline as five Int32 values. It then yields
                        // one TwirlingPlatform per count, each 32 pixels to the right of the one
                        // before and at the same Y.
                        int XPos = reader.ReadInt32();
                        int YPos = reader.ReadInt32();
                        int MaxHeight = reader.ReadInt32();
                        int Platforms = reader.ReadInt32();
                        int OriginalHeight = reader.ReadInt32();

                        // The first platform gets OriginalHeight and the full Platforms ×
                        // MaxHeight. Each later platform i_w gets OriginalHeight + MaxHeight × i_w
                        // and (Platforms − i_w) × MaxHeight. With MaxHeight 10, 3 platforms and
                        // OriginalHeight 5, the heights are 5, 25 and 35 and the maxima are 30, 10
                        // and 0, at X, X+32 and X+64. A count of 0 or less builds none.
                        for (int i_w = 1; i_w <= Platforms; i_w++)
                        {
                            int CurrentHeight = 0;
                            int PlatformMaxHeight = 0;

                            if (i_w > 1)
                            {
                                XPos += 32;
                            }

                            if (i_w > 1)
                            {
                                CurrentHeight = OriginalHeight + (MaxHeight * i_w);
                            }
                            else
                            {
                                CurrentHeight = OriginalHeight;
                            }

                            if (i_w > 1)
                            {
                                PlatformMaxHeight = (((Platforms * MaxHeight) - (i_w * MaxHeight)));

                            }
                            else
                            {
                                PlatformMaxHeight = Platforms * MaxHeight;
                            }

                            TwirlingPlatform platform = new TwirlingPlatform(sheet, new Vector2(XPos, YPos), CurrentHeight, PlatformMaxHeight);
                            map.Creatures.Add(platform);
                        }
                    }
                }


                // This runs after both sections, so a Crate built by either one is added to Crates
                // as well, and it stays in Creatures too.
                for (int i = 0; i < map.Creatures.Count; i++)
                {
                    if (map.Creatures[i] is Crate)
                    {
                        map.Crates.Add((Crate)(map.Creatures[i]));
                    }
                }

                // Close and Dispose release the reader and its stream, and the using block
                // disposes the stream again on return.
                reader.Close();
                reader.Dispose();

                return map;
            }
            #endregion
        }
    }
}
