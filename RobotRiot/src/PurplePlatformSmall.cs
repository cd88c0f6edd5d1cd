/*
 * Loads a small moving platform from a level data stream and moves it back and forth along one
 * axis each frame. The constructor reads its start point and motion settings in a fixed order.
 * UpdateCreature runs a small state machine over IdleCount, OnReturnTrip, TripComplete and the
 * stage flags. It steps an integer velocity toward a cap and clamps the platform at each endpoint.
 * HandlePlayerCollision can start a touch-activated platform, and Reset puts these same fields
 * back to their starting values. MyRectangle2 is re-aligned to Position after every update path.
 */
using System;
using NorriNex;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using RobotRiot.Misc;

namespace RobotRiot
{
    public class PurplePlatformSmall : Creature
    {        
        /// <summary>
        /// Never set to true inside this class; HandlePlayerCollision only activates a touch
        /// platform while it is true.
        /// </summary>
        public bool PlayerIsOn;
        /// <summary>
        /// A 40x23 box whose top-left corner is kept at Position minus (20, 22).
        /// </summary>
        public DRRectangle MyRectangle2;
        /// <summary>
        /// Captured at the start of each update, before any movement, so Position minus this value
        /// is the distance moved this frame.
        /// </summary>
        public Point LastPlatformPosition;

        public bool Vertical;
        /// <summary>
        /// Set only on one-way trips when an endpoint is reached; it stops normal motion until a
        /// reset.
        /// </summary>
        private bool TripComplete = false;
        /// <summary>
        /// Fixed start point; the endpoints are measured from it, and Reset returns the platform
        /// here.
        /// </summary>
        private Point InitialLocation;
        /// <summary>
        /// Frames counted toward Delay1 or Delay2, restarted at each endpoint so the wait counts
        /// from arrival.
        /// </summary>
        private int IdleCount;
        /// <summary>
        /// Player position saved during each update so Reset can apply the same distance test that
        /// UpdateCreature uses.
        /// </summary>
        private Vector2 lastplayerpos;
        /// <summary>
        /// When true, the outbound leg moves toward InitialLocation minus Distance instead of plus.
        /// </summary>
        private bool Reverse;
        
        private bool OnReturnTrip = false;
        
        /// <summary>
        /// Speed in whole units per frame; it is never negative and is capped separately on each
        /// leg.
        /// </summary>
        private int Velocity = 0;
        
        private int Delay1;
        private int Delay2;
        private int Acceleration1;
        private int Acceleration2;
        private int MaxSpeed1;
        private int MaxSpeed2;
        private int Distance;
        
        private bool OneWayTrip;
        private bool TouchActivate;
        
        private bool Active;
        private bool Idle;
        
        private bool EventActivated = false;
        private int EventID = -1;
        private bool EventHasTriggerd = false;

        private OdinAnimationSet PlatformAnimation;
        /// <summary>
        /// DidStage1 marks reaching the far end and DidStage2 marks returning to the start;
        /// together they mark one full round trip.
        /// </summary>
        private bool DidStage1 = false, DidStage2 = false;

        /// <summary>
        /// The stream must hold x and y, seven ints (two delays, two accelerations, two max speeds,
        /// distance), then five bools, then the event id, in exactly this order.
        /// </summary>
        public PurplePlatformSmall(SpriteSheet tex, BinaryReader br) : base(tex, Vector2.Zero, Vector2.Zero, 0)
        {
            int x = br.ReadInt32();
            int y = br.ReadInt32();
            Position.X = x;
            Position.Y = y;

            Alive = true;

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
            TouchActivate = br.ReadBoolean();
            OneWayTrip = br.ReadBoolean();
            Vertical = br.ReadBoolean();
            EventActivated = br.ReadBoolean();
            EventID = br.ReadInt32();

            PlatformAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\PurplePlatforms", tex, null, null);

            MyRectangle2 = new DRRectangle(0, 0, 40, 23);
            PlayerIsOn = false;

            // Touch, vertical and event platforms start inactive. Only TouchActivate actually
            // gates movement on Active in UpdateCreature.
            if (TouchActivate || Vertical || EventActivated)
            {
                Active = false;
                PlatformAnimation.SetAnimation("Idle Small", true);
            }
            else
            {
                PlatformAnimation.SetAnimation("Idle Small", true);
                Active = true;
            }
        }

