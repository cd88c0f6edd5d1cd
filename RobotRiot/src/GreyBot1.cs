/*
 * A patrolling robot that walks back and forth and shoots at the player when it can see them,
 * using a pool of seven reusable shots. Each frame, UpdateCreature advances the shots, then the
 * animation, then runs either the wander state (MyState 0) or the combat state (MyState 1).
 * AquireEnemy decides when to switch states. It uses distance limits and a Bresenham-style
 * line-of-sight walk over tile-map cells and live crates. Firing and death complete through
 * animation callbacks: the "doshot" event spawns a shot, and the end of a die animation removes
 * the bot, adds score and may drop a pickup.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Misc;
using RobotRiot.Tile_Engine;

namespace RobotRiot
{
    #region Laser Rifle Robot
    public class GreyBot1 : Creature
    {
        #region Local Variables
        private OdinAnimationSet BotAnimation;
        private DRRectangle CollisionRect;
        private Vector2 ExplosionLocation;
        private Vector2 InitialLocation;
        private int TurnCount;

        private bool GoingRight;
        private bool SeenPlayer;
        private bool IsAttacking;
        /// <summary>
        /// Frames until the next attack may start. FireBullet sets it and every DoCombat call
        /// decrements it, so it keeps falling below zero while the bot waits in combat.
        /// </summary>
        private int AttackCoolDown;
        private int Distance;
        private bool IsAttackRight;
        /// <summary>
        /// True during the pause at each patrol end; enemy detection is skipped while it is set.
        /// </summary>
        private bool TurnAround;
        /// <summary>
        /// Set together with IsAttacking when an attack animation starts; AnimationFinished ends an
        /// attack only while this is set.
        /// </summary>
        private bool WasAttacking;
        /// <summary>
        /// Remaining health, restored to 3 by either kind of Reset; each landed attack subtracts
        /// its dmg value.
        /// </summary>
        private int Hits;
        private int AttackDelay;
        private bool IsDieing;
        /// <summary>
        /// Selects the per-frame behaviour in UpdateCreature: 0 patrols, 1 fights.
        /// </summary>
        private int MyState;
        /// <summary>
        /// Frames since the player was last seen. AquireEnemy increments it on every call and
        /// zeroes it on a sighting, and combat gives up once it exceeds 120.
        /// </summary>
        private int LastSeenCount;

        #region Linked Lists

        /// <summary>
        /// Shots are created once in the constructor and revived when fired, so no bullets are
        /// allocated during play.
        /// </summary>
        private List<GenericBullet> MyShots = new List<GenericBullet>();

        #endregion
        #endregion

        public GreyBot1(SpriteSheet tex, Vector2 position, int distance)
            : base(tex, position, new Vector2(0, 0), 0)
        {
            TurnCount = 0;
            GoingRight = true;
            IsAttacking = false;
            AttackCoolDown = 0;
            Distance = 0;
            IsAttackRight = false;
            TurnAround = false;
            WasAttacking = false;
            AttackDelay = 0;
            IsDieing = false;
            LastSeenCount = 0;

            // Patrol span in pixels, measured to the right of the starting X.
            Distance = distance;


            BotAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\GreyBots", tex,
                                                                        new OdinAnimationSet.AnimationFinishedCallBack(this.AnimationFinished),
                                                                        new OdinAnimationSet.AnimationEventCallBack(this.AnimationEvent));


            ThemeAtlas = tex;
            Alive = true;
            SeenPlayer = false;
            GoingRight = true;

            InitialLocation.X = position.X;
            InitialLocation.Y = position.Y;

            BotAnimation.SetAnimation("bot1_move_right", true);

            MyState = 0;
            Hits = 3;

            // Base delay between shots; FireBullet adds 0 to 26 random frames on top.
            AttackDelay = 30;


            CollisionRect = new DRRectangle(-20, -22, 40, 45);
            // The pool size caps live shots at seven; when all are in flight, FireBullet
            // overwrites slot 0.
            for (int X = 0; X < 7; X++)
            {
                GenericBullet myBullet = new GenericBullet();
                MyShots.Add(myBullet);
            }

            IsAttacking = false;
            WasAttacking = false;
            TurnAround = false;
        }


        #region Rendering and Attack

        /// <summary>
        /// Draw Function, Required implementation
        /// </summary>
        /// <param name="cam"></param>

        public override void Draw(Camera cam)
        {
            DRRectangle MyRect = DRRectangle.Empty;

            // Shots are drawn before the Alive check, so bullets already fired stay visible after
            // the bot has died.
            for (int x = 0; x < MyShots.Count; x++)
            {
                if (MyShots[x].Alive)
                {
                    // The sprite is chosen only by the sign of horizontal velocity: negative uses
                    // "nail_right", zero or positive uses "nail_left".
                    if (MyShots[x].Velocity.X < 0)
                    {
                        MyRect = ThemeAtlas.GetSourceRectangle("nail_right");
                    }
                    else
                    {
                        MyRect = ThemeAtlas.GetSourceRectangle("nail_left");
                    }
                    //------------------------------------

                    Point drawLocation = Point.Zero;

                    // A shot's Location is treated as the sprite centre, so half the source size
                    // is subtracted after moving into camera space.
                    drawLocation.X = (int)(MyShots[x].Location.X - cam.position.X - (MyRect.Width * 0.5));
                    drawLocation.Y = (int)(MyShots[x].Location.Y - cam.position.Y - (MyRect.Height * 0.5));

                    Textures.draw(ThemeAtlas.Texture, drawLocation, MyRect);
                }
            }
            if (!Alive) return;


            //------------------------------------------
            BotAnimation.Animate(cam, Position);
        }


        /// <summary>
        /// Takes the first dead shot in the pool, or slot 0 if all seven are alive. It launches the
        /// shot 14 px to the attacking side of the bot at 9 px per frame.
        /// </summary>
        private void FireBullet()
        {
            GenericBullet myShot = null;

            int XOffset;
            for (int x = 0; x < MyShots.Count; x++)
            {
                if (!MyShots[x].Alive)
                {
                    myShot = MyShots[x];
                    break;
                }
            }

            if (myShot == null)
            {
                myShot = MyShots[0];
            }


            // The shot's 3x1 box starts one pixel above Position.Y, and its collision rectangle is
            // aligned with its location at launch.
            myShot.Location.Y = (int)Position.Y - 1;

            XOffset = 0;

            if (IsAttackRight)
            {
                XOffset = 14;
                myShot.Velocity.X = 9;
            }
            else
            {
                XOffset = -14;
                myShot.Velocity.X = -9;
            }

            myShot.Location.X = (int)Position.X + XOffset;
            myShot.Alive = true;
            myShot.CollisionRect.Width = 3;
            myShot.CollisionRect.Height = 1;

            myShot.CollisionRect.X = myShot.Location.X;
            myShot.CollisionRect.Y = myShot.Location.Y;
            myShot.Traveled = 0;

            // Next(27) yields 0 to 26, so the cooldown lands between 30 and 56 frames.
            AttackCoolDown = AttackDelay + DataRegistry.Rand.Next(27);



        }





        /// <summary>
        /// Removes a shot that hits a live crate, or that enters blocking terrain whose surface is
        /// more than 25 px away vertically. Crates are given the shot's rectangle and velocity with
        /// a damage value of 1. Terrain checks cover only the cells under the shot's 3x1 box.
        /// </summary>
        private void BulletCollisions(GenericBullet bullet)
        {
            TileMap tileMap = DataRegistry.CurrentTileMap;
            byte[,] heightMap = DataRegistry.CurrentHeigthMap;

            for (int x = 0; x < tileMap.Crates.Count; x++)
            {
                if (tileMap.Crates[x].Alive && tileMap.Crates[x].HandlePlayerAttackCollision(bullet.CollisionRect,true,bullet.Velocity.X,1))
                {
                    bullet.Alive = false;
                    ExplosionLocation.X = bullet.Location.X;
                    ExplosionLocation.Y = bullet.Location.Y;

                    // A crate hit ends the check before any terrain is tested.
                    return;
                }
            }


            int cellX, cellY;
            // The 3x1 box covers at most two columns and two rows of 32-px cells. For example,
            // X=62 gives columns 1 and 2 (62/32 and 65/32).
            cellX = (bullet.Location.X) / 32;
            cellY = (bullet.Location.Y) / 32;     //Divide 32's are Cell Dimensions

            int x2, y2;
            x2 = (bullet.Location.X + 3) / 32;
            y2 = (bullet.Location.Y + 1) / 32;

            int offSetX = 0;

            DRRectangle currentTile = DRRectangle.Empty;
            Tile t = new Tile();

            for (int y = cellY; y <= y2; y++)
            {
                for (int x = cellX; x <= x2; x++)
                {
                    t.walkable = Walkability.Unknown;
                    t.tile_id = -1;
                    bool safe = true;


                    // Cells past the right or bottom map edge are skipped. Cells with a negative
                    // index are marked unsafe and fail the test below.
                    if (x > tileMap.mapWidth - 1 || y > tileMap.mapHeight - 1)
                    {
                        continue;
                    }

                    if (x >= 0)
                    {
                        if (y >= 0 && y <= tileMap.mapHeight - 1)
                        {
                            t = tileMap.mapLayers[0].GetCellIndex(x, y);
                        }
                        else
                        {
                            safe = false;
                        }
                    }
                    else
                    {
                        safe = false;
                    }

                    // Any walkability other than 0 is treated as a tile worth testing.
                    if (safe && t.walkable != 0)
                    {
                        currentTile.X = x * 32;
                        currentTile.Y = y * 32;
                        currentTile.Width = 32;
                        currentTile.Height = 32;


                        Vector2 depth = Collisions.GetIntersectionDepth(
                                new DRRectangle(bullet.Location.X, bullet.Location.Y, 3, 1),
                                currentTile);


                        // Only horizontal overlap leads on. The pixel column inside the tile is
                        // measured from X+3 when depth.X is negative, otherwise from X, and it is
                        // clamped to 31 for the height map.
                        if (depth.X > 0 || depth.X < 0)
                        {

                            if (depth.X < 0)
                            {
                                offSetX = Math.Abs((bullet.Location.X + 3) - (x * 32));
                            }
                            else
                            {
                                offSetX = Math.Abs((bullet.Location.X) - (x * 32));
                            }

                            if (offSetX >= 32)
                            {
                                offSetX = 31;
                            }

                            // Height map rows are indexed by tile_id - 1, and columns by the pixel
                            // column inside the tile.
                            int height = heightMap[t.tile_id - 1, offSetX];


                            if (height > 0 && t.walkable == Walkability.Solid)
                            {
                                // currentSolidY reduces to y*32 - height. For example, cell row 5
                                // with height 32 gives 128: a shot at Y=150 (22 px away) survives,
                                // and one at Y=160 (32 px away) is removed.
                                int surfaceOffset = 32 - height;
                                float currentSolidY = ((y) * 32) + surfaceOffset - 32;

                                float distance = Math.Abs(bullet.Location.Y - currentSolidY);
                                if (distance > 25)
                                {
                                    bullet.Alive = false;
                                    return;
                                }


                            }

                        }

                    }


                }
            }









        }



        /// <summary>
        /// Moves each live shot by its velocity. A shot is retired once it has gone more than 500
        /// px in either direction, and then the crate and terrain checks run on it.
        /// </summary>
        private void UpdateBullets()
        {
            for (int x = 0; x < MyShots.Count; x++)
            {
                if (MyShots[x].Alive)
                {
                    MyShots[x].Location.X += (int)MyShots[x].Velocity.X;
                    // Traveled is signed, so leftward shots count down. At 9 px per frame the
                    // limit is passed on the 56th update, at 504 px.
                    MyShots[x].Traveled += (int)MyShots[x].Velocity.X;
                    MyShots[x].CollisionRect.X = MyShots[x].Location.X;
                    MyShots[x].CollisionRect.Y = MyShots[x].Location.Y;


                    if (MyShots[x].Traveled > 500 || MyShots[x].Traveled < -500)
                    {

                        ExplosionLocation.X = MyShots[x].Location.X;
                        ExplosionLocation.Y = MyShots[x].Location.Y;

                        MyShots[x].Alive = false;
                    }

                    BulletCollisions(MyShots[x]);


                }
            }

        }


        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when Current Animation is finished
        /// </summary>
        private void AnimationFinished()
        {
            // A finished die animation commits the death here, so scoring and drops happen when
            // the animation ends rather than at the killing hit.
            if (IsDieing)
            {
                Alive = false;
                DataRegistry.Score.AddScore(1000);
                DataRegistry.ScoreDisplayEngine.AddFloatingScore(1000, new Vector2(Position.X, Position.Y - 20));
                IsDieing = false;

                // The two rolls are independent. A Wrench drops 40% of the time; otherwise a
                // second roll gives a BlueDiamond 60% of the time, which is 36% overall, leaving
                // 24% with no drop.
                if (DataRegistry.Rand.NextDouble() < 0.4)
                {
                    DataRegistry.CurrentTileMap.Creatures.Add(new Wrench(ThemeAtlas,
                        new Vector2(Position.X, Position.Y)));
                }
                else if (DataRegistry.Rand.NextDouble() < 0.6)
                {
                    DataRegistry.CurrentTileMap.Creatures.Add(new BlueDiamond(ThemeAtlas,
                        new Vector2(Position.X, Position.Y), true));
                }
            }
            else if (WasAttacking)
            {
                // Clearing both flags lets DoCombat start the next attack once the cooldown
                // allows.
                IsAttacking = false;
                WasAttacking = false;

            }
        }


        /// <summary>
        /// Called when When Animation Event has been Flagged
        /// </summary>
        private void AnimationEvent(OdinAnimationSet animation, OdinEvent e)
        {
            // The shot leaves on the frame flagged "doshot" in the attack animation, and that is
            // also when the cooldown is set.
            if (e.name == "doshot")
            {
                FireBullet();
            }
            else if (e.name == "takehit")
            {
                BotAnimation.SetTakeHit();
            }

        }


        #endregion



        #region Overrided Behaviour Functions

        /// <summary>
        /// Override for Attack Collision Detection
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {

            // Dead or dying bots ignore hits, so the die animation cannot restart and the score is
            // not given twice.
            if (!Alive || IsDieing) return false;

            // CollisionRect is relative to Position. The box spans 20 px either side and runs from
            // 22 px above to 23 px below.
            bool result = Misc.Collisions.BoundingBoxCheck(rect,
                new DRRectangle((int)Position.X + CollisionRect.X, (int)Position.Y + CollisionRect.Y,
                CollisionRect.Width, CollisionRect.Height));


            if (result)
            {
                Hits -= dmg;
                // With Hits at 3, three 1-damage attacks kill, and a single attack with dmg of 3
                // or more kills at once.
                if (Hits <= 0)
                {
                    AudioManager.PlayCue("smallexplosion");
                    IsDieing = true;
                    // A positive attack velocity plays the left-facing die animation; zero or
                    // negative plays the right-facing one.
                    if (velocity > 0)
                    {
                        BotAnimation.SetAnimation("bot1_die_left", false);
                    }
                    else
                    {
                        BotAnimation.SetAnimation("bot1_die_right", false);
                    }
                }
                else
                {
                    // A surviving hit forces combat even if the attacker was unseen. It also
                    // zeroes LastSeenCount, so the bot keeps fighting for more than 120 frames
                    // without needing a sighting.
                    SeenPlayer = true;
                    BotAnimation.SetTakeHit();

                    LastSeenCount = 0;
                    MyState = 1;
                }


            }

            return result;
        }


        /// <summary>
        /// Override for Player Collision Detection
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            // Body contact uses the same Position-relative box as attacks and stops once dying
            // begins.
            if (!Alive || IsDieing) return false;

            return Misc.Collisions.BoundingBoxCheck(rect,
                new DRRectangle((int)Position.X + CollisionRect.X, (int)Position.Y + CollisionRect.Y,
                CollisionRect.Width, CollisionRect.Height));
        }

        /// <summary>
        /// Returns how many live shots overlap the given rectangle, removing each one that does.
        /// Several shots can count in a single call.
        /// </summary>
        public override int HandleBulletPlayerCollision(DRRectangle rect)
        {
            int returner = 0;
            for (int x = 0; x < MyShots.Count; x++)
            {
                if (MyShots[x].Alive)
                {
                    if (Collisions.BoundingBoxCheck(rect, MyShots[x].CollisionRect))
                    {
                        MyShots[x].Alive = false;
                        ExplosionLocation.X = rect.X + rect.Width / 2;
                        ExplosionLocation.Y = rect.Y + rect.Height / 2;
                        returner++;
                    }
                }

            }


            return returner;
        }

        #region Line of Site Algorithm
        /// <summary>
        /// Uses Bresenham's line algorithm to check all cells from source to destination for view occlusion
        /// This Code looks dirty due to not needing to use full calculations, only Booleans (less costly)
        /// #quickandcheapchick
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="x2"></param>
        /// <param name="y2"></param>
        /// <returns></returns>
        private bool LOS(int x, int y, int x2, int y2)
        {
            // Cells are walked along the longer axis. When the line is steeper than diagonal, dx
            // and dy are swapped and ypos records that i steps rows instead of columns.
            int dy = (y2 - y), dx = (x2 - x);
            bool ypos = false;
            if (Math.Abs(dy) > Math.Abs(dx))
            {
                int temp = dy;
                dy = dx;
                dx = temp;

                ypos = true;
            }
            int stepValue = (dx < 0) ? -1 : 1;
            // gradient is the minor-axis step per cell. When dx is 0 the loops never run, and the
            // path counts as clear.
            float gradient = (dx == 0) ? dy : dy / (float)dx;
            TileMap tileMap = DataRegistry.CurrentTileMap;
            if (ypos)
            {
                // i runs from 0 up to but not including dx, so the start cell is tested and the
                // target cell is not. For example, (2,5) to (6,7) gives gradient 0.5 and tests
                // (2,5), (3,5), (4,6) and (5,6), with the (int) cast truncating the row.
                for (int i = 0; i != dx; i += stepValue)
                {
                    if (tileMap.mapLayers[0].GetCellIndex((int)(x + (i * gradient)), y + i).walkable != 0) { return false; }

                    // A live crate blocks sight when its 32x32 box, centred on its Position,
                    // overlaps the cell being tested.
                    for (int z = 0; z < tileMap.Crates.Count; z++)
                    {
                        Crate crate = tileMap.Crates[z];
                        if (crate.Alive)
                        {
                            if (Misc.Collisions.BoundingBoxCheck(new DRRectangle((int)(x + (i * gradient)) * 32, (y + i) * 32, 32, 32),
                                new DRRectangle((int)crate.Position.X - 16, (int)crate.Position.Y - 16, 32, 32)))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            else
            {
                // Same walk, with i stepping columns and the row offset by the gradient.
                for (int i = 0; i != dx; i += stepValue)
                {
                    if (tileMap.mapLayers[0].GetCellIndex(x + i, (int)(y + (i * gradient))).walkable != 0) { return false; }

                    for (int z = 0; z < tileMap.Crates.Count; z++)
                    {
                        Crate crate = tileMap.Crates[z];
                        if (crate.Alive)
                        {
                            if (Misc.Collisions.BoundingBoxCheck(
                                    new DRRectangle((x + i) * 32, (int)(y + (i * gradient)) * 32, 32, 32),
                                    new DRRectangle((int)crate.Position.X - 16, (int)crate.Position.Y - 16, 32, 32)))
                            {
                                return false;
                            }
                        }
                    }
                }
            }


            return true;
        }


        #endregion
        #region Reset/StateChangers


        public override void Reset(bool fresh)
        {
            // A fresh reset restores the whole patrol: start position, direction, health, state
            // and turn counter. It also removes every shot in flight.
            if (fresh)
            {
                Alive = true;
                IsAttacking = false;
                Position.X = InitialLocation.X;
                Position.Y = InitialLocation.Y;

                GoingRight = true;
                Hits = 3;
                SeenPlayer = false;
                WasAttacking = false;
                BotAnimation.SetAnimation("bot1_move_right", true);

                TurnAround = false;
                IsDieing = false;

                MyState = 0;
                TurnCount = 0;

                for (int x = 0; x < MyShots.Count; x++)
                {
                    MyShots[x].Alive = false;
                }

            }
            else
            {

                // A non-fresh reset restores health and patrol state but leaves Alive, position,
                // direction and any shots in flight unchanged.
                SeenPlayer = false;
                Hits = 3;
                MyState = 0;
                BotAnimation.SetAnimation("bot1_move_right", true);
                TurnAround = false;
                IsDieing = false;
                WasAttacking = false;
                IsAttacking = false;
            }
            LastSeenCount = 0;
        }


        #endregion


        #region Bot States
        private void DoWander(Sprite player)
        {

            // Detection is skipped during a turn pause. A sighting switches to combat and runs a
            // combat step in the same frame.
            if (!TurnAround && AquireEnemy(player))
            {
                MyState = 1;
                DoCombat(player);
                return;
            }

            if (TurnAround && !IsDieing)
            {
                // The pause lasts until TurnCount passes 15, which is 16 frames. Then the walk
                // animation for the new direction is set, and movement resumes in that same frame.
                TurnCount++;
                if (TurnCount > 15)
                {
                    if (GoingRight)
                    {
                        BotAnimation.SetAnimation("bot1_move_right", true);
                    }
                    else
                    {
                        BotAnimation.SetAnimation("bot1_move_left", true);
                    }
                    TurnAround = false;
                }
            }


            if (!IsDieing && !TurnAround)
            {
                // The bot moves 2 px per frame between InitialLocation.X and InitialLocation.X +
                // Distance. With Distance 100, each leg takes 50 frames, and the end point is
                // clamped before the bot turns.
                if (GoingRight)
                {
                    BotAnimation.SetAnimation("bot1_move_right", true);
                    Position.X += 2.0f;

                    if (Position.X >= InitialLocation.X + Distance)
                    {
                        Position.X = InitialLocation.X + Distance;
                        GoingRight = false;
                        TurnAround = true;
                        TurnCount = 0;

                        // During the pause the bot keeps facing the way it was walking, using the
                        // idle attack pose.
                        BotAnimation.SetAnimation("bot1_idle_attack_right", true);
                    }
                }
                else
                {
                    BotAnimation.SetAnimation("bot1_move_left", true);
                    Position.X -= 2.0f;

                    if (Position.X <= InitialLocation.X)
                    {
                        Position.X = InitialLocation.X;
                        GoingRight = true;
                        TurnAround = true;
                        TurnCount = 0;

                        BotAnimation.SetAnimation("bot1_idle_attack_left", true);
                    }
                }
            }
        }

        private void DoCombat(Sprite player)
        {
            // AquireEnemy runs first on every call, so LastSeenCount advances each combat frame.
            // The bot returns to patrol only when the player is not seen and more than 120 frames
            // have passed since the last sighting.
            if (!AquireEnemy(player) && LastSeenCount > 120)
            {
                MyState = 0;
                DoWander(player);
                //Always Moving in Idle Wander, so a few checks are needed
                IsAttacking = false;
                WasAttacking = false;

                return;
            }

            // A new attack starts only when none is in progress and the cooldown has run out. The
            // shot itself fires later, at the "doshot" animation event.
            if (!IsDieing && !IsAttacking && AttackCoolDown <= 0)
            {
                if (player.Position.X > Position.X)
                {
                    BotAnimation.SetAnimation("bot1_attack_right", false);
                    IsAttackRight = true;
                }
                else
                {
                    BotAnimation.SetAnimation("bot1_attack_left", false);
                    IsAttackRight = false;
                }
                IsAttacking = true;
                WasAttacking = true;

            }
            else if (!IsAttacking && !IsDieing)
            {
                // Between shots the bot turns to face the player in the idle attack pose.
                if (player.Position.X > Position.X)
                {
                    BotAnimation.SetAnimation("bot1_idle_attack_right", true);
                }
                else
                {
                    BotAnimation.SetAnimation("bot1_idle_attack_left", true);
                }
            }

            // The cooldown counts down on every combat frame, whether or not an attack is running.
            AttackCoolDown--;
        }

        /// <summary>
        /// Returns true and marks the player as seen when they are within range and in line of
        /// sight. Any failure clears SeenPlayer, so the stricter unseen rules apply on the next
        /// call.
        /// </summary>
        private bool AquireEnemy(Sprite player)
        {
            float deltaX = Math.Abs(Position.X - player.Position.X);
            float deltaY = Math.Abs(Position.Y - player.Position.Y);

            int cellX, cellY;


            cellX = (int)Position.X / 32;
            cellY = (int)Position.Y / 32;


            int cellX2, cellY2;
            cellX2 = (int)player.Position.X / 32;
            // The player's cell is taken from a point 6 px above their Position.
            cellY2 = (int)(player.Position.Y - 6) / 32;

            int distanceCheck = 500;
            int distanceCheckY = 150;


            // Counted on every call, including calls that return early.
            LastSeenCount++;

            // A player who has not been seen and is behind the patrol direction is ignored.
            if (SeenPlayer == false && GoingRight == true && player.Position.X < Position.X)
            {
                return false;
            }

            if (SeenPlayer == false && GoingRight != true && player.Position.X > Position.X)
            {
                return false;
            }
            // An unseen player must be within 400 px horizontally and 70 px vertically; once seen,
            // the limits widen to 500 and 150. For example, a player 450 px away and 100 px higher
            // stays tracked only if they were seen on the previous check.
            if (SeenPlayer == false)
            {
                distanceCheck = 400;
                distanceCheckY = 70;
            }

            //Must be Within Defined Distance to Attack
            //Also check Y distance
            if (deltaX < distanceCheck && deltaY < distanceCheckY)
            {

                //Check Line of Site with above Y as well
                if (LOS(cellX, cellY, cellX2, cellY2))
                {
                    SeenPlayer = true;
                    LastSeenCount = 0;
                    return true;

                }
                else if (LOS(cellX, cellY - 1, cellX2, cellY2))
                {
                    SeenPlayer = true;
                    LastSeenCount = 0;
                    return true;
                }
            }



            SeenPlayer = false;
            return false;
        }

        #endregion

        public override void UpdateCreature(Sprite player)
        {
            // Shots advance before the Alive check, so bullets already in flight keep moving after
            // the bot dies.
            UpdateBullets();


            if (!Alive) return;


            BotAnimation.Update();




            switch (MyState)
            {
                case 0:
                    DoWander(player);
                    break;
                case 1:
                    DoCombat(player);
                    break;

            }
        }

        #endregion
    }

    #endregion
}
