/*
 * Reads a large platform's setup from a level stream, then moves it each frame along one axis
 * between its spawn point and a point Distance away. It either shuttles back and forth or travels
 * once and stops. The constructor fixes the configuration. UpdateCreature advances IdleCount,
 * Velocity and Position and rebuilds the collision box; HandlePlayerCollision can switch a touch
 * platform on, and Reset returns it to spawn according to its mode. Movement starts only once the
 * event latch, the touch gate and Delay1 all allow it. The animation is set only in the
 * constructor, so the platform looks the same whether moving or not.
 */
namespace RobotRiot
{
    using System;
    using System.IO;
    using NorriNex;
    using Microsoft.Xna.Framework;
    using RobotRiot.Misc;

    /// <summary>
    /// Large purple platform with the same movement rules as FlyingPlatform. It always shows "Idle
    /// Large" and uses a 64 by 23 box offset 22 up.
    /// </summary>
    public class PurplePlatformBig : Creature
    {
        /// <summary>
        /// This class never sets it true: it is cleared on reset and only read in
        /// HandlePlayerCollision, where it must be true before a touch can activate the platform.
        /// </summary>
        public bool PlayerIsOn;        

        /// <summary>
        /// Placed 32 either side of Position.X and from 22 above Position.Y to 1 below it. A
        /// finished trip that returns early from UpdateCreature keeps the box from its last
        /// placement.
        /// </summary>
        public DRRectangle MyRectangle2;


        /// <summary>
        /// Truncated Position taken before this frame's movement, so comparing it with the new
        /// Position gives this frame's step; for example 100 before a step of 4 leaves Position.X
        /// at 104.
        /// </summary>
        public Point LastPlatformPosition;

        /// <summary>
        /// Vertical platforms start inactive, like touch and event platforms.
        /// </summary>
        public bool Vertical;

        private Point InitialLocation;
        private int IdleCount;
        /// <summary>
        /// Player position from the latest update; Reset reads it because it takes no player
        /// argument.
        /// </summary>
        private Vector2 lastplayerpos;
        /// <summary>
        /// Frame counts compared against IdleCount: Delay1 before each outbound leg, Delay2 before
        /// each return.
        /// </summary>
        private int Delay1;
        private int Delay2;
        private int Acceleration1;
        private int Acceleration2;
        private int MaxSpeed1;
        private int MaxSpeed2;
        private int Distance;
        private bool Reverse;
        private bool OnReturnTrip;
        /// <summary>
        /// Speed in whole units per frame, shared by both legs; the direction comes from which
        /// branch adds or subtracts it, not from its sign.
        /// </summary>
        private int Velocity;
        private bool OneWayTrip;
        private bool TouchActivate;
        private bool TripComplete;
        private bool Active;
        private bool Idle;
        private bool EventActivated;
        private int EventID;
        private bool EventHasTriggerd;

        private OdinAnimationSet PlatformAnimation;

        /// <summary>
        /// Reads the same field order as FlyingPlatform: x, y, two delays, two accelerations, two
        /// max speeds, Distance, then Reverse, TouchActivate, OneWayTrip, Vertical, EventActivated,
        /// then EventID.
        /// </summary>
        public PurplePlatformBig(SpriteSheet tex, BinaryReader br)
            : base(tex, Vector2.Zero, Vector2.Zero, 0)
        {
            this.TripComplete = false;
            this.OnReturnTrip = false;
            this.EventID = -1;
            this.EventHasTriggerd = false;
            this.Velocity = 0;

            int xin = br.ReadInt32();
            int yin = br.ReadInt32();
            
            Position.X = xin;
            Position.Y = yin;

            Alive = true;

            // The spawn point for every reset and the fixed end of the path; x and y were read as
            // Int32, so the int casts lose nothing.
            this.InitialLocation.X = (int)this.Position.X;
            this.InitialLocation.Y = (int)this.Position.Y;
            this.Delay1 = br.ReadInt32();
            this.Delay2 = br.ReadInt32();
            this.Acceleration1 = br.ReadInt32();
            this.Acceleration2 = br.ReadInt32();
            this.MaxSpeed1 = br.ReadInt32();
            this.MaxSpeed2 = br.ReadInt32();
            this.Distance = br.ReadInt32();
            this.Reverse = br.ReadBoolean();
            this.TouchActivate = br.ReadBoolean();
            this.OneWayTrip = br.ReadBoolean();
            this.Vertical = br.ReadBoolean();

            this.EventActivated = br.ReadBoolean();
            // Read for every platform, but only passed to EventIsSet when EventActivated is true.
            this.EventID = br.ReadInt32();

            this.PlatformAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\PurplePlatforms", tex, null, null);

            // Only the size matters here; its X and Y stay 0 until UpdateCreature first places it.
            this.MyRectangle2 = new DRRectangle(0, 0, 64, 23);
            this.PlayerIsOn = false;

            // Both branches set the same animation; only Active differs.
            if(this.TouchActivate || this.Vertical || this.EventActivated)
            {
                this.Active = false;
                this.PlatformAnimation.SetAnimation("Idle Large");
            }
            else
            {
                this.PlatformAnimation.SetAnimation("Idle Large");

                this.Active = true;
            }
        }