        /// <summary>
        /// Event-driven platforms keep updating while an event scroll runs, so they can notice
        /// their event being set.
        /// </summary>
        public override bool UpdateDuringEventScroll()
        {
            if (EventActivated)
            {
                return true;
            }
            return false;
        }

        public override void Reset(bool fresh)
        {
            // A non-fresh reset skips a vertical platform that has finished its trip unless the
            // player was far away. Far means more than 400 apart on X and a player Y more than 400
            // above the platform's. For example, player (500, 900) and platform (50, 400) give 450
            // and 500, so the reset goes ahead.
            if (!fresh && (Vertical && TripComplete) && !(Math.Abs(lastplayerpos.X - Position.X) > 400 && lastplayerpos.Y - Position.Y > 400))
                return;

            // One-way and event platforms return to their start on every reset, fresh or not;
            // looping platforms only move back on a fresh reset.
            if (OneWayTrip || EventActivated)
            {
                OnReturnTrip = false;
                Position.X = InitialLocation.X;
                Position.Y = InitialLocation.Y;
                PlayerIsOn = false;
                Velocity = 0;
                IdleCount = 0;
                TripComplete = false;
                Idle = false;
                // Stage flags are cleared only for gated platforms here; a fresh reset clears them
                // for all.
                if (TouchActivate || Vertical || EventActivated)
                {
                    Active = false;
                    DidStage1 = false;
                    DidStage2 = false;
                }
                else
                {
                    Active = true;
                }
            }

            if (fresh)
            {
                DidStage1 = false;
                DidStage2 = false;
                
                // Only a fresh reset clears the latch, so an event platform waits for its event
                // again.
                EventHasTriggerd = false;

                OnReturnTrip = false;
                Position.X = InitialLocation.X;
                Position.Y = InitialLocation.Y;
                Idle = false;
                PlayerIsOn = false;
                Velocity = 0;
                IdleCount = 0;
                TripComplete = false;
                if (TouchActivate || Vertical || EventActivated)
                {
                    Active = false;
                }
                else
                {
                    Active = true;
                }
            }
        }

        /// <summary>
        /// Always returns false. Its only effect is to activate an inactive touch platform when
        /// PlayerIsOn is true and rect overlaps MyRectangle2.
        /// </summary>
        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            if (EventActivated && !EventHasTriggerd)
                return false;

            if ((TouchActivate) && (!Active))
            {
                if ((PlayerIsOn) && (Collisions.BoundingBoxCheck(rect, MyRectangle2)))
                {
                    Active = true;
                }
                return false;
            }
            return false;
        }

