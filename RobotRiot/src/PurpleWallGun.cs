/*
 * A wall-mounted turret, read from level data, that fires horizontal bullets while the player is
 * nearby. UpdateCreature counts frames while the player is in range and then plays an attack
 * animation. The animation's "firebullet" event calls FireBullet, which takes a bullet from a
 * fixed pool of seven. UpdateBullets moves the live bullets, kills any that go past 800 pixels and
 * runs BulletCollisions against crates and solid tiles. HandleBulletPlayerCollision removes
 * bullets that touch the player's rectangle. All bullets share one ShotAnimation, and all impacts
 * share one ExplosionAnimation and ExplosionLocation, so only the latest explosion shows.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Misc;
using Microsoft.Xna.Framework.Graphics;
using RobotRiot.Tile_Engine;
using System.IO;

namespace RobotRiot
{
    public class PurpleWallGun : Creature
    {
        /// <summary>
        /// Pool of seven bullets filled in the constructor; its size never changes.
        /// </summary>
        List<GenericBullet> MyShots = new List<GenericBullet>();
        private OdinAnimationSet WallGunAnimation;
        private OdinAnimationSet ExplosionAnimation;
        private OdinAnimationSet ShotAnimation;
        private Vector2 ExplosionLocation;
        private bool Reverse;
        /// <summary>
        /// Number of in-range frames counted before an attack starts.
        /// </summary>
        private int FireEveryXFrames;
        /// <summary>
        /// Frames to wait after each attack before counting starts again.
        /// </summary>
        private int CoolDownWait;
        private int CoolDownCount;  // when 0 can fire again
        private int FireCount;
        /// <summary>
        /// Pixels per frame; its sign is set when firing, from Reverse.
        /// </summary>
        private int Speed;
        public PurpleWallGun(SpriteSheet tex,BinaryReader br)
            : base(tex, Vector2.Zero,Vector2.Zero,0)
        {
            Reverse = false;
            FireEveryXFrames = 0;
            CoolDownWait = 0;
            CoolDownCount = 0;
            FireCount = 0;
            Speed = 0;

            // Fields are read in this order: x, y, reverse flag, fire interval, cooldown, speed.
            // The writer of the level stream must use the same order.
            int x = br.ReadInt32();
            int y = br.ReadInt32();
            Position.X = x;
            Position.Y = y;
            Alive = true;
            ThemeAtlas = tex;
            Reverse = br.ReadBoolean();
            FireEveryXFrames = br.ReadInt32();
            CoolDownWait = br.ReadInt32();
            Speed = br.ReadInt32();
           
            // Passing AnimationEvent here is what links the attack animation's "firebullet" event
            // to FireBullet.
            WallGunAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\WallGun", tex, null, AnimationEvent);
            ExplosionAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\Explosions", tex, null, null);
            ShotAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\PurpleShots", tex, null, null);
            if (!Reverse) WallGunAnimation.SetAnimation("idle left", true);
            else
            {
                WallGunAnimation.SetAnimation("idle right", true);
            }
            for (int i = 0; i < 7; i++)
            {
                GenericBullet gb = new GenericBullet();

                MyShots.Add(gb);
            }

        }

        /// <summary>
        /// A fresh reset clears the counters and kills every bullet; a non-fresh reset leaves all
        /// state as it is.
        /// </summary>
        override public void Reset(bool fresh)
        {
            if (fresh)
            {
                FireCount = 0;
                CoolDownCount = 0;
                for (int i = 0; i < MyShots.Count; i++)
                {
                    MyShots[i].Alive = false;
                   
                }
            }
        }


        private void AnimationEvent(OdinAnimationSet animation, OdinEvent e)
        {
            if (e.name == "firebullet")
            {
                FireBullet();
            }
        }
        public override void Draw(Camera cam)
        {
            for (int i = 0; i < MyShots.Count; i++)
            {
                if (MyShots[i].Alive == true)
                {
                    // Every live bullet is drawn with the same shared animation, so all of them
                    // show the direction of the most recent shot.
                    ShotAnimation.Animate(cam,new Vector2(MyShots[i].Location.X, MyShots[i].Location.Y));
                }
            }
            // Bullets still in flight are drawn even after the gun is no longer alive; only the
            // gun and the explosion are hidden.
            if (!Alive) return;
            WallGunAnimation.Animate(cam,Position);

            ExplosionAnimation.Animate(cam,ExplosionLocation);
        }

        private void FireBullet()
        {
            // Takes the first dead bullet. If all seven are live, slot 0 is taken over and its
            // current flight ends.
            GenericBullet tofire = null;
            int i;
            for (i = 0; i < MyShots.Count; i++)
            {
                if (MyShots[i].Alive == false)
                {
                    tofire = MyShots[i];
                    break;
                }            
            }
            if (tofire == null) tofire = MyShots[0];

            tofire.Location.Y = (int)Position.Y ;
            // r is 0, so the bullet starts at the gun's own X.
            int r = 0;
            if (Reverse == false)
            {
                // Without Reverse, the bullet travels left with a negative velocity.
                tofire.Velocity.X = Speed* -1;        
                ShotAnimation.SetAnimation("SmallShot_left",true);
            }
            else
            {
                tofire.Velocity.X = Speed;
                ShotAnimation.SetAnimation("SmallShot_right",true);
            }
            tofire.Location.X = (int)Position.X + r;
            tofire.Alive = true;
            // This 3 by 1 size matches the 3 and 1 used by the tile checks in BulletCollisions.
            tofire.CollisionRect.Width=3;
            tofire.CollisionRect.Height=1;
            tofire.CollisionRect.X = tofire.Location.X;
            tofire.CollisionRect.Y = tofire.Location.Y;
            // Resetting Traveled makes both the 800-pixel range and the 40-pixel grace distance
            // count from the muzzle.
            tofire.Traveled = 0;
        }
        private void BulletCollisions(GenericBullet bullet)
        {
            TileMap level = DataRegistry.CurrentTileMap;
            byte[,] heightMap = DataRegistry.CurrentHeigthMap;
            int i;
            for (i = 0; i < level.Crates.Count; i++)
            {
                if (level.Crates[i].Alive == true)
                {
                    // Crates are checked first and at any distance. A hit kills the bullet and
                    // places the explosion at the bullet.
                    bool hit = level.Crates[i].HandlePlayerAttackCollision(bullet.CollisionRect, true, bullet.Velocity.X,1);
                    if (hit)
                    {
                        bullet.Alive = false;
                        ExplosionLocation.X = bullet.Location.X;
                        ExplosionLocation.Y = bullet.Location.Y ;
                        ExplosionAnimation.SetAnimation("Small", false);
                        return;
                    }
                }
            }
            // Abs is needed because left-moving bullets have negative Traveled. Tiles are ignored
            // for the first 40 pixels of flight.
            if ((Math.Abs(bullet.Traveled) < 40)) return;
            // These are the 32-pixel tiles under the 3 by 1 box. For example, X 95 gives xStart 2
            // and xEnd 98/32 = 3.
            int xStart = (bullet.Location.X / 32);
            int xEnd = ((bullet.Location.X + 3) / 32);
            int yStart = (bullet.Location.Y) / 32;
            int yEnd = ((bullet.Location.Y + 1) / 32);
            int index = 0;
            DRRectangle r = new DRRectangle(0, 0, 32, 32);
            for (int y = yStart; y <= yEnd; y++)
            {
                for (int x = xStart; x <= xEnd; x++)
                {

                    Tile cell = new Tile();
                    cell.walkable = Walkability.Unknown;
                    cell.tile_id = -1;
                    // The upper map bounds are checked here; negative x and y are rejected inside.
                    if ((x <= level.mapWidth - 1) && (y <= level.mapHeight - 1))
                    {
                        bool valid = true;
                        if (x < 0)
                        {
                            valid = false;
                        }
                        else
                        {
                            if ((y < 0) || (y > (level.mapHeight - 1)))
                            {
                                valid = false;
                            }
                            else
                            {
                                cell = level.mapLayers[0].GetCellIndex(x, y);
                            }
                        }
                        if (valid)
                        {
                            if (cell.walkable != Walkability.Unknown)
                            {
                                // x << 5 is x * 32, the tile's pixel origin.
                                r.X = x << 5;
                                r.Y = y << 5;
                                Vector2 depth = Collisions.GetIntersectionDepth(new DRRectangle(bullet.Location.X, bullet.Location.Y, 3, 1), r);
                                // Only tiles with a nonzero horizontal overlap are tested against
                                // the height map.
                                if ((depth.X > 0) || (depth.X < 0))
                                {
                                    // index is the column inside the tile that is read from the
                                    // height map. With negative depth it is measured from the
                                    // bullet's right edge: X 62 against tile 2 (origin 64) gives
                                    // |65 - 64| = 1.
                                    if (depth.X < 0)
                                    {
                                        index = Math.Abs((bullet.Location.X + 3) - (x * 32));
                                    }
                                    else
                                    {
                                        index = Math.Abs((bullet.Location.X) - (x * 32));

                                    }
                                    if (index >= 32) index = 31;
                                    // The height map is indexed by tile_id - 1, so any tile that
                                    // is not Unknown needs a tile_id of at least 1.
                                    int height = heightMap[cell.tile_id - 1, index];
                                    if ((height > 0) && (cell.walkable == Walkability.Solid))
                                    {
                                        // Sloped solid tiles: height is the surface height in that
                                        // column; pixH is its offset from the tile top, so height
                                        // 10 in row 3 gives px = 96 + 22 - 32 = 86.
                                        int pixH = 32 - height;
                                        float px = ((y * 32) + pixH) - 32;
                                        // The bullet is stopped only when it is more than 25
                                        // pixels above or below px. For example, px 86 with bullet
                                        // Y 120 differs by 34, so the bullet stops.
                                        if (Math.Abs(bullet.Location.Y - px) > 25)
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
        }

       
        private void UpdateBullets()
        {
            
            for (int b = 0; b < MyShots.Count; b++)
            {
                if ( MyShots[b].Alive == true)
                {
                    MyShots[b].Location.X += (int)MyShots[b].Velocity.X;
                    // Traveled keeps a signed total, so the range test below checks both
                    // directions.
                    MyShots[b].Traveled += (int)MyShots[b].Velocity.X;
                    MyShots[b].CollisionRect.X = MyShots[b].Location.X;
                    MyShots[b].CollisionRect.Y = MyShots[b].Location.Y;
                    // Past 800 pixels either way, the bullet dies with an explosion at its current
                    // spot.
                    if ((MyShots[b].Traveled > 800) || (MyShots[b].Traveled < (-800)))
                    {
                        ExplosionLocation.X = MyShots[b].Location.X;
                        ExplosionLocation.Y = MyShots[b].Location.Y;
                        MyShots[b].Alive = false;
                        ExplosionAnimation.SetAnimation("Small", false);
                    }
                    BulletCollisions(MyShots[b]);
                }
            }
        }
        /// <summary>
        /// Returns how many live bullets overlap rect and kills each of them. The explosion is
        /// centered on rect, so several hits in one call show as one explosion.
        /// </summary>
        override public int HandleBulletPlayerCollision(DRRectangle rect)
        {
            int count = 0;
          
                for (int b = 0; b < MyShots.Count; b++)
                {
                    if (MyShots[b].Alive == true)
                    {
                        if (Collisions.BoundingBoxCheck(rect, MyShots[b].CollisionRect))
                        {
                            MyShots[b].Alive = false;
                            ExplosionLocation.X = rect.X + rect.Width / 2;
                            ExplosionLocation.Y = rect.Y + rect.Height / 2;
                            ExplosionAnimation.SetAnimation("Small", false);
                            count += 1;
                        }
                    }
                }
            return count;
        }
        override public void UpdateCreature(Sprite player)
        {
            // The animations are advanced before the IsFinished check below, so that check sees
            // this frame's state.
            ExplosionAnimation.Update();
            ShotAnimation.Update();
            WallGunAnimation.Update();
            UpdateBullets();
            // The attack animation is set as non-looping. Once it finishes, the gun goes back to
            // its looping idle for the side it faces.
            if (WallGunAnimation.IsFinished())
            {
                if (Reverse == false) WallGunAnimation.SetAnimation("idle left", true);
                else
                {
                    WallGunAnimation.SetAnimation("idle right", true);
                }
                
            }

            // The player is in range within 150 pixels vertically and 400 horizontally. Outside
            // that range, neither counter changes.
            if (Math.Abs(Position.Y - player.Position.Y) < 150 && (Math.Abs(Position.X - player.Position.X) < 400))
            {
                // Example with FireEveryXFrames 30 and CoolDownWait 60: FireCount rises for 30
                // frames and the attack starts on the 31st frame. The next 60 frames count the
                // cooldown down to 0. Attacks therefore repeat every 91 in-range frames.
                if (CoolDownCount <= 0)
                {
                    if (FireCount >= FireEveryXFrames)
                    {
                        if (Reverse == false) WallGunAnimation.SetAnimation("attack left", false);
                        else
                        {
                            WallGunAnimation.SetAnimation("attack right", false);
                        }
                        CoolDownCount = CoolDownWait;
                        FireCount = 0;
                    }
                    else
                    {
                        FireCount += 1;
                    }
                }
                else
                {
                    CoolDownCount -= 1;
                }
                
            }
        }

    }
}
