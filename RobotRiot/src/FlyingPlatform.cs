/*
 * Moves a platform along one axis from its starting point, either back and forth or once, with
 * every setting read from a level stream. The constructor and Reset choose whether it starts
 * moving or waits. UpdateCreature gates motion on an event latch, on a touch trigger that
 * HandlePlayerCollision sets, and on a finished one-way trip. It then runs the outbound or return
 * leg and finally moves MyRectangle2 to follow Position. Each leg waits a number of updates
 * counted in IdleCount, adds an acceleration to Velocity up to a cap, and stops exactly at its
 * travel limit.
 */
namespace RobotRiot
{
    using System;
    using System.IO;
    using NorriNex;
    using Microsoft.Xna.Framework;
    using RobotRiot.Misc;

    public class FlyingPlatform : Creature
    {
        /// <summary>
        /// HandlePlayerCollision requires this to be true before a touch can activate the platform;
        /// this class only ever sets it false.
        /// </summary>
        public bool PlayerIsOn;        

        public DRRectangle MyRectangle2;

        /// <summary>
        /// Whole-pixel position from before the current update's move, so comparing it with
        /// Position gives the distance moved in that update.
        /// </summary>
        public Point LastPlatformPosition;

        public bool Vertical;

        /// <summary>
        /// Anchor for every leg limit and every reset; truncated to whole pixels.
        /// </summary>
        private Point InitialLocation;
        /// <summary>
        /// Updates counted since the last stop at an end point; compared with Delay1 before the
        /// outbound leg and with Delay2 before the return leg.
        /// </summary>
        private int IdleCount;
        /// <summary>
        /// Player position saved by UpdateCreature for Reset's distance check; it is zero until the
        /// first update.
        /// </summary>
        private Vector2 lastplayerpos;
        /// <summary>
        /// Delay1, Acceleration1 and MaxSpeed1 drive the outbound leg, and the ones numbered 2
        /// drive the return leg; delays count updates, and speeds are position units per update.
        /// </summary>
        private int Delay1;
        private int Delay2;
        private int Acceleration1;
        private int Acceleration2;
        private int MaxSpeed1;
        private int MaxSpeed2;
        private int Distance;
        /// <summary>
        /// When true, the outbound leg goes toward decreasing X or Y instead of increasing.
        /// </summary>
        private bool Reverse;
        /// <summary>
        /// True between reaching the far limit and getting back to InitialLocation; it is only set
        /// for looping platforms.
        /// </summary>
        private bool OnReturnTrip;
        private int Velocity;
        private bool OneWayTrip;
        private bool TouchActivate;
        /// <summary>
        /// Set when a one-way platform reaches the end of its leg; Reset and UpdateCreature both
        /// read it.
        /// </summary>
        private bool TripComplete;
        /// <summary>
        /// Only read for touch-activated platforms, which do not move while it is false.
        /// </summary>
        private bool Active;
        /// <summary>
        /// Marks a pause at an end point, during which the idle animation is shown.
        /// </summary>
        private bool Idle;
        private bool EventActivated;
        private int EventID;
        private bool EventHasTriggerd;

        private OdinAnimationSet PlatformAnimation;

