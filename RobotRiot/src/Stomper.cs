/*
 * Runs a crusher whose timing and motion are read from a level stream. Its body starts 180 pixels
 * above Position, waits Delay1 updates, falls with Acceleration1 up to MaxSpeed1 for Distance
 * pixels, waits Delay2 updates, then rises with Acceleration2 up to MaxSpeed2 back to the start.
 * DCount is the shared wait counter, reset at the bottom and at the top, and OnReturnTrip selects
 * which phase UpdateCreature runs. The head is drawn fixed at Position while the body moves, and a
 * seven-frame glow on the head plays just before each fall.
 */
using System;
using System.IO;

using Microsoft.Xna.Framework;

using RobotRiot.Misc;
using NorriNex;

namespace RobotRiot
{
    public class Stomper : Creature
    {
        int Delay1;
        int Delay2;
        int Acceleration1;
        int Acceleration2;
        int MaxSpeed1;
        int MaxSpeed2;
        int Distance;
        bool Reverse;

        /// <summary>
        /// False while waiting for or making the fall; true while waiting for or making the rise.
        /// </summary>
        bool OnReturnTrip = false;
        /// <summary>
        /// Current speed in pixels per update, added to the body's Y while falling and subtracted
        /// while rising.
        /// </summary>
        int Velocity = 0;

        /// <summary>
        /// Rest position of the body, 180 pixels above Position; falls are measured from here.
        /// </summary>
        Point InitialLocation;
        Point CrusherLocation;
        

        int GlowStartFrame;
        int GlowFrame=0;

        int DCount = 0;

        /// <summary>
        /// Reads X, Y, Delay1, Delay2, Acceleration1, Acceleration2, MaxSpeed1, MaxSpeed2 and
        /// Distance as 32-bit ints, then Reverse as a boolean, in that order.
        /// </summary>
        public Stomper(SpriteSheet tex, System.IO.BinaryReader br) : base(tex, Vector2.Zero, Vector2.Zero, 0)
        {
            int x = br.ReadInt32();
            int y = br.ReadInt32();
            Position.X = x; 
            Position.Y = y;
            Alive = true;
            ThemeAtlas = tex;
            Delay1 = br.ReadInt32();

            Delay2 = br.ReadInt32();
            
            Acceleration1 = br.ReadInt32();
            Acceleration2 = br.ReadInt32();

            MaxSpeed1 = br.ReadInt32();
            MaxSpeed2 = br.ReadInt32();

            Distance = br.ReadInt32();
            Reverse = br.ReadBoolean();

            InitialLocation.X = (int)Position.X;
            InitialLocation.Y = (int)Position.Y - 180;

            DCount = 0;

            CrusherLocation.X = (int)Position.X;
            CrusherLocation.Y = (int)Position.Y - 180;

            // The glow's seven frames fill the seven updates before the fall; with Delay1 at 60,
            // they show while DCount runs from 53 to 59.
            GlowStartFrame = Delay1 - 7;
        }

        public override bool BackgroundRender()
        {
            return true;
        }

        /// <summary>
        /// Only a fresh reset returns the body to rest and restarts the cycle; other resets leave
        /// it where it is, even mid-motion.
        /// </summary>
        public override void Reset(bool fresh)
        {
            if (fresh)
            {
                DCount = 0;
                OnReturnTrip = false;
                Velocity = 0;
                CrusherLocation.Y = InitialLocation.Y;
            }
        }

