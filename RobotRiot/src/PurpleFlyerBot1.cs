/*
 * A flying enemy patrols sideways between its start X and start X plus a distance, bobbing on a
 * sine wave. When the player is in range and in sight, it moves to the player's height and plays
 * an attack animation whose events fire pooled bullets. UpdateCreature runs each frame: it moves
 * the bullets and checks their hits, then runs the wander logic, which works through a set of
 * boolean flags. Animation callbacks close the loop: a fire event spawns a shot, the end of an
 * attack clears the attack flags, and the end of the death animation removes the bot and adds to
 * the score.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Tile_Engine;
using RobotRiot.Misc;


namespace RobotRiot
{
    /// <summary>
    /// Behaviour lives in boolean flags rather than in MyState: the aligning, attacking, turning
    /// and elevation-return phases each block the others inside DoWander.
    /// </summary>
    public class PurpleFlyerBot1 : Creature
    {
        OdinAnimationSet BotAnimation;
        OdinAnimationSet ExplosionAnimation;
        OdinAnimationSet ShotAnimation;

        /// <summary>
        /// Offsets from Position, not world coordinates: the hit box spans X-20 to X+20 and Y-22 to
        /// Y+23 around the bot's position.
        /// </summary>
        private DRRectangle CollisionRect;
        private Vector2 ExplosionLocation;
        /// <summary>
        /// Left end of the patrol and the height the bot returns to after each pass; the right end
        /// is InitialLocation.X + Distance.
        /// </summary>
        private Vector2 InitialLocation;

        private int TurnCount;
        bool GoingRight;
        bool SeenPlayer;
        bool IsAttacking;
        /// <summary>
        /// Set after each shot to AttackDelay plus a random 0 to 56, so with AttackDelay 30 it
        /// ranges from 30 to 86.
        /// </summary>
        int AttackCoolDown;
        int Distance;
        bool IsAttackRight;
        bool TurnAround;
        bool WasAttacking;
        int Hits;
        int AttackDelay;
        bool IsDieing;
        /// <summary>
        /// Selects the branch in UpdateCreature; only state 0 (wander) has a case.
        /// </summary>
        int MyState;
        int LastSeenCount;
        bool ElevationChange;
        /// <summary>
        /// Bumped on every update, alive or not, and used as the phase of the sine bob in DoWander.
        /// </summary>
        int wavecount;
        /// <summary>
        /// Set when an attack starts and cleared only at a patrol end, so the bot attacks at most
        /// once per pass.
        /// </summary>
        bool FlyingPass;
        bool AttackAligning;
        int AttackAlignCount;
        float Velocity;

        /// <summary>
        /// Fixed pool of bullets that are reused rather than allocated; Alive marks which ones are
        /// in flight.
        /// </summary>
        private List<GenericBullet> MyShots = new List<GenericBullet>();


        public PurpleFlyerBot1(SpriteSheet tex, Vector2 position, int distance)
            : base(tex, position, Vector2.Zero, 0)
        {

            TurnCount = 0;
            IsAttacking = false;
            AttackCoolDown = 0;
            IsAttackRight = false;
            TurnAround = false;
            WasAttacking = false;
            AttackDelay = 0;
            IsDieing = false;
            LastSeenCount = 0;
            ElevationChange = false;
            wavecount = 0;
            FlyingPass = false;
            AttackAligning = false;
            AttackAlignCount = 0;
            Velocity = 0f;

            Distance = distance;

            // Only the bot animation gets the finish and event callbacks, so fire, hit and death
            // timing all come from its animation data.
            BotAnimation = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\PurpleBots", tex, AnimationFinished, AnimationEvent);
            ShotAnimation = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\PurpleShots", tex, null, null);
            ExplosionAnimation = OdinAnimationSet.LoadAnimationSet(@"Data\Animations\Explosions", tex, null, null);
            ThemeAtlas = tex;

            Alive = true;
            SeenPlayer = false;

            GoingRight = true;

            InitialLocation.X = position.X;
            InitialLocation.Y = position.Y;
       
            BotAnimation.SetAnimation("bot1_flyer_move_right", true);
            MyState = 0;

            Hits = 3;

            AttackDelay = 30;

            // Hit box offsets used by both player collision checks together with Position.
            CollisionRect = new DRRectangle(-20f, -22f, 40f, 45f);

            // Seven shots are pooled; FireBullet reuses a dead one or overwrites the first when
            // all are live.
            for (int i = 0; i < 7; i++)
            {
                GenericBullet ashot = new GenericBullet();
             
                MyShots.Add(ashot);
            }

            IsAttacking = false;
            WasAttacking = false;
            TurnAround = false;

        }//ctor

        public override void Draw(Camera cam)
        {
            // Live shots are drawn even after the bot dies, so bullets already in flight stay
            // visible. Every shot uses the one ShotAnimation, so all of them show the direction
            // set by the latest FireBullet.
            for (int i = 0; i < MyShots.Count; i++)
            {
                if (MyShots[i].Alive)
                {
                    ShotAnimation.Animate(cam, new Vector2(MyShots[i].Location.X, MyShots[i].Location.Y));

                }
            }
            
            // The bot and its single explosion are drawn only while Alive.
            if (!Alive)
            {
                return;
            }

            BotAnimation.Animate(cam, Position);

            ExplosionAnimation.Animate(cam, ExplosionLocation);


        }


        /// <summary>
        /// Called from the animation's "firebullet" event, not from the AI directly, so shots line
        /// up with the attack frames; the direction comes from IsAttackRight, set when the attack
        /// began.
        /// </summary>
        private void FireBullet()
        {
            GenericBullet currShot = null;

            for (int i = 0; i < MyShots.Count; i++)
            {
                if (!MyShots[i].Alive)
                {
                    currShot = MyShots[i];
                    break;
                }
            }

            // When all seven shots are live, the first one is recycled, which cuts that bullet
            // short mid-flight.
            if (currShot == null)
            {
                currShot = MyShots[0];
            }

            // The shot spawns 8 pixels above the bot's centre and 14 pixels ahead of it in the
            // facing direction, moving 9 pixels per update.
            currShot.Location.Y = (int) Position.Y - 8;

            int adjust = 0;
            if (IsAttackRight)
            {
                adjust = 14;
                currShot.Velocity.X = 9;
                ShotAnimation.SetAnimation("SmallShot_right", true);
            }
            else
            {
                adjust = -14;
                currShot.Velocity.X = -9;
                ShotAnimation.SetAnimation("SmallShot_left", true);
            }

            currShot.Location.X = (int)Position.X + adjust;
            currShot.Alive = true;
            // The 3 by 1 box matches the size that BulletCollisions uses for its tile tests.
            currShot.CollisionRect.Width = 3;
            currShot.CollisionRect.Height = 1;
            currShot.CollisionRect.X = currShot.Location.X;
            currShot.CollisionRect.Y = currShot.Location.Y;
            // Traveled restarts so UpdateBullets can expire the shot after 500 pixels.
            currShot.Traveled = 0;

            AttackCoolDown = AttackDelay + DataRegistry.Rand.Next(57);

        }


        /// <summary>
        /// Stops a shot at the first live crate it hits, and otherwise tests the map tiles under
        /// its 3 by 1 box against per-column height data. A hit kills the shot and moves the one
        /// explosion to the bullet.
        /// </summary>
        private void BulletCollisions(GenericBullet bullet)
        {
            TileMap CurrTileMap = DataRegistry.CurrentTileMap;
            byte[,] heights = DataRegistry.CurrentHeigthMap;

            //crate collisions
            for (int i = 0; i < CurrTileMap.Crates.Count; i++)
            {
                if (CurrTileMap.Crates[i].Alive)
                {
                    // The crate takes the hit as if from a player attack with damage 1, using the
                    // bullet's velocity for direction.
                    if (CurrTileMap.Crates[i].HandlePlayerAttackCollision(bullet.CollisionRect, true, bullet.Velocity.X, 1))
                    {
                        bullet.Alive = false;
                        ExplosionLocation.X = bullet.Location.X;
                        ExplosionLocation.Y = bullet.Location.Y;
                        ExplosionAnimation.SetAnimation("Small", false);
                        return;
                    }

                }
            }


            #region bullet level collisions

            // Tile columns under the left and right edges of the 3-pixel bullet; for example, X=62
            // gives columns 1 and 2, so a bullet straddling two tiles checks both.
            int TilemapX = (bullet.Location.X) / 32;
            int TilemapX2 = (bullet.Location.X + 3) / 32;

            //tile colliding with top or bottom
            int TilemapY = (bullet.Location.Y) / 32;
            int TilemapY2 = (bullet.Location.Y + 1) / 32;

            // Pixel column inside the tile, 0 to 31, used to index that tile's height profile.
            int Vectoridx = 0;

            DRRectangle Level_Box = new DRRectangle(0, 0, 32, 32);

            Tile currTile;
            for (int a = TilemapY; a <= TilemapY2; a++)
            {
                for (int b = TilemapX; b <= TilemapX2; b++)
                {
                    // we can ignore collisions with walk-through tiles!
                    currTile.walkable = Walkability.Unknown;
                    currTile.tile_id = -1;
                    bool addtile = true;
                    // Cells right of or below the map are skipped here, and negative indices are
                    // dropped just below, so GetCellIndex only sees in-range cells.
                    if (b <= CurrTileMap.mapWidth - 1 && a <= CurrTileMap.mapHeight - 1)
                    {
                        if (b < 0)
                        {
                            addtile = false;
                        }
                        else if (a < 0 || a > CurrTileMap.mapHeight - 1)
                        {
                            addtile = false;
                        }
                        else
                        {
                            currTile = CurrTileMap.mapLayers[0].GetCellIndex(b, a);
                        }
                        if (addtile == false)
                        {
                            continue;
                        }

                        //we can ignore collisions with walk-through tiles!
                        if (currTile.walkable != Walkability.Unknown)
                        {
                            // Shifting by 5 multiplies by 32, giving the tile's pixel origin.
                            Level_Box.X = b << 5;
                            Level_Box.Y = a << 5;


                            Vector2 intersectionDepth = Collisions.GetIntersectionDepth(new DRRectangle(bullet.Location.X, bullet.Location.Y, 3, 1),
                                                                                         Level_Box);
                            // a collision is happenin!
                            if (intersectionDepth.X > 0f || intersectionDepth.X < 0f)
                            {
                                // The side of the overlap picks the edge used for the column: a
                                // negative X depth measures from the bullet's right edge. For
                                // example, bullet X=70 in tile b=2 gives column 70-64=6.
                                if (intersectionDepth.X < 0)
                                {
                                    Vectoridx = Math.Abs((bullet.Location.X + 3) - b * 32);
                                }
                                else
                                {
                                    Vectoridx = Math.Abs(bullet.Location.X - b * 32);
                                }

                                if (Vectoridx >= 32)
                                {
                                    Vectoridx = 31;
                                }

                                // Height map rows are indexed by tile id minus one, so tile id 1
                                // uses row 0; a height of 0 at that column means no solid pixels
                                // there.
                                int height = heights[currTile.tile_id - 1, Vectoridx];
                                if (height > 0)
                                {
                                    if (currTile.walkable == Walkability.Solid)
                                    {

                                        // CollideHeight is the surface line worked out from the
                                        // height. With tile row a=3 and height 10, ydiff is 22 and
                                        // CollideHeight is 96+22-32=86. A bullet at Y=100 is 14
                                        // away and flies on, while one at Y=120 is 34 away and
                                        // explodes.
                                        int ydiff = 32 - height;
                                        float CollideHeight = a * 32 + ydiff - 32;

                                        if (Math.Abs(bullet.Location.Y - (CollideHeight)) > 25)
                                        {
                                            bullet.Alive = false;
                                            ExplosionLocation.X = bullet.Location.X;
                                            ExplosionLocation.Y = bullet.Location.Y;
                                            ExplosionAnimation.SetAnimation("Small", false);
                                            return;
                                        }
                                    }

                                }

                            }
                        }
                    }
                }
            }


            #endregion

        }



        /// <summary>
        /// Moves each live shot, keeps its box in step, and expires it after more than 500 pixels
        /// either way before running the terrain and crate checks.
        /// </summary>
        private void UpdateBullets()
        {
            for (int i = 0; i < MyShots.Count; i++)
            {
                if (MyShots[i].Alive)
                {
                    MyShots[i].Location.X += (int)MyShots[i].Velocity.X;
                    // Traveled is signed, so left-moving shots count down and the limit is tested
                    // against both +500 and -500.
                    MyShots[i].Traveled += (int)MyShots[i].Velocity.X;

                    MyShots[i].CollisionRect.X = MyShots[i].Location.X;
                    MyShots[i].CollisionRect.Y = MyShots[i].Location.Y;

                    if (MyShots[i].Traveled > 500 || MyShots[i].Traveled < -500)
                    {
                        ExplosionLocation.X = MyShots[i].Location.X;
                        ExplosionLocation.Y = MyShots[i].Location.Y;
                        MyShots[i].Alive = false;
                        ExplosionAnimation.SetAnimation("Small", false);
                    }

                    // Still runs for a shot that just expired, because BulletCollisions does not
                    // check Alive.
                    BulletCollisions(MyShots[i]);
                }
            }


        }



        /// <summary>
        /// Called when a bot animation ends. After the death animation it removes the bot and
        /// awards 3000 points once, because IsDieing is cleared. After an attack animation it ends
        /// the attack so DoWander can move the bot again.
        /// </summary>
        private void AnimationFinished()
        {
            if (IsDieing)
            {
                Alive = false;
                DataRegistry.Score.AddScore(3000);
                DataRegistry.ScoreDisplayEngine.AddFloatingScore(3000, new Microsoft.Xna.Framework.Vector2(Position.X, Position.Y - 20));
                IsDieing = false;
                return;

            }


            if (WasAttacking)
            {
                IsAttacking = false;
                WasAttacking = false;
            }

        }

        /// <summary>
        /// Named events in the bot animation data trigger a shot or the hit-flash effect.
        /// </summary>
        private void AnimationEvent(OdinAnimationSet animation, OdinEvent e)
        {
            if (e.name == "firebullet")
            {
                FireBullet();
            }
            if (e.name == "takehit")
            {
                BotAnimation.SetTakeHit();
            }
        }

        #region collisions

        /// <summary>
        /// Tests the player's attack box against the bot and subtracts dmg from the three hits. At
        /// zero or below it starts the death animation and plays the explosion sound. Hits on a
        /// dead or dying bot return false, so they neither score nor deal damage twice.
        /// </summary>
        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {
            if (!Alive || IsDieing)
            {
                return false;

            }

            bool result = Collisions.BoundingBoxCheck(rect, new DRRectangle((int)Position.X + CollisionRect.X, (int)Position.Y + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height));
            if (result)
            {
                Hits -= dmg;

                if (Hits <= 0)
                {
                    AudioManager.PlayCue("smallexplosion");
                    IsDieing = true;

                    // A positive attack velocity plays the left-facing death animation, otherwise
                    // the right-facing one.
                    if (velocity > 0)
                    {
                        BotAnimation.SetAnimation("bot1_flyer_die_left", false);
                    }
                    else
                    {
                        BotAnimation.SetAnimation("bot1_flyer_die_right", false);
                    }

                    return result;
                }
                else
                {
                    BotAnimation.SetTakeHit();
                }


            }

            return result;

        }

        /// <summary>
        /// Reports body contact with the player's box; a dying bot no longer counts as contact.
        /// </summary>
        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            if (!Alive || IsDieing)
            {
                return false;

            }

            if (Collisions.BoundingBoxCheck(rect, new DRRectangle((int)Position.X + CollisionRect.X, (int)Position.Y + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height)))
            {
                return true;
            }
            else
            {
                return false;
            }


        }

        /// <summary>
        /// Kills every live shot that overlaps the player's box and returns how many did, so one
        /// call can report several hits. The one explosion moves to the centre of the player's box.
        /// </summary>
        public override int HandleBulletPlayerCollision(DRRectangle rect)
        {
            int count = 0;

            for (int i = 0; i < MyShots.Count; i++)
            {
                if (MyShots[i].Alive)
                {
                    DRRectangle Shot = MyShots[i].CollisionRect;

                    if (Collisions.BoundingBoxCheck(rect, Shot))
                    {
                        MyShots[i].Alive = false;

                        ExplosionLocation.X = rect.X + rect.Width / 2;
                        ExplosionLocation.Y = rect.Y + rect.Height / 2;
                        ExplosionAnimation.SetAnimation("Small", false);
                        count++;

                    }
                }
            }


            return count;

        }


        #endregion
        #region ai Stuff


        /// <summary>
        /// Based on code from wikipedia
        /// http://en.wikipedia.org/wiki/Bresenham's_line_algorithm
        /// </summary>
        private bool LOS(int x, int y, int x2, int y2)
        {
            // Walks tile cells along the line in Bresenham style. When the line is steeper than 45
            // degrees, h and w are swapped so the loop always steps along the longer axis.
            int h = y2 - y;
            int w = x2 - x;
            bool steep;

            if (Math.Abs(h) > Math.Abs(w))
            {
                int temp = h;
                h = w;
                w = temp;
                steep = true;
            }
            else
            {
                steep = false;
            }

            int step = (w < 0) ? -1 : 1;
            // When w is 0 the loop never runs and the result is true, so the slope value there is
            // never used.
            float slope = (w == 0) ? h : (float)h / w;

            TileMap CurrTileMap = DataRegistry.CurrentTileMap;

            if (steep)
            {
                // The start cell is checked but the end cell is not. For example, from (2,5) to
                // (6,6) it tests (2,5), (3,5), (4,5) and (5,5), since (int)(5+i*0.25) stays 5.
                for (int i = 0; i != w; i += step)
                {
                    //check if player can see the x/y tile, including bot sprite size tiles
                    if (CurrTileMap.mapLayers[0].GetCellIndex((int)(x + i * slope), (y + i)).walkable != Walkability.Unknown)
                    {
                        return false;
                    }

                    for (int j = 0; j < CurrTileMap.Crates.Count; j++)
                    {
                        Crate currCrate = CurrTileMap.Crates[j];
                        if (currCrate.Alive)
                        {
                            // Crate positions are centres, so 16 is subtracted to get a 32 by 32
                            // box, which is then tested against the current cell's pixel square.
                            if (Collisions.BoundingBoxCheck(new DRRectangle((int)(x + i * slope) * 32, (y + i) * 32, 32, 32), new DRRectangle((int)currCrate.Position.X - 16, (int)currCrate.Position.Y - 16, 32, 32)))
                            {
                                return false;
                            }

                        }
                    }

                }
            }
            else
            {
                for (int i = 0; i != w; i += step)
                {
                    //check if player can see the x/y tile, including bot sprite size tiles
                    if (CurrTileMap.mapLayers[0].GetCellIndex((x + i), (int)(y + i * slope)).walkable != Walkability.Unknown)
                    {
                        return false;
                    }
                    for (int j = 0; j < CurrTileMap.Crates.Count; j++)
                    {
                        Crate currCrate = CurrTileMap.Crates[j];
                        if (currCrate.Alive)
                        {
                            if (Collisions.BoundingBoxCheck(new DRRectangle((x + i) * 32, (int)(y + i * slope) * 32, 32, 32), new DRRectangle((int)currCrate.Position.X - 16, (int)currCrate.Position.Y - 16, 32, 32)))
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


        /// <summary>
        /// A fresh reset returns the bot to its start position and full state and kills all its
        /// shots. A non-fresh reset only restores its three hits and clears dying. Both forms clear
        /// LastSeenCount.
        /// </summary>
        public override void Reset(bool fresh)
        {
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
                BotAnimation.SetAnimation("bot1_flyer_move_right", true);
                TurnAround = false;
                IsDieing = false;
                MyState = 0;
                TurnCount = 0;
                ElevationChange = false;
                WasAttacking = false;
                AttackAlignCount = 0;
                AttackAligning = false;
                Velocity = 0f;

                for (int i = 0; i < MyShots.Count; i++)
		        {
                    MyShots[i].Alive = false;
		        }


            }
            else
            {
                Hits = 3;
                IsDieing = false;
            }
            LastSeenCount = 0;
        }

        /// <summary>
        /// Runs one update of the flag-driven behaviour. It returns to patrol height, aligns
        /// vertically with the player before an attack, bobs, starts an alignment when the player
        /// is acquired, waits out a turn, and otherwise accelerates along the patrol and reverses
        /// at each end.
        /// </summary>
        private void DoWander(Sprite player)
        {
            // After a patrol end, Y moves back toward InitialLocation.Y by 4 pixels while more
            // than 4 away, then by 1. For example, 10 becomes 6, then 2, then 1, then 0.
            if (ElevationChange)
            {
                int adjust = 1;
                int diff = (int)Math.Abs(Position.Y - InitialLocation.Y);
                if (diff > 4)
                {
                    adjust = 4;
                }

                if (Position.Y > InitialLocation.Y)
                {
                    Position.Y -= adjust;
                }
                else if (Position.Y < InitialLocation.Y)
                {
                    Position.Y += adjust;
                }

                if ((int)Position.Y == (int)InitialLocation.Y)
                {
                    ElevationChange = false;
                }
            }

            // Speed drops to zero while the bot moves toward the player's Y at 1 or 4 pixels per
            // update. It moves down only while above player Y + 7, which gives a small band where
            // it holds still.
            if (AttackAligning && !IsDieing)
            {
                Velocity = 0;
                int adjust = 1;
                int diff = (int)Math.Abs(Position.Y - player.Position.Y);
                if (diff > 4)
                {
                    adjust = 4;
                }

                AttackAlignCount++;

                if (Position.Y > player.Position.Y)
                {
                    Position.Y -= adjust;
                }
                else if (Position.Y < player.Position.Y + 7)
                {
                    Position.Y += adjust;
                }

                // Alignment ends on matching the player's Y or after 16 updates, whichever comes
                // first, and then starts the attack animation in the facing direction.
                if ((int)Position.Y == (int)player.Position.Y || AttackAlignCount > 15)
                {
                    AttackAligning = false;
                    FlyingPass = true;
                    IsAttacking = true;
                    WasAttacking = true;
                    if (GoingRight)
                    {
                        BotAnimation.SetAnimation("bot1_flyer_attack_right", false);
                        IsAttackRight = true;
                    }
                    else
                    {
                        BotAnimation.SetAnimation("bot1_flyer_attack_left", false);
                        IsAttackRight = false;
                    }

                    // If the bot is more than 150 pixels from where the current leg began, it
                    // turns back after this attack instead of finishing the pass.
                    if (GoingRight)
                    {
                        if (Math.Abs(Position.X - InitialLocation.X) > 150)
                        {
                            GoingRight = false;
                            TurnAround = true;
                            TurnCount = 0;
                        }
                    }
                    else
                    {
                        if (Math.Abs(Position.X - (InitialLocation.X + Distance)) > 150)
                        {
                            GoingRight = true;
                            TurnAround = true;
                            TurnCount = 0;
                        }
                    }


                }

            }
            



            //make sin
            if (!IsAttacking && !ElevationChange && !AttackAligning && !IsDieing)
            {
                Position.Y += (float)(2 * Math.Sin(wavecount * .1));
            }

            // An attack can start only from plain patrol with no turn, attack, pass, return or
            // alignment in progress. AquireEnemy is evaluated only once the earlier flags pass, so
            // LastSeenCount advances only in those cases.
            if (!TurnAround && !IsAttacking && !WasAttacking && AquireEnemy(player) && !FlyingPass && !ElevationChange && !AttackAligning && !IsDieing)
            {
                AttackAligning = true;
                AttackAlignCount = 0;
                return;
            }

            if (TurnAround && !IsAttacking && !WasAttacking && !ElevationChange && !AttackAligning && !IsDieing)
            {
                TurnCount++;
                // The turn pause lasts seven updates before the move animation for the new
                // direction starts.
                if (TurnCount > 6)
                {
                    if (GoingRight)
                    {
                        BotAnimation.SetAnimation("bot1_flyer_move_right", true);
                    }
                    else
                    {
                        BotAnimation.SetAnimation("bot1_flyer_move_left", true);
                    }
                    TurnAround = false;
                }
            }

            if (IsDieing)
            {
                return;
            }

            if (TurnAround || IsAttacking || WasAttacking || ElevationChange || AttackAligning)
            {
                return;
            }
            //move me
            else
            {
                // Speed grows by 0.35 per update up to 6, reaching the cap after 18 updates.
                Velocity += .35f;
                if (Velocity > 6)
                {
                    Velocity = 6;
                }

                if (GoingRight)
                {
                    BotAnimation.SetAnimation("bot1_flyer_move_right", true);
                    Position.X += Velocity;
                    
                    // At each end, X is clamped and the direction reverses. The turn pause and
                    // elevation return start, speed resets, and FlyingPass clears so the next pass
                    // may attack again.
                    if (Position.X >= InitialLocation.X + Distance)
                    {
                        Position.X = InitialLocation.X + Distance;
                        GoingRight = false;
                        TurnAround = true;
                        TurnCount = 0;

                        FlyingPass = false;
                        ElevationChange = true;
                        Velocity = 0;
                    }
                }
                else
                {
                    BotAnimation.SetAnimation("bot1_flyer_move_left", true);
                    Position.X -= Velocity;
                    if (Position.X <= InitialLocation.X)
                    {
                        Position.X = InitialLocation.X;

                        GoingRight = true;
                        TurnAround = true;
                        TurnCount = 0;

                        FlyingPass = false;
                        ElevationChange = true;
                        Velocity = 0;
                    }
                }

                return;

            }

        }

        /// <summary>
        /// Returns true when the player is at least 70 and under 140 pixels away in X, less than 60
        /// away in Y, and in line of sight. While the bot has not seen the player, the player must
        /// also be in front of it.
        /// </summary>
        private bool AquireEnemy(Sprite player)
        {
            //check if player is in LOS
            int distFromPlayerX = (int)Math.Abs(Position.X - player.Position.X);
            int distFromPlayerY = (int)Math.Abs(Position.Y - player.Position.Y);

            int bot1Tx = (int) Position.X / 32;
            int bot1Ty = (int) Position.Y / 32;

            int playerx = ((int) player.Position.X ) / 32;
            // The player's tile is taken 6 pixels above its position.
            int playery = ((int) (player.Position.Y - 6) ) / 32;
            int AtkDist = 140;

            int deltay = 60;


            

            LastSeenCount++;
            // Once the player has been seen, the facing check is skipped, so a player who moved
            // behind the bot can still be acquired.
            if (!SeenPlayer)
            {

                if (GoingRight)
                {
                    if (player.Position.X < Position.X)
                    {
                        return false;
                    }
                }
                else
                {
                    if (player.Position.X > Position.X)
                    {
                        return false;
                    }
                }

                
               

            }

             //dont attack if player is too close - doesn't work for flyers...
            if (distFromPlayerX < 70)
            {
                return false;

            }


            if (distFromPlayerX < AtkDist && distFromPlayerY < deltay)
            {
                
                    // Sight is tried from the bot's own tile and then from the tile above it, so
                    // one blocking tile at the bot's level does not hide the player.
                    if (LOS(bot1Tx, bot1Ty, playerx, playery))
                    {
                        SeenPlayer = true;
                        LastSeenCount = 0;
                        return true;
                    }

                if (LOS(bot1Tx, bot1Ty - 1, playerx, playery))
                    {
                        SeenPlayer = true;
                        LastSeenCount = 0;
                        return true;
                    }
               
            }

            SeenPlayer = false;
            return false;

        }
        /// <summary>
        /// Bullets and the shot and explosion animations keep updating after death so shots in
        /// flight can finish. The bot's own animation and AI run only while it is alive.
        /// </summary>
        public override void UpdateCreature(Sprite player)
        {

            wavecount++;
          
            UpdateBullets();

            ExplosionAnimation.Update();
            ShotAnimation.Update();

            if (!Alive)
            {
                return;
            }

            BotAnimation.Update();

            switch (MyState)
            {
                case 0: //do wander
                    
                    DoWander(player);
                    break;
            }// switch


        }//update



    }


}
