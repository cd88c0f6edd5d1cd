/*
 * Partial XNA game class that keeps the player tuning values, the screen and animation index
 * constants, and many flags shared by the update and draw code. The constructor fixes a 1280x720
 * back buffer, a 30 fps fixed step and the shared height-map buffer. InitLevel resets per-level
 * state, swaps the tile textures and theme atlas only when the selected ship has changed, picks a
 * wrapped level index from that ship's progress, loads the tile map and places the bot at the
 * active checkpoint. Screen changes go through DoScreenTransition, which stores a callback;
 * ScreenTransitionEvent runs it when the transition animation raises "dotransition". Methods such
 * as LevelStart, ToShipSelect and BackToMainMenu are passed in as those callbacks. Other handlers
 * react to named animation events or to menu animations finishing, and act on the current
 * selection field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NorriNex;
using RobotRiot.Tile_Engine;

namespace RobotRiot
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;

        #region Errors and Other Crap

        private float Acceleration = 0.096875f;
        private float MaxSpeed = 4.200000f;
        private float MaxAirYSpeed = 8.000000f;
        private float Friction = 0.60775f;

        private float Gravity = 0.22875f;
        private float Deceleration = 0f; //What Deceleration should be! this is for slowing down on release

        private float AirDrag = 0.97875f;
        /// <summary>
        /// Starts off screen to the left at x = -200, and ToCutScene puts it back to this same
        /// point before each cut scene.
        /// </summary>
        private Vector2 CopShipLocation = new Vector2(-200, 150);
        private Vector2 SlugShipLocation;
        private Vector2 SlugShipVelocity;
        private Vector2 CopShipVelocity;
        private Vector2 CaptureShipLocation;
        private List<OdinAnimationSet> LevelSelectFrames = new List<OdinAnimationSet>();
        private int JumpCount = 0;
        /// <summary>
        /// Negative because screen Y grows downward, so a jump moves up and the positive Gravity
        /// value pulls it back.
        /// </summary>
        private float JumpVelocity = -6.5f;

        private int GameState = MenuCompanySplash;
        private bool StartLevel = true;

        private Sprite Bot = null;
        private OdinAnimationSet Anims = null; //Robots Animations
        private OdinAnimationSet MenuAnims = null; //Menu Robot
        private OdinAnimationSet RedLevelSelectAnims = null; //RedandPurple Level Select Anims
        private OdinAnimationSet LevelSelectAnims = null;
        private OdinAnimationSet ScreenTransition = null;
        private OdinAnimationSet LevelNumbersAnims = null;
        private OdinAnimationSet RedBriefing = null;
        private OdinAnimationSet BackButton = null;
        private OdinAnimationSet ShipSelectMenuAnims = null;
        private OdinAnimationSet ShieldAnims = null;
        private OdinAnimationSet BotShotAnims = null;
        private Vector2 velocity = new Vector2(0, 0);

        private OdinAnimationSet BotGunAnims = null;
        private OdinAnimationSet BotGunAnims2 = null;

        /// <summary>
        /// Arrows
        /// </summary>
        private OdinAnimationSet RightMenuArrow = null;
        private OdinAnimationSet LeftMenuArrow = null;

        private OdinAnimationSet ContinueGamePrompt = null;
        private OdinAnimationSet NextButton = null;
        private OdinAnimationSet SlugShip = null;
        private OdinAnimationSet CopsShip = null;

        bool IsSpecialIntro = false;
        bool DebugBuild = false;
        bool shipClicked = false;

        int TransitionTo = 0;

        Camera cam = new Camera(16);

        BotAttackExplosion boom;

        /// <summary>
        /// Values stored in GameState and NextGameState; they are plain ints, so any code that
        /// compares state must use these constants.
        /// </summary>
        private const int MenuSponsorSplash = 0;
        private const int MenuCompanySplash = 1;
        private const int MenuTitleScreen = 2;
        private const int MenuMainMenu = 3;
        private const int MenuPlay = 4;
        private const int MenuHelp = 5;
        private const int MenuMoreGames = 6;
        private const int MainGame = 7;
        private const int MenuShipSelect = 8;
        private const int MenuRedLevelSelect = 9;
        private const int MenuHighScoresScreen = 10;
        private const int MenuRedBriefing = 11;
        private const int MenuEnterScore = 12;
        private const int MenuCaptureMovie = 13;
        private const int MenuCredits = 14;
        private const int MenuIntro = 15;
        private const int MenuCaptureGreen = 16;
        private const int MenuCapturePurple = 17;
        private const int MenuCaptureRed = 18;
        private const int MenuOutro = 19;

        /// <summary>
        /// Animation and facing indices used by Dir and IdleDir. They skip from 8 to 20, and they
        /// overlap the numbers of the state constants above, but they are stored in separate
        /// fields.
        /// </summary>
        private const int Left = 0;
        private const int Right = 1;
        private const int IdleLeft = 2;
        private const int IdleRight = 3;
        private const int DeathLeft = 4;
        private const int DeathRight = 5;
        private const int Respawn = 6;
        private const int JumpLeft = 7;
        private const int JumpRight = 8;
        private const int AttackRight = 20;
        private const int AttackLeft = 21;
        private const int AttackRightAir = 22;
        private const int AttackLeftAir = 23;

        bool ShowHitBoxes = false;

        float movement = 0f;
        float oldmovement = 0f;
        int Dir;
        int IdleDir = IdleRight;
        bool EndLevel = false;
        bool DoingTransition = false;

        Vector2 previousPosition = new Vector2(0, 0);

        Point RespawnPoint = new Point(0, 0);
        int FallingCount = 0;
        bool Turning = false;

        DRRectangle ScreenBounds = new DRRectangle(0, 0, 900, 380);

        #region Theme Specific

        SpriteSheet ThemeAtlas;
        SpriteSheet MenuAtlas;
        bool MenuFade = false;
        #endregion

        #endregion

        public Cue MenuMusic;
        public Cue MainMusic;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferHalfPixelOffset = true;

            // A fixed step of 1/30 s, about 33.3 ms, so per-update speeds and counters are
            // measured in thirtieths of a second.
            IsFixedTimeStep = true;

            TargetElapsedTime = TimeSpan.FromSeconds(1.0 / 30.0);

            Window.Title = "Robotriot";

            // Allocated once as 1024 columns by 32 rows. LoadHeightMapFile writes into this same
            // array, so a file wider or taller than that throws IndexOutOfRangeException.
            DataRegistry.CurrentHeigthMap = new byte[1024, 32];

            // Added to Components so that XNA updates gamer services along with the game.
            GamerServicesComponent gamerServices = new GamerServicesComponent(this);

            Components.Add(gamerServices);
        }

        /// <summary>
        /// Rewinds the cop ship and the delta counter, then jumps to NextGameState, which must
        /// already be set before this is called.
        /// </summary>
        private void ToCutScene()
        {
            CopShipLocation = new Vector2(-200, 150);
            DataRegistry.DeltaCount = 0;
            // Switches to whatever state the caller stored earlier; nothing in this method picks
            // the state itself.
            GameState = NextGameState;


        }

        private Tile_Engine.TileMap tileMap;

        private float previousBottom;

        /// <summary>
        /// The file holds two Int32 values, width and then height, followed by width*height bytes
        /// in column order. With width 2 and height 3, the bytes fill
        /// [0,0],[0,1],[0,2],[1,0],[1,1],[1,2]. Cells outside that area keep their values from the
        /// previous map. The path is built as Content\\filename.extension.
        /// </summary>
        public void LoadHeightMapFile(string filename, string extension)
        {
            using (System.IO.Stream fs = TitleContainer.OpenStream("Content\\" + filename + "." + extension))
            {
                System.IO.BinaryReader r = new System.IO.BinaryReader(fs);

                int Width = r.ReadInt32();
                int Height = r.ReadInt32();

                for (int x = 0; x < Width; x++)
                {
                    for (int y = 0; y < Height; y++)
                    {

                        DataRegistry.CurrentHeigthMap[x, y] = r.ReadByte();

                    }

                }

                // Closes the reader here; the using block then disposes the stream once more on
                // exit.
                r.Close();
                r.Dispose();
               
            }

            
        }

        /// <summary>
        /// A 22x25 box reused by GetBotRectangle instead of allocating a new one each call.
        /// </summary>
        private DRRectangle MyBotRect = new DRRectangle(0, 0, 22, 25);

        /// <summary>
        /// Places the box around the bot position: 11 pixels to each side, 15 above and 10 below. A
        /// bot at (100,200) gives X=89, Y=185, width 22, height 25.
        /// </summary>
        private DRRectangle GetBotRectangle()
        {

            MyBotRect.X = Bot.Position.X-11;
            MyBotRect.Y = Bot.Position.Y - 15;

            return MyBotRect;
        }

        private int ScreenH = 320;
        private int ScreenW = 480;
       
        List<BotAttackExplosion> BotAttackExplosions = new List<BotAttackExplosion>();

        int attackcooldowncount = 0;

        bool IsGravFree = false; //this is for the debug mode
        bool isJumping = false;
        bool wasJumping = false;
        int wasJumpingFrameCount = 0;
        bool canJump = false;
        bool isOnPlatform = false;
        bool didJump = false;
        bool wasOnGround = false;
        bool jumpDelay = false;
        bool isOnGround = false;
        bool isDieing = false;
        bool isRespawning = false;
        bool wasDieing = false;

        int OnPlatformID = -1;

        bool IsAttacking = false;
        bool WasAttacking = false;
        bool DoAttackCheck = false;

        bool AttackedRight = false;

        bool DidDoAttack = false;

        Texture2D RedTileSet;
        Texture2D PurpleTileSet;
        Texture2D GreenTileSet;
        Texture2D dragon;


        /// <summary>
        /// Millisecond counters. InitLevel zeroes timer and elapsedTime and takes startTime from
        /// time.TotalGameTime, cut down to uint.
        /// </summary>
        uint timer, lastTime, elapsedTime, startTime, pauseTime, elapsedpauseTime;
        int deathcount = 0;
        bool IsFlyerLevel = false;
        bool ExitFreeze;
        bool ShowEndLevelMenu;
        bool DidShowEndLevelMenu;

        #region Background Stuff
        Layer background;
        Layer background1;
        Layer background2;
        #endregion
        #region Menu Background
        Layer MenuBackground;
        Layer MenuBackground2;
        #endregion

        List<GenericBullet> MyBotShots = new List<GenericBullet>();
        int FiredYPosition, FiredXPosition;

        bool Frozen = false;

        Point BeamExplosionLocation = new Point(0, 0);
        OdinAnimationSet BeamExplosionAnimation = null;
        bool PlayerGunBehind = false;
        bool PlayerGunBehind2 = false;

        OdinAnimationSet PauseMenu = null;
        bool PauseMenuUp = false;
        bool PauseMenuDismiss = false;
        int PauseMenuSelection = 0;

        OdinAnimationSet FailedMenu = null;
        bool MissionFailedMenuUp = false;
        bool MissionMenuDismiss = false;
        int MissionMenuSelection = 0;
        bool BringingUpMissionFailedMenu = false;

        OdinAnimationSet PassedMenu = null;
        bool MissionPassedMenuUp = false;
        bool BringingUpMissionPassedMenu = false;
        bool MissionSuccessMenuUp = false;

        DRRectangle screenRect = new DRRectangle(0, 0, 600, 320);
        /// <summary>
        /// Set by DoScreenTransition and called from ScreenTransitionEvent partway through the
        /// transition animation.
        /// </summary>
        ScreenTransitionCallBack TransitionCallback = null;
        bool menuBack = false;

        bool DoingLevelClick = false;

        Point FlyerStartLocation = new Point(0, 0);

        /// <summary>
        /// Level file names for each ship, indexed by the per-ship level counters in InitLevel.
        /// Ship 0 uses GreyLevels with the green tile set.
        /// </summary>
        List<string> RedLevels = new List<string>();
        List<string> PurpleLevels = new List<string>();
        List<string> GreyLevels = new List<string>();
        List<string> BonusLevels = new List<string>();
        /// <summary>
        /// Set true at each InitLevel and cleared when the player retries from the mission failed
        /// menu.
        /// </summary>
        bool PerfectPlay = false;
        int LevelDiamondCount = 0;

        bool ScoreAdded = false;

        int BriefingPage = 0;
        bool BriefingMenuChange = false;
        int BriefingMenuSelection = 0;

        int ShipSelectPage = 0;
        bool ShipSelectMenuChange = false;
        int ShipSelectMenuSelection = 0;

        bool DoBonusLevel = false;
        bool ShipInfo2 = false;

        bool OnConveyorBelt = false;
        bool ConveyorGoingLeft = false;
        bool WasOnConveyor = false;
        int ConveyorCount = 0;

        bool IsRebounding = false;
        int ReboundFrameCount = 0;

        bool PlayerInvunerable = false;
        int PlayerInvunerableCount = 0;

        bool ResyncLeftArrows = false;
        bool ResyncRightArrows = false;

        bool ContinueGameMenuUp = false;
        bool BringingUpContinueGamePrompt = false;
        bool ContinueGamePromptDismiss = false;
        int ContinueGamePromptSelection = 0;

        int CurrentFrame = 0;

        bool DoubleGunsOn = false;
        /// <summary>
        /// Target state for ToCutScene; it must be assigned before ToCutScene runs.
        /// </summary>
        int NextGameState;

        bool DoingIntro = false;
        bool DoingOutro = false;
        bool MovieCanceling = false;

        RenderTarget2D rendertarget;
        int CreditsX;
        int CreditsY = 25;
        Texture2D safezone;

        GameTime time = new GameTime();

        #region Graphics Content

        InputState input = new InputState();

        private bool hasControllingPlayerBeenFound = false;

        private PlayerIndex ControllingPlayer;

        /// <summary>
        /// Animation Graphics Related
        /// </summary>
        int mAlphaValue = 90;
        int mFadeIncrement = 5;
        double mFadeDelay = 0.025;

        int GamePadMenuSelection = 0;
        #endregion

        /// <summary>
        /// Runs at the end of a player animation. It always clears DidDoAttack, but clears
        /// IsAttacking only while the beam cannon is held.
        /// </summary>
        private void PlayerAnimEnd()
        {
            DidDoAttack = false;
            if(DataRegistry.HasBeamCannon)
                IsAttacking = false;
        }

        /// <summary>
        /// Dispatches named events raised by the player gun animation. A single event name can
        /// match more than one block below, and each block checks the name on its own.
        /// </summary>
        private void PlayerAnimEvent(OdinAnimationSet animation, OdinEvent e)
        {

            if (e.name == "sound")
            {
                // The beam cannon plays the laser cue, and every other weapon plays the normal
                // shot cue.
                if (!DataRegistry.HasBeamCannon)
                    AudioManager.PlayCue("botshot");
                else
                    AudioManager.PlayCue("laser");
            }

            if (e.name == "fireshoot")
            {
                // The bullet is fired before any ammo is counted, so the last upgraded shot still
                // fires with the upgrade active. With WeaponUpgradeShots at 1, it fires, drops to
                // 0, and then the double guns switch off.
                FireBullet();
                if (!DataRegistry.HasBeamCannon && DataRegistry.WeaponUpgraded)
                {
                    DataRegistry.WeaponUpgradeShots--;
                    if (DataRegistry.WeaponUpgradeShots <= 0)
                    {
                        DataRegistry.WeaponUpgraded = false;
                        DoubleGunsOn = false;
                    }
                }

                // Recoil uses are spent on every fireshoot event, whichever weapon is in use.
                if (DataRegistry.RecoilUpgrade)
                {
                    DataRegistry.RecoilUses--;

                    if (DataRegistry.RecoilUses <= 0)
                    {
                        DataRegistry.RecoilUpgrade = false;
                    }
                }
            }

            if (e.name == "firebeam")
            {
               
                FireBullet();
                // The beam ammo count is spent only while the beam is held. The gun goes back to
                // normalgun after every beam shot, even when shots remain.
                if (DataRegistry.HasBeamCannon)
                {
                    DataRegistry.BeamCannonShots--;
                    if(DataRegistry.BeamCannonShots<=0){
                        DataRegistry.HasBeamCannon = false;
                    }
                    BotGunAnims.SetAnimation("normalgun", true);
                }
            }

            // Tracks the draw order of the first gun relative to the bot for each frame of the
            // animation.
            if (e.name == "gunbehind")
            {
                PlayerGunBehind = true;
            }
            else if (e.name == "guninfront")
            {
                PlayerGunBehind = false;
            }

            // Starts the second gun from the beginning of normalgun at this sync frame, so it runs
            // in step with the first. It runs only once per activation, because DoubleGunsOn then
            // blocks it.
            if (e.name == "doublegunsync" && !DoubleGunsOn && DataRegistry.WeaponUpgraded)
            {
                BotGunAnims2.StopAnimating();
                BotGunAnims2.SetAnimation("normalgun", true);
                DoubleGunsOn = true;
            }

        }

        /// <summary>
        /// When a level frame animation reaches its frameopened marker, that same frame switches to
        /// its Opened animation.
        /// </summary>
        private void LevelFrameEvent(OdinAnimationSet animation, OdinEvent e)
        {
            OdinAnimationSet thislevel = animation;
            
            if (e.name == "frameopened")
            {
                thislevel.SetAnimation("Opened", true);
            }
         }

        /// <summary>
        /// Same draw-order tracking as PlayerAnimEvent, but for the second gun of the double-gun
        /// upgrade.
        /// </summary>
        private void PlayerAnimEvent2(OdinAnimationSet animation, OdinEvent e)
        {

            if (e.name == "gunbehind")
            {
                PlayerGunBehind2 = true;
            }
            else if (e.name == "guninfront")
            {
                PlayerGunBehind2 = false;
            }

        }

        private void ScreenTransitionEvent(OdinAnimationSet animation, OdinEvent e)
        {
            // Any event from the transition animation clears the flag, not only dotransition.
            DoingTransition = false;
            if (e.name == "dotransition")
            {
                if (TransitionCallback != null)
                    TransitionCallback();
            }
        }

        /// <summary>
        /// A request is ignored while a transition is flagged or its animation has not finished, so
        /// the callback already stored stays in place and the new one is dropped.
        /// </summary>
        private void DoScreenTransition(ScreenTransitionCallBack callback)
        {
            if (DoingTransition || (ScreenTransition.CurrentAnimation != null && !ScreenTransition.IsFinished()))
                return;

            TransitionCallback = callback;
            
            

            // Plays the transition from the start. The stored callback runs later, when this
            // animation raises its dotransition event.
            ScreenTransition.SetAnimation("Transition", false);
            DoingTransition = true;
            MovieCanceling = false;
            DoingIntro = false;
        }

        private void InitLevel()
        {
            InitLevel(true);
        }
        /// <summary>
        /// The freshgame argument, together with the level index check below, decides whether lives
        /// and score are reset. The whole loading block is skipped when DoBonusLevel is set.
        /// </summary>
        private void InitLevel(bool freshgame)
        {
            DataRegistry.LastActiveTerminal = null;
            DataRegistry.LevelDiamondsCollected = 0;
            DataRegistry.GameInProgress = true;
            // The main theme starts only while the menu cue is playing, so reloading a level
            // during play does not restart the music.
            if (MenuMusic.IsPlaying)
            {
                MainMusic = AudioManager.GetCue("maintheme");
                MainMusic.Play();
            }
            DoubleGunsOn = false;
            DataRegistry.RecoilUpgrade = false;
            DataRegistry.WeaponUpgraded = false;
            DataRegistry.HasShieldUp = false;
            int levelindex = 0;
            int maxlevelindex = 0;
            int maxlevelindexteam = 0;
            IsFlyerLevel = false;
            ScoreAdded = false;
            DataRegistry.CameraLock = false;
            DidShowEndLevelMenu = false;
            DataRegistry.CheckPointFlagged = false;
            ShowEndLevelMenu = false;
            DataRegistry.CameraLockPoint.X = 0;
            DataRegistry.CameraLockPoint.Y = 0;
            ExitFreeze = false;
            DataRegistry.RespawnComplete = false;
            MissionFailedMenuUp = false;
            MissionPassedMenuUp = false;
            MissionSuccessMenuUp = false;
            BringingUpMissionPassedMenu = false;
            PerfectPlay = true;
            DataRegistry.PowerCoreDestroyed = false;
            isDieing = false;
            wasDieing = false;
            IsRebounding = false;

            if (tileMap != null)
                tileMap = null;
            // On a bonus level, only the resets above run and the flag is cleared at the end.
            if (!DoBonusLevel)
            {
                #region Green
                if (DataRegistry.SelectedShip == 0)
                {

                    

                    // Textures are swapped only when the ship differs from the one used last time.
                    // The other two tile sets release their NorriNex references, and this ship's
                    // set is loaded and referenced once.
                    if (DataRegistry.SelectedShip != DataRegistry.LastSelectedShip)
                    {
                        if (RedTileSet != null)
                        {
                            RedTileSet.releaseReference();
                            RedTileSet = null; //Tell the GC we no longer need it.
                        }
                        if (PurpleTileSet != null)
                        {
                            PurpleTileSet.releaseReference();
                            PurpleTileSet = null; //Tell the GC we no longer need it.
                        }
                        if (GreenTileSet == null)
                        {
                            //Load our level graphics.
                            GreenTileSet = NorriNex.Textures.getTexture("Data\\Art\\Tiles_Green.png");
                            GreenTileSet.addReference();
                        }

                        //Clear info from Theme atlas. So we can use it for the next level
                        if(ThemeAtlas!=null)
                            ThemeAtlas.ClearInfo();
                        // The same atlas object is cleared and then reloaded with this theme's
                        // data and image, so the parallax layers built from it are rebuilt below.
                        ThemeAtlas.Reload("Data\\Art\\ThemeGreen.dat", "Data\\Art\\ThemeGreen.png");
                    }

                    // Ship 0 reads the grey progress counters and the size of the grey level list.
                    levelindex = DataRegistry.CurrentGreyLevel;
                    maxlevelindex = DataRegistry.WasOnGreyLevel;
                    maxlevelindexteam = this.GreyLevels.Count;

                }
                #endregion
                #region Purple
                else if (DataRegistry.SelectedShip == 1)
                {

                    if (DataRegistry.SelectedShip != DataRegistry.LastSelectedShip)
                    {
                        if (RedTileSet != null)
                        {
                            RedTileSet.releaseReference();
                            RedTileSet = null; //Tell the GC we no longer need it.
                        }
                        if (GreenTileSet != null)
                        {
                            GreenTileSet.releaseReference();
                            GreenTileSet = null; //Tell the GC we no longer need it.
                        }
                        if (PurpleTileSet == null)
                        {
                            //Load our level graphics.
                            PurpleTileSet = NorriNex.Textures.getTexture("Data\\Art\\Tiles_purple.png");
                            PurpleTileSet.addReference();
                        }

                        //Clear info from Theme atlas. So we can use it for the next level
                        if(ThemeAtlas!=null)
                            ThemeAtlas.ClearInfo();
                        ThemeAtlas.Reload("Data\\Art\\ThemePurple.dat", "Data\\Art\\ThemePurple.png");
                    }

                    levelindex = DataRegistry.CurrentPurpleLevel;
                    maxlevelindex = DataRegistry.WasOnPurpleLevel;
                    maxlevelindexteam = this.PurpleLevels.Count;

                }
                #endregion
                #region Red
                else if (DataRegistry.SelectedShip == 2)
                {
                    if (DataRegistry.SelectedShip != DataRegistry.LastSelectedShip)
                    {
                        if (GreenTileSet != null)
                        {
                            GreenTileSet.releaseReference();
                            GreenTileSet = null; //Tell the GC we no longer need it.
                        }
                        if (PurpleTileSet != null)
                        {
                            PurpleTileSet.releaseReference();
                            PurpleTileSet = null; //Tell the GC we no longer need it.
                        }
                        if (RedTileSet == null)
                        {
                            //Load our level graphics.
                            RedTileSet = NorriNex.Textures.getTexture("Data\\Art\\Tiles_Red.png");
                            RedTileSet.addReference();
                        }

                        //Clear info from Theme atlas. So we can use it for the next level
                        if(ThemeAtlas!=null)
                            ThemeAtlas.ClearInfo();
                        ThemeAtlas.Reload("Data\\Art\\ThemeRed.dat", "Data\\Art\\ThemeRed.png");
                    }

                    levelindex = DataRegistry.CurrentRedLevel;
                    maxlevelindex = DataRegistry.WasOnRedLevel;
                    maxlevelindexteam = this.RedLevels.Count;

                }
                #endregion

                //Do Parrallax Layers
                if (DataRegistry.SelectedShip != DataRegistry.LastSelectedShip)
                {
                    background = new Layer(ThemeAtlas, "layer1", .2f, 0, true, 20);
                    background1 = new Layer(ThemeAtlas, "layer2", .2f, 0, true, 25);
                    background2 = new Layer(ThemeAtlas, "layer3", .3f, 0, false, 0);
                }
                // WasOn* is set equal to Current* below, so these values match when the same index
                // is loaded again. After ResetProgress, WasOn* is -1, so index 0 does not match.
                if (freshgame || levelindex == maxlevelindex)
                {//If we are starting a game or start a new level thats REALLY the highest we've got
                    DataRegistry.Lifes = 3; //Reset Lifes
                    DataRegistry.Score.Reset();
                }

                // Wraps the index. With 5 levels, 5 becomes 0 and -1 becomes 4. The chosen list
                // must not be empty, because index 0 is read from it below.
                if (levelindex >= maxlevelindexteam)
                {
                    levelindex = 0; //restart the game if we've reached the end
                }
                if (levelindex < 0)
                    levelindex = maxlevelindexteam - 1;

                //Construct a new tilemap with this level.
                string levelname = "";
                if (DataRegistry.SelectedShip == 0)
                    levelname = GreyLevels[levelindex];
                else if (DataRegistry.SelectedShip == 1)
                    levelname = PurpleLevels[levelindex];
                else if (DataRegistry.SelectedShip == 2)
                    levelname = RedLevels[levelindex];

                // Any SelectedShip other than 0 or 1 loads with the red tile set.
                if (DataRegistry.SelectedShip == 0)
                    tileMap = RobotRiot.Tile_Engine.TileMap.LoadMap(levelname, "xmap", GreenTileSet, ThemeAtlas);
                else if (DataRegistry.SelectedShip == 1)
                    tileMap = TileMap.LoadMap(levelname, "xmap", PurpleTileSet, ThemeAtlas);
                else
                    tileMap = TileMap.LoadMap(levelname, "xmap", RedTileSet, ThemeAtlas);

                DataRegistry.CurrentTileMap = tileMap;
                // The second camera lock point is set to the pixel size of the first map layer,
                // which bounds the map extent.
                DataRegistry.CameraLockPoint1.X = tileMap.mapLayers[0].GetWidthInPixels();
                DataRegistry.CameraLockPoint1.Y = tileMap.mapLayers[0].GetHeightInPixels();

                if (!IsFlyerLevel)
                {
                    // The bot starts dead at the active checkpoint, so play begins through the
                    // respawn path. ActiveCheckPoint must be set by the time this runs.
                    Bot.Alive = false;
                    Bot.Position.X = DataRegistry.ActiveCheckPoint.Position.X;
                    Bot.Position.Y = DataRegistry.ActiveCheckPoint.Position.Y;
                }

                EndLevel = false;
                DataRegistry.DeltaCount = 0;
                StartLevel = true;
                DataRegistry.HasRedKey = false;
                DataRegistry.HasYellowKey = false;
                DataRegistry.HasBlueKey = false;
                DataRegistry.CheckPointFlagged = false;
                timer = 0; // The time in ms
                startTime = (uint)time.TotalGameTime.TotalMilliseconds;
                elapsedTime = 0; // Time between logic current update and last
                LevelDiamondCount = 0;
                // Stores the wrapped index as both the current and the WasOn value, so wrapping is
                // saved and the index check above matches on the next reload.
                if (!DoBonusLevel)
                {
                    if (DataRegistry.SelectedShip == 1)
                    {
                        DataRegistry.CurrentPurpleLevel = levelindex;
                        DataRegistry.WasOnPurpleLevel = levelindex;
                    }
                    else if (DataRegistry.SelectedShip == 2)
                    {
                        DataRegistry.CurrentRedLevel = levelindex;
                        DataRegistry.WasOnRedLevel = levelindex;
                    }
                    else if (DataRegistry.SelectedShip == 0)
                    {
                        DataRegistry.CurrentGreyLevel = levelindex;
                        DataRegistry.WasOnGreyLevel = levelindex;
                    }
                }

                // Counts the BlueDiamond creatures to get the level's diamond total.
                for (int Index = 0; Index < tileMap.Creatures.Count; Index++)
                {
                    if (tileMap.Creatures[Index] is BlueDiamond)
                        LevelDiamondCount++;

                }

                // Recorded after loading, so the next InitLevel on the same ship skips the texture
                // and atlas swap. The GC pass then frees the released map and textures.
                DataRegistry.LastSelectedShip = DataRegistry.SelectedShip;
                System.GC.Collect();
            }
            DoBonusLevel = false;
        }

        private void ToEndGame()
        {
            DoingOutro = true;
        }

        /// <summary>
        /// Swaps to the menu theme only if the main theme is playing, then shows the credits.
        /// </summary>
        private void ToCredits()
        {
            if (MainMusic.IsPlaying)
            {
                MenuMusic = AudioManager.GetCue("menutheme");
                MenuMusic.Play();
            }
            GameState = MenuCredits;
        }

      

        /// <summary>
        /// Used as a transition callback. It prepares the level select screen for the current ship
        /// before showing it.
        /// </summary>
        private void MainMenuToLevelSelect()
        {
            PrepLevelSelectScreen(DataRegistry.SelectedShip);
            GameState = MenuRedLevelSelect;
            DoingTransition = false;
        }

        private void ToShipSelect()
        {

            if (MainMusic.IsPlaying)
            {
                MenuMusic = AudioManager.GetCue("menutheme");
                MenuMusic.Play();
            }

            GameState = MenuShipSelect;

            DoingTransition = false;
        }
        private void BriefingStart()
        {
            BriefingPage = 0;
            GameState = MenuRedBriefing;
        }
        /// <summary>
        /// A game already in progress keeps its lives and score unless the index check in InitLevel
        /// resets them; otherwise a fresh game is started.
        /// </summary>
        private void LevelStart()
        {

            if (DataRegistry.GameInProgress)
                InitLevel(false);
            else
                InitLevel(true);
            GameState = MainGame;
        }

        /// <summary>
        /// Goes to MenuTitleScreen, and changes the music only if the main theme is playing.
        /// </summary>
        private void BackToMainMenu()
        {
            GameState = MenuTitleScreen;
            if (MainMusic.IsPlaying)
            {
                MenuMusic = AudioManager.GetCue("menutheme");
                MenuMusic.Play();
            }
        }

        /// <summary>
        /// Loads the next level at once. NextLevel only sets EndLevel and leaves the loading to the
        /// code that reads that flag.
        /// </summary>
        private void NextLevelGood()
        {
            DataRegistry.AlphaFade = 0.000f;
            InitLevel(false);
        }

        private void NextLevel()
        {
            DataRegistry.AlphaFade = 0.000f;
            EndLevel = true;
        }


        /// <summary>
        /// Acts only while a page change is pending. Selection 1 moves to the next page and
        /// selection 2 to the previous one, wrapping over pages 0 to 2: next from page 2 gives 0,
        /// and back from page 0 gives 2.
        /// </summary>
        private void ArrowMenuAnimFinished()
        {
            if (ShipSelectMenuChange)
            {
                ShipSelectMenuChange = false;

                ResyncLeftArrows = true;
                ResyncRightArrows = true;

                if (ShipSelectMenuSelection == 1)
                {
                    ShipSelectPage++;
                    if (ShipSelectPage > 2)
                    {
                        ShipSelectPage = 0;
                    }
                }
                else if (ShipSelectMenuSelection == 2)
                {
                    ShipSelectPage--;
                    if (ShipSelectPage < 0)
                    {
                        ShipSelectPage = 2;
                    }
                }
            }
        }

        /// <summary>
        /// Selection 0 leaves through a transition to the title screen, while 1 and 2 turn the page
        /// with the same wrapping as ArrowMenuAnimFinished.
        /// </summary>
        private void ShipSelectMenuAnimFinished()
        {
            ShipSelectMenuChange = false;
            if (ShipSelectMenuSelection == 0)
            {
                DoScreenTransition(BackToMainMenu);
            }
            else if (ShipSelectMenuSelection == 1)
            {
                ShipSelectPage++;
                if (ShipSelectPage > 2)
                {
                    ShipSelectPage = 0;
                }
            }
            else if (ShipSelectMenuSelection == 2)
            {
                ShipSelectPage--;
                if (ShipSelectPage < 0)
                {
                    ShipSelectPage = 2;
                }
            }
            
        }

        

        private void NextClicked()
        {
            ShipSelectMenuChange = false;
            
                ShipSelectPage++;
                if (ShipSelectPage > 2)
                {
                    ShipSelectPage = 0;
                }
            
        }

        /// <summary>
        /// From level select, Back returns to ship select; from any other state, it returns to the
        /// title screen.
        /// </summary>
        private void BackClicked()
        {
            if (GameState == MenuRedLevelSelect)
            {
                ShipSelectMenuChange = false;
                
                DoScreenTransition(ToShipSelect);
            }
            else
            {
                ShipSelectMenuChange = false;
                DoScreenTransition(BackToMainMenu);
            }
            
        }

        /// <summary>
        /// Clears the click flag and starts the level through a transition, so LevelStart runs
        /// midway through the animation.
        /// </summary>
        private void LevelClick()
        {
            DoingLevelClick = false;
            DoScreenTransition(LevelStart);
        }

        /// <summary>
        /// WasOn* becomes -1 so that no real index matches it in InitLevel, and each ship's unlock
        /// count goes back to 1.
        /// </summary>
        private void ResetProgress()
        {
            DataRegistry.GameInProgress = false;
            DataRegistry.CurrentPurpleLevel = 0;
            DataRegistry.CurrentRedLevel = 0;
            DataRegistry.CurrentGreyLevel = 0;
            DataRegistry.WasOnPurpleLevel = -1;
            DataRegistry.WasOnRedLevel = -1;
            DataRegistry.WasOnGreyLevel = -1;
            DataRegistry.CurrentRedShipLevelUnlock = 1;
            DataRegistry.CurrentPurpleShipLevelUnlock = 1;
            DataRegistry.CurrentGreyShipLevelUnlock = 1;
        }

        /// <summary>
        /// Runs in two phases. The first time it finishes, the menu is not up yet, so it switches
        /// to the idle animation and marks the menu up. A later finish while dismissing acts on the
        /// selection. Finishes while the menu is up but not dismissing do nothing.
        /// </summary>
        private void FailedMenuAnimationFinished()
        {
            if (!MissionFailedMenuUp)
            {
                GamePadMenuSelection = 0;
                FailedMenu.SetAnimation("Failed Idle Up", true);
                MissionFailedMenuUp = true;
                BringingUpMissionFailedMenu = false;
            }
            else if (MissionMenuDismiss)
            {
                MissionMenuDismiss = false;
                MissionFailedMenuUp = false;

                if (MissionMenuSelection == 0)
                {
                    //Retry from the last checkpoint with fresh lifes
                    DataRegistry.Lifes = 3;
                    DataRegistry.Score.Reset();
                    isDieing = false;
                    wasDieing = false;
                    PerfectPlay = false;
                    EndLevel = false;
                    Bot.Alive = false;
                    isRespawning = true;
                    DataRegistry.ActiveCheckPoint.StartRespawn();
                    Bot.Position.X = DataRegistry.ActiveCheckPoint.Position.X;
                    Bot.Position.Y = DataRegistry.ActiveCheckPoint.Position.Y;
                }
                else if (MissionMenuSelection == 1)
                {
                    // Only clears saved progress; the state does not change here.
                    ResetProgress();
                }
                else if (MissionMenuSelection == 2)
                {
                    DoScreenTransition(BackToMainMenu);
                }
            }
        }

        /// <summary>
        /// Uses the same two-phase pattern as the failed menu. Selection 0 wipes progress and
        /// selection 1 keeps it, and both then go to ship select through a transition.
        /// </summary>
        private void ContinueGameMenuAnimationFinished()
        {
            if (!ContinueGameMenuUp)
            {
                ContinueGamePrompt.SetAnimation("idle", true);
                ContinueGameMenuUp = true;
                BringingUpContinueGamePrompt = false;
            }
            else if (ContinueGamePromptDismiss)
            {
                ContinueGamePromptDismiss = false;
                ContinueGameMenuUp = false;

                if (ContinueGamePromptSelection == 0)
                {
                    ResetProgress();
                    DoScreenTransition(ToShipSelect);
                }
                else if (ContinueGamePromptSelection == 1)
                {
                    DoScreenTransition(ToShipSelect);
                }
            }
        }

    }
}