        public override void UpdateCreature(Sprite player)
        {
            DCount++;

            // With Acceleration1 2, MaxSpeed1 10 and Distance 100, the body moves 2, 4, 6, 8 and
            // then 10 pixels per update and reaches the bottom on the twelfth update, where it is
            // clamped exactly to Distance.
            if (DCount >= Delay1 && !OnReturnTrip)
            {
                Velocity += Acceleration1;
                if (Velocity > MaxSpeed1)
                {
                    Velocity = MaxSpeed1;
                }
                CrusherLocation.Y += Velocity;

                if (CrusherLocation.Y >= InitialLocation.Y + Distance)
                {
                    CrusherLocation.Y = InitialLocation.Y + Distance;
                    OnReturnTrip = true;

                    // The screen shakes only when the player is within 300 pixels of Position on
                    // both axes.
                    if (Math.Abs(player.Position.X - Position.X) < 300 && Math.Abs(player.Position.Y - Position.Y) < 300)
                    {
                        DataRegistry.QuakeMang.SetQuake(0.4f);
                    }

                    // The return trip starts from rest and grows by Acceleration2.
                    Velocity = 0;
                    // Because DCount is now 0, the rise below can start in this same update only
                    // when Delay2 is 0 or less.
                    DCount = 0;
                }
            }
            
            if (DCount >= Delay2 && OnReturnTrip)
            {
                Velocity += Acceleration2;
                if (Velocity > MaxSpeed2)
                {
                    Velocity = MaxSpeed2;
                }
                CrusherLocation.Y -= Velocity;

                if (CrusherLocation.Y <= InitialLocation.Y)
                {
                    CrusherLocation.Y = InitialLocation.Y;
                    OnReturnTrip = false;
                    Velocity = 0;
                    DCount = 0;
                }
            }
            
        }

        public override int GetPlayerHitOffsetX(bool leftside)
        {
            if (leftside)
            {
                return -2;
            }
            else
            {
                return 31;
            }
        }
        /// <summary>
        /// Uses the same 32 by 212 box at the moving body as GetEnemyCollisionRect and returns true
        /// for any overlap with it.
        /// </summary>
        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {
            DRRectangle rec = new DRRectangle(CrusherLocation.X, CrusherLocation.Y, 32, 212);
            return RobotRiot.Misc.Collisions.BoundingBoxCheck(rect, rec);
        }
        public override void DrawForeGround(Camera cam)
        {
            Point loc = Point.Zero;
            loc.X = (int)Position.X - cam.position.X;
            loc.Y = (int)Position.Y - cam.position.Y;

            DRRectangle src = ThemeAtlas.GetSourceRectangle("crusherhead");

            Textures.draw(ThemeAtlas.Texture, loc, src);

            // Glow frames are drawn only before the fall, while DCount runs from GlowStartFrame to
            // six updates past it; later counts give a GlowFrame above 6 and draw nothing.
            if (DCount >= GlowStartFrame)
            {
                if (!OnReturnTrip)
                {
                    GlowFrame = DCount - GlowStartFrame;
                    if (GlowFrame == 0)
                    {
                        src = ThemeAtlas.GetSourceRectangle("crusher_glow1");
                    }
                    else if (GlowFrame == 1)
                    {
                        src = ThemeAtlas.GetSourceRectangle("crusher_glow2");
                    }
                    else if (GlowFrame == 2)
                    {
                        src = ThemeAtlas.GetSourceRectangle("crusher_glow3");
                    }
                    else if (GlowFrame == 3)
                    {
                        src = ThemeAtlas.GetSourceRectangle("crusher_glow4");
                    }
                    else if (GlowFrame == 4)
                    {
                        src = ThemeAtlas.GetSourceRectangle("crusher_glow5");
                    }
                    else if (GlowFrame == 5)
                    {
                        src = ThemeAtlas.GetSourceRectangle("crusher_glow6");
                    }
                    else if (GlowFrame == 6)
                    {
                        src = ThemeAtlas.GetSourceRectangle("crusher_glow7");
                    }
                    
                    if (GlowFrame <= 6)
                    {
                        // The glow is drawn 9 pixels right of and 6 pixels below the head's
                        // corner.
                        loc.X = (int)Position.X + 9 - cam.position.X;
                        loc.Y = (int)Position.Y + 6 - cam.position.Y;
                        Textures.draw(ThemeAtlas.Texture, loc, src);
                    }
                    
                }

            }
        }

        public override DRRectangle GetEnemyCollisionRect()
        {
            DRRectangle rec = new DRRectangle(CrusherLocation.X, CrusherLocation.Y, 32, 212);
            return rec;
        }

        public override void Draw(Camera cam)
        {
            Point loc = Point.Zero;
            loc.X = CrusherLocation.X - cam.position.X;
            loc.Y = CrusherLocation.Y - cam.position.Y;

            DRRectangle src = ThemeAtlas.GetSourceRectangle("crusher");

            Textures.draw(ThemeAtlas.Texture, loc, src);
        }
    }
}
