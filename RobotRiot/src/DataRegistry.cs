/*
 * Holds the game's global state as static fields: player health, weapon and key flags, sound
 * settings, the current map, camera locks, checkpoint and level-progress values, and shared fonts
 * and score engines. Most fields get their values from field initialisers when the class is first
 * touched. GlobalDataInit must then run once before anything reads the fonts, font textures, Score
 * or ScoreDisplayEngine, because these stay null until it does. Other code reads and writes these
 * fields directly, as TileMap.EventIsSet does with EventScrollDone, so every value here is shared
 * by the whole program.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using NorriNex;
using RobotRiot.Tile_Engine;
using RobotRiot.Misc;

namespace RobotRiot
{
    public static class DataRegistry
    {
        #region * STATIC VARIABLES * // load as preferences

        public static int PlayerHealth = 10;
        public static int MaxPlayerHealth = 10;

        /// <summary>
        /// Tiles are 32 pixels square.
        /// </summary>
        public const int TileSize = 32;
        public static DRSpriteFont scorefont;

        public static Texture2D scoretex;

        public static DRSpriteFont font8x;
        public static Texture2D font8xtex;

        public static DRSpriteFont font10x;
        public static Texture2D font10xtex;
        
        public static bool HitMine = false;
        
        public static Texture2D fonthudxtex;
        public static DRSpriteFont hudfont;
        public static float AlphaFade = 0.0f;
        public static MsgTerminal LastActiveTerminal;

        #endregion
        #region * WEAPON AND STUFF * // player
        public static bool HasShieldUp = false;
        public static bool WeaponUpgraded = false;
        public static bool RecoilUpgrade = false;
        public static int RecoilUses = 0;
        public static int WeaponUpgradeShots = 0;
        public static bool HasRedKey = false;
        public static bool HasBlueKey = false;
        public static bool HasYellowKey = false;
        public static bool HasBeamCannon = false;
        public static int BeamCannonShots = 0;
        #endregion

        #region * SOUND ON OFF PAUSED OR NOT * // preferences
        public static bool PAUSED = false;

        /// <summary>
        /// Both flags start false here, and the two volumes start at the float default of 0;
        /// GlobalDataInit switches sound and music on and sets both volumes to 0.5f.
        /// </summary>
        public static bool MUSIC_ON = false;
        public static bool SOUND_ON = false;
        public static float MUSIC_VOLUME;
        public static float SFX_VOLUME;
        #endregion
        
        public static int DeltaCount = 0;

        /// <summary>
        /// A single Random, seeded once when the class initialises and shared by every caller.
        /// </summary>
        public static Random Rand = new Random();

        #region * CURRENT TILEMAP -> EVENT CHECK * // page or level

        /// <summary>
        /// Null until a map is assigned.
        /// </summary>
        public static TileMap CurrentTileMap;

        public static byte[,] CurrentHeigthMap;

        #endregion

        #region * SCORE AND FLOATIN ENGINE DISPLAY * // page or level

        /// <summary>
        /// Both stay null until GlobalDataInit creates them.
        /// </summary>
        public static GameScore Score;
        public static FloatingScoreEngine ScoreDisplayEngine;

        #endregion
        #region * CAMERA FIELDS * // camera manager for player or camera manager for critter

        public static bool CameraLock = false;
        public static bool CameraLock1 = false;

        public static Point CameraLockPoint;
        public static Point CameraLockPoint1;
        public static Camera MainCamera;

        public static Point EventDestination;
        #endregion
        #region * CHECKPOINT * // player???

        public static CheckPoint ActiveCheckPoint;
        public static bool CheckPointFlagged = false;
        public static bool RespawnComplete = false;

        #endregion
        #region * POWERCORE * // player

        public static bool PowerCoreDestroyed = false;

        #endregion
        #region * QUAKE * // should be on level

        /// <summary>
        /// Built by its field initialiser, so unlike the fonts it already exists before
        /// GlobalDataInit runs.
        /// </summary>
        public static QuakeManager QuakeMang = new QuakeManager();

        #endregion
        #region * DIAMOND CURRENCY SYSTEM * // player and also part of score on page

        public static int LevelDiamondsCollected = 0;

        #endregion       

        /// <summary>
        /// Turns sound and music on at 0.5f volume, then loads the four font textures and calls
        /// addReference on each. It then builds each DRSpriteFont from the .dat file that shares
        /// its texture's base name. The textures are loaded first because every Load call is given
        /// one, and Score and ScoreDisplayEngine are created last. Calling it again replaces the
        /// fonts and score objects with new instances and calls addReference on the textures a
        /// second time.
        /// </summary>
        public static void GlobalDataInit()
        {
            DataRegistry.SOUND_ON = true;
            DataRegistry.MUSIC_ON = true;
            DataRegistry.MUSIC_VOLUME = 0.5f;
            DataRegistry.SFX_VOLUME = 0.5f;

            #region * INITIALIZE TEXTURES * // textures handle
            scoretex = Textures.getTexture("Data\\Fonts\\floatfont.png");
            scoretex.addReference();

            font8xtex = Textures.getTexture("Data\\Fonts\\6x.png");
            font8xtex.addReference();

            font10xtex = Textures.getTexture("Data\\Fonts\\8x.png");
            font10xtex.addReference();

            fonthudxtex = Textures.getTexture("Data\\Fonts\\hud_font.png");
            fonthudxtex.addReference();
            #endregion

            #region * INITIALIZE DRAWABLES AND ENGINES * // drawable and game engines

            DataRegistry.hudfont = new DRSpriteFont();
            DataRegistry.hudfont.Load("Data\\Fonts\\hud_font.dat",
                DataRegistry.fonthudxtex);

            DataRegistry.scorefont = new DRSpriteFont();
            DataRegistry.scorefont.Load("Data\\Fonts\\floatfont.dat",
                DataRegistry.scoretex);

            DataRegistry.font8x = new DRSpriteFont();
            DataRegistry.font8x.Load("Data\\Fonts\\6x.dat",
                DataRegistry.font8xtex);

            DataRegistry.font10x = new DRSpriteFont();
            DataRegistry.font10x.Load("Data\\Fonts\\8x.dat",
                DataRegistry.font10xtex);

            DataRegistry.ScoreDisplayEngine = new FloatingScoreEngine();

            DataRegistry.Score = new GameScore();
            #endregion
        }
        #region * NEW CRAP * //differnt level diamonds ingame stuff

        public static bool DoEventScroll = false;
        /// <summary>
        /// While this stays false, TileMap.EventIsSet returns false for every id.
        /// </summary>
        public static bool EventScrollDone = false;

        public static int CurrentRedShipLevelUnlock = 1;
        public static int CurrentPurpleShipLevelUnlock = 5;
        public static int CurrentGreyShipLevelUnlock = 1;

        public static int CurrentRedLevel = 0;
        /// <summary>
        /// The WasOn values start at -1 while the matching Current level starts at 0, and
        /// LastSelectedShip starts at -1 while SelectedShip is 3. Each pair therefore differs until
        /// code assigns one from the other.
        /// </summary>
        public static int WasOnRedLevel = -1;

        public static int CurrentPurpleLevel = 0;
        public static int WasOnPurpleLevel = -1;

        public static int CurrentGreyLevel = 0;
        public static int WasOnGreyLevel = -1;

        public static int SelectedShip = 3;
        public static int LastSelectedShip = -1;

        public static int Lifes = 3;
        public static bool GameInProgress = false;

        #endregion
    }
}
