/*
 * Two level platform creatures. TwirlingPlatform uses the base frame animations: a one-frame idle
 * set and an eight-frame twirl set, chosen by a counter-driven cycle of waiting, twirling for 16
 * updates and cooling down. RotatingPlatform is read from a level stream with a center, an angular
 * speed, a link count and a distance. It places up to four RotatingPlatformInfo entries above,
 * below, left and right of that center. Each update it advances a shared angle and passes it to
 * every entry. Draw renders one shared animation at each entry's NextPoint.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Misc;
using Microsoft.Xna.Framework.Graphics;
using System.IO;


namespace RobotRiot
{
    public class TwirlingPlatform : Creature
    {
        public DRRectangle CollisionRect;
        public bool Twirling;
        public int TwirlCount;
        /// <summary>
        /// Sprite indices for the base animations: set 0 holds the idle frame and set 1 holds the
        /// twirl frames.
        /// </summary>
        int[] Idle = new int[1];
        int[] Twirl = new int[8];
        int[] TwirlDelay = new int[8];
        int[] IdleDelay = new int[1];
        private int Delay;
        private int IdleCount;
        private int CoolDown;
        private bool InCoolDown;

        /// <summary>
        /// A fresh reset restarts the cycle and rewinds the base animation through frameIndex and
        /// frameTime.
        /// </summary>
        override public void Reset(bool fresh)
        {
            if (fresh)
            {
                InCoolDown = false;
                Twirling = false;
                IdleCount = 0;
                TwirlCount = 0;
                frameIndex = 0;
                frameTime = 0;
            }
        }
        public TwirlingPlatform(SpriteSheet tex, Vector2 position,int del,int cool)
            : base(tex, position, Vector2.Zero,0)
        {
             Twirling = false;
            IdleCount = 0;
            TwirlCount = 0;
            CoolDown = 0;
            InCoolDown = false;
            ThemeAtlas = tex;
            Idle[0] = tex.GetIndex("twirl1");
            Twirl[0] = tex.GetIndex("twirl1");
            Twirl[1] = tex.GetIndex("twirl2");
            Twirl[2] = tex.GetIndex("twirl3");
            Twirl[3] = tex.GetIndex("twirl4");
            Twirl[4] = tex.GetIndex("twirl5");
            Twirl[5] = tex.GetIndex("twirl6");
            Twirl[6] = tex.GetIndex("twirl7");
            Twirl[7] = tex.GetIndex("twirl8");
           
            Delay = del;
            
            // The idle frame uses a delay of 50; every twirl frame uses a delay of 1.
            IdleDelay[0] = 50;

            for (int i = 0; i < 8; i++)
            {
                TwirlDelay[i] = 1;
            }
            base.AddAnimation(0, 1, Idle, IdleDelay, false);
            base.AddAnimation(1, 8, Twirl, TwirlDelay, false);
            Twirling = false;
            Alive = true;
            // The box is 32 by 15 and starts 4 pixels above Position; X and Y are then moved into
            // world space.
            CollisionRect = new DRRectangle(0,-4,32,15);
            CollisionRect.X = (int)Position.X ;
            CollisionRect.Y = (int)Position.Y + CollisionRect.Y;
            CoolDown = cool;

        }

        /// <summary>
        /// Cycle: IdleCount counts up to Delay, a twirl then runs for 16 updates, and cooldown
        /// lasts CoolDown + 1 updates before counting resumes. With Delay 30 and cool 20, a new
        /// twirl starts about 50 updates after the previous one ends.
        /// </summary>
        public override void UpdateCreature(Sprite player)
        {
            if (InCoolDown)
            {
                IdleCount += 1;
                if (IdleCount > CoolDown)
                {
                    IdleCount = 0;
                    InCoolDown = false;
                }
            }
            if (Twirling)
            {
                TwirlCount += 1;
                if (TwirlCount >= 16)
                {
                    Twirling = false;
                    InCoolDown = true;
                }
            }
            if (!Twirling)
            {
                if (!InCoolDown)
                {
                    IdleCount += 1;
                }
            }
            // Not during cooldown. With Delay 0 or less this fires every frame outside a twirl, so
            // the platform twirls again as soon as cooldown ends.
            if (!InCoolDown && IdleCount >= Delay)
            {
                IdleCount = 0;
                Twirling = true;
                TwirlCount = 0;
            }
            base.Update();
        }

        /// <summary>
        /// Picks base animation set 1 while twirling and set 0 otherwise.
        /// </summary>
        public override void Draw(Camera cam)
        {
            if (Twirling)
            {
                base.Animate(cam ,1);
            }
            else
            {
                base.Animate(cam ,0);
            }
        }
    }

    public class RotatingPlatform:Creature
    {
        public DRRectangle MyRectangle2;
        private OdinAnimationSet PlatformAnimation;
        public int Links; // 2 or 4
        public int CurrentAngle;
        public int MaxSpeed;
        private int Distance;
        /// <summary>
        /// A fresh reset puts the shared angle back to 0.
        /// </summary>
        public override void Reset(bool fresh)
        {
            if (fresh)
            {
                CurrentAngle = 0;
                PlatformAnimation.SetAnimation("Fly Idle", true);
            }
        }
        public List<RotatingPlatformInfo> Platforms = new List<RotatingPlatformInfo>();

        public RotatingPlatform(SpriteSheet tex, BinaryReader br)
            : base(tex, Vector2.Zero, Vector2.Zero,0)
        {
            int x = br.ReadInt32();
            int y = br.ReadInt32();
            Position.X = x;
            Position.Y = y;
            ThemeAtlas = tex;
            ThemeAtlas = tex;
            Alive = true;
            PlatformAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\FlyingPlatform",tex,null,null);
            MaxSpeed = br.ReadInt32();
            Links = br.ReadInt32();
            Distance = br.ReadInt32();
            PlatformAnimation.SetAnimation("Fly Idle", true);
            InitPlatforms();
            MyRectangle2 =  new DRRectangle(0, 0, 64, 32);
        }
        private void InitPlatforms()
        {
            Platforms.Clear();
            // A Links value of 4 or less adds the top platform. A value of 2 or 4 also adds the
            // bottom one, and 4 adds left and right too. So 1 or 3 gives one platform, and more
            // than 4 gives none.
            if (Links <= 4)
            {
                // Each entry gets its start point, Distance from the center, and the center
                // Position.
                Platforms.Add(new RotatingPlatformInfo(new Point((int)Position.X, (int)Position.Y - Distance),Position));
            }
            if ((Links == 2) || (Links == 4))
            {
                Platforms.Add(new RotatingPlatformInfo(new Point((int)Position.X, (int)Position.Y + Distance),Position));
            }
            if (Links == 4)
            {
                Platforms.Add(new RotatingPlatformInfo(new Point((int)Position.X - Distance, (int)Position.Y),Position));
                Platforms.Add(new RotatingPlatformInfo(new Point((int)Position.X + Distance, (int)Position.Y),Position));
            }
        }

        public override void UpdateCreature(Sprite player)
        {
            PlatformAnimation.Update();
            // Adds MaxSpeed degrees per update and snaps to 0 at 360 or more rather than wrapping.
            // For example, speed 7 goes 357, then 364, which becomes 0.
            CurrentAngle += MaxSpeed;
            if (CurrentAngle >= 360) CurrentAngle = 0;
            for (int i = 0; i < Platforms.Count; i++ )
            {
                Platforms[i].Update(CurrentAngle);
            }


        }

        public override void Draw(Camera cam)
        {
            for (int i = 0; i < Platforms.Count; i++)
            {
                // The one shared animation is drawn once per platform, at that platform's current
                // point.
                PlatformAnimation.Animate(cam,new Vector2(Platforms[i].NextPoint.X, Platforms[i].NextPoint.Y));
            }

        }

    }
}
