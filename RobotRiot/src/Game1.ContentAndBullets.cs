/*
 * Loads every asset and object pool the game uses, then fires and advances the player bot's shots
 * against creatures and the tile map. LoadContent fills MyBotShots with 15 shots and
 * BotAttackExplosions with 20 explosions; FireBullet and UpdateBullets only reuse those entries,
 * so LoadContent must run first. FireBullet takes a dead shot from the pool and places it beside
 * the bot according to AttackedRight and DataRegistry.HasBeamCannon. Each update, UpdateBullets
 * culls shots outside the camera rectangle, tests creature hits, moves each shot and expires it
 * after 480 pixels, then hands it to BulletCollisions for per-pixel tile tests against the height
 * map. Hits produce either a pooled explosion from GetBotAttackExplosion or the single shared
 * BeamExplosionAnimation at BeamExplosionLocation.
 */
using System;
using NorriNex;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using RobotRiot.Tile_Engine;

namespace RobotRiot
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        protected override void LoadContent()
        {
            // Global data and the audio engine are set up first, because the music cues below are
            // fetched from AudioManager and MenuMusic is played at the end of this method.
            DataRegistry.GlobalDataInit();
            AudioManager.Initialize(this, "Content//Data//Sound//Sound.xgs", "Content/Data//Sound//Music Bank.xwb", "Content/Data//Sound//Wave Bank.xwb", "Content/Data//Sound//Sound Bank.xsb");

            MenuMusic = AudioManager.GetCue("menutheme");
            MainMusic = AudioManager.GetCue("maintheme");

            LoadHeightMapFile(@"Data\Misc\TilesMask.png", "dat");

            // Both atlases must exist before the animation sets, sprites and layers below, since
            // each of those is built from one of them.
            ThemeAtlas = new SpriteSheet(@"Data\Art\ThemeRed.png", @"Data\Art\ThemeRed.dat");
            MenuAtlas = new SpriteSheet(@"Data\Art\MenuAtlas.png", @"Data\Art\MenuAtlas.dat");

            GreenTileSet = null;
            PurpleTileSet = null;
            RedTileSet = null;

            Anims = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\bot", ThemeAtlas, PlayerAnimEnd, PlayerAnimEvent);
            RedLevelSelectAnims = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\LevelSelect", MenuAtlas, null, null);
            LevelNumbersAnims = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\LevelNumbers", MenuAtlas, LevelClick);

            // The gun animation is loaded twice from the same data, as two separate sets with
            // different event handlers (PlayerAnimEvent and PlayerAnimEvent2), so each keeps its
            // own playback state.
            BotGunAnims = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\BotGuns", ThemeAtlas, null, PlayerAnimEvent);
            BotGunAnims.SetAnimation("normalgun", true);
            BotGunAnims2 = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\BotGuns", ThemeAtlas, null, PlayerAnimEvent2);
            BotGunAnims2.SetAnimation("normalgun", true);

            BackButton = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\BackButton", MenuAtlas, BackClicked);
            NextButton = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\nextbtn", MenuAtlas, NextClicked);
            BeamExplosionAnimation = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\CircleExplosionBig", ThemeAtlas);

            MenuAnims = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\menu", MenuAtlas);

            // The right and left arrows also load the same data as two sets, so they animate
            // independently while sharing one finish handler.
            RightMenuArrow = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\Menu_Arrows", MenuAtlas, ArrowMenuAnimFinished);
            LeftMenuArrow = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\Menu_Arrows", MenuAtlas, ArrowMenuAnimFinished);

            // One level-select frame is created per slot, ten in all.
            for (int i = 0; i < 10; i++)
            {
                // Each frame gets its own set so every slot can animate separately, all reporting
                // through LevelFrameEvent.
                OdinAnimationSet LevelFrame = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\LevelSelectFrame", MenuAtlas, null, LevelFrameEvent);
                LevelSelectFrames.Add(LevelFrame);
            }

            // The shot pool of 15 is filled once here. FireBullet reuses entries from it and
            // never allocates new ones.
            for (int i = 0; i < 15; i++)
            {
                GenericBullet bullet = new GenericBullet();
                // Each pooled shot owns its animation set, so FireBullet can switch one shot
                // between "left", "right" and "beam" without affecting the others.
                bullet.ShotAnimation = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\botshot", ThemeAtlas);
                MyBotShots.Add(bullet);
            }

            // The level lists hold content paths in play order: five red, five purple, and two
            // more in GreyLevels.
            RedLevels.Add(@"Data\Levels\redlevel1");
            RedLevels.Add(@"Data\Levels\redlevel2");
            RedLevels.Add(@"Data\Levels\redlevel3");
            RedLevels.Add(@"Data\Levels\redlevel4");
            RedLevels.Add(@"Data\Levels\redlevel5");

            PurpleLevels.Add(@"Data\Levels\purplelevel1");
            PurpleLevels.Add(@"Data\Levels\purplelevel2");
            PurpleLevels.Add(@"Data\Levels\purplelevel3");
            PurpleLevels.Add(@"Data\Levels\purplelevel4");
            PurpleLevels.Add(@"Data\Levels\purplelevel5");

            GreyLevels.Add(@"Data\Levels\greenlevel1");
            GreyLevels.Add(@"Data\Levels\greenlevel2");

            Bot = new Sprite(ThemeAtlas, new Vector2(200f, 64f), new Vector2(0f, 0f), 0);

            // The 20 impact explosions are pooled in advance.
            for (int i = 0; i < 20; ++i)
            {
                BotAttackExplosion explosion = new BotAttackExplosion(ThemeAtlas);
                BotAttackExplosions.Add(explosion);
            }

            MenuBackground = new Layer(MenuAtlas, "starField_01", .2f, 0f, true, 20f);
            MenuBackground2 = new Layer(MenuAtlas, "starField_01", .2f, 0f, true, 25f);

            background = new Layer(ThemeAtlas, "layer1", .2f, 0f, true, 20f);
            background1 = new Layer(ThemeAtlas, "layer2", .2f, 0f, true, 25f);
            background2 = new Layer(ThemeAtlas, "layer3", .3f, 0f, false, 0f);

            PauseMenu = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\PauseMenu", MenuAtlas, PauseMenuAnimationFinished);
            FailedMenu = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\FailedMenu", MenuAtlas, FailedMenuAnimationFinished);
            PassedMenu = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\MissionComplete", MenuAtlas, PassedMenuAnimationFinished);
            ScreenTransition = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\Transition", ThemeAtlas, null, ScreenTransitionEvent);
            ShipSelectMenuAnims = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\ShipSelect", MenuAtlas, ShipSelectMenuAnimFinished);
            ContinueGamePrompt = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\ContinueGamePrompt", MenuAtlas, ContinueGameMenuAnimationFinished);
            ShieldAnims = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\Shield", ThemeAtlas);
            ShieldAnims.SetAnimation("idle", true);
            BotShotAnims = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\botshot", ThemeAtlas);
            SlugShip = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\SlugShip", MenuAtlas);
            SlugShip.SetAnimation("idle", true);
            CopsShip = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\IRSShip", MenuAtlas);
            CopsShip.SetAnimation("idle2", true);

            // UpdateBullets reads DataRegistry.MainCamera to place the culling rectangle, so the
            // camera has to be registered here before any shot is updated.
            DataRegistry.MainCamera = cam;

            MenuMusic.Play();

            // Off-screen target of 480 by 320 pixels.
            rendertarget = new RenderTarget2D(GraphicsDevice, 480, 320);

            safezone = Textures.getTexture("Data\\Art\\safe720.png");
            // Adds a reference to the texture fetched from Textures.getTexture.
            safezone.addReference();
        }

        /// <summary>
        /// Picks the first shot in MyBotShots whose Alive flag is false. If all 15 are alive, entry
        /// 0 is taken and overwritten, so the pool must not be empty.
        /// </summary>
        private void FireBullet()
        {
            GenericBullet bullet = null;


            for (int i = 0; i < MyBotShots.Count; ++i)
            {
                if (!MyBotShots[i].Alive)
                {
                    bullet = MyBotShots[i];
                    break;
                }
            }

            if (bullet == null)
                bullet = MyBotShots[0];

            // Shots start 4 pixels below the bot's Y, truncated to int.
            bullet.Location.Y = (int)Bot.Position.Y + 4;
            int bulletXoffset = 0;
            // Facing right the shot starts 10 pixels ahead (40 with the beam cannon) and moves +32
            // per update; facing left it starts 14 pixels behind (40 with the beam) and moves −32.
            // Example: a bot at X = 200 facing right with the beam gives Location.X = 240.
            if (AttackedRight)
            {
                bulletXoffset = 10;
                bullet.Velocity.X = 32f;

                if (DataRegistry.HasBeamCannon)
                    bulletXoffset = 40;

                if (DataRegistry.HasBeamCannon)
                    bullet.ShotAnimation.SetAnimation("beam", true);
                else if (DataRegistry.WeaponUpgraded)
                    bullet.ShotAnimation.SetAnimation("right", true);
                else
                    bullet.ShotAnimation.SetAnimation("right", true);
            }
            else
            {
                bulletXoffset = -14;
                bullet.Velocity.X = -32f;

                if(DataRegistry.HasBeamCannon)
                    bulletXoffset = -40;
                if(DataRegistry.HasBeamCannon)
                    bullet.ShotAnimation.SetAnimation("beam", true);
                else if (DataRegistry.WeaponUpgraded)
                    bullet.ShotAnimation.SetAnimation("left", true);
                else
                    bullet.ShotAnimation.SetAnimation("left", true);
            }
            bullet.Location.X = (int)Bot.Position.X + bulletXoffset;

            // A reused entry keeps its old values, so every field is reset here. Traveled restarts
            // at 0 for the 480-pixel limit, and Special decides the damage and the kind of
            // explosion in UpdateBullets and BulletCollisions.
            bullet.Alive = true;
            bullet.CollisionRect.Width = 7;
            bullet.CollisionRect.Height = 3;
            bullet.CollisionRect.X = bullet.Location.X;
            bullet.CollisionRect.Y = bullet.Location.Y;
            bullet.Traveled = 0;
            bullet.Special = false;

            if (DataRegistry.HasBeamCannon)
                bullet.Special = true;
        }

        /// <summary>
        /// Checks every 32-pixel tile the shot's span covers, from X to X+23 and from Y to Y+5.
        /// Example: a shot at (100, 70) gives columns 3..3 and rows 2..2, so only tile (3, 2) is
        /// tested. The method stops at the first tile that destroys the shot.
        /// </summary>
        private void BulletCollisions(GenericBullet bullet)
        {
            int xLoc = bullet.Location.X / 32;
            int xLoc2 = (bullet.Location.X + 23) / 32;
            int yLoc = bullet.Location.Y / 32;
            int yLoc2 = (bullet.Location.Y + 5) / 32;
            int relX = 0;
            // One mask rectangle is reused and moved onto each tested cell.
            DRRectangle mask = new DRRectangle(0, 0, 32, 32);
            TileMap mapLayer = DataRegistry.CurrentTileMap;
            byte[,] heightMap = DataRegistry.CurrentHeigthMap;
            for (int i = yLoc; i <= yLoc2; i++)
            {
                for (int t = xLoc; t <= xLoc2; t++)
                {
                    bool cellRead = true;
                    // A cell that is not read keeps Walkability.Unknown, which fails the test
                    // below, so out-of-range cells are never collided with.
                    Tile cell = new Tile(Walkability.Unknown, -1);

                    // Cells past the right or bottom edge of the map are skipped entirely.
                    // Negative indices still enter this block, but they set cellRead to false so no
                    // tile is read.
                    if (t <= mapLayer.mapWidth - 1 && i <= mapLayer.mapHeight - 1)
                    {
                        if (t < 0) { cellRead = false; }
                        else if (i < 0 || i > mapLayer.mapHeight - 1) { cellRead = false; }
                        else
                            cell = mapLayer.mapLayers[0].GetCellIndex(t, i);

                        // Only cells with a known walkability take part in the pixel test.
                        if (cellRead && cell.walkable != Walkability.Unknown)
                        {
                            // Create the rectangle for the tile being checked
                            mask.X = t << 5;
                            // i << 5 and t << 5 convert tile indices to pixel coordinates (×32).
                            mask.Y = i << 5;
                            // Intersect with the shot
                            Vector2 depth = Misc.Collisions.GetIntersectionDepth(new DRRectangle(bullet.Location.X, bullet.Location.Y, 7, 3), mask);
                            // run if intersection with tile on a horizontal axis
                            if (depth.X > 0 || depth.X < 0)
                            {
                                // Calculate offset on a per pixel basis
                                // left side collision
                                if (depth.X < 0)
                                {
                                    // add 7 to point to end of bullet
                                    relX = Math.Abs(bullet.Location.X + 7 - t * 32);
                                }
                                // right side collision
                                else
                                {
                                    // relX is the pixel column inside the tile. Example: a shot at
                                    // X = 100 against tile t = 3 (starting at X 96) from the right
                                    // gives relX = 4. From the left, the shot's front end X+7 is
                                    // used instead. Values of 32 or more are clamped to 31.
                                    relX = Math.Abs(bullet.Location.X - t * 32);
                                }

                                // Check offset to pixel on map tile
                                if (relX >= 32)
                                    relX = 31;

                                // Height-map rows are indexed by tile_id − 1 and columns by pixel,
                                // so tile ids start at 1. The value is the solid height in that
                                // pixel column.
                                int hmap = heightMap[(cell.tile_id - 1), relX];

                                if (hmap > 0 && cell.walkable == Walkability.Solid)
                                {
                                    // Example: hmap = 10 in row i = 2 gives inverseHmap = 22 and
                                    // yOffset = 64 + 22 − 32 = 54. The shot is destroyed only when
                                    // its Y lies more than 25 pixels from that value.
                                    int inverseHmap = 32 - hmap;
                                    float yOffset = (i * 32) + inverseHmap - 32;

                                    if (Math.Abs(bullet.Location.Y - yOffset) > 25)
                                    {
                                        bullet.Alive = false;

                                        // Normal shots take a pooled explosion placed at the
                                        // struck edge using the X depth. Beam shots move the one
                                        // shared beam explosion instead.
                                        if (!bullet.Special)
                                        {
                                            // create the impact animation
                                            if (depth.X < 0)
                                            {
                                                // add 7 to offset end of beam
                                                GetBotAttackExplosion().SetExplosion(new Point(bullet.Location.X - (int)Math.Abs(depth.X) + 7 + 5, bullet.Location.Y));
                                            }
                                            else
                                            {
                                                GetBotAttackExplosion().SetExplosion(new Point(bullet.Location.X + (int)Math.Abs(depth.X) - 5, bullet.Location.Y));
                                            }
                                        }
                                        else
                                        {
                                            // center in shot
                                            BeamExplosionLocation.X = bullet.Location.X;

                                            // The beam explosion is shifted by the bot's current
                                            // facing, AttackedRight, as read at impact time.
                                            if (AttackedRight)
                                                BeamExplosionLocation.X += 25;
                                            else
                                                BeamExplosionLocation.X -= 12;

                                            BeamExplosionLocation.Y = bullet.Location.Y;

                                            // play animation
                                            BeamExplosionAnimation.SetAnimation("Explode", false);
                                            bullet.Alive = false;
                                        }
                                        // Returning here means no further cells are checked once
                                        // the shot has been destroyed.
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Advances every live shot one step. The shown code always returns false.
        /// </summary>
        private bool UpdateBullets()
        {
            int bulletTotal = MyBotShots.Count;

            for (int i = 0; i < bulletTotal; ++i)
            {
                if (MyBotShots[i].Alive == true)
                {
                    // remove bullets that run out of run way
                    screenRect.X = DataRegistry.MainCamera.position.X - 32;
                    screenRect.Y = DataRegistry.MainCamera.position.Y;
                    // A shot whose location leaves the rectangle is killed silently, with no
                    // explosion, and skips the rest of this pass.
                    if (!screenRect.containsPoint(new Vector2(MyBotShots[i].Location.X, MyBotShots[i].Location.Y)))
                    {
                        MyBotShots[i].Alive = false;
                        continue;
                    }

                    MyBotShots[i].ShotAnimation.Update();
                    // Damage is 1, whether or not the weapon is upgraded, and 5 for beam (Special)
                    // shots.
                    int MinDamage = 1;
                    if (DataRegistry.WeaponUpgraded)
                        MinDamage = 1;

                    if (MyBotShots[i].Special)
                        MinDamage = 5;

                    for (int t = 0; t < tileMap.Creatures.Count; ++t)
                    {
                        // Each creature gets the shot's 7×3 rectangle, its X velocity and the
                        // damage. A true result means a hit, which kills the shot.
                        if (tileMap.Creatures[t].HandlePlayerAttackCollision(new DRRectangle(MyBotShots[i].Location.X, MyBotShots[i].Location.Y, 7, 3), true, MyBotShots[i].Velocity.X, MinDamage))
                        {

                            MyBotShots[i].Alive = false;

                            // if not special - create regular hit explosion
                            if (!MyBotShots[i].Special)
                            {
                                // The hit explosion sits at the creature's position plus its own
                                // hit offsets for the current facing, not at the shot.
                                GetBotAttackExplosion().SetExplosion(new Point((int)(tileMap.Creatures[t].Position.X + tileMap.Creatures[t].GetPlayerHitOffsetX(AttackedRight)), MyBotShots[i].Location.Y + tileMap.Creatures[t].GetPlayerHitOffsetY(AttackedRight)));
                            }
                            else
                            {
                                BeamExplosionLocation.X = MyBotShots[i].Location.X;
                                BeamExplosionLocation.Y = MyBotShots[i].Location.Y;

                                BeamExplosionAnimation.SetAnimation("Explode", false);
                            }
                            // A shot stops at the first creature it hits.
                            break;
                        }
                    }

                    // Movement runs even when a creature hit has just cleared Alive in this pass,
                    // so that shot still gets the travel and tile checks below.
                    MyBotShots[i].Location.X += (int)MyBotShots[i].Velocity.X;
                    MyBotShots[i].Traveled += (int)MyBotShots[i].Velocity.X;
                    MyBotShots[i].CollisionRect.X = MyBotShots[i].Location.X;
                    MyBotShots[i].CollisionRect.Y = MyBotShots[i].Location.Y;
                    // At 32 pixels per update, the ±480 limit ends a shot after 15 moves, with an
                    // explosion spawned where it stopped.
                    if (MyBotShots[i].Traveled > 480 || MyBotShots[i].Traveled < -480)
                    {
                        GetBotAttackExplosion().SetExplosion(new Point(MyBotShots[i].Location.X, MyBotShots[i].Location.Y));
                        MyBotShots[i].Alive = false;
                    }
                    // Tile collisions are tested at the position the shot has just moved to.
                    BulletCollisions(MyBotShots[i]);
                }
            }
            return false;
        }
    }
}
