/*
 * Runs a patrolling enemy that walks between its spawn X and spawn X plus a set distance, looks
 * for the player with a range box and a tile line-of-sight walk, then stands and fires shots from
 * a fixed pool of seven that drift toward the player's height. UpdateCreature drives each frame:
 * it moves and collides shots, advances the shot and explosion animations, then runs the wander or
 * combat step chosen by MyState. Shots leave through the bot animation's "firebullet" event, and
 * attacks and deaths end in its finished callback, so IsAttacking and IsDieing change partly
 * inside those callbacks. All shots share one shot animation and one explosion location, so only
 * the latest explosion is drawn.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Misc;

namespace RobotRiot
{
    /// <summary>
    /// Purple Enemy, pretty much they just shoot the player and they walk back and forth
    /// </summary>
    public class PurpleEnemyBot2 : Creature
    {
        #region Members

        /// <summary>
        /// Built with AnimationFinished and AnimationEvent as callbacks, so its animations end
        /// attacks, finish deaths and launch shots.
        /// </summary>
        OdinAnimationSet BotAnimation;
        /// <summary>
        /// One explosion for every shot: each new hit or expiry moves ExplosionLocation and
        /// restarts "Explode", cutting off any explosion still playing.
        /// </summary>
        OdinAnimationSet ExplosionAnimation;
        /// <summary>
        /// Shared by all live shots, so when FireBullet switches it to the other direction, every
        /// shot in flight is drawn with that direction.
        /// </summary>
        OdinAnimationSet ShotAnimation;

        /// <summary>
        /// Offsets relative to Position: a 40 by 45 box from 20 left and 22 above the bot's
        /// position.
        /// </summary>
        DRRectangle CollisionRect;

        /// <summary>
        /// Fixed pool filled in the constructor; FireBullet only reuses these entries and never
        /// adds more.
        /// </summary>
        List<GenericBullet> MyShots = new List<GenericBullet>();

        Vector2 ExplosionLocation;

        /// <summary>
        /// Left end of the patrol; DoWander keeps Position.X between this X and this X plus
        /// Distance.
        /// </summary>
        Vector2 InitialLocation;

        /// <summary>
        /// Frames spent paused at a patrol end; the pause ends once it passes 15, that is on the
        /// 16th frame.
        /// </summary>
        int TurnCount;
        bool GoingRight;
        bool SeenPlayer;
        bool IsAttacking;
        /// <summary>
        /// Frames until the next attack may start; DoCombat lowers it every combat frame, and
        /// FireBullet sets it to AttackDelay plus 0 to 86.
        /// </summary>
        int AttackCoolDown;
        int Distance;
        bool IsAttackRight;
        bool TurnAround;
        bool WasAttacking;

        /// <summary>
        /// Health left; the constructor and both Reset paths set it to 6, so two hits of 3 damage
        /// kill the bot.
        /// </summary>
        int Hits;
        int AttackDelay;
        bool IsDieing;

        /// <summary>
        /// 0 runs DoWander and 1 runs DoCombat in UpdateCreature; no other value is set.
        /// </summary>
        int MyState;

        /// <summary>
        /// Counts AquireEnemy calls since the player was last seen; DoCombat gives up once it
        /// passes 120 with the player out of sight.
        /// </summary>
        int LastSeenCount = 0;


        #endregion

        #region Initialization

        /// <summary>
        /// Spawns in wander state, heading right from position, which is also stored as the
        /// patrol's left end; distance is the patrol length in pixels.
        /// </summary>
        public PurpleEnemyBot2(SpriteSheet tex, Vector2 position, int distance)
            : base(tex, position, Vector2.Zero, 0)
        {

            TurnCount = 0 ;
            IsAttacking = false;
            AttackCoolDown = 0;
            IsAttackRight = false;
            TurnAround = false;
            WasAttacking = false;
            AttackDelay = 0;
            IsDieing = false;

            LastSeenCount = 0;

            Distance = distance;
            
            BotAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\PurpleBots", tex, AnimationFinished, AnimationEvent);
            ShotAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\PurpleShots", tex, null, null);
            ExplosionAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\CannonHit", tex, null, null);

            ThemeAtlas = tex;

            
            Alive = true;
            SeenPlayer = false;
            GoingRight = true;
            InitialLocation.X = position.X;
            InitialLocation.Y = position.Y;
            BotAnimation.SetAnimation("bot2_move_right", true);

            MyState = 0;

            Hits = 6;

            AttackDelay = 40;

     


            CollisionRect = new DRRectangle(-20, -22, 40, 45);

            // Seven shots are all the bot can have at once; FireBullet recycles slot 0 when none
            // is free.
            for (int i = 0; i < 7; ++i)
            {
                GenericBullet shot = new GenericBullet();  
                MyShots.Add(shot);
            }

            IsAttacking = false;
            WasAttacking = false;
            TurnAround = false;
        }

        #endregion

        #region Update And Render

        /// <summary>
        /// Shots and the explosion are drawn before the Alive check, so bullets still in flight and
        /// the last explosion keep showing after the bot dies.
        /// </summary>
        public override void Draw(Camera cam)
        {

            for (int i = 0; i < MyShots.Count; ++i)
            {
                if (MyShots[i].Alive)
                {
                    ShotAnimation.Animate(cam, new Vector2(MyShots[i].Location.X, MyShots[i].Location.Y));
                }
            }

            ExplosionAnimation.Animate(cam, ExplosionLocation);
            
            if (!Alive)
            {
                return;
            }

            BotAnimation.Animate(cam, Position);

        }

        /// <summary>
        /// Called only from the "firebullet" animation event, by which time DoCombat has set
        /// IsAttackRight for this attack.
        /// </summary>
        private void FireBullet()
        {
            GenericBullet shot = null;

            int k;
            for (k = 0; k < MyShots.Count; ++k)
            {
                if (!MyShots[k].Alive)
                {
                    shot = MyShots[k];
                    break;

                }
            }

            // With all seven shots alive, slot 0 is taken over and restarted even though it is
            // still flying.
            if (shot == null)
            {
                shot = MyShots[0];

            }

            // The shot starts 3 pixels above the bot's position and 15 pixels to the side it
            // faces, moving 8 pixels a frame that way.
            shot.Location.Y = (int)Position.Y - 3;

            int extra = 0;
            if (IsAttackRight)
            {
                extra = 15;
                shot.Velocity.X = 8;
                ShotAnimation.SetAnimation("BigShot_right", true);
            }
            else
            {
                extra = -15;
                shot.Velocity.X = -8;
                ShotAnimation.SetAnimation("BigShot_left", true);
            }
            shot.Location.X = (int)Position.X + extra;
            

            shot.Alive = true;

            // The 10 by 3 box matches the bullet size BulletCollisions uses for its tile test.
            shot.CollisionRect.Width = 10;
            shot.CollisionRect.Height = 3;
            shot.CollisionRect.X = shot.Location.X;
            shot.CollisionRect.Y = shot.Location.Y;

            // Resetting Traveled restarts the 500 pixel range limit in UpdateBullets for a
            // recycled shot.
            shot.Traveled = 0;

            

            // With AttackDelay 40 the next attack waits 40 to 126 frames, counted down by
            // DoCombat.
            AttackCoolDown = AttackDelay + DataRegistry.Rand.Next(87);
        }

        /// <summary>
        /// Kills the bullet at the first crate it damages or the first solid tile surface it
        /// reaches, placing the shared explosion there.
        /// </summary>
        private void BulletCollisions(GenericBullet bullet)
        {
            Tile_Engine.TileMap map = DataRegistry.CurrentTileMap;

            byte[,] collisionLayer = DataRegistry.CurrentHeigthMap;

            for (int i = 0; i < map.Crates.Count; ++i)
            {

                // The crate takes 3 damage in the bullet's direction; the first crate that reports
                // a hit stops the bullet and no other crate is tested.
                if (map.Crates[i].Alive && map.Crates[i].HandlePlayerAttackCollision(bullet.CollisionRect, true, bullet.Velocity.X, 3))
                {
                    bullet.Alive = false;

                    ExplosionLocation.X = bullet.Location.X;
                    ExplosionLocation.Y = bullet.Location.Y;

                    ExplosionAnimation.SetAnimation("Explode", false);
                        

                    return;
                }
            }

            //map coordinates
            int startX = bullet.Location.X / 32;
            // Tile range covered by the 10 by 3 bullet; for example X 60 gives columns 60/32 = 1
            // to 70/32 = 2, so at most two columns and two rows are checked.
            int endX = (bullet.Location.X + 10) / 32;

            int startY = bullet.Location.Y / 32;
            int endY = (bullet.Location.Y + 3) / 32;

            int PixelIntersection = 0;

            //fake rectangle
            DRRectangle rect = new DRRectangle(0,0,32,32);

            Tile_Engine.Tile cell = new Tile_Engine.Tile();
            for (int j = startY; j <= endY; ++j)
            {
                for (int i = startX; i <= endX; ++i)
                {
                    cell.walkable = Tile_Engine.Walkability.Unknown;
                    cell.tile_id = -1;
                    bool validCell = true;

                    // Cells past the right or bottom edge are skipped entirely, and a negative
                    // index is marked invalid so no map lookup is made for it.
                    if (i <= map.mapWidth - 1 && j <= map.mapHeight - 1)
                    {
                        if (i < 0)
                        {
                            validCell = false;
                        }
                        else if (j < 0 || j > map.mapHeight - 1)
                        {
                            validCell = false;
                        }
                        else
                        {
                            cell = map.mapLayers[0].GetCellIndex(i, j);
                        }

                        // Unknown walkability marks an empty cell, which the bullet passes
                        // through.
                        if (validCell && cell.walkable != Tile_Engine.Walkability.Unknown)
                        {
                            // Shifting by 5 multiplies by 32, giving the tile's pixel origin.
                            rect.X = i << 5;
                            rect.Y = j << 5;

                            Vector2 penetration = RobotRiot.Misc.Collisions.GetIntersectionDepth(new DRRectangle(bullet.Location.X, bullet.Location.Y, 10, 3), rect);

                            // Only horizontal overlap counts; the result picks which bullet edge
                            // is measured against the tile's left side.
                            if (penetration.X > 0 || penetration.X < 0)
                            {
                                
                                if (penetration.X < 0)
                                {
                                     // For a negative X depth the bullet's right edge is used;
                                     // otherwise its left edge, for example X 100 in column 3
                                     // gives |100 - 96| = 4.
                                     PixelIntersection = Math.Abs((bullet.Location.X + 10) - (i * 32));

                                }
                                else
                                {
                                    PixelIntersection = Math.Abs(bullet.Location.X - (i * 32));
                                    
                                }
                                // The height map has one entry per pixel column of a tile, so the
                                // column index is capped at 31.
                                if (PixelIntersection >= 32)
                                {
                                    PixelIntersection = 31;
                                }
                                // Rows of the height map are indexed by tile_id minus 1; the value
                                // is how many pixels of that column are filled.
                                int heightPenetration = collisionLayer[cell.tile_id - 1, PixelIntersection];

                                if (heightPenetration > 0 && cell.walkable == Tile_Engine.Walkability.Solid)
                                {


                                    // For example in row 5 with height 8: NonPen 24, TopCollide
                                    // 160 + 24 - 32 = 152; a bullet at Y 180 is 28 away and
                                    // explodes, one at Y 170 is 18 away and flies on.
                                    int NonPen = 32 - heightPenetration;

                                    float TopCollide = (j * 32) + NonPen - 32;

                                    if (Math.Abs(bullet.Location.Y - TopCollide) > 25)
                                    {
                                        bullet.Alive = false;

                                        ExplosionLocation.X = bullet.Location.X;
                                        ExplosionLocation.Y = bullet.Location.Y;

                                        ExplosionAnimation.SetAnimation("Explode", false);
                                        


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
        /// Each frame, moves every live shot, retires shots past their range and then runs the
        /// crate and tile tests.
        /// </summary>
        private void UpdateBullets(Sprite player)
        {
            for (int i = 0; i < MyShots.Count; ++i)
            {

                if (MyShots[i].Alive)
                {
                    //adjust to players height
                    if (player.Position.Y > MyShots[i].Location.Y)
                    {
                        // Shots move one pixel a frame toward the player's current height, so they
                        // slowly follow a player who jumps or falls.
                        MyShots[i].Location.Y += 1;

                    }
                    else if (player.Position.Y < MyShots[i].Location.Y)
                    {
                        MyShots[i].Location.Y -= 1;

                    }

                    MyShots[i].Location.X += (int)MyShots[i].Velocity.X;

                    // Traveled is signed, so both directions are limited the same way: at 8 pixels
                    // a frame a shot passes 500 on its 63rd frame.
                    MyShots[i].Traveled += (int)MyShots[i].Velocity.X;

                    MyShots[i].CollisionRect.X = MyShots[i].Location.X;
                    MyShots[i].CollisionRect.Y = MyShots[i].Location.Y;

                    if (MyShots[i].Traveled > 500 || MyShots[i].Traveled < -500)
                    {
                        ExplosionLocation.X = MyShots[i].Location.X;
                        ExplosionLocation.Y = MyShots[i].Location.Y;

                        MyShots[i].Alive = false;

                        ExplosionAnimation.SetAnimation("Explode", false);
                        

                    }

                    // A shot that just expired for range is not tested again.
                    if (MyShots[i].Alive)
                    {
                        BulletCollisions(MyShots[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Runs whenever a bot animation ends, which is either the death animation or the
        /// non-looping attack animation.
        /// </summary>
        private void AnimationFinished()
        {
            if (IsDieing)
            {
                Alive = false;

                // The score pops up 20 pixels above the bot.
                DataRegistry.Score.AddScore(2000);
                DataRegistry.ScoreDisplayEngine.AddFloatingScore(2000, new Vector2(Position.X, Position.Y - 20));

                IsDieing = false;

                // Drops: a 40% chance of a wrench; otherwise a 60% chance of a blue diamond, so
                // 36% overall, and 24% of deaths drop nothing.
                if (DataRegistry.Rand.NextDouble() < 0.4)
                {
                    DataRegistry.CurrentTileMap.Creatures.Add(new Wrench(ThemeAtlas, new Vector2(Position.X, Position.Y)));
                    return;
                }

                if (DataRegistry.Rand.NextDouble() < 0.6)
                {
                    DataRegistry.CurrentTileMap.Creatures.Add(new BlueDiamond(ThemeAtlas, new Vector2(Position.X, Position.Y), true));
                }

                return;
            }

            // The end of the attack animation clears both flags so DoCombat can start the next
            // attack once the cooldown runs out.
            if (WasAttacking)
            {
                IsAttacking = false;
                WasAttacking = false;
            }
        }

        private void AnimationEvent(OdinAnimationSet animation, OdinEvent e)
        {
            // The shot leaves on a marked frame of the attack animation rather than when the
            // attack starts.
            if (e.name == "firebullet")
            {
                FireBullet();
                return;
            }

            if (e.name == "takehit")
            {
                BotAnimation.SetTakeHit();
            }
        }

        /// <summary>
        /// Returns whether the player's attack box hit the bot; a dead or dying bot reports no hit,
        /// so the death and score happen once.
        /// </summary>
        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {
            if (!Alive || IsDieing)
            {
                return false;
            }

            bool col = Collisions.BoundingBoxCheck(rect, new DRRectangle((int)Position.X + CollisionRect.X, (int)Position.Y + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height));

            if (col)
            {

                Hits-=dmg;

                if (Hits <= 0)
                {
                    AudioManager.PlayCue("smallexplosion");

                    IsDieing = true;
                    // A positive attack velocity plays the left death animation, a negative or
                    // zero one the right.
                    if (velocity > 0)
                    {
                        BotAnimation.SetAnimation("bot2_die_left", false);
                    }
                    else
                    {
                        BotAnimation.SetAnimation("bot2_die_right", false);
                    }
                }
                else
                {
                    // A hit that does not kill drops the bot straight into combat and counts the
                    // player as seen, so it turns to fight even if the player hit it from behind.
                    SeenPlayer = true;
                    BotAnimation.SetTakeHit();
                    LastSeenCount = 0;
                    MyState = 1;
                }


            }

            return col;
        }

        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            if (!Alive || IsDieing)
            {
                return false;
            }

            return Collisions.BoundingBoxCheck(rect, new DRRectangle((int)Position.X + CollisionRect.X, (int)Position.Y + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height));
        }

        /// <summary>
        /// Returns the damage the player takes from this bot's shots this frame: 3 for each live
        /// shot overlapping rect, so two at once deal 6.
        /// </summary>
        public override int HandleBulletPlayerCollision(DRRectangle rect)
        {
            int dmg = 0;
            for (int i = 0; i < MyShots.Count; ++i)
            {
                if (MyShots[i].Alive && Collisions.BoundingBoxCheck(rect, MyShots[i].CollisionRect))

                {
                    // A shot that hits is used up, so it counts only once.
                    MyShots[i].Alive = false;


                    // The explosion is centred on the player's box; if several shots hit together,
                    // the same spot is used for each.
                    ExplosionLocation.X = rect.X + (rect.Width / 2);
                    ExplosionLocation.Y = rect.Y + (rect.Height / 2);

                    ExplosionAnimation.SetAnimation("Explode", false);
                        

                    dmg += 3;

                }
            }

            return dmg;

        }

        /// <summary>
        /// Takes tile coordinates and walks cells from the start toward the end, excluding the end
        /// cell; any non-empty tile or live crate on the way blocks sight, and identical start and
        /// end return true.
        /// </summary>
        bool LOS(int x, int y, int x2, int y2)
        {
            int shortLen = y2 - y; //vertical distance
            int longLen = x2 - x;  //horizontal distance
            bool yLonger;

            if (Math.Abs(shortLen) > Math.Abs(longLen))
            {
                // XOR swap so longLen always holds the larger axis and shortLen the smaller.
                shortLen ^= longLen;
                longLen ^= shortLen;
                shortLen ^= longLen;


                yLonger = true;
                
            }
            else
            {
                yLonger = false;

            }

            int decInc;
            if (longLen == 0)
            {
                decInc = 0;
            }
            else
            {
                // Since |shortLen| is at most |longLen|, the truncated ratio is 0 except on an
                // exact diagonal, where it is 1 or -1; for example dx 5, dy 3 walks straight along
                // row y.
                decInc = (int)(((float)shortLen / longLen));
            }

            int sign = longLen < 0 ? -1 : 1;

            Tile_Engine.TileMap map = DataRegistry.CurrentTileMap;

            if (yLonger)
            {
                int y_off = 0;

                while (y_off != longLen)
                {

                    // In the vertical case decInc is always 0, because the vertical distance was
                    // strictly longer, so the walk stays in column x.
                    if (map.mapLayers[0].GetCellIndex((x + (y_off * decInc)), y + y_off).walkable != Tile_Engine.Walkability.Unknown)
                    {
                        return false;
                    }
                    for (int i = 0; i < map.Crates.Count; ++i)
                    {
                        Crate crate = map.Crates[i];

                        // A crate is treated as a 32 by 32 box centred on its position and blocks
                        // the cell it overlaps.
                        if (crate.Alive && Collisions.BoundingBoxCheck(new DRRectangle((x + (y_off * decInc)) * 32, (y + y_off) * 32, 32, 32), new DRRectangle((int)crate.Position.X - 16, (int)crate.Position.Y - 16, 32, 32)))
                        {
                            return false;
                        }
                    }

                    y_off += sign;
                }

            }
            else
            {
                int x_off = 0;

                while (x_off != longLen)
                {

                    if (map.mapLayers[0].GetCellIndex(x + x_off, y + (x_off * decInc)).walkable != Tile_Engine.Walkability.Unknown)
                    {
                        return false;
                    }

                    for (int i = 0; i < map.Crates.Count; ++i)
                    {
                        Crate crate = map.Crates[i];

                        if (crate.Alive && Collisions.BoundingBoxCheck(new DRRectangle((x + x_off) * 32, (y + (x_off * decInc)) * 32, 32, 32), new DRRectangle((int)crate.Position.X - 16, (int)crate.Position.Y - 16, 32, 32)))
                        {
                            return false;
                        }
                    }

                    x_off += sign;
                }
            }

            return true;
        }

        /// <summary>
        /// fresh restarts the bot fully: position, heading, turn pause and every shot. Otherwise
        /// only health, state, animation and combat flags reset, and Alive, position, heading and
        /// shots stay as they were.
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

                Hits = 6;

                SeenPlayer = false;


                WasAttacking = false;

                BotAnimation.SetAnimation("bot2_move_right", true);

                TurnAround = false;

                IsDieing = false;

                MyState = 0;

                TurnCount = 0;

                for (int i = 0; i < MyShots.Count; ++i)
                {
                    MyShots[i].Alive = false;
                }
            }
            else
            {
                SeenPlayer = false;

                Hits = 6;

                MyState = 0;

                BotAnimation.SetAnimation("bot2_move_right", true);

                TurnAround = false;

                IsDieing = false;
                WasAttacking = false;
                IsAttacking = false;

            }
            // Both paths clear the sighting counter so combat never starts already past its 120
            // limit.
            LastSeenCount = 0;

        }

        /// <summary>
        /// Patrols at 2 pixels a frame and pauses 16 frames at each end; with Distance 100 each leg
        /// takes 50 frames.
        /// </summary>
        private void DoWander(Sprite player)
        {
            

            // Sighting is checked only while walking, so the bot never notices the player during
            // an end pause.
            if (!TurnAround && AquireEnemy(player))
            {
                MyState = 1;
                // Combat runs in the same frame the player is spotted, so the first attack is not
                // delayed by a frame.
                DoCombat(player);
                return;
            }

            if (TurnAround && !IsDieing)
            {
                TurnCount++;

                if (TurnCount > 15)
                {

                    //walkaround
                    if (GoingRight)
                    {
                        BotAnimation.SetAnimation("bot2_move_right", true);

                    }
                    else
                    {
                        BotAnimation.SetAnimation("bot2_move_left", true);

                    }

                    // The walk block below runs in this same frame, so the bot moves again right
                    // after the pause ends.
                    TurnAround = false;

                }
            }


            if (!IsDieing && !TurnAround)
            {
                if (GoingRight)
                {
                    BotAnimation.SetAnimation("bot2_move_right", true);
                    Position.X += 2;

                    // Clamping to the patrol end keeps the bot inside its range even when Distance
                    // is not a multiple of 2.
                    if (Position.X >= InitialLocation.X + Distance)
                    {
                        Position.X = InitialLocation.X + Distance;

                        GoingRight = false;

                        TurnAround = true;
                        TurnCount = 0;

                        // The bot faces the way it came during the pause and only then turns to
                        // its new heading.
                        BotAnimation.SetAnimation("bot2_attack_idle_right", true);

                    }
                }
                else
                {
                    BotAnimation.SetAnimation("bot2_move_left", true);
                    Position.X -= 2;

                    if (Position.X <= InitialLocation.X)
                    {
                        Position.X = InitialLocation.X;

                        GoingRight = true;

                        TurnAround = true;
                        TurnCount = 0;

                        BotAnimation.SetAnimation("bot2_attack_idle_left", true);

                    }

                }
            }


        }

        /// <summary>
        /// Each call runs AquireEnemy first, which also advances LastSeenCount, so combat ends
        /// after more than 120 frames without a sighting.
        /// </summary>
        private void DoCombat(Sprite player)
        {
            if (!AquireEnemy(player) && LastSeenCount > 120)
            {
                MyState = 0;

                // Wander runs in the same frame and may spot the player again, putting the bot
                // straight back into combat.
                DoWander(player);

                IsAttacking = false;
                WasAttacking = false;

                return;
            }

            // An attack starts only when the previous one has finished; a zero cooldown lets the
            // first attack start as soon as combat begins.
            if (!IsDieing && !IsAttacking && AttackCoolDown <= 0)
            {
                if (player.Position.X > Position.X)
                {
                    BotAnimation.SetAnimation("bot2_attack_right", false);

                    IsAttackRight = true;
                }
                else
                {
                    BotAnimation.SetAnimation("bot2_attack_left", false);
                    IsAttackRight = false;

                }

                IsAttacking = true;

                WasAttacking = true;

            }
            else if (!IsAttacking && !IsDieing)
            {

                // Between attacks the bot idles while turning to face the player.
                if (player.Position.X > Position.X)
                {

                    BotAnimation.SetAnimation("bot2_attack_idle_right", true);
                }
                else
                {
                  
                    BotAnimation.SetAnimation("bot2_attack_idle_left", true);

                }
            }

            // Counts down every combat frame, during attacks too; FireBullet resets it partway
            // through the attack, so the wait runs from the shot.
            AttackCoolDown--;

        }

        /// <summary>
        /// Before a sighting the bot only looks ahead, within 240 by 70 pixels; once SeenPlayer is
        /// set it looks both ways within 340 by 150. Any failed check clears SeenPlayer, so the
        /// wider view lasts only while the player stays visible.
        /// </summary>
        private bool AquireEnemy(Sprite player)
        {
            int absX = (int)Math.Abs(Position.X - player.Position.X);
            int absY = (int)Math.Abs(Position.Y - player.Position.Y);


            int startX = (int)Position.X / 32;
            int startY = (int)Position.Y / 32;

            int endX = (int)player.Position.X / 32;
            // The player's tile is taken 6 pixels above its position.
            int endY = (int)(player.Position.Y - 6) / 32;

            int range = 340;
            int height = 150;

            // Counted on every call, including the early returns below, and zeroed only when the
            // player is seen.
            LastSeenCount++;

            if (!SeenPlayer && GoingRight && player.Position.X < Position.X)
            {
                return false;
            }
            if (!SeenPlayer && !GoingRight && player.Position.X > Position.X)
            {
                return false;
            }

            if (!SeenPlayer)
            {
                range = 240;
                height = 70;

            }


            if (absX < range && absY < height)
            {
                if (LOS(startX, startY, endX, endY))
                {
                    SeenPlayer = true;
                    LastSeenCount = 0;
                    return true;
                }
                else
                {
                    // A second check from the tile above the bot lets it see over low cover one
                    // tile high.
                    if (LOS(startX, startY - 1, endX, endY))
                    {
                        SeenPlayer = true;
                        LastSeenCount = 0;
                        return true;
                    }
                }

            }
            else
            {
                SeenPlayer = false;
                return false;
            }


            SeenPlayer = false;
            return false;
        }
        

        /// <summary>
        /// Shots and effect animations are updated before the Alive check so they finish after the
        /// bot dies; the bot animation is updated before the state step.
        /// </summary>
        public override void UpdateCreature(Sprite player)
        {
            UpdateBullets(player);
            ExplosionAnimation.Update();
            ShotAnimation.Update();
            if (!Alive)
            {
                return;
            }

            BotAnimation.Update();

            switch (MyState)
            {

                case 0: //wander
                    DoWander(player);

                    break;

                case 1: //combat
                    DoCombat(player);
                    break;
            }

        }

        #endregion
    }
}