        public FlyingPlatform(SpriteSheet tex, BinaryReader br)
            : base(tex, Vector2.Zero, Vector2.Zero, 0)
        {
            this.TripComplete = false;
            this.OnReturnTrip = false;
            this.EventID = -1;
            this.EventHasTriggerd = false;
            this.Velocity = 0;

            // Fields are read in this fixed order, so the level data must hold them in the same
            // order and types: two ints for position, seven ints, four booleans, then the event
            // boolean and the event int.
            Position.X = br.ReadInt32();
            Position.Y = br.ReadInt32();

            Alive = true;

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
            this.EventID = br.ReadInt32();

            this.PlatformAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\FlyingPlatform", tex, null, null);

            // 64 by 32 box. It stays at 0,0 until the first update places it with the same offsets
            // used throughout UpdateCreature.
            this.MyRectangle2 = new DRRectangle(0, 0, 64, 32);
            this.PlayerIsOn = false;

            // Platforms that wait for a touch or an event, and vertical ones, start idle with
            // Active false; the rest start Active with the animation for their outbound direction.
            // Active is only checked for touch platforms, so a vertical platform with neither
            // touch nor event still moves.
            if(this.TouchActivate || this.Vertical || this.EventActivated)
            {
                this.Active = false;
                this.PlatformAnimation.SetAnimation("Fly Idle");
            }
            else
            {
                if (this.Reverse)
                {
                    this.PlatformAnimation.SetAnimation("Fly Left");
                }
                else
                {
                    this.PlatformAnimation.SetAnimation("Fly Right");
                }

                this.Active = true;
            }
        }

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
        /// The first guard leaves a finished vertical platform where it stands if the player was
        /// last within 400 pixels horizontally, or less than 400 pixels below it. The Y difference
        /// is signed, so a player anywhere above it also counts as near.
        /// </summary>
        public override void Reset(bool fresh)
        {
            if (this.Vertical == true && this.TripComplete == true && (
                (Math.Abs( this.lastplayerpos.X - this.Position.X) <= 400.0f || (this.lastplayerpos.Y - this.Position.Y) <= 400.0f)))
            {
                return;
            }

            // One-way and event platforms go back to their start on any reset but keep their event
            // latch. A looping platform without an event keeps its place and motion unless fresh
            // is true.
            if(this.OneWayTrip == true || this.EventActivated == true)
            {
                this.OnReturnTrip = false;
                this.Position.X = this.InitialLocation.X;
                this.Position.Y = this.InitialLocation.Y;
                this.PlayerIsOn = false;
                this.Velocity = 0;
                this.TripComplete = false;
                this.Idle = false;

                if(this.TouchActivate ||
                   this.Vertical     ||
                   this.EventActivated)
                {
                    this.Active = false;
                    this.PlatformAnimation.SetAnimation("Fly Idle");
                }
                else
                {
                    if (this.Reverse)
                    {
                        this.PlatformAnimation.SetAnimation("Fly Left");
                    }
                    else
                    {
                        this.PlatformAnimation.SetAnimation("Fly Right");
                    }

                    this.Active = true;
                }
            }

            // A fresh reset also clears the event latch, so an event platform waits for its event
            // again before moving.
            if (fresh)
            {
                this.EventHasTriggerd = false;
                this.OnReturnTrip = false;
                this.Position.X = this.InitialLocation.X;
                this.Position.Y = this.InitialLocation.Y;
                this.Idle = false;
                this.PlayerIsOn = false;
                this.Velocity = 0;
                this.TripComplete = false;

                if (this.TouchActivate ||
                    this.Vertical ||
                    this.EventActivated)
                {
                    this.Active = false;
                    this.PlatformAnimation.SetAnimation("Fly Idle");
                }
                else
                {
                    if (this.Reverse)
                    {
                        this.PlatformAnimation.SetAnimation("Fly Left");
                    }
                    else
                    {
                        this.PlatformAnimation.SetAnimation("Fly Right");
                    }

                    this.Active = true;
                }
            }
        }

        /// <summary>
        /// Every path returns false, so this never reports a hit. Its only effect is to set Active
        /// on a touch platform, once PlayerIsOn is true and rect overlaps MyRectangle2.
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
               this.Active = true;
            }

