/*
 * Runs a boss that waits for the camera to lock and then teleports in. It fights by teleporting to
 * random spots and firing beams toward the player, and about every 600 frames it teleports to a
 * fixed centre to spray balls in fans. UpdateCreature counts frames and starts teleports, while
 * the animation callbacks do the rest: AnimationEvent reacts to named frames (shots, sound,
 * teleport stages, cape), and AnimationFinished moves the boss, picks the next animation and ends
 * the fight. The flags DoingTeleport, DoingTeleportArrive, DoingSpecialAttack and IsAttacking are
 * shared by both paths and decide what a finished animation means. Shots and tile explosions come
 * from fixed pools that are reused. Draw renders the teleport column, cape and body, and
 * DrawForeGround renders projectiles and explosions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NorriNex;
using RobotRiot.Misc;

namespace RobotRiot
{
    public class RedBoss3 : Creature
    {
        /// <summary>
        /// Body animation; its callbacks AnimationEvent and AnimationFinished drive most state
        /// changes, unlike the other animation sets here, which are loaded without callbacks.
        /// </summary>
        private OdinAnimationSet BossAnimation;
        /// <summary>
        /// Drawn beside the body only while CapeOn, on the side given by CapeRight; cape animation
        /// events set both.
        /// </summary>
        private OdinAnimationSet BossCapeAnimation;
        /// <summary>
        /// One shared explosion shown where a shot struck the player; a later hit in the same call
        /// moves it, so only one shows at a time.
        /// </summary>
        private OdinAnimationSet ExplosionAnimation;
        private Point ExplosionLocation;

        /// <summary>
        /// Hit box relative to Position: 25 px left of and above the boss, 50 wide by 60 tall; used
        /// for both player attacks and contact.
        /// </summary>
        private DRRectangle CollisionRect;
        /// <summary>
        /// Spawn position as passed to the constructor, kept before Position is shifted; teleport
        /// arrivals and Reset read it.
        /// </summary>
        private Vector2 InitialLocation;

        /// <summary>
        /// Facing; chooses the beam direction and which side's death animation plays.
        /// </summary>
        private bool GoingRight;
        /// <summary>
        /// True while an attack or the special animation plays, so AnimationFinished knows an
        /// attack just ended; it also stops the idle bobbing.
        /// </summary>
        private bool IsAttacking;
        private int AttackCoolDown;
        private float movement;
        private float oldmovement;
        private int Distance;
        private bool IsIdle;
        private int ChangeDirectionDelay;
        private bool Turning;
        /// <summary>
        /// Hit points; each player hit subtracts its damage, and reaching zero or below starts
        /// dying.
        /// </summary>
        private int Hits;
        private bool IsDieing;
        /// <summary>
        /// 0 waits for the camera lock, 1 plays the intro arrival, 2 is combat; UpdateCreature
        /// dispatches on it.
        /// </summary>
        private int MyState;
        private bool IsAttackRight;

        private bool TurnAround;
        /// <summary>
        /// Pool of 15 tile-impact explosions handed out by GetExplosion.
        /// </summary>
        private List<GenericExplosion> MyExplosions = new List<GenericExplosion>();
        /// <summary>
        /// Pool of 20 shots shared by beams and special balls; Special tells them apart for
        /// drawing, hit shape and damage.
        /// </summary>
        private List<GenericBullet> MyBotShots = new List<GenericBullet>();

        /// <summary>
        /// Ten fan directions built in the constructor; both hands index into this list.
        /// </summary>
        private List<Vector2> AttackVectorsLH = new List<Vector2>();
        private List<Vector2> AttackVectorsRH = new List<Vector2>();

        private bool WasAttacking;
        private int AttackDelay;
        private bool IsDoingTakeHit;
        private int CurrentAngle;
        private Point OpenRingPoint;
        private Point NewPoint;
        private Point BladesPoint;
        private Point CollisionSphere;
        private int CollisionSphereRadius;
        private int NumberOfRings;
        private bool MineGoingRight;
        private bool HasFlipped;
        private float Velocity;
        private float Acceleration;
        private int Speed;
        private bool IsSwing;
        private int MaxSpeed;
        private bool Delay;
        private int DelayCount;
        private bool Reverse;
        private int LastDamagedPlayerCount;

        /// <summary>
        /// Frame counter incremented once per UpdateCreature; it drives the bobbing sine and the
        /// every-other-frame vertical tracking.
        /// </summary>
        private int waveCount;
        private Vector2 TailPosition;
        private bool TailAlive;
        private int IntroDistanceTraveled;
        private int DieCounter;
        private int ExplosionIndex;
        private int ExplosionDelay;
        private int EscapeAcceleration;
        private int Links;
        private bool WasBlocked;

        private bool DoneGainingElevation;
        /// <summary>
        /// Combat frames since the last special attack; past 600 a special starts.
        /// </summary>
        private int SpecialAttackCount;
        /// <summary>
        /// Fixed spot the boss teleports to for the special attack.
        /// </summary>
        private Vector2 SpecialAttackCenter;
        private Vector2 FlightPath;
        private bool FlyingToCenter;
        private Vector2 targetVelocity;
        private int SpecialAttackCoolDown;

        /// <summary>
        /// True from the start of a special until its animation ends; it changes what
        /// AnimationFinished does after a teleport.
        /// </summary>
        private bool DoingSpecialAttack;
        /// <summary>
        /// Only animation events set this true; while it is true the boss cannot be hit and Draw
        /// shows the teleport column.
        /// </summary>
        private bool DoingTeleport;
        /// <summary>
        /// Which teleport column sprite Draw stacks; 0 draws no column.
        /// </summary>
        private int TeleportStage;
        private Point TeleportDestination;
        private bool CapeOn;
        private bool CapeRight;
        /// <summary>
        /// True while the arrival animation plays, so its end is handled as a landing rather than a
        /// departure.
        /// </summary>
        private bool DoingTeleportArrive;
        /// <summary>
        /// Player position cached every update because AnimationFinished receives no player
        /// argument.
        /// </summary>
        private Vector2 PlayerPosition;



        public override bool BackgroundRender()
        {
            return true;
        }
       
        /// <summary>
        /// Loads the body, cape and explosion animations, fills both pools and builds the fan
        /// vectors, then moves Position away from the spawn point.
        /// </summary>
        public RedBoss3(SpriteSheet tex, Vector2 position)
            : base(tex, position, Vector2.Zero, 0)
        {
            Speed = 0;
            Links = 0;
            WasBlocked = false;
            DoneGainingElevation = false;
            SpecialAttackCount = 0;
            FlyingToCenter = false;
            SpecialAttackCoolDown = 0;
            DoingSpecialAttack = false;

            IsAttacking = false;
            IsSwing = true;
            AttackCoolDown = 0;
            movement = 0.0f;
            oldmovement = 0.0f;
            IsIdle = false;
            IsAttackRight = false;

            TurnAround = false;
            WasAttacking = false;
            AttackDelay = 70;
            IsDoingTakeHit = false;
            Delay = false;
            DelayCount = 0;
            Reverse = false;
            LastDamagedPlayerCount = 0;

            waveCount = 0;
            TailAlive = true;
            IntroDistanceTraveled = 0;
            DieCounter = 0;
            Distance = 210;
            Hits = 20;
            IsDieing = false;
            Turning = false;
            ChangeDirectionDelay = 0;
            CurrentAngle = 0;
            CollisionSphereRadius = 30;
            NumberOfRings = 10;
            MineGoingRight = false;
            HasFlipped = false;
            Velocity = 0.0f;
            Acceleration = 0;
            MaxSpeed = 0;
            ExplosionIndex = 3;
            ExplosionDelay = 0;
            EscapeAcceleration = -1;

            DoingTeleport = false;
            TeleportStage = 0;
            CapeOn = false;
            CapeRight = false;
            DoingTeleportArrive = false;


            CollisionRect = new DRRectangle(-25, -25, 50, 60);
            // Only the body animation gets callbacks, so only its events and endings reach
            // AnimationEvent and AnimationFinished.
            BossAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\RedBoss", tex, new OdinAnimationSet.AnimationFinishedCallBack(AnimationFinished), new OdinAnimationSet.AnimationEventCallBack(AnimationEvent));

            ThemeAtlas = tex;
            Alive = true;
            IsIdle = false;
            GoingRight = false;
            InitialLocation = Vector2.Zero;
            InitialLocation.X = position.X;
            InitialLocation.Y = position.Y;
            // The special centre X is fixed at 4032 (56 × 72), and its Y is spawn Y plus 150, read
            // here before Position.Y is shifted further down.
            SpecialAttackCenter.X = (56 * 72);
            SpecialAttackCenter.Y = this.Position.Y + 150;
            MyState = 0;
            CurrentAngle = 0;
            Velocity = 0.0f;
            Acceleration = 1.0f;
            
            Delay = false;
            HasFlipped = true;
            DelayCount = 0;
            Distance = 0;
            MaxSpeed = 10;

            // Each pooled explosion and shot loads its own animation set, so they play
            // independently of one another.
            for (int i = 0; i < 15; i++)
            {
                GenericExplosion explo = new GenericExplosion();
                explo.ExplosionAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\CircleExplosionBig", tex, null, null);
                MyExplosions.Add(explo);
            }
            for (int i = 0; i < 20; i++)
            {
                GenericBullet bullet = new GenericBullet();
                bullet.ShotAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\botshot", ThemeAtlas, null, null);
                MyBotShots.Add(bullet);
            }

            ExplosionAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\CircleExplosionBig", tex, null, null);
            BossCapeAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\RedBossCape", tex, null, null);


            // Starts at X 4017 and 355 px below the spawn Y; Reset repeats this same placement.
            Position.X = 4016 + 1;
            Position.Y = Position.Y + 250 + 100 + 5;

            // Builds ten unit vectors at 195, 215, ... 375 degrees, one for each index the ball
            // events use. For example, i = 0 gives (cos 195, sin 195), about (-0.966, -0.259).
            // AttackVectorsRH is never filled, so both hands read from this list.
            for (int i = 0; i < 10; i++)
            {
                Vector2 attackvector = new Vector2((float)Math.Cos(MathHelper.ToRadians(195 + (i * 20))), (float)Math.Sin(MathHelper.ToRadians(195 + (i * 20))));
                AttackVectorsLH.Add(attackvector);
            }
            

        }

        /// <summary>
        /// Draws pooled explosions, live shots and the shared hit explosion; nothing is drawn once
        /// the boss is dead, so live shots vanish with it.
        /// </summary>
        public override void DrawForeGround(Camera cam)
        {
            if (!Alive)
            {
                return;
            }

            Vector2 Loc = Vector2.Zero;
            Point DLoc = Point.Zero;
            

            // Only live pool explosions are drawn, each at its own world location.
            for (int i = 0; i < MyExplosions.Count; i++)
            {
                if (!MyExplosions[i].Alive)
                {
                    continue;
                }
                Loc.X = MyExplosions[i].Location.X;
                Loc.Y = MyExplosions[i].Location.Y;
                MyExplosions[i].ExplosionAnimation.Animate(cam, Loc);

            }
            for (int j = 0; j < MyBotShots.Count; j++)
            {
                if (MyBotShots[j].Alive)
                {
                    // Balls draw as one static sprite centred on the shot location, by subtracting
                    // half the sprite size; beams play their animation at the location.
                    if (MyBotShots[j].Special)
                    {
                        DRRectangle rect = ThemeAtlas.GetSourceRectangle("cieling_turret_shot2");
                        DLoc.X = (int)((MyBotShots[j].Location.X - (rect.Width / 2.0f)) - cam.position.X);
                        DLoc.Y = (int)((MyBotShots[j].Location.Y - (rect.Height / 2.0f)) - cam.position.Y);
                        Textures.draw(ThemeAtlas.Texture, DLoc, rect);
                    }
                    else
                    {
                        MyBotShots[j].ShotAnimation.Animate(cam, new Vector2(MyBotShots[j].Location.X, MyBotShots[j].Location.Y));
                    }
                }
            }
            // The shared hit explosion is animated on every call, whether or not a hit happened
            // recently.
            Loc.X = ExplosionLocation.X;
            Loc.Y = ExplosionLocation.Y;
            ExplosionAnimation.Animate(cam, Loc);
        }


        /// <summary>
        /// Draws the teleport column when a stage is set, then the cape, then the body last.
        /// </summary>
        public override void Draw(Camera cam)
        {
            Point Loc = Point.Zero;
            if (!Alive)
            {
                return;
            }

            int xOffset = 0;

            // Stages 1 to 4 each pick a column sprite; stage 0, the value set by "teleporting" and
            // "telestage0appear", draws no column.
            if (DoingTeleport && TeleportStage != 0)
            {
                DRRectangle rect = DRRectangle.Empty;
                if (TeleportStage == 1)
                {
                    rect = ThemeAtlas.GetSourceRectangle("redboss3_teleport1");
                    xOffset = 2;
                }
                else if (TeleportStage == 2)
                {
                    rect = ThemeAtlas.GetSourceRectangle("redboss3_teleport2");
                    xOffset = 2;
                }
                else if (TeleportStage == 3)
                {
                    rect = ThemeAtlas.GetSourceRectangle("redboss3_teleport3");
                    xOffset = 2;
                }
                else if (TeleportStage == 4)
                {
                    rect = ThemeAtlas.GetSourceRectangle("redboss3_teleport4");
                }
                // Stacks 20 copies downward, starting 640 px (20 × 32) above the boss, each one
                // sprite height lower. With a 32 px sprite the column ends at the boss Y; it is
                // centred on the boss X, shifted 2 px right for stages 1 to 3.
                int yP = (int)Position.Y - (32 * 20);
                int xP =(int)(Position.X +xOffset - rect.Width / 2.0f);
                for (int i = 0; i < 20; i++)
                {
                    Loc.X = xP - cam.position.X;
                    Loc.Y = yP - cam.position.Y;
                    Textures.draw(ThemeAtlas.Texture, Loc, rect);
                    yP += (int)(rect.Height);
                }
            }

            // The cape sits 18 px to the side and 8 px down, or 21 px and 6 px while teleporting,
            // on the side chosen by the cape events.
            if (CapeOn)
            {
                if (!DoingTeleport)
                {
                    if (!CapeRight)
                    {
                        BossCapeAnimation.Animate(cam, new Vector2(Position.X - 18, Position.Y + 8));
                    }
                    else
                    {
                        BossCapeAnimation.Animate(cam, new Vector2(Position.X + 18, Position.Y + 8));
                    }
                }
                else
                {
                    if (!CapeRight)
                    {
                        BossCapeAnimation.Animate(cam, new Vector2(Position.X - 21, Position.Y + 6));
                    }
                    else
                    {
                        BossCapeAnimation.Animate(cam, new Vector2(Position.X + 21, Position.Y + 6));
                    }
                }
                
            }

            BossAnimation.Animate(cam, this.Position);

        }//end Draw

        /// <summary>
        /// Turns named animation frames into actions. AnimationFinished counts an animation's end
        /// as a teleport only while DoingTeleport is true, and only the teleport events here set it
        /// true, so one of them must fire before such an animation ends.
        /// </summary>
        private void AnimationEvent(OdinAnimationSet animation, OdinEvent e)
        {
            if (e.name == "dohit")
            {
                BossAnimation.SetTakeHit();
            }
            else if (e.name == "ball1")
            {
                // ball1 to ball10 fire the left hand through fan indices 0 to 9 in order.
                this.FireSpecialLeftHand(0);
            }
            else if (e.name == "ball2")
            {
                this.FireSpecialLeftHand(1);
            }
            else if (e.name == "ball3")
            {
                this.FireSpecialLeftHand(2);
            }
            else if (e.name == "ball4")
            {
                this.FireSpecialLeftHand(3);
            }
            else if (e.name == "ball5")
            {
                this.FireSpecialLeftHand(4);
            }
            else if (e.name == "ball6")
            {
                this.FireSpecialLeftHand(5);
            }
            else if (e.name == "ball7")
            {
                this.FireSpecialLeftHand(6);
            }
            else if (e.name == "ball8")
            {
                this.FireSpecialLeftHand(7);
            }
            else if (e.name == "ball9")
            {
                this.FireSpecialLeftHand(8);
            }
            else if (e.name == "ball10")
            {
                this.FireSpecialLeftHand(9);
            }
            else if (e.name == "ball11")
            {
                // ball11 to ball20 fire the right hand with indices 0, 1, 2, 3, 5, 4, 3, 2, 1, 0,
                // sweeping out and back.
                this.FireSpecialRightHand(0);
            }
            else if (e.name == "ball12")
            {
                this.FireSpecialRightHand(1);
            }
            else if (e.name == "ball13")
            {
                this.FireSpecialRightHand(2);
            }
            else if (e.name == "ball14")
            {
                this.FireSpecialRightHand(3);
            }
            else if (e.name == "ball15")
            {
                this.FireSpecialRightHand(5);
            }
            else if (e.name == "ball16")
            {
                this.FireSpecialRightHand(4);
            }
            else if (e.name == "ball17")
            {
                this.FireSpecialRightHand(3);
            }
            else if (e.name == "ball18")
            {
                this.FireSpecialRightHand(2);
            }
            else if (e.name == "ball19")
            {
                this.FireSpecialRightHand(1);
            }
            else if (e.name == "ball20")
            {
                this.FireSpecialRightHand(0);
            }
            else if (e.name == "doshot")
            {
                FireBullet();
            }
            else if (e.name == "sound")
            {
                AudioManager.PlayCue("laser");
            }
            else if (e.name == "teleoff") //stop drawing the appear tile and resume drawing red boss
            {
                // With DoingTeleport cleared, the end of this animation is not handled as a
                // teleport, and the boss can be hit and touched again.
                DoingTeleport = false;
                TeleportStage = 0;
            }
            else if (e.name == "teleporting")
            {
                // Marks a departure: with DoingTeleportArrive false, the end of this animation
                // relocates the boss.
                DoingTeleportArrive = false;
                DoingTeleport = true;
                TeleportStage = 0;
            }
            else if (e.name == "telestage0appear")
            {
                DoingTeleport = true;
                TeleportStage = 0;
            }
            else if (e.name == "telestage1appear")
            {
                DoingTeleport = true;
                TeleportStage = 1;
            }
            else if (e.name == "telestage2appear")
            {
                DoingTeleport = true;
                TeleportStage = 2;
            }
            else if (e.name == "telestage3appear")
            {
                DoingTeleport = true;
                TeleportStage = 3;
            }
            else if (e.name == "telestage4appear")
            {
                DoingTeleport = true;
                TeleportStage = 4;
            }
            else if (e.name == "teleappeardone")
            {
                TeleportStage = 0;
            }
            else if (e.name == "capeoff")
            {
                CapeOn = false;
            }
            else if (e.name == "capeleft")
            {
                CapeOn = true;
                CapeRight = false;
                BossCapeAnimation.SetAnimation("left", true);
            }
            else if (e.name == "caperight")
            {
                CapeOn = true;
                CapeRight = true;
                BossCapeAnimation.SetAnimation("right", true);
            }
            else if (e.name == "teleportdone")
            {
                TeleportStage = 0;
            }

        }//end AnimationEvent

        /// <summary>
        /// Handles the end of a non-looping body animation, checked in order: an arrival ending, a
        /// departure ending, the special ending, an attack ending, and finally death.
        /// </summary>
        private void AnimationFinished()
        {
            if (DoingTeleport)
            {
                // An arrival just ended. In the intro, combat starts facing left; setting
                // ChangeDirectionDelay to 20 makes the first teleport come after 51 combat frames
                // instead of 71.
                if (DoingTeleportArrive)
                {
                    //start the boss fight
                    if (MyState == 1)
                    {
                        BossAnimation.SetAnimation("stage3_left", true);
                        MyState = 2;
                        ChangeDirectionDelay = 20;
                    }
                    else if (!DoingSpecialAttack)
                    {
                        // After a normal arrival the boss attacks toward the cached player side;
                        // the attack's end comes back through the IsAttacking branch below.
                        IsAttacking = true;
                        if (PlayerPosition.X < Position.X)
                        {
                            GoingRight = false;
                            IsAttackRight = false;
                            BossAnimation.SetAnimation("stage3_left_attack", false);
                        }
                        else
                        {
                            GoingRight = true;
                            IsAttackRight = true;
                            BossAnimation.SetAnimation("stage3_right_attack", false);
                        }
                    }
                    else
                    {
                        // After the special arrival the special plays; IsAttacking marks it so its
                        // end is caught by the special branch below.
                        IsAttacking = true;
                        BossAnimation.SetAnimation("stage3_special", false);
                    }
                    DoingTeleport = false;
                    DoingTeleportArrive = false;
                    return;
                }
                else
                {
                    if (!DoingSpecialAttack)
                    {
                        // A normal departure ended: land at a random X from 3838 to 4237
                        // (Next(400) yields 0 to 399), 352 px below the spawn Y, and play the
                        // arrival.
                        Position.X = 3838 + (DataRegistry.Rand.Next(400));
                        Position.Y = InitialLocation.Y + 352;

                        BossAnimation.SetAnimation("stage3_teleport_arrive", false);
                        DoingTeleportArrive = true;
                        return;
                    }
                    else if (DoingSpecialAttack && !IsAttacking)
                    {
                        // A special departure lands on the fixed centre instead of a random spot.
                        Position.X = SpecialAttackCenter.X;
                        Position.Y = SpecialAttackCenter.Y;
                        BossAnimation.SetAnimation("stage3_teleport_arrive", false);
                        DoingTeleportArrive = true;
                        return;
                    }
                }
            }
            // The special ended: clear both flags and teleport away, restarting the normal
            // teleport timer.
            if (DoingSpecialAttack && IsAttacking)
            {
                IsAttacking = false;
                DoingSpecialAttack = false;
                BossAnimation.SetAnimation("stage3_teleport", false);
                ChangeDirectionDelay = 0;
            }
            else if (IsAttacking)
            {
                // An ordinary attack ended: face the player and loop the idle animation.
                IsAttacking = false;
                if (PlayerPosition.X < Position.X)
                {
                    GoingRight = false;
                    BossAnimation.SetAnimation("stage3_left", true);
                }
                else
                {
                    GoingRight = true;
                    BossAnimation.SetAnimation("stage3_right", true);
                }
            }
            // The death animation ended: remove the boss and raise map event 100, releasing the
            // camera lock and event scroll; Reset clears the event again.
            if (IsDieing)
            {
                Alive = false;
                DataRegistry.CurrentTileMap.SetEvent(100);
               DataRegistry.EventScrollDone = true;
               DataRegistry.DoEventScroll = false;
               DataRegistry.CameraLock = false;
            }
        }


        /// <summary>
        /// Launches a ball from 23 px left of the boss along a fan vector, using the first free
        /// pool shot, or shot 0 if all 20 are live. Y is negated, so index 0 (195°) gives about
        /// (-10.6, 2.8), left and slightly down; index 4 (275°) gives about (1.0, 11.0), nearly
        /// straight down; and index 9 gives about (10.6, -2.8), right and slightly up.
        /// </summary>
        private void FireSpecialLeftHand(int index)
        {
            GenericBullet bullet = null;
            for (int i = 0; i < MyBotShots.Count; i++)
            {
                if (!MyBotShots[i].Alive)
                {
                    bullet = MyBotShots[i];
                    break;
                }
            }
            if (bullet == null)
            {
                bullet = MyBotShots[0];
            }

            bullet.Velocity.X = AttackVectorsLH[index].X * 11.0f;
            bullet.Velocity.Y = AttackVectorsLH[index].Y * -11.0f;
            bullet.Location.X = (int)Position.X - 23;
            bullet.Location.Y = (int)Position.Y -2;
            bullet.Alive = true;
            bullet.CollisionRadius = 6;
            bullet.Traveled = 0;
            bullet.Special = true;
        }

        /// <summary>
        /// Mirrors the left hand by also negating X and firing from 23 px right, so index 0 gives
        /// about (10.6, 2.8), right and slightly down; pool reuse is the same.
        /// </summary>
        private void FireSpecialRightHand(int index)
        {
            GenericBullet bullet = null;
            for (int i = 0; i < MyBotShots.Count; i++)
            {
                if (!MyBotShots[i].Alive)
                {
                    bullet = MyBotShots[i];
                    break;
                }
            }
            if (bullet == null)
            {
                bullet = MyBotShots[0];
            }

            bullet.Velocity.X = AttackVectorsLH[index].X * -11.0f;
            bullet.Velocity.Y = AttackVectorsLH[index].Y * -11.0f;
            bullet.Location.X = (int)Position.X + 23;
            bullet.Location.Y = (int)Position.Y - 2;
            bullet.Alive = true;
            bullet.CollisionRadius = 6;
            bullet.Traveled = 0;
            bullet.Special = true;
        }

        /// <summary>
        /// Returns the first idle explosion, or restarts explosion 0 when all 15 are playing.
        /// </summary>
        private GenericExplosion GetExplosion()
        {

            for (int i = 0; i < MyExplosions.Count; i++)
            {
                if (!MyExplosions[i].Alive)
                {
                    return MyExplosions[i];
                }
            }
            return MyExplosions[0];
        }


        /// <summary>
        /// Tests the tiles under a shot's 10 × 10 box against solid ground using the height map; on
        /// impact it spawns a pooled explosion, kills the shot and returns, so at most one impact
        /// is handled per call.
        /// </summary>
        private void BulletCollisions(GenericBullet bullet)
        {
            // Spans the tile indexes from 5 px left of and above the shot to 10 px right of and
            // below it; for example, X 100 gives columns 2 to 3.
            int minX = (bullet.Location.X - 5) / 32;
            int maxX = (bullet.Location.X + 10) / 32;

            int minY = (bullet.Location.Y - 5) / 32;
            int maxY = (bullet.Location.Y + 10) / 32;
            int TilePosX = 0;



            DRRectangle tileBoundingBox = new DRRectangle();
            tileBoundingBox.Width = DataRegistry.TileSize; tileBoundingBox.Height = DataRegistry.TileSize;
            Vector2 depth;

            RobotRiot.Tile_Engine.TileMap tileMap = DataRegistry.CurrentTileMap;
            byte[,] heightMap = DataRegistry.CurrentHeigthMap;
            for (int y = minY; y <= maxY; ++y)
            {
                for (int x = minX; x <= maxX; ++x)
                {
                    RobotRiot.Tile_Engine.Tile cell = new RobotRiot.Tile_Engine.Tile();
                    cell.walkable = RobotRiot.Tile_Engine.Walkability.Unknown;
                    cell.tile_id = -1;
                    bool TileIsValid = true;

                    // Tiles past the right or bottom edge are skipped, and negative indexes are
                    // marked invalid so no cell is read for them.
                    if (x <= tileMap.mapWidth - 1 && y <= tileMap.mapHeight - 1)
                    {

                        if (x < 0)
                            TileIsValid = false;
                        else if (y < 0 || y > tileMap.mapHeight - 1)
                            TileIsValid = false;
                        else
                            cell = tileMap.mapLayers[0].GetCellIndex(x, y);




                        // An unread cell keeps the Unknown default, so this test also drops
                        // invalid tiles.
                        if (TileIsValid && cell.walkable != RobotRiot.Tile_Engine.Walkability.Unknown)
                        {
                            tileBoundingBox.X = x * DataRegistry.TileSize;
                            tileBoundingBox.Y = y * DataRegistry.TileSize;
                            depth = Misc.Collisions.GetIntersectionDepth(new DRRectangle(bullet.Location.X, bullet.Location.Y, 10, 10), tileBoundingBox);

                            // Only horizontal overlap counts. The column inside the tile is
                            // measured from the shot's right edge when depth.X is negative and
                            // from its left edge otherwise, then capped at 31 for the height
                            // lookup.
                            if (depth.X > 0 || depth.X < 0)
                            {
                                if (depth.X < 0)
                                {
                                    TilePosX = Math.Abs(((bullet.Location.X + 10) - (x * DataRegistry.TileSize)));
                                }
                                else
                                {
                                    TilePosX = Math.Abs(((bullet.Location.X - 5) - (x * DataRegistry.TileSize)));
                                }
                                if (TilePosX >= 32)
                                {
                                    TilePosX = 31;
                                }
                                // The height table is indexed by tile_id minus 1 and the column
                                // inside the tile.
                                int Offset = heightMap[cell.tile_id - 1, TilePosX];

                                if (Offset > 0 && cell.walkable == RobotRiot.Tile_Engine.Walkability.Solid)
                                {
                                    // TileTop works out to y × TileSize − Offset; with TileSize
                                    // 32, row 10 and height 20 it is 300. The shot explodes only
                                    // when its Y is more than 25 px from that line.
                                    int TileYOffset = DataRegistry.TileSize - Offset;
                                    float TileTop = y * DataRegistry.TileSize + TileYOffset - DataRegistry.TileSize;

                                    if (System.Math.Abs(bullet.Location.Y - TileTop) > 25)
                                    {
                                        GenericExplosion Ex = GetExplosion();
                                        Ex.Location.X = bullet.Location.X;
                                        Ex.Location.Y = bullet.Location.Y;
                                        Ex.ExplosionAnimation.SetAnimation("Explode", false);
                                        Ex.Alive = true;
                                        // Only balls play the explosion sound; beams explode
                                        // silently.
                                        if (bullet.Special)
                                        {
                                            AudioManager.PlayCue("smallexplosion");
                                        }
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
        /// Frees each explosion whose animation has finished and advances all the others.
        /// </summary>
        private void UpdateExplosions()
        {
            for (int i = 0; i < MyExplosions.Count; i++)
            {
                if (MyExplosions[i].ExplosionAnimation.IsFinished())
                {
                    MyExplosions[i].Alive = false;
                }
                else
                {
                    MyExplosions[i].ExplosionAnimation.Update();
                }
            }
        }
        /// <summary>
        /// Moves each live shot by its velocity truncated to whole pixels, keeps its hit box on it,
        /// and either expires it after 780 px of horizontal travel or checks it against tiles.
        /// </summary>
        private void UpdateBullets()
        {
            for (int i = 0; i < MyBotShots.Count; i++)
            {
                if (MyBotShots[i].Alive)
                {
                    MyBotShots[i].ShotAnimation.Update();
                    MyBotShots[i].Location.X += (int)MyBotShots[i].Velocity.X;
                    MyBotShots[i].Location.Y += (int)MyBotShots[i].Velocity.Y;
                    // Only X speed counts toward range. A beam at 32 px per frame passes 780 on
                    // its 25th frame, while a ball whose X speed truncates to 0 (such as fan index
                    // 4) gains no travel and ends only on a tile or player hit.
                    MyBotShots[i].Traveled += (int)MyBotShots[i].Velocity.X;

                    MyBotShots[i].CollisionRect.X = MyBotShots[i].Location.X;
                    MyBotShots[i].CollisionRect.Y = MyBotShots[i].Location.Y;

                    if (MyBotShots[i].Traveled > (30 * 26) || MyBotShots[i].Traveled < (-(30 * 26)))
                    {
                        MyBotShots[i].Alive = false;
                    }
                    else
                    {
                        BulletCollisions(MyBotShots[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Fires a beam from 40 px ahead of the boss on its facing side and 4 px below its Y,
        /// moving 32 px per frame horizontally. Pool reuse matches the balls, and the 7 × 3 box is
        /// what HandleBulletPlayerCollision checks.
        /// </summary>
        private void FireBullet()
        {
            GenericBullet bullet = null;
            int i;
            for (i = 0; i < MyBotShots.Count; i++)
            {
                if (!MyBotShots[i].Alive)
                {
                    bullet = MyBotShots[i];
                    break;
                }
            }
            if (bullet == null)
            {
                bullet = MyBotShots[0];
            }
            int offset = 0;
            bullet.Location.Y = (int)Position.Y + 4;
            if (GoingRight)
            {
                bullet.Velocity.X = (32.0f);
                offset = 40;
                bullet.ShotAnimation.SetAnimation("beam", true);
            }
            else
            {
                bullet.Velocity.X = (-(32.0f));
                offset = -40;
                bullet.ShotAnimation.SetAnimation("beam", true);
            }
            bullet.Velocity.Y = 0.0f;
            bullet.Location.X = (int)Position.X + offset;
            bullet.Alive = true;
            bullet.CollisionRect.Width = 7;
            bullet.CollisionRect.Height = 3;
            bullet.CollisionRect.X = bullet.Location.X;
            bullet.CollisionRect.Y = bullet.Location.Y;
            bullet.Traveled = 0;
            bullet.Special = false;
        }

        /// <summary>
        /// Applies a player attack to the boss's hit box. It returns false without testing while
        /// the boss is dead, dying, teleporting or still waiting in state 0. Each hit subtracts
        /// dmg; at zero or below the death animation starts on the facing side, otherwise the hit
        /// reaction plays.
        /// </summary>
        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity,int dmg)
        {
            if (!Alive || IsDieing)
            {
                return false;
            }

            if (DoingTeleport || MyState == 0)
            {
                return false;
            }

            bool Hit =
                Collisions.BoundingBoxCheck(
                rect,
                new DRRectangle(Position.X + CollisionRect.X, Position.Y + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height));
            if (Hit)
            {
                AudioManager.PlayCue("hit1");
                Hits -= dmg;
                if (Hits <= 0)
                {
                    IsDieing = true;
                    if (GoingRight)
                    {
                        BossAnimation.SetAnimation("stage3_die_right", false);
                    }
                    else
                    {
                        BossAnimation.SetAnimation("stage3_die_left", false);
                    }
                }
                else
                {
                    BossAnimation.SetTakeHit();
                }
            }

            return Hit;
        }//end HandlePlayerAttackCollision

        /// <summary>
        /// Tests every live shot against the player rectangle and returns the total damage: 2 per
        /// ball, tested as a circle of radius 6, and 3 per beam, tested as a box. Each hitting shot
        /// dies and the shared explosion moves to the player's centre, so two hits in one call add
        /// up (for example 5) but show one explosion.
        /// </summary>
        public override int HandleBulletPlayerCollision(DRRectangle rect)
        {
            if (!Alive)
            {
                return 0;
            }
            int dmg = 0;

            for (int i = 0; i < MyBotShots.Count; i++)
            {
                if (MyBotShots[i].Alive)
                {
                    if (MyBotShots[i].Special)
                    {
                        if (Collisions.CircleRectangleCollide(MyBotShots[i].Location, MyBotShots[i].CollisionRadius, rect))
                        {
                            MyBotShots[i].Alive = false;
                            ExplosionLocation.X = (int)((rect.X + (rect.Width / 2.0f)));
                            ExplosionLocation.Y = (int)((rect.Y + (rect.Height / 2.0f)));

                            ExplosionAnimation.SetAnimation("Explode", false);
                            dmg += 2;
                        }
                    }
                    else
                    {
                        if (Collisions.BoundingBoxCheck(rect, MyBotShots[i].CollisionRect))
                        {
                            MyBotShots[i].Alive = false;
                            ExplosionLocation.X = (int)((rect.X + (rect.Width / 2.0f)));
                            ExplosionLocation.Y = (int)((rect.Y + (rect.Height / 2.0f)));

                            ExplosionAnimation.SetAnimation("Explode", false);
                            dmg += 3;
                        }
                    }
                }
            }
            return dmg;
        }//end HandleBulletPlayerCollision

        /// <summary>
        /// Contact check against the boss hit box; it returns false while the boss is dead, dying,
        /// waiting, teleporting or arriving.
        /// </summary>
        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            if (!Alive ||
            IsDieing ||
            MyState == 3 ||
            MyState == 0 || DoingTeleport || 
            DoingTeleportArrive)
            {
                return false;
            }

            return (Collisions.BoundingBoxCheck(
            rect,
            new DRRectangle(this.Position.X + CollisionRect.X, this.Position.Y + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height)));
        }

        /// <summary>
        /// Returns the boss to the waiting state with 30 hit points, clears the fight flags, kills
        /// every shot, stops the body animation and clears map event 100. Position is reset to
        /// InitialLocation first, so the +355 shift applies to the spawn Y and not to wherever the
        /// boss last stood.
        /// </summary>
        public override void Reset(bool fresh)
        {
            Hits = 30;
            IsDieing = false;
            Position.X = InitialLocation.X;
            Position.Y = InitialLocation.Y;
            MyState = 0;
            IsAttacking = false;
            GoingRight = false;
            DoingSpecialAttack = false;
            WasBlocked = false;
            Distance = 0;
            SpecialAttackCoolDown = 0;
            waveCount = 0;
            Alive = true;
            for (int i = 0; i < MyBotShots.Count; i++)
            {
                MyBotShots[i].Alive = false;
            }
            FlyingToCenter = false;
            IntroDistanceTraveled = 0;
            DoneGainingElevation = false;
            SpecialAttackCount = 0;
            Position.X = 4016 + 1;
            Position.Y = Position.Y + 250 + 100 + 5;
            DoingSpecialAttack = false;
            DoingTeleport = false;
            DoingTeleportArrive = false;
            CapeOn = false;
            CapeRight = false;
            GoingRight = false;
            ChangeDirectionDelay = 0;

            this.BossAnimation.StopAnimating();
            DataRegistry.CurrentTileMap.ClearEvent(100);
        } //end reset

        /// <summary>
        /// Stays in state 0 until the camera is locked, then moves to the intro.
        /// </summary>
        private void DoIdle(Sprite player)
        {
            if (DataRegistry.CameraLock)
            {
                MyState = 1;
            }
        }
        /// <summary>
        /// Runs one combat frame. SpecialAttackCount grows unless a special is running, and
        /// ChangeDirectionDelay grows unless a teleport or special is running.
        /// </summary>
        private void DoCombat(Sprite player)
        {
            // During an ordinary attack the boss steps 1 px toward the player's Y on even frames
            // only, so 0.5 px per frame on average.
            if (IsAttacking && !DoingSpecialAttack && (waveCount % 2 == 0))
            {
                if (PlayerPosition.Y > Position.Y)
                {
                    Position.Y += 1.0f;
                }
                else if (PlayerPosition.Y < Position.Y)
                {
                    Position.Y -= 1.0f;
                }
            }
            if (!DoingSpecialAttack)
            {
                SpecialAttackCount++;
            }
            if (!DoingTeleport && !DoingSpecialAttack)
            {
                ChangeDirectionDelay++;
            }
            // After more than 600 counted frames, and only between attacks and teleports, the
            // special starts with a teleport; AnimationFinished then sends the boss to the centre.
            if ((SpecialAttackCount > 600) && !IsAttacking && !DoingTeleport && !DoingSpecialAttack)
            {
                DoingSpecialAttack = true;
                BossAnimation.SetAnimation("stage3_teleport", false);
                SpecialAttackCount = 0;
                
            }
            // After more than 70 counted frames a normal teleport starts and the counter restarts;
            // this test does not check IsAttacking.
            if ((ChangeDirectionDelay > 70) && !DoingSpecialAttack && !DoingTeleport)
            {
                BossAnimation.SetAnimation("stage3_teleport", false);
                ChangeDirectionDelay = 0;
            }
            // When no teleport, arrival, special or attack is active, the boss keeps facing the
            // player with the looping idle animation.
            if (!DoingSpecialAttack && !DoingTeleport && !DoingTeleportArrive && !IsAttacking)
            {
                if (player.Position.X > Position.X)
                {
                    BossAnimation.SetAnimation("stage3_right", true);
                }
                else
                {
                    BossAnimation.SetAnimation("stage3_left", true);
                }
            }

        }
        /// <summary>
        /// Requests the arrival animation on every intro frame; the switch to combat happens in
        /// AnimationFinished once an arrival ends while DoingTeleport is set.
        /// </summary>
        private void DoIntro(Sprite player)
        {
            BossAnimation.SetAnimation("stage3_teleport_arrive",false);
            DoingTeleportArrive = true;

        }
        /// <summary>
        /// Per-frame update. The bobbing, animations, shots and explosions advance even while the
        /// boss is dying, so the death animation can finish and reach AnimationFinished; the state
        /// logic runs only while the boss is alive and not dying.
        /// </summary>
        public override void UpdateCreature(Sprite player)
        {
            
            waveCount++;
            // Adds 0.5 × sin(waveCount × 0.1) each frame when not attacking. Over one cycle of
            // about 63 frames this moves the boss down by up to about 10 px (0.5 / 0.1 × 2) and
            // back.
            if(!IsAttacking)
            Position.Y = (float)(Position.Y + 0.5 * Math.Sin(waveCount * 0.1));
            // Cached for AnimationFinished and for the vertical tracking in DoCombat.
            PlayerPosition.X = player.Position.X;
            PlayerPosition.Y = player.Position.Y;

            // Updating the body animation can fire AnimationEvent and AnimationFinished, so flags
            // may change before the state switch below runs in the same frame.
            BossAnimation.Update();
            BossCapeAnimation.Update();
            UpdateBullets();
            UpdateExplosions();
            ExplosionAnimation.Update();

            if (!Alive || IsDieing)
            {
                return;
            }
            switch (MyState)
            {
                case 0:
                    DoIdle(player);
                    break;
                case 1:
                    DoIntro(player);
                    break;
                case 2:
                    DoCombat(player);
                    break;

            }
        }//end Update

    }
}
