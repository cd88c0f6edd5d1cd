/*
 * Drives a flying enemy robot through three states (wander, combat and guard) and keeps a fixed
 * pool of seven bullets. Each update first advances the bullets and the explosion effect, even
 * after the bot has died, and then runs the handler for the current state. A handler that changes
 * state calls the new handler directly, so the new state acts in the same frame. Sighting combines
 * a range box that depends on facing with a tile-stepping line-of-sight walk. An attack only
 * starts an animation; the bullet is fired from the animation-finished callback, which also
 * handles death rewards and the end of patrol turns.
 */
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Tile_Engine;
using RobotRiot.Misc;

namespace RobotRiot
{
    public class RedEnemyBot1 : Creature
    {
        OdinAnimationSet BotAnimation;
        OdinAnimationSet ExplosionAnimation;
        DRRectangle CollisionRect;
        /// <summary>
        /// A single explosion effect is shared by all bullets; each impact moves it and restarts
        /// it, so overlapping impacts show only the latest.
        /// </summary>
        Vector2 ExplosionLocation;
        /// <summary>
        /// Left end of the patrol; wander moves X between this value and this value plus Distance.
        /// </summary>
        Vector2 InitialLocation;
        System.Collections.Generic.List<GenericBullet> MyShots;
        bool GoingRight;
        bool SeenPlayer;
        bool IsAttacking;
        int AttackCoolDown;
        int Distance;
        bool IsAttackRight;
        /// <summary>
        /// Set at a patrol end while the one-shot turn animation plays; it blocks movement and
        /// sighting until AnimationFinished clears it.
        /// </summary>
        bool TurnAround;
        /// <summary>
        /// Stays true from the start of an attack until AnimationFinished, which uses it to fire
        /// exactly one bullet.
        /// </summary>
        bool WasAttacking;
        int Hits;
        int AttackDelay;
        bool IsDieing;
        int MyState;
        static class MyStates { public const int Wander = 0, Combat = 1, Guard = 2; }
        /// <summary>
        /// Frames spent guarding; guard gives up and returns to wander at 50.
        /// </summary>
        int GuardTimer;
        /// <summary>
        /// Counts AquireEnemy calls since the last sighting; combat falls back to guard once it
        /// exceeds 120.
        /// </summary>
        int LastSeenCount;

        public RedEnemyBot1(SpriteSheet tex, Vector2 position, int distance) : base(tex, position, Vector2.Zero, 0)
        {
            IsAttacking = false;
            AttackCoolDown = 0;
            IsAttackRight = false;
            IsDieing = false;
            GuardTimer = 0;
            LastSeenCount = 0;
            Distance = distance;
            BotAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\Enemybot1", tex, new OdinAnimationSet.AnimationFinishedCallBack(this.AnimationFinished), null);
            ExplosionAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\SmallEnergyExplosion", tex, null, null);
            this.ThemeAtlas = tex;
            base.Alive = true;
            SeenPlayer = false;
            GoingRight = true;
            InitialLocation.X = position.X;
            InitialLocation.Y = position.Y;
            BotAnimation.SetAnimation("Fly Right", true);
            MyState = MyStates.Wander;
            Hits = 5;
            AttackDelay = 20;
            // Offsets are relative to Position, giving a 30 by 30 box from -15 to 15 on each axis.
            CollisionRect = new DRRectangle(-15, -15, 30, 30);
            MyShots = new System.Collections.Generic.List<GenericBullet>();
            // Seven bullets are allocated once and reused; FireBullet never grows the list.
            for (int a = 0; a < 7; a++)
            {
                GenericBullet gb = new GenericBullet();
                MyShots.Add(gb);
            }
            IsAttacking = false;
            WasAttacking = false;
            TurnAround = false;
        }

        public override void Draw(Camera cam)
        {
            DRRectangle source = DRRectangle.Empty;
            Point loc = Point.Zero;

            // Bullets are drawn before the alive check, so shots already in flight stay visible
            // after the bot dies.
            for (int a = 0; a < MyShots.Count; a++)
            {
                if (MyShots[a].Alive == true)
                {
                    if (MyShots[a].Velocity.X < 0)
                    {
                        source = ThemeAtlas.GetSourceRectangle("enemy1_bullet_left");
                    }
                    else
                    {
                        source = ThemeAtlas.GetSourceRectangle("enemy1_bullet_right");
                    }
                    // Bullet locations are world pixels; subtracting the camera position gives
                    // screen coordinates.
                    loc.X = MyShots[a].Location.X - cam.position.X;
                    loc.Y = MyShots[a].Location.Y - cam.position.Y;
                    Textures.draw(ThemeAtlas.Texture, loc, source);
                }
            }
            if (Alive == false) return;
            BotAnimation.Animate(cam, Position);
            ExplosionAnimation.Animate(cam, ExplosionLocation);
        }