            return false;
        }

        public override void UpdateCreature(Sprite player)
        {
            this.PlatformAnimation.Update();
            this.lastplayerpos = player.Position;

            this.LastPlatformPosition.X = (int)this.Position.X;
            this.LastPlatformPosition.Y = (int)this.Position.Y;

            // Latches as soon as the tile map reports the event; after that the map is not checked
            // again.
            if(this.EventHasTriggerd == false && this.EventActivated == true && 
                DataRegistry.CurrentTileMap.EventIsSet(this.EventID) == true)
            {
                this.EventHasTriggerd = true;
            }

            // Until the event fires, the platform only keeps its box in place; it does not move
            // and does not advance IdleCount.
            if(this.EventActivated == true && this.EventHasTriggerd == false)
            {
                this.MyRectangle2.X = (int)this.Position.X - 32;
                if(this.Vertical == false)
                {
                    this.MyRectangle2.Y = (int)this.Position.Y - 24;
                }
                else
                {
                    this.MyRectangle2.Y = (int)this.Position.Y - 32;
                }
                return;
            }


            // A finished platform freezes, and its box is not updated, while the player's Y is
            // less than its own. Once the player is more than 400 pixels away horizontally and
            // more than 400 below, it does a fresh reset, which passes Reset's vertical guard
            // because both distances exceed 400. Otherwise it falls through, and the clamp in the
            // leg holds it at its end point.
            if (this.TripComplete == true)
            {
                if (player.Position.Y < this.Position.Y)
                {
                    return;
                }
                else if (Math.Abs(player.Position.X - this.Position.X) > 400.0f && (player.Position.Y - this.Position.Y) > 400.0f )
                {
                    this.Reset(true);
                    return;
                }
            }

            // A touch platform waits here until HandlePlayerCollision sets Active.
            if (this.TouchActivate == true && this.Active == false)
            {
                this.MyRectangle2.X = (int)this.Position.X - 32;
                if (this.Vertical == false)
                {
                    this.MyRectangle2.Y = (int)this.Position.Y - 24;
                }
                else
                {
                    this.MyRectangle2.Y = (int)this.Position.Y - 32;
                }
                return;
            }

            this.IdleCount++;

            // Vertical platforms always show the idle animation, because their legs never change
            // it.
            if (this.Idle == true || this.Distance == 0 || this.Vertical == true)
            {
                this.PlatformAnimation.SetAnimation("Fly Idle");
            }

            // A Distance of 0 keeps the platform in place, with only its box updated.
            if (this.Distance == 0)
            {
                this.MyRectangle2.X = (int)this.Position.X - 32;
                if (this.Vertical == false)
                {
                    this.MyRectangle2.Y = (int)this.Position.Y - 24;
                }
                else
                {
                    this.MyRectangle2.Y = (int)this.Position.Y - 32;
                }
                return;
            }

            if (this.Reverse == false)
            {
                if (this.IdleCount >= this.Delay1 && this.OnReturnTrip == false)
                {
                    this.Idle = false;
                    // Velocity is a whole number that grows each update up to MaxSpeed1. Example
                    // with Acceleration1 1, MaxSpeed1 4 and Distance 10: speeds 1, 2, 3 and 4 take
                    // X to 1, 3, 6 and 10, so the fourth update lands exactly on the limit.
                    this.Velocity += this.Acceleration1;
                    if (this.Velocity > this.MaxSpeed1)
                    {
                        this.Velocity = this.MaxSpeed1;
                    }


                    
                    if (this.Vertical == false)
                    {
                        this.Position.X += this.Velocity;
                        this.PlatformAnimation.SetAnimation("Fly Right");
                    }
                    else
                    {
                        this.Position.Y += this.Velocity;
                    }
                    
                    if(this.Vertical == false)
                    {
                        // Clamping to the exact limit stops any overshoot from building up. A
                        // looping platform then waits Delay2 updates and turns round. A one-way
                        // platform sets TripComplete; because OnReturnTrip stays false, each later
                        // update pushes it past the limit and clamps it back.
                        if (this.Position.X >= this.InitialLocation.X + this.Distance)
                        {
                            this.Position.X = this.InitialLocation.X + this.Distance;
                            if (this.OneWayTrip == false)
                            {
                                this.PlatformAnimation.SetAnimation("Fly Idle");
                                this.OnReturnTrip = true;
                                this.IdleCount = 0;
                                this.Idle = true;
                            }
                            else
                            {
                                this.PlatformAnimation.SetAnimation("Fly Idle");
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
                                this.PlatformAnimation.SetAnimation("Fly Idle");
                                this.OnReturnTrip = true;
                                this.IdleCount = 0;
                                this.Idle = true;
                            }
                            else
                            {
                                this.PlatformAnimation.SetAnimation("Fly Idle");
                                this.TripComplete = true;
                                this.Idle = true;
                            }
                        }
                    }
                }

                if (this.IdleCount >= this.Delay2 && this.OnReturnTrip == true)
                {
                    this.Idle = false;
                    // Velocity is not cleared at the turnaround, so the return leg starts from the
                    // outbound speed plus Acceleration2. If MaxSpeed2 is lower, the speed is
                    // capped at once.
                    this.Velocity += this.Acceleration2;
                    if (this.Velocity > this.MaxSpeed2)
                    {
                        this.Velocity = this.MaxSpeed2;
                    }


                    if (this.Vertical == false)
                    {
                        this.Position.X -= this.Velocity;
                        this.PlatformAnimation.SetAnimation("Fly Left");
                    }
                    else
                    {
                        this.Position.Y -= this.Velocity;
                    }

                    if (this.Vertical == false)
                    {
                        // Back at the start, a looping platform clears IdleCount and waits Delay1
                        // updates before its next outbound leg.
                        if (this.Position.X <= this.InitialLocation.X)
                        {
                            this.Position.X = this.InitialLocation.X;
                            if (this.OneWayTrip == false)
                            {
                                this.PlatformAnimation.SetAnimation("Fly Idle");
                                this.OnReturnTrip = false;
                                this.Idle = true;
                                this.IdleCount = 0;
                            }
                            else
                            {
                                this.PlatformAnimation.SetAnimation("Fly Idle");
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
                                this.PlatformAnimation.SetAnimation("Fly Idle");
                                this.OnReturnTrip = false;
                                this.Idle = true;
                                this.IdleCount = 0;
                            }
                            else
                            {
                                this.PlatformAnimation.SetAnimation("Fly Idle");
                                this.TripComplete = true;
                                this.Idle = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // The same legs with the directions swapped: outbound ends at InitialLocation
                // minus Distance, and the return leg ends at InitialLocation.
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
                        this.PlatformAnimation.SetAnimation("Fly Left");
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
                                this.PlatformAnimation.SetAnimation("Fly Idle");
                                this.OnReturnTrip = true;
                                this.IdleCount = 0;
                                this.Idle = true;
                            }
                            else
                            {
                                this.TripComplete = true;
                                this.PlatformAnimation.SetAnimation("Fly Idle");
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
                                this.PlatformAnimation.SetAnimation("Fly Idle");
                                this.OnReturnTrip = true;
                                this.IdleCount = 0;
                                this.Idle = true;
                            }
                            else
                            {
                                this.TripComplete = true;
                                this.PlatformAnimation.SetAnimation("Fly Idle");
                                this.Idle = true;
                            }
                        }
                    }
                }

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
                        this.PlatformAnimation.SetAnimation("Fly Right");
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
                                this.PlatformAnimation.SetAnimation("Fly Idle");
                                this.OnReturnTrip = false;
                                this.IdleCount = 0;
                                this.Idle = true;
                            }
                            else
                            {
                                this.PlatformAnimation.SetAnimation("Fly Idle");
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
                                this.PlatformAnimation.SetAnimation("Fly Idle");
                                this.OnReturnTrip = false;
                                this.IdleCount = 0;
                                this.Idle = true;
                            }
                            else
                            {
                                this.PlatformAnimation.SetAnimation("Fly Idle");
                                this.TripComplete = true;
                                this.Idle = true;
                            }
                        }
                    }
                }

            }

            // The box follows Position after each moving update: 32 to the left so the 64-wide box
            // is centred on X, and 24 or 32 above Position depending on orientation.
            this.MyRectangle2.X = (int)this.Position.X - 32;
            if (this.Vertical == false)
            {
                this.MyRectangle2.Y = (int)this.Position.Y - 24;
            }
            else
            {
                this.MyRectangle2.Y = (int)this.Position.Y - 32;
            }
        }

        public override void Draw(Camera cam)
        {
            // The animation set is drawn at Position, not at MyRectangle2.
            this.PlatformAnimation.Animate(cam, this.Position);
        }
    }
}
