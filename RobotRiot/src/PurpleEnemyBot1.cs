/*
 * A patrolling enemy robot with two behaviours kept in MyState: wandering between its start X and
 * Distance pixels to the right, and combat, where it faces the player and fires. Each update moves
 * its pooled shots and then runs the current behaviour. Sighting uses a distance window plus a
 * tile-based line of sight, and losing sight for over 120 updates returns it to wandering. Shots
 * are launched by the "firebullet" event of its attack animation and die on range, crates, solid
 * tile surfaces or the player. After 3 damage it plays a death animation, whose finished callback
 * scores 1000 and may drop an item.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using NorriNex;
using RobotRiot.Misc;
using RobotRiot.Tile_Engine;

namespace RobotRiot
{
    //Simple Bot Class 
    public class PurpleEnemyBot1 : Creature
    {
        /// <summary>
        /// Registered with AnimationFinished and AnimationEvent, so firing shots, ending attacks
        /// and completing death are all driven by this animation's playback.
        /// </summary>
        private OdinAnimationSet BotAnimation;
        /// <summary>
        /// One animation with one ExplosionLocation, so each new explosion moves and restarts the
        /// single visible one.
        /// </summary>
        private OdinAnimationSet ExplosionAnimation;
        /// <summary>
        /// Shared by every live shot: Draw animates it at each shot's location, so the direction
        /// set by the latest FireBullet applies to all shots on screen.
        /// </summary>
        private OdinAnimationSet ShotAnimation;
        /// <summary>
        /// A fixed pool of 7 shots made in the constructor; shots are recycled through their Alive
        /// flag and never added or removed later.
        /// </summary>
        private List<GenericBullet> MyShots = new List<GenericBullet>();
        /// <summary>
        /// Holds offsets from Position rather than a world box: 40 by 45 pixels starting at (-20,
        /// -22).
        /// </summary>
        private DRRectangle CollisionRect;
        private Vector2 ExplosionLocation;
        private Vector2 InitialLocation;
        private int TurnCount;
        private bool GoingRight;
        private bool SeenPlayer;
        private bool IsAttacking;
        private int AttackCoolDown;
        private int Distance;
        private bool IsAttackRight;
        private bool TurnAround;
        private bool WasAttacking;
        private int Hits;
        private int AttackDelay;
        private bool IsDieing;
        /// <summary>
        /// 0 is wander and 1 is combat; UpdateCreature dispatches on it.
        /// </summary>
        private int MyState;
        /// <summary>
        /// Updates since the player was last sighted; AquireEnemy increments it on every call and
        /// zeroes it on a sighting.
        /// </summary>
        private int LastSeenCount;
        public PurpleEnemyBot1(SpriteSheet tex, Vector2 position, int distance) :
            base(tex, position, Vector2.Zero, 0)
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
            Distance = distance;
            BotAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\PurpleBots",
                tex, new OdinAnimationSet.AnimationFinishedCallBack(AnimationFinished),
                new OdinAnimationSet.AnimationEventCallBack(AnimationEvent));
            ShotAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\PurpleShots", tex, null, null);
            ExplosionAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\Explosions", tex, null, null);
            ThemeAtlas = tex;
            Alive = true;
            SeenPlayer = false;
            GoingRight = true;
            InitialLocation.X = position.X;
            InitialLocation.Y = position.Y;
            BotAnimation.SetAnimation("bot1_move_right", true);
            MyState = 0; //wander
            Hits = 3;
            AttackDelay = 30;
            CollisionRect = new DRRectangle(-20, -22, 40, 45);
            for (int x = 0; x < 7; x++)
            {
                GenericBullet shot = new GenericBullet();
                MyShots.Add(shot);
            }
            IsAttacking = false;
            WasAttacking = false;
            TurnAround = false;
        }

        public override void Draw(Camera cam)
        {
            // Shots are drawn even after the bot is gone, while the bot and its explosion are
            // drawn only while it is alive.
            for (int x = 0; x < MyShots.Count; x++)
            {
                if (MyShots[x].Alive)
                {
                    ShotAnimation.Animate(cam, new Vector2(MyShots[x].Location.X, MyShots[x].Location.Y));
                }

            }
            if (!Alive)
            {
                return;
            }
            BotAnimation.Animate(cam, Position);
            ExplosionAnimation.Animate(cam, ExplosionLocation);
        }


        private void FireBullet()
        {
            GenericBullet shot = null;
            int i;

            // Takes the first dead shot; if all 7 are live, shot 0 is overwritten and restarts
            // from the muzzle.
            for (i = 0; i < MyShots.Count; i++)
            {
                if (MyShots[i].Alive == false)
                {
                    shot = MyShots[i];
                    break;
                }
            }
            if (shot == null)
            {
                shot = MyShots[0];

            }


            // The shot starts 8 pixels above Position and 14 pixels toward the attack side, and
            // moves 9 pixels per update.
            shot.Location.Y = (int)Position.Y - 8;
            int xOffset = 0; ;

            if (IsAttackRight)
            {
                xOffset = 14;
                shot.Velocity.X = 9;
                ShotAnimation.SetAnimation("SmallShot_right", true);
            }
            else
            {
                xOffset = -14;
                shot.Velocity.X = -9;
                ShotAnimation.SetAnimation("SmallShot_left", true);
            }


            shot.Location.X = (int)Position.X + xOffset;
            shot.Alive = true;
            shot.CollisionRect.Width = 3;
            shot.CollisionRect.Height = 1;
            shot.CollisionRect.X = shot.Location.X;
            shot.CollisionRect.Y = shot.Location.Y;
            shot.Traveled = 0;
            // The next attack waits AttackDelay (30) updates plus a random extra; DoCombat counts
            // this down by one per combat update.
            AttackCoolDown = AttackDelay + DataRegistry.Rand.Next(57);
            
        }




        private void BulletCollisions(GenericBullet bullet)
        {
            TileMap Map = DataRegistry.CurrentTileMap;
            byte[,] heightmap = DataRegistry.CurrentHeigthMap;
            int i;

            //crates
            for (i = 0; i < Map.Crates.Count; i++)
            {
                if (Map.Crates[i].Alive == false)
                {
                    continue;
                }
                // Crates are tested first through the crate's own attack handler, with the
                // bullet's box, its velocity and 1 damage; a crate that reports a hit stops the
                // bullet there.
                if (Map.Crates[i].HandlePlayerAttackCollision(bullet.CollisionRect, true, bullet.Velocity.X, 1))
                {
                    bullet.Alive = false;
                    ExplosionLocation.X = bullet.Location.X;
                    ExplosionLocation.Y = bullet.Location.Y;
                    ExplosionAnimation.SetAnimation("Small", false);
                    return;
                }
            }

            Rectangle rect;
            int cellX;
            int cellY;
            Tile tile;
            int column;
            DRRectangle tilerect = DRRectangle.Empty;
            Vector2 depth;


            //tiles
            cellX = bullet.Location.X/32;
            cellY = bullet.Location.Y / 32;
            // rect holds first and last cell indices, not a size: Width and Height are the cells
            // containing X + 3 and Y + 1. For example, X 95 gives columns 2 to 3 (98 / 32), so
            // both tiles are tested.
            rect.X = cellX;
            rect.Y = cellY;
            rect.Width = (bullet.Location.X + 3) / 32;
            rect.Height = (bullet.Location.Y + 1) / 32;
            column = 0;
            tilerect.Width = 32;
            tilerect.Height = 32;

            for (int y = rect.Y; y <= rect.Height; y++)
            {
                for (int x = rect.X; x <= rect.Width; x++)
                {

                    tile.walkable = Walkability.Unknown;
                    tile.tile_id = -1;
                    bool validTile = true;

                    // Cells past the map's right or bottom edge are skipped. Negative cells stay
                    // invalid, so tile keeps the Unknown value set above and is never tested.
                    if (x > Map.mapWidth - 1 || y > Map.mapHeight - 1)
                    {
                        continue;
                    }
                    if (x < 0)
                    {
                        validTile = false;
                    }

                    else if (y < 0 || y > Map.mapHeight - 1)
                    {
                        validTile = false;
                    }

                    else
                    {
                        tile = Map.mapLayers[0].GetCellIndex(x, y);
                    }

                    // Any tile whose walkability is not Unknown is a candidate, but only a Solid
                    // tile with a positive height in the bullet's column can stop it.
                    if (validTile && tile.walkable != Walkability.Unknown)
                    {
                        tilerect.X = x << 5;
                        tilerect.Y = y << 5;
                        depth = Collisions.GetIntersectionDepth(new DRRectangle(bullet.Location.X, bullet.Location.Y, 3, 1), tilerect);
                        // column is the pixel column inside the tile under the bullet's edge:
                        // measured from the right end when depth.X is negative and from the left
                        // end otherwise, then clamped to 31 before it indexes the heightmap.
                        if (depth.X > 0 || depth.X < 0)
                        {
                            if (depth.X < 0)
                            {
                                column = Math.Abs((bullet.Location.X + 3) - (x * 32));
                            }
                            else
                            {
                                column = Math.Abs(bullet.Location.X - (x * 32));
                            }


                            if (column >= 32)
                            {
                                column = 31;
                            }

                            int bh = heightmap[tile.tile_id - 1, column];

                            if (bh > 0 && tile.walkable == Walkability.Solid)
                            {
                                int pen = 32 - bh;
                                // surfaceY is the Y of the surface in this column. For example,
                                // y = 5 with bh = 20 gives pen 12 and surfaceY 140. The bullet
                                // explodes only when it is more than 25 pixels from that surface.
                                float surfaceY = y * 32 + pen - 32;

                                if (Math.Abs(bullet.Location.Y - surfaceY) > 25)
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


        private void UpdateBullets()
        {
            for (int x = 0; x < MyShots.Count; x++)
            {


                if (MyShots[x].Alive)
                {
                    // Traveled keeps the signed distance, so at 9 pixels per update a shot expires
                    // on its 56th step (504 pixels).
                    MyShots[x].Location.X += (int)MyShots[x].Velocity.X;
                    MyShots[x].Traveled += (int)MyShots[x].Velocity.X;
                    MyShots[x].CollisionRect.X = MyShots[x].Location.X;
                    MyShots[x].CollisionRect.Y = MyShots[x].Location.Y;

                    if (MyShots[x].Traveled > 500 || MyShots[x].Traveled < -500)
                    {
                        ExplosionLocation.X = MyShots[x].Location.X;
                        ExplosionLocation.Y = MyShots[x].Location.Y;
                        MyShots[x].Alive = false;
                        ExplosionAnimation.SetAnimation("Small", false);
                    }

                    BulletCollisions(MyShots[x]);


                }
            }
        }


        /// <summary>
        /// Called when a BotAnimation animation finishes. While dying, this is where the bot
        /// actually goes away and scores.
        /// </summary>
        private void AnimationFinished()
        {
            if (IsDieing)
            {
                Alive = false;
                DataRegistry.Score.AddScore(1000);
                DataRegistry.ScoreDisplayEngine.AddFloatingScore(1000, new Vector2(Position.X, Position.Y - 20));
                IsDieing = false;
                // Two independent rolls: 40% give a wrench, otherwise a second roll under 0.6
                // gives a diamond, so 0.6 × 0.6 = 36% give a diamond and 24% give nothing. The
                // diamond is flagged as dropped, so collecting it does not count toward the
                // level's diamonds.
                if (DataRegistry.Rand.NextDouble() < .4)
                {
                    DataRegistry.CurrentTileMap.Creatures.Add(new Wrench(ThemeAtlas, new Vector2(Position.X, Position.Y)));
                }
                else if (DataRegistry.Rand.NextDouble() < .6)
                {
                    DataRegistry.CurrentTileMap.Creatures.Add(new BlueDiamond(ThemeAtlas, new Vector2(Position.X, Position.Y),true));
                }
                return;
            }
            // Outside death, the end of an animation started by an attack clears both flags, so
            // DoCombat can begin the next attack once the cooldown is over.
            if (WasAttacking)
            {
                IsAttacking = false;
                WasAttacking = false;
            }
        }

        private void AnimationEvent(OdinAnimationSet animation, OdinEvent e)
        {
            // Event names come from the animation data; "firebullet" is what times each shot
            // within the attack animation.
            if (e.name == "firebullet")
            {
                FireBullet();
            }
            else if (e.name == "takehit")
            {
                BotAnimation.SetTakeHit();
            }


        }


        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {
            if (Alive == false || IsDieing)
            {
                return false;
            }

            // CollisionRect is shifted by Position to get the world box; for example, a bot at
            // (300, 200) is hit inside (280, 178) to (320, 223).
            bool retval = Collisions.BoundingBoxCheck(rect, new DRRectangle((int)Position.X +
            CollisionRect.X, (int)Position.Y + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height));

            if (retval)
            {
                Hits -= dmg;
                if (Hits <= 0)
                {
                    AudioManager.PlayCue("smallexplosion");
                    IsDieing = true;
                    // A hit moving right (positive velocity) plays the left-facing death; anything
                    // else plays the right-facing one.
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
                    // A surviving hit forces combat at once, even if the shooter was out of view,
                    // with the sighting counter reset.
                    SeenPlayer = true;
                    BotAnimation.SetTakeHit();
                    //sets state to combat
                    LastSeenCount = 0;
                    MyState = 1;
                }

            }
            return retval;
        }

        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            if (Alive == false || IsDieing)
            {
                return false;
            }

            return Collisions.BoundingBoxCheck(rect, new DRRectangle((int)Position.X +
            CollisionRect.X, (int)Position.Y + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height));
        }

        public override int HandleBulletPlayerCollision(DRRectangle rect)
        {
            int dmg = 0;
            // Each live shot overlapping the player's box is spent and adds 1 to the returned
            // damage, so two shots arriving together return 2; the explosion is centred on the
            // player's box.
            for (int i = 0; i < MyShots.Count; i++)
            {
                if (MyShots[i].Alive)
                {
                    if (Collisions.BoundingBoxCheck(rect, MyShots[i].CollisionRect))
                    {
                        MyShots[i].Alive = false;
                        ExplosionLocation.X = rect.X + rect.Width / 2;
                        ExplosionLocation.Y = rect.Y + rect.Height / 2;
                        ExplosionAnimation.SetAnimation("Small", false);
                        dmg++;

                    }

                }
            }
            return dmg;
        }



        /// <summary>
        /// Walks the straight line between two tile cells, one step along the longer axis at a
        /// time. It fails on the first cell whose walkability is not Unknown, or that overlaps a
        /// live crate's 32-pixel box centred on its Position. The walk covers the start cell but
        /// stops before the end cell, so the target's own cell is never tested, and equal cells
        /// return true at once.
        /// </summary>
        private bool LOS(int x, int y, int x2, int y2)
        {

            int w = x2 - x;
            int h = y2 - y;
            int step;
            bool Ystepping;
            // For steep lines the axes are swapped, so i steps along Y and ratio gives the X
            // change per step.
            if (Math.Abs(h) > Math.Abs(w))
            {
                int t = h;
                h = w;
                w = t;
                Ystepping = true;
            }
            else
            {
                Ystepping = false;
            }

            if (w < 0) step = -1; else step = 1;
            float ratio;
            if (w == 0)
            {
                ratio = h;
            }
            else
            {
                // Example: (2, 5) to (6, 7) gives w 4, h 2 and ratio 0.5, and tests cells (2, 5),
                // (3, 5), (4, 6) and (5, 6).
                ratio = (float)h / w;
            }
            //check for obstructions
            TileMap map = DataRegistry.CurrentTileMap;
            if (Ystepping)
            {
                for (int i = 0; i != w; i += step)
                {

                    Tile tile = map.mapLayers[0].GetCellIndex((int)(x + (i * ratio)), (y + i));
                    if (tile.walkable != Walkability.Unknown)
                    {
                        return false;
                    }
                    for (int j = 0; j < map.Crates.Count; j++)
                    {
                        Crate c = map.Crates[j];
                        if (c.Alive == false)
                        {
                            continue;
                        }

                        if (Collisions.BoundingBoxCheck(new DRRectangle((int)(x + (i * ratio)) * 32, (y + i) * 32, 32, 32), new DRRectangle((int)c.Position.X - 16, (int)c.Position.Y - 16, 32, 32)))
                        {
                            return false;
                        }
                    }


                }
            }
            else
            {
                for (int i = 0; i != w; i += step)
                {
                    Tile tile = map.mapLayers[0].GetCellIndex((x + i), (int)(y + (i * ratio)));
                    if (tile.walkable != Walkability.Unknown)
                    {
                        return false;
                    }
                    for (int j = 0; j < map.Crates.Count; j++)
                    {
                        Crate c = map.Crates[j];
                        if (c.Alive == false)
                        {
                            continue;
                        }

                        if (Collisions.BoundingBoxCheck(new DRRectangle((x + i) * 32, (int)(y + (i * ratio)) * 32, 32, 32), new DRRectangle((int)c.Position.X - 16, (int)c.Position.Y - 16, 32, 32)))
                        {
                            return false;
                        }
                    }
                }

            }
            return true;
        }



        public override void Reset(bool fresh)
        {
            // A fresh reset respawns the bot at its start with full health and clears its shots.
            // Any other reset keeps its position, patrol direction and shots in flight, but
            // restores health and returns it to wandering.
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
                //was offscreen - reset certain vars
                SeenPlayer = false;
                Hits = 3;
                MyState = 0; //wander
                BotAnimation.SetAnimation("bot1_move_right", true);
                TurnAround = false;
                IsDieing = false;
                WasAttacking = false;
                IsAttacking = false;
            }
            LastSeenCount = 0;
        }

        private void DoWander(Sprite player)
        {
            // Sighting is skipped during the pause at a patrol end, so LastSeenCount does not
            // advance then. A sighting switches to combat and acts on it in the same update.
            if (!TurnAround && AquireEnemy(player))
            {
                MyState = 1;
                DoCombat(player);
                return;
            }

            if (TurnAround && IsDieing == false)
            {
                // The pause lasts 16 updates (TurnCount must pass 15), and movement starts in the
                // same update it ends.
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

            if (IsDieing == false && TurnAround == false)
            {

                // The bot moves 2 pixels per update between InitialLocation.X and
                // InitialLocation.X + Distance. At each end it is clamped, reverses GoingRight and
                // shows the idle pose facing the way it came.
                if (GoingRight)
                {
                    BotAnimation.SetAnimation("bot1_move_right", true);
                    Position.X += 2;
                    if (Position.X >= InitialLocation.X + Distance)
                    {
                        Position.X = InitialLocation.X + Distance;
                        GoingRight = false;
                        TurnAround = true;
                        TurnCount = 0;
                        BotAnimation.SetAnimation("bot1_attack_idle_right", true);
                    }

                }
                else
                {

                    BotAnimation.SetAnimation("bot1_move_left", true);
                    Position.X -= 2;
                    if (Position.X <= InitialLocation.X)
                    {
                        Position.X = InitialLocation.X;
                        GoingRight = true;
                        TurnAround = true;
                        TurnCount = 0;
                        BotAnimation.SetAnimation("bot1_attack_idle_left", true);

                    }


                }

            }

        }


        private void DoCombat(Sprite player)
        {

            // AquireEnemy runs first on every combat update, so LastSeenCount keeps growing while
            // the player is hidden. After more than 120 updates without a sighting, the bot
            // wanders again in the same update.
            if (!AquireEnemy(player) && LastSeenCount > 120)
            {
                MyState = 0;
                DoWander(player);
                IsAttacking = false;
                WasAttacking = false;
                return;
            }
            // Because AttackCoolDown starts at 0, the first attack begins on the first combat
            // update. Each attack faces the player and plays once; its "firebullet" event launches
            // the shot, and AnimationFinished ends the attack.
            if (IsDieing == false && IsAttacking == false &&  AttackCoolDown <= 0)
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
            else if (IsAttacking == false && IsDieing == false)
            {
                if (player.Position.X > Position.X)
                {
                    BotAnimation.SetAnimation("bot1_attack_idle_right", true);
                }
                else
                {
                    BotAnimation.SetAnimation("bot1_attack_idle_left", true);
                }
            }

            // Counts down on every combat update, including updates spent in an attack animation.
            AttackCoolDown--;

        }



        private bool AquireEnemy(Sprite player)

        {
            // Distances are in pixels and cell coordinates in 32-pixel tiles; the player's cell is
            // taken 6 pixels above its Position.
            int dx = (int)(Math.Abs(Position.X - player.Position.X));
            int dy = (int)(Math.Abs(Position.Y - player.Position.Y));
            int csx = (int)Position.X / 32;
            int csy = (int)Position.Y / 32;
            int psx = (int)player.Position.X / 32;
            int psy = (int)(player.Position.Y - 6) / 32;
            int dWid = 340;
            int dHei = 150;


            LastSeenCount++;
            // Until it has seen the player, the bot only notices the player on its GoingRight
            // side; once it has, it tracks in both directions.
            if (SeenPlayer == false)
            {
                if (GoingRight && player.Position.X < Position.X)
                {
                    return false;
                }
                if (GoingRight == false && player.Position.X > Position.X)
                {
                    return false;
                }
            }

            // The window is 340 by 150 pixels while the player is seen and shrinks to 240 by 70
            // otherwise; for example, a player 300 pixels away keeps an existing sighting but
            // cannot start one.
            if (SeenPlayer == false)
            {

                //tunnel vision
                dWid = 240;
                dHei = 70;
            }


            if (dx < dWid && dy < dHei)
            {
                if (LOS(csx, csy, psx, psy))
                {
                    SeenPlayer = true;
                    LastSeenCount = 0;
                    return true;
                }
                // A second line is tried from one cell above the bot, so a single blocking tile on
                // the lower line does not hide the player.
                if (LOS(csx, csy - 1, psx, psy))
                {
                    SeenPlayer = true;
                    LastSeenCount = 0;
                    return true;
                }
            }
            // Any failure clears SeenPlayer, so the next check falls back to the narrow, one-sided
            // rules.
            SeenPlayer = false;
            return false;
        }

        public override void UpdateCreature(Sprite player)
        {
            // Shots, the shot animation and the explosion update before the Alive check, so shots
            // already fired keep flying after the bot dies.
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

                case 0:
                    DoWander(player);
                    break;
                case 1:
                    DoCombat(player);
                    break;
            }
        }
    }
}