        /// <summary>
        /// Takes the first dead bullet in the pool; if all seven are in flight, bullet 0 is pulled
        /// back mid-flight and reused.
        /// </summary>
        void FireBullet()
        {
            GenericBullet g = null;
            int a;
            for (a = 0; a < MyShots.Count; a++)
            {
                if (MyShots[a].Alive == false)
                {
                    g = MyShots[a];
                    break;
                }
            }
            if (g == null) g = MyShots[0];

            // The shot spawns 8 px above centre and 14 px toward the attack side, and moves 8 px
            // per frame along X only.
            g.Location.Y = (int)(Position.Y -8);
            int flip = 0;
            if (IsAttackRight == true)
            {
                flip = 14;
                g.Velocity.X = 8;
            }
            else
            {
                flip = -14;
                g.Velocity.X = -8;
            }
            g.Location.X = (int)(Position.X + flip);
            g.Alive = true;
            // The hit box is 23 by 5, anchored at the bullet's top-left location; this matches the
            // size BulletCollisions hard-codes.
            g.CollisionRect.Width = 23;
            g.CollisionRect.Height = 5;
            g.CollisionRect.X = g.Location.X;
            g.CollisionRect.Y = g.Location.Y;
            g.Traveled = 0;
            // Cooldown is the base delay plus a random extra, and DoCombat counts it down each
            // combat frame.
            AttackCoolDown = AttackDelay + DataRegistry.Rand.Next(27);
        }

