/*
 * Defines a ceiling turret that, on a frame-count timer, plays a one-shot shoot animation whose
 * "shoot" event fires three bullets fanned down-left, down and down-right; the file also holds a
 * small GenericExplosion data holder. The constructor reads the turret's position and timing from
 * the level stream. Each frame UpdateCreature advances the four animations, moves live bullets and
 * runs the on/off timer. Each bullet has its own explosion animation and location. These are set
 * when BulletCollisions finds the bullet meeting solid terrain through the tile map and height
 * map, or when HandleBulletPlayerCollision finds it touching the player and counts the damage.
 * Draw renders the explosions, the turret and the live bullets with the camera offset.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using NorriNex;
using System.IO;
using RobotRiot.Misc;

using RobotRiot.Tile_Engine;
namespace RobotRiot
{
    /// <summary>
    /// Holds the state of one explosion: its location, whether it is playing, its animation and
    /// whether its effect was applied. It has no behaviour of its own, and the constructor starts
    /// it dead at the origin with the effect not done.
    /// </summary>
    public class GenericExplosion
    {
        public Point Location;
        public bool Alive;
        public OdinAnimationSet ExplosionAnimation;
        public bool DoneEffect;

        public GenericExplosion()
        {
            this.DoneEffect = false;
            Alive = false;
            this.Location = Point.Zero;
        }
    }

    public class CeilingTurret : Creature
    {


        /// <summary>
        /// Its "shoot" event fires the bullets and its finish callback is AnimationFinished, both
        /// wired in the constructor.
        /// </summary>
        private OdinAnimationSet TurretAnimation;
        /// <summary>
        /// One explosion set and one location per bullet (1, 2 and 3 pair up), so each bullet's
        /// blast plays independently of the others.
        /// </summary>
        private OdinAnimationSet ExplosionAnimation;
        private OdinAnimationSet ExplosionAnimation2;
        private OdinAnimationSet ExplosionAnimation3;

        private GenericBullet Bullet1;
        private GenericBullet Bullet2;
        private GenericBullet Bullet3;

        private Point ExplosionLocation;
        private Point ExplosionLocation2;
        private Point ExplosionLocation3;

        /// <summary>
        /// Fire timer: while the turret is on, frames are counted in ShutoffCount. When the count
        /// reaches ToggleOffEveryXFrames the turret shoots and goes off for more than OffDelay
        /// frames. A value of 0 means it never starts a shot on its own.
        /// </summary>
        private int ToggleOffEveryXFrames;
        private int OffDelay;
        private int ShutoffCount;
        private bool IsSwitchedOff;
        private bool IsShooting;

        /// <summary>
        /// Pixels per frame along each bullet's unit direction; the constructor ends by setting it
        /// to 10.
        /// </summary>
        private int SHOT_SPEED;

        /// <summary>
        /// A fresh reset puts the turret straight into its off phase with the counter at zero, so
        /// it waits more than OffDelay frames before counting toward the next shot. A non-fresh
        /// reset keeps the timer and the bullets as they are.
        /// </summary>
        public override void Reset(bool fresh)
        {
            if (fresh)
            {
                this.ShutoffCount = 0;
                this.IsSwitchedOff = true;
            }
        }

        /// <summary>
        /// Runs the moment the turret animation reaches its "shoot" event; the turret drops back to
        /// the looping idle animation as the bullets leave.
        /// </summary>
        private void AnimationEvent(OdinAnimationSet animation, OdinEvent e)
        {
            if (e.name == "shoot")
            {
                this.TurretAnimation.SetAnimation("Idle", true);
                FireBullets();
            }
        }
        /// <summary>
        /// Returns to idle only if IsShooting is set, then clears it.
        /// </summary>
        private void AnimationFinished()
        {
            if (IsShooting)
            {
                this.TurretAnimation.SetAnimation("Idle", true);
                IsShooting = false;
            }
        }

        /// <summary>
        /// Spawns all three bullets below the turret. The left one starts 19 px left and 9 down,
        /// the middle one 1 right and 15 down, and the right one 19 right and 9 down. A bullet
        /// still in flight is moved back here and shot again.
        /// </summary>
        private void FireBullets()
        {
            Bullet1.Location.X = (int)Position.X - 19;
            Bullet1.Location.Y = (int)Position.Y + 9;
            Bullet1.Alive = true;

            Bullet2.Location.X = (int)Position.X + 1;
            Bullet2.Location.Y = (int)Position.Y + 15;
            Bullet2.Alive = true;

            Bullet3.Location.X = (int)Position.X + 19;
            Bullet3.Location.Y = (int)Position.Y + 9;
            Bullet3.Alive = true;
        }

        /// <summary>
        /// The four Int32 values must arrive from the stream in this order: x, y, fire interval,
        /// off delay.
        /// </summary>
        public CeilingTurret(SpriteSheet tex, BinaryReader br):base(tex, Vector2.Zero, Vector2.Zero, 0)
        {

            ToggleOffEveryXFrames = 0;
            OffDelay = 0;
            ShutoffCount = 0;
            IsSwitchedOff = false;
            IsShooting = false;
            SHOT_SPEED = 9;

            //The X Y for the turret should have already come in
            int x = br.ReadInt32();
            int y = br.ReadInt32();

            ToggleOffEveryXFrames = br.ReadInt32();
            OffDelay = br.ReadInt32();

            Position.X = x;
            Position.Y = y;

            this.ThemeAtlas = tex;

            Bullet1 = new GenericBullet();
            // Unit directions: 225°, 270° and 315° give about (-0.71, -0.71), (0, -1) and (0.71,
            // -0.71). UpdateBullets subtracts the Y part, so all three travel toward larger Y and
            // fan out.
            Bullet1.Velocity.X = (float)Math.Cos(MathHelper.ToRadians(225.0f));
            Bullet1.Velocity.Y = (float)Math.Sin(MathHelper.ToRadians(225.0f));
            Bullet1.Alive = false;

            Bullet2 = new GenericBullet();
            Bullet2.Velocity.X = (float)Math.Cos(MathHelper.ToRadians(270.0f));
            Bullet2.Velocity.Y = (float)Math.Sin(MathHelper.ToRadians(270.0f));
            Bullet2.Alive = false;

            Bullet3 = new GenericBullet();
            Bullet3.Velocity.X = (float)Math.Cos(MathHelper.ToRadians(315.0f));
            Bullet3.Velocity.Y = (float)Math.Sin(MathHelper.ToRadians(315.0f));
            Bullet3.Alive = false;


            this.TurretAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\CeilingTurret", tex, this.AnimationFinished, this.AnimationEvent);
            this.TurretAnimation.SetAnimation("Idle", true);
            // Three separate copies of the same explosion animation, none with callbacks, so they
            // can play at the same time.
            this.ExplosionAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\CircleExplosionBig", tex, null, null);
            this.ExplosionAnimation2 = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\CircleExplosionBig", tex, null, null);
            this.ExplosionAnimation3 = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\CircleExplosionBig", tex, null, null);

            SHOT_SPEED = 10;
        }

        /// <summary>
        /// Scans the tiles around the bullet. It kills the bullet with an explosion when it meets a
        /// solid tile whose height-map profile at the bullet's column passes the distance test
        /// below.
        /// </summary>
        private void BulletCollisions(GenericBullet bullet)
        {
            // Tile columns and rows touched by the bullet's padded box (5 px before its location,
            // 10 px after), at 32 px per tile. Example: X = 100 gives columns 95/32 = 2 to 110/32
            // = 3.
            int startX = ((bullet.Location.X - 5) / 32);
            int endX = ((bullet.Location.X + 10) / 32);
            int startY = ((bullet.Location.Y - 5) / 32);
            int endY = ((bullet.Location.Y + 10) / 32);
            int HeightIndex = 0;

            DRRectangle TileRect = DRRectangle.Empty;
            DRRectangle BulletRect = DRRectangle.Empty;

            // The map and height map are read from DataRegistry on every call.
            TileMap map = DataRegistry.CurrentTileMap;
            byte[,] HeightMap = DataRegistry.CurrentHeigthMap;

            for (int y = startY; y <= endY; y++)
            {
                for (int x = startX; x <= endX; x++)
                {
                    // A fresh Unknown tile is made for each cell, so a cell skipped by the index
                    // checks stays Unknown and is never tested.
                    Tile tile = new Tile();
                    tile.walkable = Walkability.Unknown;
                    bool CollisionCheckRrequired = true;

                    // Cells past the right or bottom edge are skipped outright; negative indices
                    // are skipped by the checks inside.
                    if (x <= map.mapWidth - 1 && y <= map.mapHeight - 1)
                    {
                        if (x < 0)
                        {
                            CollisionCheckRrequired = false;
                        }
                        else if (y < 0 || y > map.mapHeight - 1)
                        {
                            CollisionCheckRrequired = false;
                        }
                        else
                        {
                            tile = map.mapLayers[0].GetCellIndex(x, y);
                        }

                        if (CollisionCheckRrequired && tile.walkable != Walkability.Unknown)
                        {

                            // A shift by 5 equals a multiply by 32, which gives the tile's pixel
                            // origin.
                            TileRect.X = (x << 5);
                            TileRect.Y = (y << 5);
                            TileRect.Width = 32;
                            TileRect.Height = 32;

                            BulletRect.X = bullet.Location.X;
                            BulletRect.Y = bullet.Location.Y;
                            BulletRect.Width = 10;
                            BulletRect.Height = 10;

                            Vector2 depth = Collisions.GetIntersectionDepth(BulletRect, TileRect);

                            // Only a nonzero X depth goes on. Its sign picks which edge of the
                            // bullet samples the height column: the right edge (X + 10) when
                            // negative, the left edge (X - 5) otherwise.
                            if (depth.X > 0 || depth.X < 0)
                            {
                                //This determines the height

                                if (depth.X < 0)
                                {
                                    HeightIndex = Math.Abs((bullet.Location.X + 10) - (x * 32));
                                }
                                else
                                {
                                    HeightIndex = Math.Abs((bullet.Location.X - 5) - (x * 32));
                                }

                                // Math.Abs keeps the column non-negative, and this caps it at 31,
                                // the last entry of a 32-wide height-map row.
                                if (HeightIndex >= 32)
                                    HeightIndex = 31;


                                // Height-map rows are indexed by tile_id - 1, so tile ids here
                                // start at 1.
                                int HeightVal = HeightMap[tile.tile_id - 1, HeightIndex];
                                if (HeightVal > 0 && tile.walkable == Walkability.Solid)
                                {

                                    // The surface Y within the row is 32 - height, and correctness
                                    // is that surface shifted up one tile. Example: row 5 with
                                    // height 32 gives 160 - 32 = 128. A bullet at Y 160 is 32 away
                                    // (more than 25) and explodes, while one at Y 140 (12 away)
                                    // flies on.
                                    int YPointVal = 32-HeightVal;

                                    float correctness = ((y * 32) + YPointVal) - 32;
                                    if (Math.Abs(bullet.Location.Y - correctness) > 25.0f)
                                    {
                                        // The bullet dies and its own explosion starts where it
                                        // is. The return ends the scan, so one bullet causes at
                                        // most one blast per call.
                                        bullet.Alive = false;

                                        if (bullet == Bullet1)
                                        {
                                            ExplosionAnimation.SetAnimation("Explode", false);
                                            ExplosionLocation.X = Bullet1.Location.X;
                                            ExplosionLocation.Y = Bullet1.Location.Y;
                                        }
                                        else if (bullet == Bullet2)
                                        {
                                            ExplosionAnimation2.SetAnimation("Explode", false);
                                            ExplosionLocation2.X = Bullet2.Location.X;
                                            ExplosionLocation2.Y = Bullet2.Location.Y;
                                        }
                                        else if (bullet == Bullet3)
                                        {
                                            ExplosionAnimation3.SetAnimation("Explode", false);
                                            ExplosionLocation3.X = Bullet3.Location.X;
                                            ExplosionLocation3.Y = Bullet3.Location.Y;
                                        }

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
        /// Moves each live bullet by its direction times SHOT_SPEED, truncated to whole pixels,
        /// then tests it against the terrain. With speed 10 the left bullet moves (-7, +7) per
        /// frame, the middle one (0, +10) and the right one (+7, +7).
        /// </summary>
        private void UpdateBullets()
        {
            if (Bullet1.Alive)
            {
                this.Bullet1.Location.X += (int)(Bullet1.Velocity.X * SHOT_SPEED);
                this.Bullet1.Location.Y -= (int)(Bullet1.Velocity.Y * SHOT_SPEED);

                this.BulletCollisions(Bullet1);
            }
            if (Bullet2.Alive)
            {
                this.Bullet2.Location.X += (int)(Bullet2.Velocity.X * SHOT_SPEED);
                this.Bullet2.Location.Y -= (int)(Bullet2.Velocity.Y * SHOT_SPEED);

                this.BulletCollisions(Bullet2);
            }
            if (Bullet3.Alive)
            {
                this.Bullet3.Location.X += (int)(Bullet3.Velocity.X * SHOT_SPEED);
                this.Bullet3.Location.Y -= (int)(Bullet3.Velocity.Y * SHOT_SPEED);

                this.BulletCollisions(Bullet3);
            }
        }

        //HANDLES bullets colliding with the player
        public override int HandleBulletPlayerCollision(DRRectangle rect)
        {
            // Each live bullet is tested as a 5 px radius circle at its location against the
            // player's box. A hit kills the bullet, starts its explosion at the box centre and
            // adds 2, so one call returns 0, 2, 4 or 6.
            int damage = 0;

            if (this.Bullet1.Alive && Collisions.CircleRectangleCollide(this.Bullet1.Location, 5, rect) == true)
            {
                this.Bullet1.Alive = false;
                this.ExplosionAnimation.SetAnimation("Explode", false);
                this.ExplosionLocation.X = (int)(rect.X + rect.Width / 2.0f);
                this.ExplosionLocation.Y = (int)(rect.Y + rect.Height / 2.0f);
                damage += 2;
            }
            if (this.Bullet2.Alive && Collisions.CircleRectangleCollide(this.Bullet2.Location, 5, rect) == true)
            {
                this.Bullet2.Alive = false;
                this.ExplosionAnimation2.SetAnimation("Explode", false);
                this.ExplosionLocation2.X = (int)(rect.X + rect.Width / 2.0f);
                this.ExplosionLocation2.Y = (int)(rect.Y + rect.Height / 2.0f);
                damage += 2;
            }
            if (this.Bullet3.Alive && Collisions.CircleRectangleCollide(this.Bullet3.Location, 5, rect) == true)
            {
                this.Bullet3.Alive = false;
                this.ExplosionAnimation3.SetAnimation("Explode", false);
                this.ExplosionLocation3.X = (int)(rect.X + rect.Width / 2.0f);
                this.ExplosionLocation3.Y = (int)(rect.Y + rect.Height / 2.0f);
                damage += 2;
            }

            return damage;
        }

        public override void Draw(Camera cam)
        {
            DRRectangle src = DRRectangle.Empty;
            DRRectangle dest = DRRectangle.Empty;

            // Drawn in this order: the three explosions at their last locations (every frame),
            // then the turret, then any live bullets.
            this.ExplosionAnimation.Animate(cam, new Vector2(this.ExplosionLocation.X, this.ExplosionLocation.Y));
            this.ExplosionAnimation2.Animate(cam, new Vector2(this.ExplosionLocation2.X, this.ExplosionLocation2.Y));
            this.ExplosionAnimation3.Animate(cam, new Vector2(this.ExplosionLocation3.X, this.ExplosionLocation3.Y));

            this.TurretAnimation.Animate(cam, this.Position);

            if (Bullet1.Alive)
            {
                src = ThemeAtlas.GetSourceRectangle("cieling_turret_shot2");

                // Centres the shot sprite on the bullet's location and subtracts the camera
                // position to get screen coordinates.
                dest.X = Bullet1.Location.X - (src.Width / 2.0f) - cam.position.X;
                dest.Y = Bullet1.Location.Y - (src.Height / 2.0f) - cam.position.Y;
                dest.Width = src.Width;
                dest.Height = src.Height;


                Textures.draw(this.ThemeAtlas.Texture, dest, src, new Color(255, 255, 255, 255));
            }
            if (Bullet2.Alive)
            {
                src = ThemeAtlas.GetSourceRectangle("cieling_turret_shot2");

                dest.X = Bullet2.Location.X - (src.Width / 2.0f) - cam.position.X;
                dest.Y = Bullet2.Location.Y - (src.Height / 2.0f) - cam.position.Y;
                dest.Width = src.Width;
                dest.Height = src.Height;


                Textures.draw(this.ThemeAtlas.Texture, dest, src, new Color(255, 255, 255, 255));
            }
            if (Bullet3.Alive)
            {
                src = ThemeAtlas.GetSourceRectangle("cieling_turret_shot2");

                dest.X = Bullet3.Location.X - (src.Width / 2.0f)- cam.position.X;
                dest.Y = Bullet3.Location.Y - (src.Height / 2.0f) - cam.position.Y;
                dest.Width = src.Width;
                dest.Height = src.Height;


                Textures.draw(this.ThemeAtlas.Texture, dest, src, new Color(255, 255, 255, 255));
            }
        }


        //This updates THE TURRET. Main thing is to see if it's able to shoot
        //AND update the bullets
        public override void UpdateCreature(Sprite player)
        {
            this.TurretAnimation.Update();
            this.ExplosionAnimation.Update();
            this.ExplosionAnimation2.Update();
            this.ExplosionAnimation3.Update();
            UpdateBullets();

            //update that turret to swtich on and off

            if (ToggleOffEveryXFrames != 0 && IsSwitchedOff == false)
            {
                if (ShutoffCount >= ToggleOffEveryXFrames)
                {
                    //TURN OFF TURRET
                    this.TurretAnimation.SetAnimation("Shoot", false);
                    this.ShutoffCount = 0;
                    this.IsSwitchedOff = true;
                }
                else
                {
                    this.ShutoffCount++;
                }
            }

            // Off phase, which also runs in the same frame the turret switched off. It counts
            // until the count passes OffDelay. Example: with interval 60 and delay 30, there are
            // 60 counting frames, then a firing frame that already counts 1, then 30 more frames
            // until the turret switches back on and the cycle repeats.
            if (IsSwitchedOff == true)
            {
                //Turn it back ON
                this.ShutoffCount++;
                if (this.ShutoffCount > this.OffDelay)
                {
                    this.IsSwitchedOff = false;
                    this.ShutoffCount = 0;
                }
            }
        }
    }
}