        /// <summary>
        /// Keeps event platforms updating during an event scroll so they can see their event fire.
        /// </summary>
        public override bool UpdateDuringEventScroll()
        {
            if (this.EventActivated)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Non-fresh resets only move one-way or event platforms back to spawn; shuttles keep their
        /// place.
        /// </summary>
        public override void Reset(bool fresh)
        {
            // Only on a non-fresh reset. Y uses no Math.Abs, so a player above a finished
            // vertical trip always keeps it in place.
            if (!fresh && this.Vertical == true && this.TripComplete == true && (
                (Math.Abs( this.lastplayerpos.X - this.Position.X) <= 400.0f || (this.lastplayerpos.Y - this.Position.Y) <= 400.0f)))
            {
                return;
            }

            // Shuttles skip this block on a non-fresh reset. A one-way or event platform goes back
            // to spawn, and clearing IdleCount here makes its Delay1 wait start over from the
            // reset.
            if(this.OneWayTrip == true || this.EventActivated == true)
            {
                this.OnReturnTrip = false;
                this.Position.X = this.InitialLocation.X;
                this.Position.Y = this.InitialLocation.Y;
                this.PlayerIsOn = false;
                this.Velocity = 0;
                this.IdleCount = 0;
                this.TripComplete = false;
                this.Idle = false;

                if(this.TouchActivate ||
                   this.Vertical     ||
                   this.EventActivated)
                {
                    this.Active = false;
                }
                else
                {
                    this.Active = true;
                }
            }

            // A fresh reset does the same for every mode and also clears EventHasTriggerd, so an
            // event platform waits for its event again; for one-way and event platforms both
            // blocks run and give the same state.
            if (fresh)
            {
                this.EventHasTriggerd = false;
                this.OnReturnTrip = false;
                this.Position.X = this.InitialLocation.X;
                this.Position.Y = this.InitialLocation.Y;
                this.Idle = false;
                this.PlayerIsOn = false;
                this.Velocity = 0;
                this.IdleCount = 0;
                this.TripComplete = false;

                if (this.TouchActivate ||
                    this.Vertical ||
                    this.EventActivated)
                {
                    this.Active = false;
                }
                else
                {
                    this.Active = true;
                }
            }
        }

        /// <summary>
        /// Activates an inactive touch platform when PlayerIsOn is set and the boxes overlap. It
        /// always returns false.
        /// </summary>
        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            if(this.EventActivated == true && this.EventHasTriggerd == false)
            {
                return false;
            }
            if(this.TouchActivate == false ||
               this.Active == true         ||
               this.PlayerIsOn == false)
            {
                return false;
            }

            if (Collisions.BoundingBoxCheck(rect, this.MyRectangle2))
            {
               // Once set, Active stays true until a reset, since only Reset sets it false.
               this.Active = true;
            }

            return false;
        }

