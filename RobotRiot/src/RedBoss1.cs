/*
 * Runs a boss creature with a swinging chained blade. It waits for the camera to lock, then
 * descends. In combat it patrols left and right while its tail of rings swings like a pendulum.
 * Once its hit points run out, it blows up the tail segment by segment and flies off the top.
 * UpdateCreature drives a four-value MyState machine (idle, intro, combat, exit), and the
 * animation set's finished callback moves it from intro to combat and from dying to exit. Draw
 * both renders the tail and records the blade's world position in CollisionSphere, which
 * HandleBulletPlayerCollision tests against the player, so the blade's hit area follows the last
 * drawn pose.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using NorriNex;
namespace RobotRiot
{
    public class RedBoss1: Creature
    {
        OdinAnimationSet BossAnimation;
        List<GenericExplosion> MyExplosions = new List<GenericExplosion>();
        /// <summary>
        /// Body hit box relative to Position; the constructor sets it as a 30x30 square centred on
        /// the boss.
        /// </summary>
        DRRectangle CollisionRect;
        /// <summary>
        /// Spawn point: the intro stops 330 px below its Y, and the patrol runs from its X leftward
        /// by Distance.
        /// </summary>
        Vector2 InitialLocation;
        bool GoingRight;
        /// <summary>
        /// Patrol width in pixels.
        /// </summary>
        int Distance;
        int ChangeDirectionDelay;
        bool Turning;
        /// <summary>
        /// Remaining health; starts at 8 and each player attack subtracts its damage.
        /// </summary>
        int Hits;
        bool IsDieing;
        /// <summary>
        /// 0 idle, 1 intro, 2 combat, 3 exit.
        /// </summary>
        int MyState;
        /// <summary>
        /// Tail swing in degrees around the tail pivot, where 0 hangs straight down; the swing
        /// keeps it roughly within 267–359 and 0–93.
        /// </summary>
        int CurrentAngle;
        Point OpenRingPoint;
        Point NewPoint;
        Point BladesPoint;
        /// <summary>
        /// World centre of the blade's damage circle, written by Draw.
        /// </summary>
        Point CollisionSphere;
        int CollisionSphereRadius;
        int NumberOfRings;
        /// <summary>
        /// Swing direction: false while CurrentAngle rises, true while it falls.
        /// </summary>
        bool MineGoingRight;
        /// <summary>
        /// Set when the swing crosses 0/360 and cleared at each reversal, so the slow-down near the
        /// ends applies only on the far half of each stroke.
        /// </summary>
        bool HasFlipped;
        float Velocity;
        float Acceleration;
        int MaxSpeed;
        bool Delay;
        int DelayCount;
        bool Reverse;
        /// <summary>
        /// Updates since the blade last damaged the player; counted only in combat.
        /// </summary>
        int LastDamagedPlayerCount;
        int waveCount;
        /// <summary>
        /// Tail pivot, 2 px right of and 22 px below the body Position.
        /// </summary>
        Vector2 TailPosition;
        bool TailAlive;
        int IntroDistanceTraveled;
        int DieCounter;
        /// <summary>
        /// Next explosion to fire in the exit, counting down from the blade to the pivot.
        /// </summary>
        int ExplosionIndex;
        int ExplosionDelay;
        /// <summary>
        /// Upward speed during the escape; starts at -1 so the first step moves 0 px.
        /// </summary>
        int EscapeAcceleration;
    

        public RedBoss1(SpriteSheet tex, Vector2 position) :
            base(tex, position, Vector2.Zero, 0)
        {
            Delay = false;
            DelayCount = 0;
            Reverse = false;
            LastDamagedPlayerCount = 0;
            waveCount = 0;
            TailAlive = true;
            IntroDistanceTraveled = 0;
            DieCounter = 0;

            Distance = 210;
            Hits = 8;
            IsDieing = false;
            Turning = false;
            ChangeDirectionDelay = 0;
            CurrentAngle = 0;
            CollisionSphereRadius = 20;
            NumberOfRings = 10;
            MineGoingRight = false;
            HasFlipped = false;
            Velocity = 0;
            Acceleration = 0;
            MaxSpeed = 0;

            ExplosionIndex = NumberOfRings - 1;
            ExplosionDelay = 0;
            EscapeAcceleration = -1;
            
            // The finished and event callbacks registered here drive the intro-to-combat and
            // dying-to-exit transitions and the "dohit" event.
            BossAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\RedBoss", tex, new OdinAnimationSet.AnimationFinishedCallBack(AnimationFinished), new OdinAnimationSet.AnimationEventCallBack(AnimationEvent));
            ThemeAtlas = tex;
            Alive = true;
            GoingRight = false;
            InitialLocation = Vector2.Zero;
            InitialLocation.X = position.X;
            InitialLocation.Y = position.Y;
            //set state
            BossAnimation.SetAnimation("stage1_left", true);
            MyState = 0;
            CurrentAngle = 0;
            Velocity = 0;
            Acceleration = 1;
            Delay = false;
            HasFlipped = true;
            DelayCount = 0;

            // One explosion per tail segment; SetupExplosions positions them and DoExit fires
            // them.
            for (int i = 0; i < NumberOfRings; i++)
            {
                GenericExplosion explosion = new GenericExplosion();
                explosion.ExplosionAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\RedBossExplosion", tex, null, null);
                MyExplosions.Add(explosion);
            }

            CollisionRect = new DRRectangle(-15, -15, 30, 30);
        }
        /// <summary>
        /// Standard 2D rotation of point around origin, truncated to int. With Y pointing down,
        /// positive angles turn clockwise on screen: (10,0) around (0,0) by 90 gives (0,10).
        /// </summary>
        public Point rotatePoint(Point point, Point origin, float degrees)
        {
            Point newPoint;
            newPoint.X = (int)(origin.X + Math.Cos(MathHelper.ToRadians(degrees)) * (point.X - origin.X) - Math.Sin(MathHelper.ToRadians(degrees)) * (point.Y - origin.Y));
            newPoint.Y = (int)(origin.Y + Math.Sin(MathHelper.ToRadians(degrees)) * (point.X - origin.X) + Math.Cos(MathHelper.ToRadians(degrees)) * (point.Y - origin.Y));
            return newPoint;
        }
        public override void Draw(Camera cam)
        {
            if (!Alive)
                return;


            DRRectangle RingRect;
            int index;

            Point origin = Point.Zero;
            // The tail is drawn only in combat and exit, and only until every exit explosion has
            // finished.
            if(MyState == 2 || MyState == 3)
            {
                if (TailAlive)
                {
                    // The pivot is recomputed from Position here, so it follows the bob and the
                    // patrol.
                    TailPosition.X = Position.X + 2;
                    TailPosition.Y = Position.Y + 22;
                    // Converting to screen and straight back leaves origin as the pivot in world
                    // coordinates, the same space as the points rotated below.
                    origin.X = (int)TailPosition.X - cam.position.X;
                    origin.Y = (int)TailPosition.Y - cam.position.Y;
                    RingRect = ThemeAtlas.GetSourceRectangle("bossring");
                    
                    origin.X = origin.X + cam.position.X;
                    origin.Y = origin.Y + cam.position.Y;

                    // Index 0 is skipped, so nothing is drawn on the pivot itself. Ring n sits
                    // 17n-7 px below the pivot before rotation: 10 for n=1, 27 for n=2, 129 for
                    // n=8.
                    for (index = 1; index < NumberOfRings; index++)
                    {
                        OpenRingPoint.X = (int)TailPosition.X;
                        OpenRingPoint.Y = (int)TailPosition.Y + (10 * index);
                        OpenRingPoint.Y = OpenRingPoint.Y + ((7 * (index - 1)));
                        NewPoint = rotatePoint(OpenRingPoint, origin, CurrentAngle);
                        // Rotate in world space, then shift to screen and centre the sprite on the
                        // point.
                        NewPoint.X = NewPoint.X - cam.position.X;
                        NewPoint.Y = NewPoint.Y - cam.position.Y;
                        NewPoint.X = NewPoint.X - (int)RingRect.Width / 2;
                        NewPoint.Y = NewPoint.Y - (int)RingRect.Height / 2;
                        if (index < NumberOfRings - 1)
                        {
                            Textures.draw(ThemeAtlas.Texture, NewPoint, RingRect);
                        }
                        else
                        {

                            // The last index gets the blade instead of a ring, 8*9 + 10*8 = 152 px
                            // below the pivot, farther out than the 146 px a ring would take
                            // there.
                            OpenRingPoint.X = (int)TailPosition.X;
                            OpenRingPoint.Y = (int)TailPosition.Y + (8 * index);
                            OpenRingPoint.Y = OpenRingPoint.Y + ((10 * (index - 1)));
                            BladesPoint = rotatePoint(OpenRingPoint, origin, CurrentAngle);
                            BladesPoint.X = BladesPoint.X - cam.position.X;
                            BladesPoint.Y = BladesPoint.Y - cam.position.Y;
                            RingRect = ThemeAtlas.GetSourceRectangle("energycircle");
                            BladesPoint.X = BladesPoint.X - (int)RingRect.Width / 2;
                            BladesPoint.Y = BladesPoint.Y - (int)RingRect.Height / 2;
                            Textures.draw(ThemeAtlas.Texture, BladesPoint, RingRect);
                            // Adding the camera back turns the blade sprite's screen top-left into
                            // the world centre of its damage circle, 29 and 31 px into the sprite.
                            CollisionSphere.X = BladesPoint.X + 29 + cam.position.X;
                            CollisionSphere.Y = BladesPoint.Y + 31 + cam.position.Y;
                        }
                    }
                }
            
            }
            Vector2 ExplosionLocation = Vector2.Zero;
            // The body is drawn after the tail, so it covers it, and the explosions are drawn
            // last, over both.
            BossAnimation.Animate(cam, Position);
            for (int i = 0; i < MyExplosions.Count; i++)
            {
                if (MyExplosions[i].Alive)
                {
                    ExplosionLocation.X = MyExplosions[i].Location.X;
                    ExplosionLocation.Y = MyExplosions[i].Location.Y;
                    MyExplosions[i].ExplosionAnimation.Animate(cam, ExplosionLocation);
                }
            }
        }

        /// <summary>
        /// Animation data can raise a "dohit" event, which plays the take-hit effect.
        /// </summary>
        void AnimationEvent(OdinAnimationSet animation, OdinEvent e)
        {
            if (e.name == "dohit")
            {
                BossAnimation.SetTakeHit();
            }
        }

        void AnimationFinished()
        {
            // The intro animation ending starts combat, facing left.
            if (MyState == 1)
            {
                BossAnimation.SetAnimation("stage1_left", true);
                MyState = 2;// 1 = intro, 2 = combat, 3 = exit
            }
            // The death animation ending starts the exit. Explosions are placed on the tail's
            // current pose, and IsDieing is cleared so UpdateCreature resumes and calls DoExit
            // each update. The direct call fires the first explosion at once, passing null because
            // DoExit does not use the player.
            if (IsDieing)
            {
                if (GoingRight)
                {
                    BossAnimation.SetAnimation("stage1_right", true);
                }
                else
                {
                    BossAnimation.SetAnimation("stage1_left", true);
                }
                SetupExplosions();
                MyState = 3;
                IsDieing = false;
                DoExit(null);
            }
        }

        /// <summary>
        /// Places explosions on the tail segments with Draw's geometry, but in world coordinates
        /// and without sprite centring. Explosion 0 takes the pivot, 1–8 the rings and 9 the blade,
        /// so DoExit's countdown from 9 blows up the blade first and the pivot last.
        /// </summary>
        void SetupExplosions()
        {
            Point origin = Point.Zero;
            TailPosition.X = Position.X + 2;
            TailPosition.Y = Position.Y + 22;
            origin.X = (int)TailPosition.X;
            origin.Y = (int)TailPosition.Y;
            DRRectangle RingRect = ThemeAtlas.GetSourceRectangle("bossring");
            MyExplosions[0].Location.X = (int)TailPosition.X;
            MyExplosions[0].Location.Y = (int)TailPosition.Y;
            for (int index = 1; index < NumberOfRings; index++)
            {
                OpenRingPoint.X = (int)TailPosition.X;
                OpenRingPoint.Y = (int)TailPosition.Y + (10 * index);
                OpenRingPoint.Y = OpenRingPoint.Y + ((7 * (index - 1)));
                NewPoint = rotatePoint(OpenRingPoint, origin, CurrentAngle);
                MyExplosions[index].Location.X = NewPoint.X;
                MyExplosions[index].Location.Y = NewPoint.Y;
                // The last index is overwritten with the blade position.
                if (index >= NumberOfRings - 1)
                {

                    OpenRingPoint.X = (int)TailPosition.X;
                    OpenRingPoint.Y = (int)TailPosition.Y + (8 * index);
                    OpenRingPoint.Y = OpenRingPoint.Y + ((10 * (index - 1)));
                    BladesPoint = rotatePoint(OpenRingPoint, origin, CurrentAngle);
                    RingRect = ThemeAtlas.GetSourceRectangle("energycircle");
                    MyExplosions[index].Location.X = BladesPoint.X;
                    MyExplosions[index].Location.Y = BladesPoint.Y;
                }
            }
        }

        /// <summary>
        /// Each hit on the body box plays a sound and subtracts dmg from Hits. At 0 or below, the
        /// death animation starts; otherwise the take-hit effect plays. With dmg 3, Hits goes 8, 5,
        /// 2, -1, so the third hit kills. The return tells whether the attack landed.
        /// </summary>
        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {
            // No damage is taken once dying or through the exit, so the death animation isn't
            // interrupted by SetTakeHit or replayed.
            if (!Alive || IsDieing || MyState == 3)
                return false;
            bool Hit = Misc.Collisions.BoundingBoxCheck(rect, new DRRectangle(Position.X + CollisionRect.X, Position.Y + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height));
            if (Hit)
            {
                AudioManager.PlayCue("hit1");
                Hits = Hits - dmg;
                if (Hits <= 0)
                {
                    IsDieing = true;
                    // The death animation faces the same way as the patrol.
                    if (GoingRight)
                    {
                        BossAnimation.SetAnimation("stage1_die_right", false);
                    }
                    else
                    {
                        BossAnimation.SetAnimation("stage1_die_left", false);
                    }
                }
                else
                {
                    BossAnimation.SetTakeHit();
                }
            }
            return Hit;
        }

        public override int HandleBulletPlayerCollision(DRRectangle rect)
        {
            // The blade stops hurting once the death animation starts and through the exit.
            if (!Alive || IsDieing || MyState == 3)
                return 0;
            //here's the deal on if the orbs hit the player, there needs to be a delay first, so they don't cause damage on entry
            //it's really a weird sensation if you get destroyed upon entry

            int Damage = 0;
            // The blade deals damage only after more than 30 combat updates since its last hit,
            // and each hit restarts the count. So it deals 3 at most once every 31 updates.
            if(LastDamagedPlayerCount> 30)
            {
                // A circle of radius 20 at CollisionSphere, which Draw keeps on the blade.
                if (Misc.Collisions.CircleRectangleCollide(CollisionSphere, CollisionSphereRadius, rect))
                {
                    LastDamagedPlayerCount = 0;
                    Damage = 3;
                }
            }
            return Damage;
        }

        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            
            
            if (!Alive || IsDieing || MyState == 3)
                return false;
            // Body contact uses the same box as attacks and only reports whether the two touch.
            return Misc.Collisions.BoundingBoxCheck(rect, new DRRectangle(Position.X + CollisionRect.X, Position.Y + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height));
        }

        /// <summary>
        /// Returns the boss to its spawn point, idle state and full health. It also stops the swing
        /// and all explosions and clears map event 100, which the escape sets. CollisionSphere goes
        /// to (0,0) until Draw next places the blade.
        /// </summary>
        public override void Reset(bool fresh)
        {
            TailAlive = true;
            Alive = true;

            Hits = 8;
            MyState = 0;
            Position.X = InitialLocation.X;
            Position.Y = InitialLocation.Y;
            Turning = false;
            ChangeDirectionDelay = 0;
            CurrentAngle = 0;
            IsDieing = false;
            BossAnimation.SetAnimation("stage1_left", true);
            CurrentAngle = 0;
            Velocity = 0;
            Acceleration = 1;
            Delay = false;
            HasFlipped = true;
            DelayCount = 0;
            EscapeAcceleration = -1;
            ExplosionIndex = NumberOfRings - 1;
            ExplosionDelay = 0;
            for (int i = 0; i < MyExplosions.Count; i++)
            {
                MyExplosions[i].Alive = false;
            }
            IntroDistanceTraveled = 0;


            GoingRight = false;
            MineGoingRight = false;
            DataRegistry.CurrentTileMap.ClearEvent(100);
            CollisionSphere.X = 0;
            CollisionSphere.Y = 0;
        }

        void DoCombat(Sprite player)
        {
            waveCount++;
            LastDamagedPlayerCount++;
            // Bobs 8 px around the height the intro stops at, with a period of about 63 updates
            // (2π/0.1).
            Position.Y = (float)(8.0 * Math.Sin(waveCount * 0.1) + InitialLocation.Y + 330);
            // At each patrol end the boss stands still until ChangeDirectionDelay passes 25, then
            // moves again in that same update.
            if (Turning)
            {
                ChangeDirectionDelay++;
                if(ChangeDirectionDelay > 25)
                {
                    Turning = false;
                    ChangeDirectionDelay = 0;
                }
            }
            if(!Turning)
            {
                // Patrols 2 px per update between the spawn X and Distance (210) px to its left,
                // starting leftward and clamping to each end before turning.
                if (GoingRight)
                {
                    BossAnimation.SetAnimation("stage1_right", true);

                    Position.X += 2;
                    if (Position.X >= InitialLocation.X)
                    {
                        Position.X = InitialLocation.X;
                        GoingRight = false;
                        BossAnimation.SetAnimation("stage1_left", true);
                        Turning = true;
                    }
                }
                else
                {
                    BossAnimation.SetAnimation("stage1_left", true);

                    Position.X -= 2;
                    if (Position.X <= InitialLocation.X - Distance)
                    {
                        Position.X = InitialLocation.X - Distance;
                        GoingRight = true;
                        BossAnimation.SetAnimation("stage1_right", true);
                        Turning = true;
                    }

                }
            }
            // After each reversal the swing pauses: DelayCount reaches 3 on the third paused
            // update, and the swing resumes on the next one.
            if (Delay)
            {
                DelayCount++;
                if (DelayCount >= 3)
                {
                    DelayCount = 0;
                    Delay = false;
                }
            }
            else
            {
                // While the angle rises, Velocity grows by Acceleration each update up to
                // MaxSpeed. MaxSpeed drops to 3, 2 and then 1 past 45, 70 and 85 degrees, so the
                // blade eases into the end of its stroke. Before the 360 wrap, HasFlipped is false
                // and the speed cap stays at 4.
                if (!MineGoingRight)
                {
                    if (CurrentAngle > 85 && HasFlipped)
                    {
                        MaxSpeed = 1;
                    }
                    else if (CurrentAngle > 70 && HasFlipped)
                    {
                        MaxSpeed = 2;
                    }
                    else if (CurrentAngle > 45 && HasFlipped)
                    {
                        MaxSpeed = 3;
                    }
                    else
                    {
                        MaxSpeed = 4;
                    }
                    Velocity += Acceleration;
                    if (Velocity > MaxSpeed)
                        Velocity = MaxSpeed;
                    CurrentAngle += (int)Velocity;
                }

                else
                {
                    // Falling mirrors this, slowing below 315, 290 and 275 degrees once past the
                    // wrap.
                    if (CurrentAngle < 275 && HasFlipped)
                    {
                        MaxSpeed = 1;
                    }
                    else if (CurrentAngle < 290 && HasFlipped)
                    {
                        MaxSpeed = 2;
                    }
                    else if (CurrentAngle < 315 && HasFlipped)
                    {
                        MaxSpeed = 3;
                    }
                    else
                    {
                        MaxSpeed = 4;
                    }
                    Velocity += Acceleration;
                    if (Velocity > MaxSpeed)
                        Velocity = MaxSpeed;
                    CurrentAngle -= (int)Velocity;
                }
                // Wrapping 360 to 0 marks the bottom crossing. Past 92 the stroke reverses, with
                // velocity zeroed and a pause; rising at 1 per update from 92 reaches 93 and
                // turns.
                if (!MineGoingRight)
                {
                    if (CurrentAngle >= 360)
                    {
                        CurrentAngle = 0;
                        HasFlipped = true;
                    }
                    if (CurrentAngle > 92 && HasFlipped)
                    {
                        MineGoingRight = true;
                        Delay = true;
                        HasFlipped = false;
                        Velocity = 0;
                    }
                }
                if (MineGoingRight)
                {
                    // Falling through 0 wraps to 359 and marks the crossing. Below 268 the stroke
                    // reverses again, giving about 93 degrees of swing each side of straight down.
                    if (CurrentAngle <= 0)
                    {
                        CurrentAngle = 359;
                        HasFlipped = true;
                        return;
                    }
                    if (CurrentAngle < 268 && HasFlipped)
                    {
                        MineGoingRight = false;
                        Delay = true;
                        HasFlipped = false;
                        Velocity = 0;
                    }
                }
            }
        }
        /// <summary>
        /// Waits for DataRegistry.CameraLock, then starts the intro.
        /// </summary>
        void  DoIdle(Sprite player)
        {
            if (DataRegistry.CameraLock)
            {
                MyState = 1;
            }
        }
        /// <summary>
        /// Fires one explosion every 3 updates from ExplosionIndex downward. The first call fires
        /// index 9 and sets ExplosionDelay to 3, and the decrement below leaves 2, so the count
        /// reaches 0 three calls later. It also advances each live explosion and retires it when
        /// its animation finishes.
        /// </summary>
        void DoExit(Sprite player)
        {
            bool AllNoLongerAlive = true;


            if (ExplosionIndex >= 0 && ExplosionDelay == 0)
            {
                MyExplosions[ExplosionIndex].Alive = true;
                AudioManager.PlayCue("smallexplosion");
                MyExplosions[ExplosionIndex].ExplosionAnimation.SetAnimation("explode", false);
                ExplosionIndex--;
                ExplosionDelay = 3;
            }

            ExplosionDelay--;
            for (int i = 0; i < MyExplosions.Count; i++)
            {
                if (MyExplosions[i].Alive)
                {
                    AllNoLongerAlive = false;
                    MyExplosions[i].ExplosionAnimation.Update();
                    if (MyExplosions[i].ExplosionAnimation.IsFinished())
                    {
                        MyExplosions[i].Alive = false;
                    }
                }
            }
            // Once an update finds no explosion alive, TailAlive goes false for good: Draw stops
            // drawing the tail and the escape begins.
            if (AllNoLongerAlive)
            {
                TailAlive = false;
            }
            if (!TailAlive)
            {
                // EscapeAcceleration counts up from 0, so the boss rises 0, 1, 2, 3... px per
                // update.
                EscapeAcceleration++;
                Position.Y -= EscapeAcceleration;
                // Once the body is more than 60 px above world Y 0, the boss is removed, map event
                // 100 is set, and the scroll flags and CameraLock are released.
                if (Position.Y + 60 < 0)
                {
                    Alive = false;
                    DataRegistry.CurrentTileMap.SetEvent(100);
                    DataRegistry.EventScrollDone = true;
                    DataRegistry.DoEventScroll = false;
                    DataRegistry.CameraLock = false;
                }
            }

            
        }
        /// <summary>
        /// Descends 3 px per update until 330 px below the spawn Y, then plays the non-looping
        /// intro animation; AnimationFinished switches to combat when it ends.
        /// </summary>
        void DoIntro(Sprite player)
        {
            if (Position.Y - InitialLocation.Y < 330)
            {
                Position.Y += 3;
            }
            if (Position.Y - InitialLocation.Y >= 330)
            {
                BossAnimation.SetAnimation("stage1_intro", false);
            }
        }
        public override void UpdateCreature(Sprite player)
        {
            // The animation advances every update, even while dying, so the death animation keeps
            // running while the early return below holds the state machine still.
            BossAnimation.Update();

            if (!Alive || IsDieing)
                return;

            switch (MyState)
            {
                case 0://idle
                    {
                        DoIdle(player);
                        break;
                    }
                case 1://intro
                    {
                        DoIntro(player);
                        break;
                    }
                case 2://combat
                    {
                        DoCombat(player);
                        break;
                    }
                case 3://exit
                    {
                        DoExit(player);
                        break;
                    }
            }
        }
    }
}
