/*
 * Runs a floor-mounted gun enemy. While the player is within 150 pixels vertically and 350
 * horizontally, it plays an attack animation toward the player's side. Named events in that
 * animation fire bullets and open or close the window in which the gun can be damaged. Bullets
 * come from a fixed pool of four that UpdateCreature moves each update and tests against crates,
 * solid tiles and a 500-pixel range, while HandleBulletPlayerCollision removes those that touch
 * the player. One shared explosion animation marks whichever bullet ended last, and five points of
 * damage taken while vulnerable start the death animation, whose end awards 3000 points.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using NorriNex;

using RobotRiot;
using RobotRiot.Misc;
using RobotRiot.Tile_Engine;

namespace RobotRiot
{
    public class GunFloor : Creature
    {
        /// <summary>
        /// Animation set that drives the gun body; its finish and event callbacks are
        /// AnimationFinished and AnimationEvent, so attack state and firing follow its timeline.
        /// </summary>
        OdinAnimationSet GunAnimation;
        /// <summary>
        /// Single explosion shared by every bullet; each SetAnimation("Explode") restarts it at
        /// ExplosionLocation, so only the latest explosion is shown.
        /// </summary>
        OdinAnimationSet ExplosionAnimation;
        /// <summary>
        /// Offset from Position, not world coordinates: with X and Y of -32 and size 32, the damage
        /// box spans from 32 pixels left of and above Position up to Position itself.
        /// </summary>
        DRRectangle CollisionRect;
        Vector2 ExplosionLocation;

        /// <summary>
        /// Set when an attack animation starts and cleared only by AnimationFinished, so
        /// UpdateCreature cannot start a new attack in the middle of one.
        /// </summary>
        bool IsAttacking = false;
        bool IsAttackRight = false;
        /// <summary>
        /// Remaining health; starts at 5 and drops by the attack's damage only while vunerable is
        /// true.
        /// </summary>
        int Hits;
        /// <summary>
        /// Once set, further attacks are ignored, and the next animation finish marks the gun dead
        /// instead of returning it to Idle.
        /// </summary>
        bool IsDieing;

        /// <summary>
        /// Toggled by the "vunerable" and "invunerable" animation events and cleared when an
        /// animation finishes; damage lands only while it is true.
        /// </summary>
        bool vunerable;

        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            return false;
        }

        public override bool BackgroundRender()
        {
            return true;
        }

        /// <summary>
        /// Reusable bullet pool, filled with four bullets in the constructor; a bullet is in flight
        /// while its Alive flag is set.
        /// </summary>
        List<GenericBullet> MyShots = new List<GenericBullet>();

        public GunFloor(SpriteSheet tex, Vector2 position) : base(tex, position, Vector2.Zero, 0)
        {
            IsAttacking = false;
            IsAttackRight = false;
            IsDieing = false;
            vunerable = false;

            // Both callbacks are wired here, so events placed in the GunFloor animation data
            // decide when bullets fire and when the gun can be hurt.
            GunAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\GunFloor", tex, AnimationFinished, AnimationEvent);
            ThemeAtlas = tex;
            Alive = true;
            IsAttackRight = false;
            GunAnimation.SetAnimation("Idle", true);
            Hits = 5;

            ExplosionAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\CircleExplosionBig", tex, null, null);
            CollisionRect = new DRRectangle(-32, -32, 32, 32);

            for (int i = 0; i < 4; i++)
            {
                GenericBullet bul = new GenericBullet();
                MyShots.Add(bul);
            }
 
        }

        public override void DrawForeGround(Camera cam)
        {
            
            for (int i = 0; i < MyShots.Count; i++)
            {
                if (MyShots[i].Alive)
                {
                    DRRectangle src;
                    // Each bullet sprite faces its direction of travel, chosen by the sign of
                    // Velocity.X; a velocity of zero picks the right-facing sprite.
                    if (MyShots[i].Velocity.X < 0)
                    {
                        src = ThemeAtlas.GetSourceRectangle("gun_shot4_left");
                    }
                    else
                    {
                        src = ThemeAtlas.GetSourceRectangle("gun_shot4_right");
                    }
                    Point drawLoc = Point.Zero;
                    drawLoc.X = MyShots[i].Location.X - cam.position.X;
                    drawLoc.Y = MyShots[i].Location.Y - cam.position.Y;
                    Textures.draw(ThemeAtlas.Texture, drawLoc, src);
                }

            }

            Vector2 explosionPos = Vector2.Zero;
            explosionPos.X = ExplosionLocation.X;
            explosionPos.Y = ExplosionLocation.Y;

            ExplosionAnimation.Animate(cam, explosionPos);
        }

        public override void Draw(Camera cam)
        {
            GunAnimation.Animate(cam, Position);
        }

        /// <summary>
        /// Takes the first bullet whose Alive is false; if all four are flying, slot 0 is taken
        /// over and restarted from the gun, which cuts that shot short.
        /// </summary>
        private void FireBullet(bool right)
        {
            GenericBullet bul=null;
            for (int i = 0; i < MyShots.Count; i++)
            {
                if (MyShots[i].Alive == false)
                {
                    bul = MyShots[i];
                    break;
                }
            }

            if (bul == null)
            {
                bul = MyShots[0];
            }

            // Spawns 24 pixels above Position and 46 pixels to the firing side, moving 14 pixels
            // per update; for a gun at (400, 300) firing right, the bullet starts at (446, 276).
            bul.Location.Y = (int)Position.Y - 24;

            int offset=0;
            if (right)
            {
                offset = 46;
                bul.Velocity.X = 14f;
            }
            else
            {
                offset = -46;
                bul.Velocity.X = -14f;

            }

            bul.Location.X = (int)Position.X + offset;
            bul.Alive = true;
            
            // The collision box is the full 36 by 6 bullet, placed at its top-left Location;
            // UpdateBullets moves the box along with the bullet each update.
            bul.CollisionRect.Width = 36;
            bul.CollisionRect.Height = 6;

            bul.CollisionRect.X = bul.Location.X;
            bul.CollisionRect.Y = bul.Location.Y;

            // Resetting Traveled restarts the 500-pixel range count used by UpdateBullets.
            bul.Traveled = 0;
        }

        /// <summary>
        /// Ends a bullet at the first thing it meets. Crates are tried first: a hit crate takes 3
        /// damage and stops the search. After that, the map tiles under the bullet are scanned row
        /// by row.
        /// </summary>
        private void BulletCollisions(GenericBullet bullet)
        {
            TileMap MyMap = DataRegistry.CurrentTileMap;
            byte[,] Heightmap = DataRegistry.CurrentHeigthMap;
            for (int i = 0; i < MyMap.Crates.Count; i++)
            {
                if (MyMap.Crates[i].Alive)
                {
                    if (MyMap.Crates[i].HandlePlayerAttackCollision(bullet.CollisionRect, true, bullet.Velocity.X, 3))
                    {
                        bullet.Alive = false;
                        ExplosionLocation.X = bullet.Location.X;
                        ExplosionLocation.Y = bullet.Location.Y;
                        ExplosionAnimation.SetAnimation("Explode", false);
                        return;
                    }
                }
            }

            // Tile columns tileX1 to tileX2 and rows tileY1 to tileY2 under the 36 by 6 bullet,
            // with 32-pixel tiles; m runs over rows and n over columns.
            int tileX1 = bullet.Location.X / 32;
            // For a bullet at (100, 200), this gives columns 3 to 4 and row 6 only.
            int tileX2 = (bullet.Location.X + 36) / 32;

            int tileY1 = bullet.Location.Y / 32;
            int tileY2 = (bullet.Location.Y + 6) / 32;

            int hit = 0;
            DRRectangle rect = DRRectangle.Empty;
            for (int m = tileY1; m <= tileY2; m++)
            {
                for (int n = tileX1; n <= tileX2; n++)
                {
                    // These defaults stand for cells that are not read, so the Unknown test below
                    // skips them.
                    Tile cur = new Tile();
                    cur.walkable = Tile_Engine.Walkability.Unknown;
                    cur.tile_id = -1;

                    bool valid = true;

                    // Tiles past the right or bottom edge are skipped; negative columns or rows
                    // set valid false and are skipped too.
                    if (n <= MyMap.mapWidth - 1 && m <= MyMap.mapHeight - 1)
                    {
                        if (n < 0)
                        {
                            valid = false;
                        }
                        else if (m < 0 || m > MyMap.mapHeight - 1)
                        {
                            valid = false;
                        }
                        else
                        {
                            cur = MyMap.mapLayers[0].GetCellIndex(n, m);
                        }

                        if (valid && (cur.walkable != Walkability.Unknown))
                        {
                            rect.X = n << 5;
                            rect.Y = m << 5;
                            rect.Width = 32;
                            rect.Height = 32;
                            // The overlap test uses a 23 by 5 box at the bullet's position;
                            // GetIntersectionDepth returns zero when the boxes do not overlap, so
                            // a nonzero X depth means they do.
                            Vector2 depth = Collisions.GetIntersectionDepth(new DRRectangle(bullet.Location.X, bullet.Location.Y, 23, 5), rect);
                            if ((depth.X > 0) || (depth.X < 0))
                            {
                                // hit is the pixel column inside the tile, used to look up the
                                // tile's height profile. A negative depth means the bullet's
                                // centre lies left of the tile's centre, so the bullet's front end
                                // is measured from the tile's left edge; otherwise its left end
                                // is. A bullet at X 150 against column 4 gives 150 - 128 = 22.
                                if (depth.X < 0)
                                {
                                    hit = Math.Abs(bullet.Location.X + 36 - (n * 32));
                                }
                                else
                                {
                                    hit = Math.Abs(bullet.Location.X - (n * 32));
                                }

                                // Keeps the column inside the 0 to 31 range of a heightmap row.
                                if (hit >= 32)
                                {
                                    hit = 31;
                                }
                                // Heightmap rows are indexed by tile_id minus one, matching the
                                // one-based ids that TileLayer.DrawLayer turns into atlas indexes.
                                int height = Heightmap[cur.tile_id - 1, hit];

                                if (height > 0 && cur.walkable == Walkability.Solid)
                                {
                                    // surfaceY is the top of the solid part of the tile; for row
                                    // m = 10 and height 8 it is 10*32 + 24 - 32 = 312.
                                    int mod = 32 - height;
                                    float surfaceY = m * 32 + mod - 32;

                                    // Explodes only when the bullet is more than 25 pixels above
                                    // or below the solid surface; bullets nearer the surface fly
                                    // on.
                                    if (Math.Abs(bullet.Location.Y - surfaceY) > 25f)
                                    {
                                        ExplosionLocation.X = bullet.Location.X;
                                        // The explosion is shifted 25 pixels ahead for
                                        // right-moving bullets and 12 pixels back for left-moving
                                        // ones.
                                        if (bullet.Velocity.X > 0)
                                        {
                                            ExplosionLocation.X += 25;
                                        }
                                        else
                                        {
                                            ExplosionLocation.X -= 12;
                                        }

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
        /// Moves each live bullet by its velocity truncated to whole pixels and tracks the signed
        /// distance in Traveled. At 14 pixels per update, a bullet passes the 500 limit on its 36th
        /// update (504) and explodes where it is.
        /// </summary>
        private void UpdateBullets()
        {
            for (int i = 0; i < MyShots.Count; i++)
            {
                if (MyShots[i].Alive)
                {
                    MyShots[i].Location.X += (int)MyShots[i].Velocity.X;

                    MyShots[i].Traveled += (int)MyShots[i].Velocity.X;

                    MyShots[i].CollisionRect.X = MyShots[i].Location.X;
                    MyShots[i].CollisionRect.Y = MyShots[i].Location.Y;

                    if (MyShots[i].Traveled > 500 || MyShots[i].Traveled < -500)
                    {
                        ExplosionLocation.X = MyShots[i].Location.X;
                        ExplosionLocation.Y = MyShots[i].Location.Y;
                        ExplosionAnimation.SetAnimation("Explode", false);
                        MyShots[i].Alive = false;
                    }

                    // A bullet just killed by range is not tested again.
                    if (MyShots[i].Alive)
                    {
                        BulletCollisions(MyShots[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Called at the end of each gun animation. After a death animation, the gun is marked
        /// dead, switches to the looping Death Idle and awards 3000 points, shown as a floating
        /// score 30 pixels above it. Any other animation returns the gun to looping Idle and ends
        /// both the attack and its vulnerable window.
        /// </summary>
        private void AnimationFinished()
        {
            if (IsDieing)
            {
                Alive = false;
                GunAnimation.SetAnimation("Death Idle", true);
                DataRegistry.Score.AddScore(3000);

                Vector2 pos = Vector2.Zero;
                pos.X = Position.X;
                pos.Y = Position.Y - 30;
                DataRegistry.ScoreDisplayEngine.AddFloatingScore(3000, pos);
            }
            else
            {
                GunAnimation.SetAnimation("Idle", true);
                IsAttacking = false;
                vunerable = false;
            }         
        }

        /// <summary>
        /// Event names not matched here are ignored.
        /// </summary>
        private void AnimationEvent(OdinAnimationSet animation, OdinEvent e)
        {
            if (e.name == "shoot left")
            {
                FireBullet(false);
            }
            else if (e.name == "shoot right")
            {
                FireBullet(true);
            }
            else if (e.name == "vunerable")
            {
                vunerable = true;
            }
            else if (e.name == "invunerable")
            {
                vunerable = false;
            }
        }

        /// <summary>
        /// Damages the gun only when the attack box overlaps its damage box while vunerable is set.
        /// A non-fatal hit plays the take-hit reaction and a fatal one plays the death explosion.
        /// Returns true only for an overlap during the vulnerable window, and false once the gun is
        /// dead or dying.
        /// </summary>
        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {
            if (!Alive)
                return false;

            if (IsDieing)
                return false;

            // CollisionRect is shifted by Position to give the damage box in world space.
            bool isColliding = RobotRiot.Misc.Collisions.BoundingBoxCheck(rect, new DRRectangle((int)Position.X + CollisionRect.X, (int)Position.Y + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height));
            
            if (isColliding && vunerable)
            {
                Hits -= dmg;

                if (Hits <= 0)
                {
                    AudioManager.PlayCue("smallexplosion");
                    IsDieing = true;

                    GunAnimation.SetAnimation("Death Explosion", false);
                }
                else
                {
                    GunAnimation.SetTakeHit();
                }
            }

            if (!vunerable)
                return false;

            return isColliding;
        }

        /// <summary>
        /// Each live bullet that overlaps the player's box is removed and adds 3 damage, so two
        /// bullets landing in the same update return 6; the explosion is centred on the player's
        /// box.
        /// </summary>
        public override int HandleBulletPlayerCollision(DRRectangle rect)
        {
            int tempdmg = 0;

            for (int i = 0; i < MyShots.Count; i++)
            {
                if (MyShots[i].Alive)
                {
                    if (RobotRiot.Misc.Collisions.BoundingBoxCheck(rect, MyShots[i].CollisionRect))
                    {
                        ExplosionLocation.X = rect.X + (rect.Width / 2);
                        ExplosionLocation.Y = rect.Y + (rect.Height / 2);
                        ExplosionAnimation.SetAnimation("Explode", false);
                        MyShots[i].Alive = false;
                        tempdmg += 3;
                    }
                }
                
            }
            return tempdmg;
        }

        /// <summary>
        /// A fresh reset revives the gun with full health, starts the Attack Right animation and
        /// clears every bullet; any other reset only restores health.
        /// </summary>
        public override void Reset(bool fresh)
        {
            if (fresh)
            {
                Alive = true;
                Hits = 5;
                GunAnimation.SetAnimation("Attack Right", false);
                IsDieing = false;
                for (int i = 0; i < MyShots.Count; i++)
                {
                    MyShots[i].Alive = false;
                }
            }
            else
            {
                Hits = 5;
            }
        }

        /// <summary>
        /// Bullets and both animations advance before the player check. A new attack starts only
        /// when none is running and aims at the player's side; a player at the same X as the gun
        /// gets the left attack.
        /// </summary>
        public override void UpdateCreature(Sprite player)
        {
            UpdateBullets();

            ExplosionAnimation.Update();
            GunAnimation.Update();

            if ((Math.Abs(Position.Y - player.Position.Y) < 150) &&
                (Math.Abs(Position.X - player.Position.X) < 350) &&
                (IsAttacking == false))
            {
                if (player.Position.X > Position.X)
                {
                    IsAttackRight = true;
                    GunAnimation.SetAnimation("Attack Right", false);
                }
                else
                {
                    IsAttackRight = false;
                    GunAnimation.SetAnimation("Attack Left", false);
                }
                
                IsAttacking = true;
            }

        }
    }
}