        /// <summary>
        /// Crates are tested first, and the first crate hit ends the bullet. Otherwise every tile
        /// cell that the 23 by 5 box overlaps is sampled against the height map.
        /// </summary>
        void BulletCollisions(GenericBullet bullet)
        {
            TileMap map = DataRegistry.CurrentTileMap;
            byte[,] heights = DataRegistry.CurrentHeigthMap;
            for (int a = 0; a < map.Crates.Count; a++)
            {
                if (map.Crates[a].Alive == false) continue;
                // The bullet hits the crate as a 1-damage attack, with its X velocity passed as
                // the attack velocity.
                if (map.Crates[a].HandlePlayerAttackCollision(bullet.CollisionRect, true, bullet.Velocity.X, 1) == true)
                {
                    bullet.Alive = false;
                    ExplosionLocation.X = bullet.Location.X;
                    ExplosionLocation.Y = bullet.Location.Y;
                    ExplosionAnimation.SetAnimation("Explode", false);
                    return;
                }
            }

            // Pixel-to-tile indices with 32 px cells; for example, a bullet at X=60 spans columns
            // 1 (60/32) and 2 (83/32).
            int checkX1 = bullet.Location.X / 32;
            int checkX2 = (bullet.Location.X + 23) / 32;
            int checkY1 = bullet.Location.Y / 32;
            int checkY2 = (bullet.Location.Y + 5) / 32;
            int checkOffs = 0;

            DRRectangle CheckRect = DRRectangle.Empty;

            for (int i = checkY1; i <= checkY2; i++)
            {
                for (int j = checkX1; j <= checkX2; j++)
                {
                    Tile index = new Tile();
                    index.walkable = Walkability.Unknown;
                    index.tile_id = -1;
                    bool SetTile = true;

                    // Cells past the right or bottom edge are skipped by this test, and negative
                    // columns or rows are skipped by leaving SetTile false.
                    if (j <= (map.mapWidth - 1) && i <= (map.mapHeight - 1))
                    {
                        if (j < 0)
                        {
                            SetTile = false;
                        }
                        else if (i < 0 || i > (map.mapHeight - 1))
                        {
                            SetTile = false;
                        }
                        else
                        {
                            index = map.mapLayers[0].GetCellIndex(j, i);
                        }
                        if (SetTile == true && index.walkable != Walkability.Unknown)
                        {
                            // Pixel rectangle of the cell; j << 5 equals j * 32.
                            CheckRect.X = j << 5;
                            CheckRect.Y = i << 5;
                            CheckRect.Width = DataRegistry.TileSize;
                            CheckRect.Height = DataRegistry.TileSize;
                            Vector2 f = Collisions.GetIntersectionDepth(new DRRectangle(bullet.Location.X, bullet.Location.Y, 23, 5), CheckRect);
                            // Only cells with a nonzero horizontal overlap are sampled.
                            if (f.X > 0 || f.X < 0)
                            {
                                // checkOffs is the column inside the tile used to read the height.
                                // It is measured from the bullet's right edge when the depth is
                                // negative and from its left edge otherwise. For example, right
                                // edge 83 in column 2 gives 83-64=19.
                                if (f.X < 0)
                                {
                                    checkOffs = System.Math.Abs((bullet.Location.X + 23) - j * DataRegistry.TileSize);
                                }
                                else
                                {
                                    checkOffs = System.Math.Abs(bullet.Location.X - (j * DataRegistry.TileSize));
                                }
                                // Caps the sample column so it stays inside the height-map row.
                                if (checkOffs >= DataRegistry.TileSize) checkOffs = DataRegistry.TileSize - 1;
                                // Height-map rows are indexed by tile_id - 1, so tile ids here are
                                // expected to start at 1.
                                int height = heights[index.tile_id - 1, checkOffs];
                                if (height > 0 && index.walkable == Walkability.Solid)
                                {
                                    // With 32 px tiles, row 3 and height 10 give y=22 and
                                    // Test=96+22-32=86. The bullet explodes only when its Y is
                                    // more than 25 px from that value.
                                    int y = DataRegistry.TileSize - height;
                                    float Test = ((i * DataRegistry.TileSize) + y) - DataRegistry.TileSize;
                                    if (System.Math.Abs(bullet.Location.Y - Test) > 25)
                                    {
                                        ExplosionLocation.X = bullet.Location.X;
                                        ExplosionLocation.Y = bullet.Location.Y;
                                        ExplosionAnimation.SetAnimation("Explode", false);
                                        bullet.Alive = false;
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
        /// Moves each live bullet along X and accumulates signed distance, so a shot expires past
        /// 500 px in either direction.
        /// </summary>
        void UpdateBullets()
        {
            for (int a = 0; a < MyShots.Count; a++)
            {
                if (MyShots[a].Alive == true)
                {
                    MyShots[a].Location.X += (int)MyShots[a].Velocity.X;
                    MyShots[a].Traveled += (int)MyShots[a].Velocity.X;
                    MyShots[a].CollisionRect.X = MyShots[a].Location.X;
                    MyShots[a].CollisionRect.Y = MyShots[a].Location.Y;
                    // At 8 px per frame, Traveled reaches 504 on the 63rd frame, which expires the
                    // shot.
                    if (MyShots[a].Traveled > 500 || MyShots[a].Traveled < -500)
                    {
                        ExplosionLocation.X = MyShots[a].Location.X;
                        ExplosionLocation.Y = MyShots[a].Location.Y;
                        ExplosionAnimation.SetAnimation("Explode", false);
                        MyShots[a].Alive = false;
                    }
                    // This still runs when the range check just killed the bullet, because
                    // BulletCollisions does not test Alive.
                    BulletCollisions(MyShots[a]);
                }
            }
        }

        /// <summary>
        /// Callback handed to BotAnimation's loader. What it does depends on which flag is set:
        /// dying completes the death, attacking fires the shot, and turning ends the patrol pause.
        /// </summary>
        void AnimationFinished()
        {
            TileMap map = DataRegistry.CurrentTileMap;
            if (IsDieing == true)
            {
                Alive = false;
                DataRegistry.Score.AddScore(1500);
                DataRegistry.ScoreDisplayEngine.AddFloatingScore(1500, new Vector2(Position.X, Position.Y - 15));
                IsDieing = false;
                // The two rolls are independent: 40% gives a wrench, and otherwise a further 60%
                // roll gives a diamond. Overall that is 40% wrench, 36% diamond (0.6 × 0.6) and
                // 24% nothing.
                if (DataRegistry.Rand.NextDouble() < .40)
                {
                    map.Creatures.Add(new Wrench(ThemeAtlas, new Vector2(Position.X, Position.Y)));
                }
                else if (DataRegistry.Rand.NextDouble() < .60)
                {
                    map.Creatures.Add(new BlueDiamond(ThemeAtlas, new Vector2(Position.X, Position.Y), true));
                }
                return;
            }
            // The bullet leaves at the end of the attack animation, in the direction DoCombat
            // chose when the attack started.
            if (WasAttacking == true)
            {
                IsAttacking = false;
                WasAttacking = false;
                FireBullet();
            }
            // Clearing TurnAround lets DoWander resume moving and looking for the player.
            if (TurnAround == true)
            {
                TurnAround = false;
                IsAttacking = false;
                WasAttacking = false;
            }
        }

        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {
            // Dead or dying bots ignore further hits, so death rewards are paid only once.
            if (Alive == false || IsDieing == true) return false;
            bool collides = Collisions.BoundingBoxCheck(rect
                                           , new DRRectangle((int)Position.X + CollisionRect.X
                                                             , (int)Position.Y + CollisionRect.Y
                                                             , (int)CollisionRect.Width
                                                             , (int)CollisionRect.Height));
            if (collides == true)
            {
                Hits -= dmg;
                if (Hits <= 0)
                {
                    AudioManager.PlayCue("smallexplosion");
                    IsDieing = true;
                    // A positive attack velocity plays the left-facing death and any other value
                    // the right-facing one. AnimationFinished then finishes the death.
                    if (velocity > 0)
                    {
                        BotAnimation.SetAnimation("Die Left", false);
                    }
                    else
                    {
                        BotAnimation.SetAnimation("Die Right", false);
                    }
                }
                else
                {
                    // A hit the bot survives makes it notice the player and enter combat even
                    // without line of sight.
                    SeenPlayer = true;
                    BotAnimation.SetTakeHit();
                    LastSeenCount = 0;
                    MyState = MyStates.Combat;
                }
            }
            return collides;
        }

        /// <summary>
        /// Reports body overlap only; contact does no damage to the bot.
        /// </summary>
        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            if (Alive == false || IsDieing == true) return false;
            bool collides = Collisions.BoundingBoxCheck(rect
                                           , new DRRectangle((int)Position.X + CollisionRect.X
                                                             , (int)Position.Y + CollisionRect.Y
                                                             , (int)CollisionRect.Width
                                                             , (int)CollisionRect.Height));
            return collides;
        }

        /// <summary>
        /// Every live bullet that overlaps the player box is consumed and counted, so several hits
        /// in one frame return more than 1. The explosion moves to the centre of the player box.
        /// </summary>
        public override int HandleBulletPlayerCollision(DRRectangle rect)
        {
            int hitCount = 0;
            for (int a = 0; a < MyShots.Count; a++)
            {
                if (MyShots[a].Alive == true)
                {
                    if (Collisions.BoundingBoxCheck(rect, MyShots[a].CollisionRect))
                    {
                        MyShots[a].Alive = false;
                        ExplosionLocation.X = rect.X + (rect.Width / 2);
                        ExplosionLocation.Y = rect.Y + (rect.Height / 2);
                        ExplosionAnimation.SetAnimation("Explode", false);
                        hitCount += 1;
                    }
                }
            }
            return hitCount;
        }
        /// <summary>
        /// Walks tile cells from (x1,y1) toward (x2,y2) along the longer axis, one cell at a time.
        /// Any cell with a known walkability, or any live crate overlapping the cell, blocks sight.
        /// The loop stops when i reaches x, so the target cell itself is never tested.
        /// </summary>
        bool LOS(int x1, int y1, int x2, int y2)
        {
            TileMap map = DataRegistry.CurrentTileMap;
            int xstep;           // the step on x axis
            int y = y2 - y1,
            x = x2 - x1; // the distance to the target
            bool steep;

            // For steep lines the axes are swapped: x then holds the row delta, and slope becomes
            // the column change per row.
            if (System.Math.Abs(y) > System.Math.Abs(x))
            {
                int tmp = y;
                y = x;
                x = tmp;
                steep = true;
            }
            else
            {
                steep = false;
            }
            if (x < 0)
                xstep = -1;
            else
                xstep = 1;
            float slope;
            // x can only be zero when both deltas are zero; the loop then does not run and sight
            // counts as clear.
            if (x == 0)
                slope = y;
            else
                slope = (float)y / x;
            if (steep == true)
            {
                int i = 0;
                while (i != x)
                {
                    // The column is x1 + i*slope truncated, and the row steps by one; for example,
                    // (0,0) to (2,4) visits rows 0 to 3 at columns 0, 0, 1, 1.
                    if (map.mapLayers[0].GetCellIndex((int)(x1 + (i * slope)), y1 + i).walkable != Walkability.Unknown) return false;
                    for (int a = 0; a < map.Crates.Count; a++)
                    {
                        Crate g = map.Crates[a];
                        if (g.Alive == true)
                        {
                            // Each crate is treated as a 32 by 32 box centred on its position and
                            // compared with the cell's pixel box.
                            if (Collisions.BoundingBoxCheck(new DRRectangle((int)(x1 + (i * slope)) * 32, (y1 + i) * 32, 32, 32),
                                                            new DRRectangle((int)(g.Position.X -16), (int)(g.Position.Y-16), 32, 32)))
                            {
                                return false;
                            }
                        }
                    }
                    i += xstep;
                }
            }
            else
            {
                int i = 0;
                while (i != x)
                {
                    // For example, (0,0) to (4,2) has slope 0.5 and tests cells (0,0), (1,0),
                    // (2,1) and (3,1).
                    if (map.mapLayers[0].GetCellIndex(x1 + i, (int)(y1 + (i * slope))).walkable != Walkability.Unknown) return false;
                    for (int a = 0; a < map.Crates.Count; a++)
                    {
                        Crate g = map.Crates[a];
                        if (g.Alive == true)
                        {
                            if (Collisions.BoundingBoxCheck(new DRRectangle((x1 + i) * 32, (int)(y1 + (i * slope)) * 32, 32, 32),
                                                            new DRRectangle((int)(g.Position.X - 16), (int)(g.Position.Y - 16), 32, 32)))
                            {
                                return false;
                            }
                        }
                    }
                    i += xstep;
                }
            }
            return true;
        }

        /// <summary>
        /// A fresh reset also returns the bot to its start point facing right and kills its
        /// bullets. A non-fresh reset restores health and wander state in place and leaves Alive,
        /// position and bullets unchanged.
        /// </summary>
        public override void Reset(bool fresh)
        {
            if (fresh == true)
            {
                Alive = true;
                IsAttacking = false;
                Position.X = InitialLocation.X;
                Position.Y = InitialLocation.Y;
                GoingRight = true;
                Hits = 5;
                SeenPlayer = false;
                WasAttacking = false;
                BotAnimation.SetAnimation("Fly Right", true);
                TurnAround = false;
                IsDieing = false;
                MyState = MyStates.Wander;
                for (int a = 0; a < MyShots.Count; a++)
                {
                    MyShots[a].Alive = false;
                }
            }
            else
            {
                SeenPlayer = false;
                Hits = 5;
                MyState = MyStates.Wander;
                BotAnimation.SetAnimation("Fly Right", true);
                TurnAround = false;
                IsDieing = false;
                WasAttacking = false;
                IsAttacking = false;
            }
            LastSeenCount = 0;
        }

        /// <summary>
        /// Moves 2 px per frame between InitialLocation.X and InitialLocation.X + Distance.
        /// Reaching an end clamps the position, flips direction and plays a one-shot idle, which
        /// holds the bot until AnimationFinished clears TurnAround.
        /// </summary>
        void DoWander(Sprite player)
        {
            if (TurnAround == false)
            {
                // Calling DoCombat directly means the switch to combat acts in this same frame.
                if (AquireEnemy(player) == true)
                {
                    MyState = MyStates.Combat;
                    DoCombat(player);
                    return;
                }
            }

            if (TurnAround == false && IsDieing == false)
            {
                if (GoingRight == true)
                {
                    BotAnimation.SetAnimation("Fly Right", true);
                    Position.X += 2;
                    // For example, with start 100 and Distance 50, the bot flies right until
                    // X=150, then left back to 100.
                    if (Position.X >= InitialLocation.X + Distance)
                    {
                        Position.X = InitialLocation.X + Distance;
                        GoingRight = false;
                        TurnAround = true;
                        BotAnimation.SetAnimation("Idle Front", false);
                    }
                }
                else
                {
                    BotAnimation.SetAnimation("Fly Left", true);
                    Position.X -= 2;
                    if (Position.X <= InitialLocation.X)
                    {
                        Position.X = InitialLocation.X;
                        GoingRight = true;
                        TurnAround = true;
                        BotAnimation.SetAnimation("Idle Front", false);
                    }
                }
            }
        }

        /// <summary>
        /// Hovers facing front and looks for the player each frame. With no sighting once the timer
        /// has reached 50, it returns to wander in the same frame.
        /// </summary>
        void DoGuard(Sprite player)
        {
            if (IsDieing == false)
            {
                BotAnimation.SetAnimation("Idle Front", true);
                bool acquired = AquireEnemy(player);

                if (acquired == false && GuardTimer >= 50)
                {
                    MyState = MyStates.Wander;
                    DoWander(player);
                    return;
                }
                else if (acquired == true)
                {
                    MyState = MyStates.Combat;
                    DoCombat(player);
                }
            }
            // The timer counts up even while the bot is dying.
            GuardTimer++;
        }

        void DoCombat(Sprite player)
        {
            // The player is dropped only after more than 120 unseen calls; until then the bot
            // keeps attacking toward the player's current side.
            if (AquireEnemy(player) == false)
            {
                if (LastSeenCount > 120)
                {
                    MyState = MyStates.Guard;
                    GuardTimer = 0;
                    DoGuard(player);
                    IsAttacking = false;
                    WasAttacking = false;
                    return;
                }
            }

            if (IsDieing == false)
            {
                // A new attack needs no attack in progress and an expired cooldown. The bullet
                // itself is fired later, from AnimationFinished.
                if (IsAttacking == false && AttackCoolDown <= 0)
                {
                    if (player.Position.X > Position.X)
                    {
                        BotAnimation.SetAnimation("Attack Right", false);
                        IsAttackRight = true;
                    }
                    else
                    {
                        BotAnimation.SetAnimation("Attack Left", false);
                        IsAttackRight = false;
                    }
                    IsAttacking = true;
                    WasAttacking = true;
                }
                else if (IsAttacking == false && IsDieing == false)
                {
                    // While cooling down, the bot plays the flight loop facing its last attack
                    // direction.
                    if (IsAttackRight == true)
                    {
                        BotAnimation.SetAnimation("Fly Right", true);
                    }
                    else
                    {
                        BotAnimation.SetAnimation("Fly Left", true);
                    }
                }
            }
            // The cooldown falls on every combat frame, including during an attack animation, so
            // it can go negative.
            AttackCoolDown--;
        }

        /// <summary>
        /// Besides answering whether the player is visible, this updates SeenPlayer and
        /// LastSeenCount, so every call changes the bot's state.
        /// </summary>
        bool AquireEnemy(Sprite player)
        {
            int xdif = (int)System.Math.Abs(Position.X - player.Position.X);
            int ydif = (int)System.Math.Abs(Position.Y - player.Position.Y);

            int x1 = (int)(Position.X) / 32;
            int y1 = (int)(Position.Y) / 32;
            int x2 = (int)(player.Position.X) / 32;
            // The target tile row is taken 6 px above the player's position.
            int y2 = ((int)(player.Position.Y - 6) / 32);

            int width = 340;
            int height = 150;

            // Incremented on every call; a successful sighting below zeroes it again.
            LastSeenCount++;

            // Before a sighting the bot only looks in its travel direction, within 240 px
            // horizontally and 70 px vertically. After a sighting it looks both ways within 340 by
            // 150.
            if (SeenPlayer == false && GoingRight == true)
            {
                if (player.Position.X < Position.X)
                {
                    return false;
                }
            }
            else if (SeenPlayer == false && GoingRight == false)
            {
                if (player.Position.X > Position.X)
                {
                    return false;
                }
            }
            if (SeenPlayer == false)
            {
                width = 240;
                height = 70;
            }

            if (xdif < width && ydif < height)
            {
                if (LOS(x1, y1, x2, y2) == true)
                {
                    SeenPlayer = true;
                    LastSeenCount = 0;
                    return true;
                }
                else if (LOS(x1, y1 - 1, x2, y2) == true)
                {
                    SeenPlayer = true;
                    LastSeenCount = 0;
                    return true;
                }
            }
            // Any failure clears SeenPlayer, so the next call falls back to the narrower,
            // one-sided check.
            SeenPlayer = false;
            return false;
        }
        public override void UpdateCreature(Sprite player)
        {
            // Bullets and the explosion update before the alive check, so they play out after the
            // bot dies.
            UpdateBullets();
            ExplosionAnimation.Update();
            if (Alive == false) return;
            BotAnimation.Update();
            switch (MyState)
            {
                case MyStates.Wander:
                    {
                        DoWander(player);
                        break;
                    }
                case MyStates.Combat:
                    {
                        DoCombat(player);
                        break;
                    }
                case MyStates.Guard:
                    {
                        DoGuard(player);
                        break;
                    }
            }
        }
    }
}