        public override void UpdateCreature(Sprite player)
        {
            PlatformAnimation.Update();
            lastplayerpos = player.Position;

            LastPlatformPosition.X = (int)Position.X;
            LastPlatformPosition.Y = (int)Position.Y;

            // The event is latched once seen, so it stays triggered even if the map later clears
            // it.
            if (!EventHasTriggerd && EventActivated)
            {
                if (DataRegistry.CurrentTileMap.EventIsSet(EventID))
                    EventHasTriggerd = true;
            }

            // While waiting for its event the platform stays still but keeps its box aligned.
            if (EventActivated && !EventHasTriggerd)
            {
                MyRectangle2.X = (int)Position.X - 20;
                if (!Vertical)
                    MyRectangle2.Y = (int)Position.Y - 22;
                else
                    MyRectangle2.Y = (int)Position.Y - 22;
                return;
            }

            // A finished one-way platform freezes while the player's Y is below its own, and
            // restarts freshly once the player is far away. Otherwise it falls through, and the
            // movement code keeps clamping it at its endpoint.
            if (TripComplete)
            {
                if (player.Position.Y < Position.Y)
                    return;

                if ((Math.Abs(player.Position.X - Position.X) > 400) && (player.Position.Y - Position.Y > 400))
                {
                    this.Reset(true);
                    return;
                }
            }

            // After a full round trip, Active is cleared so a touch platform stops at its start
            // until touched again. For other platforms movement never checks Active, so they keep
            // looping.
            if (DidStage1 && DidStage2)
            {
                Active = false;
                DidStage1 = false;
                DidStage2 = false;
            }

            if (TouchActivate && Active == false)
            {
                MyRectangle2.X = (int)Position.X - 20;
                if (!Vertical)
                    MyRectangle2.Y = (int)Position.Y - 22;
                else
                    MyRectangle2.Y = (int)Position.Y - 22;
                return;
            }

            // Counted only after the event, trip and touch gates above, so waiting frames don't
            // eat into the delays.
            IdleCount++;

            // A zero distance makes the platform stationary, though it still tracks its box.
            if (Distance == 0)
            {
                MyRectangle2.X = (int)Position.X - 20;
                if (!Vertical)
                    MyRectangle2.Y = (int)Position.Y - 22;
                else
                    MyRectangle2.Y = (int)Position.Y - 22;

                return;
            }

            if (Reverse == false)
            {
                // Delays are counted in update frames. IdleCount only advances once the platform
                // is past the touch and event gates, and Reset clears it.
                if ((IdleCount >= Delay1) && (OnReturnTrip == false))
                {
                    Idle = false;
                    // Example: Acceleration1 = 1, MaxSpeed1 = 4, start X = 100, Distance = 20. X
                    // goes 101, 103, 106, 110, 114, 118, then 122, which is clamped to 120.
                    Velocity += Acceleration1;
                    if (Velocity > MaxSpeed1)
                        Velocity = MaxSpeed1;
                    if (!Vertical)
                        Position.X += Velocity;
                    else
                        Position.Y += Velocity;

                    if (!Vertical)
                    {
                        if (Position.X >= (InitialLocation.X + Distance))
                        {
                            Position.X = InitialLocation.X + Distance;
                            if (!OneWayTrip)
                            {
                                DidStage1 = true;
                                OnReturnTrip = true;
                                // IdleCount restarts, and OnReturnTrip makes the block below run
                                // in this same frame. With Delay2 at 0 or less, the return leg
                                // begins without pausing.
                                IdleCount = 0;
                                Idle = true;
                            }
                            else
                            {
                                // OnReturnTrip stays false, so each later frame pushes past the
                                // endpoint and is clamped back to it.
                                TripComplete = true;
                                Idle = true;
                            }
                        }
                    }
                    else
                    {
                        if (Position.Y >= (InitialLocation.Y + Distance))
                        {
                            Position.Y = InitialLocation.Y + Distance;
                            if (!OneWayTrip)
                            {
                                DidStage1 = true;
                                OnReturnTrip = true;
                                IdleCount = 0;
                                Idle = true;
                            }
                            else
                            {
                                TripComplete = true;
                                Idle = true;
                            }
                        }
                    }
                }

                if ((IdleCount >= Delay2) && (OnReturnTrip == true))
                {
                    Idle = false;
                    
                    // Velocity is not zeroed at the turnaround, so the return leg starts from the
                    // outbound speed plus Acceleration2 and is capped by MaxSpeed2.
                    Velocity += Acceleration2;
                    if (Velocity > MaxSpeed2)
                        Velocity = MaxSpeed2;
                    if (!Vertical)
                        Position.X -= Velocity;
                    else
                        Position.Y -= Velocity;

                    if (!Vertical)
                    {
                        if (Position.X <= (InitialLocation.X))
                        {
                            Position.X = InitialLocation.X;
                            if (!OneWayTrip)
                            {
                                // Reaching the start again completes the round trip that the check
                                // near the top of this method acts on.
                                DidStage2 = true;
                                OnReturnTrip = false;
                                Idle = true;
                                IdleCount = 0;

                            }
                            else
                            {
                                TripComplete = true;
                                Idle = true;
                            }
                        }
                    }
                    else
                    {
                        if (Position.Y <= (InitialLocation.Y))
                        {
                            Position.Y = InitialLocation.Y;
                            if (!OneWayTrip)
                            {
                                DidStage2 = true;
                                OnReturnTrip = false;
                                Idle = true;
                                IdleCount = 0;
                            }
                            else
                            {
                                TripComplete = true;
                                Idle = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // Mirror of the forward branch: the outbound leg subtracts velocity toward
                // InitialLocation minus Distance, and the return leg adds it back.
                if ((IdleCount >= Delay1) && (OnReturnTrip == false))
                {
                    Idle = false;
                    Velocity += Acceleration1;
                    if (Velocity > MaxSpeed1)
                        Velocity = MaxSpeed1;
                    if (!Vertical)
                        Position.X -= Velocity;
                    else
                        Position.Y -= Velocity;

                    if (!Vertical)
                    {
                        if (Position.X <= (InitialLocation.X - Distance))
                        {
                            // Clamped exactly to the far endpoint so overshoot from a large
                            // velocity never carries past it.
                            Position.X = InitialLocation.X - Distance;
                            if (!OneWayTrip)
                            {
                                DidStage1 = true;
                                OnReturnTrip = true;
                                IdleCount = 0;
                                Idle = true;
                            }
                            else
                            {
                                TripComplete = true;
                                Idle = true;
                            }
                        }
                    }
                    else
                    {
                        if (Position.Y <= (InitialLocation.Y - Distance))
                        {
                            Position.Y = InitialLocation.Y - Distance;
                            if (!OneWayTrip)
                            {
                                DidStage1 = true;
                                OnReturnTrip = true;
                                IdleCount = 0;
                                Idle = true;
                            }
                            else
                            {
                                TripComplete = true;
                                Idle = true;
                            }
                        }
                    }
                }

                if ((IdleCount >= Delay2) && (OnReturnTrip == true))
                {
                    Idle = false;
                    Velocity += Acceleration2;
                    if (Velocity > MaxSpeed2)
                        Velocity = MaxSpeed2;
                    if (!Vertical)
                        Position.X += Velocity;
                    else
                        Position.Y += Velocity;

                    if (!Vertical)
                    {
                        if (Position.X >= (InitialLocation.X))
                        {
                            // The return leg ends exactly on the start point, ready for the next
                            // Delay1 wait.
                            Position.X = InitialLocation.X;
                            if (!OneWayTrip)
                            {
                                DidStage2 = true;
                                OnReturnTrip = false;
                                IdleCount = 0;
                                Idle = true;
                            }
                            else
                            {
                                TripComplete = true;
                                Idle = true;
                            }
                        }
                    }
                    else
                    {
                        if (Position.Y >= (InitialLocation.Y))
                        {
                            Position.Y = InitialLocation.Y;
                            if (!OneWayTrip)
                            {
                                DidStage2 = true;
                                OnReturnTrip = false;
                                IdleCount = 0;
                                Idle = true;
                            }
                            else
                            {
                                TripComplete = true;
                                Idle = true;
                            }
                        }
                    }

                }
            }

            // Both branches compute the same Y offset, so vertical and horizontal platforms share
            // one box placement.
            MyRectangle2.X = (int)Position.X - 20;
            if (!Vertical)
                MyRectangle2.Y = (int)Position.Y - 22;
            else
                MyRectangle2.Y = (int) Position.Y - 22;
        }

        /// <summary>
        /// The animation is drawn at the platform's current Position through the camera.
        /// </summary>
        public override void Draw(Camera cam)
        {
            PlatformAnimation.Animate(cam, Position);
        }
    }
}
