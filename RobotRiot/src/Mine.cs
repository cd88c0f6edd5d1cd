/*
 * Defines a mine that shuttles along one axis between its spawn point and a point Distance away.
 * Its placement and timing are read from a BinaryReader. Each leg waits a delay, accelerates up to
 * a capped speed, clamps at its end point, then flips OnReturnTrip and restarts the delay counter.
 * Touching the player sets HitMine, a full AlphaFade and a quake in DataRegistry, kills the mine
 * and reports the hit. Collision damage is 15 and ignores invulnerability.
 */
using System.IO;
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Misc;
using RobotRiot.Tile_Engine;

namespace RobotRiot
{
    public class Mine : Creature
    {
        Point InitialLocation;
        int Delay1;
        int Delay2;
        int Acceleration1;
        int Acceleration2;
        int MaxSpeed1;
        int MaxSpeed2;
        int Distance;
        bool Reverse;
        bool OnReturnTrip;
        int Velocity;
        bool Vertical;
        bool IsDieing;
        int DeltaCount;

        OdinAnimationSet BotAnimation;
        DRRectangle CollisionRect;

        public override int GetCollisionDamage()
        {
            return 15;
        }

        public override bool IgnoreInvunerability()
        {
            return true;
        }

        /// <summary>
        /// Reads, in order: X, Y, both delays, both accelerations, both max speeds, distance,
        /// reverse, vertical. The spawn point is kept for resets and as the base of every leg.
        /// </summary>
        public Mine(SpriteSheet tex, BinaryReader br)
            : base(tex, new Vector2(), new Vector2(), 0)
        {
            int x = br.ReadInt32();
            int y = br.ReadInt32();
            Alive = true;
            Position.X = x;
            Position.Y = y;
            InitialLocation.X = (int)Position.X;
            InitialLocation.Y = (int)Position.Y;
            Delay1 = br.ReadInt32();
            Delay2 = br.ReadInt32();
            Acceleration1 = br.ReadInt32();
            Acceleration2 = br.ReadInt32();
            MaxSpeed1 = br.ReadInt32();
            MaxSpeed2 = br.ReadInt32();
            Distance = br.ReadInt32();
            Reverse = br.ReadBoolean();
            Vertical = br.ReadBoolean();

            // The hitbox is offset from Position, spanning 14 px before it to 18 px after it on
            // each axis.
            CollisionRect = new DRRectangle(-14, -14, 32, 32);
            BotAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\Mine", tex, null, null);
            if (Distance == 0)
            {
                BotAnimation.SetAnimation("Idle Hover", true);
            }
            else
            {
                BotAnimation.SetAnimation("Idle", true);
            }
        }

        public override void Draw(Camera cam)
        {

            if (Alive == false)
            {
                return;
            }

            BotAnimation.Animate(cam, Position);
        }

        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            if (Alive == false)
            {
                return false;
            }

            // The hitbox is rebuilt in world coordinates from Position on each call, so it follows
            // the mine's motion.
            bool Col = Collisions.BoundingBoxCheck(rect, new DRRectangle(((int)Position.X + CollisionRect.X),
                ((int)Position.Y + CollisionRect.Y), CollisionRect.Width, CollisionRect.Height));

            if (Col)
            {
                DataRegistry.HitMine = true;
                DataRegistry.AlphaFade = 1.0f;
                DataRegistry.QuakeMang.SetQuake(1.0f);
                Alive = false;
            }
            // Returns true on a hit, unlike the pickups, which always return false.
            return Col;
        }

        public override void Reset(bool fresh)
        {
            // Alive is restored even on a non-fresh reset, so a mine that was hit comes back at
            // its current position. Only a fresh reset returns it to spawn and restarts motion.
            Alive = true;
            if (fresh)
            {
                DeltaCount = 0;
                OnReturnTrip = false;
                Velocity = 0;
                Position.X = InitialLocation.X;
                Position.Y = InitialLocation.Y;
                if (Distance == 0)
                {
                    BotAnimation.SetAnimation("Idle Hover", true);
                }
                else
                {
                    BotAnimation.SetAnimation("Idle", true);
                }
            }
            IsDieing = false;
        }

