/*
 * Holds helpers for moving scenery and one creature. RotatingPlatformInfo swings a fixed point
 * around an origin each update and keeps its previous and new positions plus a 64-by-32 collision
 * rect. Pulse holds a counter and an X position. ConveyorBelt reads its placement and settings
 * from a BinaryReader in a fixed order. It draws a left cap, NumberOfTiles centre pieces, a right
 * cap and a ground or air cover, using one of four animation frames that each update cycles
 * forward or backward.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NorriNex;
using RobotRiot.Misc;
using RobotRiot.Tile_Engine;

namespace RobotRiot
{
    public class RotatingPlatformInfo
    {
        public bool PlayerIsOn;
        public Point LastPlatformPosition;
        public Point Position;
        public DRRectangle CollisionRect;
        public Point Origin;
        public Point NextPoint;
        public bool Alive;

        /// <summary>
        /// Position is the unrotated point and stays fixed. Each Update rotates it from scratch, so
        /// the angle given to Update is absolute, in degrees, not a step.
        /// </summary>
        public RotatingPlatformInfo(Point position, Vector2 origin)
        {
            Position.X = position.X;
            Position.Y = position.Y;
            Origin.X = (int)origin.X;
            Origin.Y = (int)origin.Y;
            PlayerIsOn = false;
            CollisionRect = new DRRectangle(0, 0, 64, 32);
        }

        public void UpdateOrigin(Vector2 origin)
        {
            Origin.X = (int)origin.X;
            Origin.Y = (int)origin.Y;
        }

        // Rotates one point around another
        // point: The point to rotate.
        // origin: The center point of rotation.
        // degrees: The rotation angle in degrees.
        // Returns the rotated point.
        public Point rotatePoint(Point point, Point origin, float degrees)
        {
            // This is the standard 2D rotation about origin. Origin (0,0), point (10,0) and 90
            // degrees give cos near 6e-17 and sin 1, so x is about 6e-16, which the int cast
            // truncates to 0, and y is 10. Truncation toward zero can also drop a pixel when a
            // result lands just below a whole number.
            int x = (int)(origin.X + Math.Cos(MathHelper.ToRadians(degrees)) * (point.X - origin.X) - Math.Sin(MathHelper.ToRadians(degrees)) * (point.Y - origin.Y));
            int y = (int)(origin.Y + Math.Sin(MathHelper.ToRadians(degrees)) * (point.X - origin.X) + Math.Cos(MathHelper.ToRadians(degrees)) * (point.Y - origin.Y));
            return new Point(x, y);
        }

        public void Update(int angle)
        {
            // The old NextPoint is saved before being replaced, so NextPoint minus
            // LastPlatformPosition is this update's movement. On the first Update,
            // LastPlatformPosition is (0,0).
            LastPlatformPosition.X = NextPoint.X;
            LastPlatformPosition.Y = NextPoint.Y;
            NextPoint = rotatePoint(Position, Origin, angle);
            // Subtracting 32 from Y for a 32-tall rect puts its bottom edge at NextPoint.Y.
            // Horizontally the 64-wide rect is centred on the point.
            CollisionRect.X = NextPoint.X - 32;
            CollisionRect.Y = NextPoint.Y - 32;
        }
    }

    public class Pulse
    {
        public int PulseCount;
        public int xLocation;

        public Pulse()
        {
            PulseCount = 0;
            xLocation = 0;
        }
    }

    public class ConveyorBelt : Creature
    {
        public int Speed;
        public bool PlayerIsOn;
        public bool Reverse;
        public DRRectangle CollisionRect;

        int[] Left;
        int[] Right;
        int[] Center;
        int NumberOfTiles;
        int FrameCount;
        bool Ground;
        int Index;

        public override void Reset(bool fresh)
        {
            if (fresh)
            {
                FrameCount = 0;
                PlayerIsOn = false;
            }
        }

        /// <summary>
        /// Fields are read as X, Y, tile count, reverse, ground, speed. This order must match the
        /// data being read.
        /// </summary>
        public ConveyorBelt(SpriteSheet tex, BinaryReader br) : base(tex, Vector2.Zero,Vector2.Zero, 0)
        {
            int x = br.ReadInt32();
            int y = br.ReadInt32();
            PlayerIsOn = false;
            Position.X = x;
            Position.Y = y;
            ThemeAtlas = tex;
            NumberOfTiles = br.ReadInt32();
            Reverse = br.ReadBoolean();
            Ground = br.ReadBoolean();
            Speed = br.ReadInt32();

            CollisionRect.X = (int)Position.X;
            // The rect starts 13 px above Position and is 40 tall. Its width covers both 32-px
            // caps plus the centre tiles, so 3 tiles give 64 + 96 = 160 px.
            CollisionRect.Y = (int)Position.Y - 13;
            CollisionRect.Height = 40;
            CollisionRect.Width = 64 + NumberOfTiles * 32;

            Left = new int[4];
            Right = new int[4];
            Center = new int[4];

            // Each piece has four frame indices looked up once by name, and Index selects among
            // them when drawing.
            Left[0] = ThemeAtlas.GetIndex("conveyor1_left");
            Left[1] = ThemeAtlas.GetIndex("conveyor2_left");
            Left[2] = ThemeAtlas.GetIndex("conveyor3_left");
            Left[3] = ThemeAtlas.GetIndex("conveyor4_left");

            Right[0] = ThemeAtlas.GetIndex("conveyor1_right");
            Right[1] = ThemeAtlas.GetIndex("conveyor2_right");
            Right[2] = ThemeAtlas.GetIndex("conveyor3_right");
            Right[3] = ThemeAtlas.GetIndex("conveyor4_right");

            Center[0] = ThemeAtlas.GetIndex("conveyor1_center");
            Center[1] = ThemeAtlas.GetIndex("conveyor2_center");
            Center[2] = ThemeAtlas.GetIndex("conveyor3_center");
            Center[3] = ThemeAtlas.GetIndex("conveyor4_center");
            FrameCount = 0;
            Index = 0;
        }

        public override void Draw(Camera cam)
        {
            DRRectangle Source = DRRectangle.Empty;
            DRRectangle Destination = DRRectangle.Empty;

            int x = (int)Position.X;
            int y = (int)Position.Y;

            Source = ThemeAtlas.GetSourceRectangle(Left[Index]);
            Destination.X = x - cam.position.X;
            Destination.Y = y - cam.position.Y;
            // Width and Height are set only here, so every later piece is drawn at the left cap's
            // size.
            Destination.Width = Source.Width;
            Destination.Height = Source.Height;
            Textures.draw(ThemeAtlas.Texture, Destination, Source, new Color(255,255,255,255));

            x += 32;
            Destination.X += 32;
            Source = ThemeAtlas.GetSourceRectangle(Center[Index]);

            for (int i = 0; i < NumberOfTiles; i++)
            {
                Textures.draw(ThemeAtlas.Texture, Destination, Source, new Color(255, 255, 255, 255));
                Destination.X += 32;
                x += 32;
            }

            Source = ThemeAtlas.GetSourceRectangle(Right[Index]);
            Textures.draw(ThemeAtlas.Texture, Destination, Source, new Color(255, 255, 255, 255));


            // After the loop Destination sits at the right cap. The right cover is drawn there,
            // then X is moved back to the left edge for the left cover.
            if (Ground)
            {
                Source = ThemeAtlas.GetSourceRectangle("conveyorgroundcover_right");
                Textures.draw(ThemeAtlas.Texture, Destination, Source, new Color(255, 255, 255, 255));

                Destination.X = (int)Position.X - cam.position.X;
                Source = ThemeAtlas.GetSourceRectangle("conveyorgroundcover_left");
                Textures.draw(ThemeAtlas.Texture, Destination, Source, new Color(255, 255, 255, 255));
            }
            else
            {
                Source = ThemeAtlas.GetSourceRectangle("conveyoraircover_right");
                Textures.draw(ThemeAtlas.Texture, Destination, Source, new Color(255, 255, 255, 255));

                Destination.X = (int)Position.X - cam.position.X;
                Source = ThemeAtlas.GetSourceRectangle("conveyoraircover_left");
                Textures.draw(ThemeAtlas.Texture, Destination, Source, new Color(255, 255, 255, 255));
            }
        }

        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {
            return Collisions.BoundingBoxCheck(rect, CollisionRect);
        }

        public override void UpdateCreature(Sprite player)
        {
            // Forward gives Index 1, 2, 3, 0, … and reverse gives 2, 1, 0, 3, …. Before the first
            // update Index is 0, and a fresh Reset zeroes FrameCount but leaves Index until the
            // next update.
            FrameCount++;
            if (!Reverse)
            {
                Index = FrameCount % 4;
            }
            else
            {
                Index = 3-FrameCount % 4;
            }
        }
    }
}