        /// <summary>
        /// Runs once per frame in a fixed order: record positions, latch the event, hold for event,
        /// finished trip or touch, then count frames and move. IdleCount increments before the
        /// delay test, so Delay1 of 30 lets the first step happen on the 30th counted frame.
        /// </summary>
        public override void UpdateCreature(Sprite player)
        {
            this.PlatformAnimation.Update();
            this.lastplayerpos = player.Position;

            this.LastPlatformPosition.X = (int)this.Position.X;
            this.LastPlatformPosition.Y = (int)this.Position.Y;

            // The event is latched once seen, so clearing it later does not stop the platform.
            if(this.EventHasTriggerd == false && this.EventActivated == true && 
                DataRegistry.CurrentTileMap.EventIsSet(this.EventID) == true)
            {
                this.EventHasTriggerd = true;
            }

            // Until the event is latched, the platform only keeps its box on Position; the touch
            // and movement code below are skipped.
            if(this.EventActivated == true && this.EventHasTriggerd == false)
            {
                this.MyRectangle2.X = (int)this.Position.X - 32;
                if(this.Vertical == false)
                {
                    this.MyRectangle2.Y = (int)this.Position.Y - 22;
                }
                else
                {
                    this.MyRectangle2.Y = (int)this.Position.Y - 22;
                }
                return;
            }


            // A finished one-way trip fully resets only when the player is more than 400 away on X
            // and more than 400 below it.
            if (this.TripComplete == true)
            {
                // When the player is not above but is within range, neither test returns; the
                // outbound step then pushes the platform past its end point and the clamp puts it
                // back, so with a non-negative Velocity it stays where it finished.
                if (player.Position.Y < this.Position.Y)
                {
                    return;
                }
                else if (Math.Abs(player.Position.X - this.Position.X) > 400.0f && (player.Position.Y - this.Position.Y) > 400.0f )
                {
                    // A fresh reset skips the vertical range guard in Reset, so even a vertical
                    // platform returns to spawn; touch, vertical and event platforms become
                    // inactive again, and event platforms wait for a new event.
                    this.Reset(true);
                    return;
                }
            }

            // Active gates movement only for touch platforms; a vertical platform, or an event
            // platform after its event, still moves below with Active false.
            if (this.TouchActivate == true && this.Active == false)
            {
                this.MyRectangle2.X = (int)this.Position.X - 32;
                if (this.Vertical == false)
                {
                    this.MyRectangle2.Y = (int)this.Position.Y - 22;
                }
                else
                {
                    this.MyRectangle2.Y = (int)this.Position.Y - 22;
                }
                return;
            }

            // Frames since the last stop, compared against Delay1 and Delay2. Waiting for touch
            // also counts toward Delay1.
            this.IdleCount++;

            // Zero distance gives a stationary platform that never completes a trip.
            if (this.Distance == 0)
            {
                this.MyRectangle2.X = (int)this.Position.X - 32;
                if (this.Vertical == false)
                {
                    this.MyRectangle2.Y = (int)this.Position.Y - 22;
                }
                else
                {
                    this.MyRectangle2.Y = (int)this.Position.Y - 22;
                }
                return;
            }

            // Reverse flips the outbound leg to -X or -Y. The return always ends at
            // InitialLocation.
            if (this.Reverse == false)
            {
                // Example: Acceleration1 3 and MaxSpeed1 7 give steps 3, 6, 7, 7; from X 100 with
                // Distance 20 the platform reaches 103, 109, 116, then 123, which the end check
                // clamps to 120.
                if (this.IdleCount >= this.Delay1 && this.OnReturnTrip == false)
                {
                    this.Idle = false;
                    this.Velocity += this.Acceleration1;
                    if (this.Velocity > this.MaxSpeed1)
                    {
                        this.Velocity = this.MaxSpeed1;
                    }
                   
                    if (this.Vertical == false)
                    {
                        this.Position.X += this.Velocity;
                    }
                    else
                    {
                        this.Position.Y += this.Velocity;
                    }
                    
                    if(this.Vertical == false)
                    {
                        if (this.Position.X >= this.InitialLocation.X + this.Distance)
                        {
                            this.Position.X = this.InitialLocation.X + this.Distance;
                            // Velocity carries over into the next leg and is only zeroed by a
                            // reset.
                            if (this.OneWayTrip == false)
                            {
                                this.OnReturnTrip = true;
                                this.IdleCount = 0;
                                this.Idle = true;
                            }
                            else
                            {
                                // A one-way platform stops here with TripComplete set;
                                // OnReturnTrip stays false, so the return block below does not run
                                // for it.
                                this.TripComplete = true;
                                this.Idle = true;
                            }
                        }
                    }
                    else
                    {
                        if (this.Position.Y >= this.InitialLocation.Y + this.Distance)
                        {
                            this.Position.Y = this.InitialLocation.Y + this.Distance;
                            if (this.OneWayTrip == false)
                            {
                                this.OnReturnTrip = true;
                                this.IdleCount = 0;
                                this.Idle = true;
                            }
                            else
                            {
                                this.TripComplete = true;
                                this.Idle = true;
                            }
                        }
                    }
                }

                // Runs in the same frame right after arrival; a Delay2 of 0 starts the return with
                // no pause.
                if (this.IdleCount >= this.Delay2 && this.OnReturnTrip == true)
                {
                    this.Idle = false;
                    // Velocity still holds the outbound speed, so MaxSpeed2 caps it at once:
                    // arriving at 7 with Acceleration2 1 and MaxSpeed2 4 gives 8, cut to 4 for the
                    // first return step.
                    this.Velocity += this.Acceleration2;
                    if (this.Velocity > this.MaxSpeed2)
                    {
                        this.Velocity = this.MaxSpeed2;
                    }


                    if (this.Vertical == false)
                    {
                        this.Position.X -= this.Velocity;
                    }
                    else
                    {
                        this.Position.Y -= this.Velocity;
                    }

                    if (this.Vertical == false)
                    {
                        if (this.Position.X <= this.InitialLocation.X)
                        {
                            // The clamp makes the next leg start exactly at InitialLocation, and
                            // zeroing IdleCount makes that leg wait Delay1 counted frames again.
                            this.Position.X = this.InitialLocation.X;
                            if (this.OneWayTrip == false)
                            {
                                this.OnReturnTrip = false;
                                this.Idle = true;
                                this.IdleCount = 0;
                            }
                            else
                            {
                                this.TripComplete = true;
                                this.Idle = true;
                            }
                        }
                    }
                    else
                    {
                        if (this.Position.Y <= this.InitialLocation.Y)
                        {
                            this.Position.Y = this.InitialLocation.Y;
                            if (this.OneWayTrip == false)
                            {
                                this.OnReturnTrip = false;
                                this.Idle = true;
                                this.IdleCount = 0;
                            }
                            else
                            {
                                this.TripComplete = true;
                                this.Idle = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // Mirror of the block above: the outbound leg subtracts Velocity and ends at
                // InitialLocation minus Distance, so Distance 20 from X 100 stops at 80 before
                // heading back to 100.
                if (this.IdleCount >= this.Delay1 && this.OnReturnTrip == false)
                {
                    this.Idle = false;
                    this.Velocity += this.Acceleration1;
                    if (this.Velocity > this.MaxSpeed1)
                    {
                        this.Velocity = this.MaxSpeed1;
                    }


                    if (this.Vertical == false)
                    {
                        this.Position.X -= this.Velocity;
                    }
                    else
                    {
                        this.Position.Y -= this.Velocity;
                    }
                    
                    if(this.Vertical == false)
                    {
                        if (this.Position.X <= this.InitialLocation.X - this.Distance)
                        {
                            this.Position.X = this.InitialLocation.X - this.Distance;
                            if (this.OneWayTrip == false)
                            {
                                this.OnReturnTrip = true;
                                this.IdleCount = 0;
                                this.Idle = true;
                            }
                            else
                            {
                                this.TripComplete = true;
                                this.Idle = true;
                            }
                        }
                    }
                    else
                    {
                        if (this.Position.Y <= this.InitialLocation.Y - this.Distance)
                        {
                            this.Position.Y = this.InitialLocation.Y - this.Distance;
                            if (this.OneWayTrip == false)
                            {
                                this.OnReturnTrip = true;
                                this.IdleCount = 0;
                                this.Idle = true;
                            }
                            else
                            {
                                this.TripComplete = true;
                                this.Idle = true;
                            }
                        }
                    }
                }

                // Delay2 is counted from the IdleCount zeroed at the far end; with Delay2 of 3 the
                // return begins on the third frame after arrival.
                if (this.IdleCount >= this.Delay2 && this.OnReturnTrip == true)
                {
                    this.Idle = false;
                    this.Velocity += this.Acceleration2;
                    if (this.Velocity > this.MaxSpeed2)
                    {
                        this.Velocity = this.MaxSpeed2;
                    }
                   

                    if (this.Vertical == false)
                    {
                        this.Position.X += this.Velocity;
                    }
                    else
                    {
                        this.Position.Y += this.Velocity;
                    }

                    if (this.Vertical == false)
                    {
                        if (this.Position.X >= this.InitialLocation.X)
                        {
                            this.Position.X = this.InitialLocation.X;
                            if (this.OneWayTrip == false)
                            {
                                this.OnReturnTrip = false;
                                this.IdleCount = 0;
                                this.Idle = true;
                            }
                            else
                            {
                                this.TripComplete = true;
                                this.Idle = true;
                            }
                        }
                    }
                    else
                    {
                        if (this.Position.Y >= this.InitialLocation.Y)
                        {
                            this.Position.Y = this.InitialLocation.Y;
                            if (this.OneWayTrip == false)
                            {
                                this.OnReturnTrip = false;
                                this.IdleCount = 0;
                                this.Idle = true;
                            }
                            else
                            {
                                this.TripComplete = true;
                                this.Idle = true;
                            }
                        }
                    }
                }

            }

            // The box tracks the moved position; the offset is 22 on both axes.
            this.MyRectangle2.X = (int)this.Position.X - 32;
            if (this.Vertical == false)
            {
                this.MyRectangle2.Y = (int)this.Position.Y - 22;
            }
            else
            {
                this.MyRectangle2.Y = (int)this.Position.Y - 22;
            }
        }

        public override void Draw(Camera cam)
        {
            // Draws at the float Position while the box uses truncated values, so the two can
            // differ by less than one unit.
            this.PlatformAnimation.Animate(cam, this.Position);
        }
    }
}