        /// <summary>
        /// DeltaCount is raised before the checks, so with Delay1 of 3 motion starts on the third
        /// update. Example, horizontal and not reversed, with Acceleration1 2, MaxSpeed1 8 and
        /// Distance 30: positions go 2, 6, 12, 20, 28, then 36, which is clamped to 30, and the
        /// return leg begins. Velocity is not reset between legs, so the return starts at 8 plus
        /// Acceleration2, capped to MaxSpeed2. If Delay2 is 0 or less, the return starts in the
        /// same update the outbound leg ends.
        /// </summary>
        public override void UpdateCreature(Sprite player)
        {
            DeltaCount++;
            if (!Reverse)
            {
                if (DeltaCount >= Delay1 && !OnReturnTrip)
                {
                    Velocity += Acceleration1;
                    if (Velocity > MaxSpeed1)
                    {
                        Velocity = MaxSpeed1;
                    }

                    if (!Vertical)
                    {
                        Position.X += Velocity;
                        if (Position.X >= InitialLocation.X + Distance)
                        {
                            Position.X = InitialLocation.X + Distance;
                            OnReturnTrip = true;
                            DeltaCount = 0;
                        }
                    }
                    else
                    {
                        Position.Y += Velocity;
                        if (Position.Y >= InitialLocation.Y + Distance)
                        {
                            Position.Y = InitialLocation.Y + Distance;
                            OnReturnTrip = true;
                            DeltaCount = 0;
                        }
                    }
                }

                if (DeltaCount >= Delay2 && OnReturnTrip)
                {
                    Velocity += Acceleration2;
                    if (Velocity > MaxSpeed2)
                    {
                        Velocity = MaxSpeed2;
                    }

                    if (!Vertical)
                    {
                        Position.X -= Velocity;
                        if (Position.X <= InitialLocation.X)
                        {
                            Position.X = InitialLocation.X;
                            OnReturnTrip = false;
                            DeltaCount = 0;
                        }
                    }
                    else
                    {
                        Position.Y -= Velocity;
                        if (Position.Y <= InitialLocation.Y)
                        {
                            Position.Y = InitialLocation.Y;
                            OnReturnTrip = false;
                            DeltaCount = 0;
                        }
                    }
                }
            }
            else //reverse
            {
                if (DeltaCount >= Delay1 && !OnReturnTrip)
                {
                    Velocity += Acceleration1;
                    if (Velocity > MaxSpeed1)
                    {
                        Velocity = MaxSpeed1;
                    }

                    if (!Vertical)
                    {
                        Position.X -= Velocity;
                        if (Position.X <= InitialLocation.X - Distance)
                        {
                            Position.X = InitialLocation.X - Distance;
                            OnReturnTrip = true;
                            DeltaCount = 0;
                        }
                    }
                    else
                    {
                        Position.Y -= Velocity;
                        if (Position.Y <= InitialLocation.Y - Distance)
                        {
                            Position.Y = InitialLocation.Y - Distance;
                            OnReturnTrip = true;
                            DeltaCount = 0;
                        }
                    }
                }

                if (DeltaCount >= Delay2 && OnReturnTrip)
                {
                    Velocity += Acceleration2;
                    if (Velocity > MaxSpeed2)
                    {
                        Velocity = MaxSpeed2;
                    }

                    if (!Vertical)
                    {
                        Position.X += Velocity;
                        if (Position.X >= InitialLocation.X)
                        {
                            Position.X = InitialLocation.X;
                            OnReturnTrip = false;
                            DeltaCount = 0;
                        }
                    }
                    else
                    {
                        Position.Y += Velocity;
                        if (Position.Y >= InitialLocation.Y)
                        {
                            Position.Y = InitialLocation.Y;
                            OnReturnTrip = false;
                            DeltaCount = 0;
                        }
                    }
                }
            }

            // Motion and animation keep running while Alive is false. Only drawing and collision
            // stop.
            BotAnimation.Update();
            if (IsDieing && BotAnimation.IsFinished())
            {
                Alive = false;
            }
        }
    }
}
