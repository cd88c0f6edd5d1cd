/*
 * A three-state boss creature: MyState 0 waits until DataRegistry.CameraLock is true, 1 drops the
 * captain animation from 550 pixels above onto the base, and 2 runs combat. UpdateCreature drives
 * everything once per tick, moving shots and explosions even after death and then dispatching on
 * MyState. Combat cycles through timed attacks and short advances toward the player; after every
 * third attack comes a special in which rockets climb and then come down onto three crosshairs.
 * Much of the flow runs through animation callbacks: named events in the animation data fire
 * shots, rockets and explosions, and AnimationFinished ends attacks, specials and the death.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot;
using RobotRiot.Tile_Engine;
namespace RobotRiot
{
    public class PurpleBoss : Creature
    {

        private OdinAnimationSet BotAnimation;
        private OdinAnimationSet BotAnimation2;
        private OdinAnimationSet CursorAnimation;
        /// <summary>
        /// Single explosion for normal-shot impacts; each impact moves ExplosionLocation and sets
        /// it again, so only the latest one is shown.
        /// </summary>
        private OdinAnimationSet ExplosionAnimation;
        /// <summary>
        /// Shared by every non-special shot drawn in Draw, so the direction FireBullet last chose
        /// applies to all normal shots on screen.
        /// </summary>
        private OdinAnimationSet ShotAnimation;
        /// <summary>
        /// Hit box relative to Position: 40 wide and 45 tall, covering X-20 to X+20 and Y-25 to
        /// Y+20.
        /// </summary>
        DRRectangle CollisionRect;
        Vector2 ExplosionLocation;
        Vector2 InitialLocation;
        /// <summary>
        /// World coordinates of the three crosshairs shown during the special attack;
        /// AnimationEvent gives all three the same Y of 1860.
        /// </summary>
        Point CursorLocation1, CursorLocation2, CursorLocation3;
        private bool GoingRight;
        private bool SeenPlayer;
        private int TurnCount;
        private bool IsAttacking;
        /// <summary>
        /// Decremented every combat tick, even while advancing; a new attack can start once it is 0
        /// or below, and FireBullet reloads it.
        /// </summary>
        private int AttackCoolDown; //cool down period after attacking
        private float movement, oldmovement;
        private int WalkLeft, WalkRight;
        private int AttackLeft, AttackRight;
        private int CoolDownCount;
        private bool IsIdle;
        private int Distance;
        private bool IsAttackRight;
        private bool TurnAround;
        private bool WasAttacking;
        private Vector2 IntroPosition; // used for intro when player scrolls onscreen
        private int Hits; // used to track hit counts
        private int AttackDelay; // base delay between shots
        private bool IsDieing;
        private int MyState; // 0 = idle, 1 = intro, 2 = combat
        private int GuardTimer;
        /// <summary>
        /// Five pooled projectiles shared by normal shots and rockets; Special tells them apart and
        /// decides drawing, movement and collision handling.
        /// </summary>
        private List<GenericBullet> MyShots;
        private List<GenericExplosion> MyExplosions; // playing multiple explosion animations at once.
        /// <summary>
        /// Ticks spent docked at the end of the intro; the intro ends once it passes 10.
        /// </summary>
        private int dockcount;
        private int LastSeenCount;
        private bool DoAdvance;
        private bool AdvanceRight;
        /// <summary>
        /// Player X copied on each live tick in UpdateCreature; AnimationFinished and DoCombat use
        /// it to pick the advance direction.
        /// </summary>
        private float PlayerLastXPosition;
        private int AdvanceFrameCount;
        /// <summary>
        /// Normal attacks finished since the last special; reaching 3 in DoCombat starts a special
        /// and resets it.
        /// </summary>
        private int AttackCount;
        /// <summary>
        /// True from the docrosshairs event until DoCombat finds no live rocket; while set the boss
        /// neither attacks nor advances, and climbing rockets turn back down.
        /// </summary>
        private bool WaitingOnSpecial;
        private bool DoSpecialAttack;
        /// <summary>
        /// Latest player passed to UpdateCreature, kept because AnimationEvent has no player
        /// argument but needs one to place the crosshairs.
        /// </summary>
        private Sprite player;
        /// <summary>
        /// Counts rockets already moved onto a crosshair during docrosshairs, from 0 to 3.
        /// </summary>
        private int rocketIndex;



		public override bool BackgroundRender ()
		{
			return true;
		}
        /// <summary>
        /// Position is kept in InitialLocation so Reset can return the boss there, and the boss
        /// starts in state 0 with the intro animations set; distance is only stored in Distance.
        /// </summary>
        public PurpleBoss(SpriteSheet tex, Vector2 position, int distance)
            : base(tex, position, Vector2.Zero, 0)
        {
            IsAttacking = false;
            AttackCoolDown = 0;
            movement = 0.0f;
            oldmovement = 0.0f;
            CoolDownCount = 0;
            IsIdle = false;
            IsAttackRight = false;
            TurnAround = false;
            WasAttacking = false;
            Hits = 50; // 50 health
            AttackDelay = 40; // default attack delay.
            IsDieing = false;
            MyState = 0; // 0 = idle, 1 = intro, 2 = combat
            dockcount = 0;
            DoAdvance = false;
            AdvanceRight = false;
            PlayerLastXPosition = 0.0f;
            AdvanceFrameCount = 0;
            AttackCount = 0;
            WaitingOnSpecial = false;
            DoSpecialAttack = false;
            rocketIndex = 0;
            

            CollisionRect = new DRRectangle(-20, -25, 40, 45);
            Distance = distance;
            // The same set is loaded twice so the base and the captain can play different
            // animations at the same time; both route finished animations and named events back to
            // this class.
            BotAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\PurpleBoss", tex, AnimationFinished, AnimationEvent);
            BotAnimation2 = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\PurpleBoss", tex, AnimationFinished, AnimationEvent);
            ExplosionAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\CannonHit", tex);
            ShotAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\PurpleShots", tex);
            // The crosshair has its own finished callback so it can switch from target to
            // targeted.
            CursorAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\Crosshair", tex, new OdinAnimationSet.AnimationFinishedCallBack(CrossHairAnimationFinished), AnimationEvent);
            ThemeAtlas = tex;



            Alive = true;
            SeenPlayer = false;
            IsIdle = false;
            GoingRight = true;
            InitialLocation = new Vector2(0, 0);
            InitialLocation.X = position.X;
            InitialLocation.Y = position.Y;

            BotAnimation.SetAnimation("intro_base", true);
            BotAnimation2.SetAnimation("intro_captain", true);
            MyState = 0;
            MyExplosions = new List<GenericExplosion>();
            MyShots = new List<GenericBullet>();

            // Fills both pools with five entries; every explosion gets its own animation set,
            // while all shots share ShotAnimation or the atlas sprites.
            for(int z = 0; z < 5; z++)
            {
                GenericBullet bullet = new GenericBullet();
                GenericExplosion explode = new GenericExplosion();
                explode.ExplosionAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\CannonHit", tex);
                MyExplosions.Add(explode);
                MyShots.Add(bullet);
            }

            // The captain starts 550 pixels above the base; at 5 pixels per tick DoIntro needs 110
            // ticks to dock.
            IntroPosition.X = position.X;
            IntroPosition.Y = position.Y - 550;
        }

        /// <summary>
        /// Handles named events placed in the animation data: doshot fires a normal shot, rocket1
        /// to rocket3 launch the special's rockets, the doexplosion events spawn pooled explosions
        /// around the boss, and docrosshairs places the targets. Names must match exactly; unknown
        /// names are ignored.
        /// </summary>
        private void AnimationEvent(OdinAnimationSet animation, OdinEvent e)
        {
            if (e.name.Equals("doshot"))
            {
                FireBullet();
            }
            else if (e.name.Equals("takehit"))
            {
                BotAnimation.SetTakeHit();
            }
            else if (e.name.Equals("dohit"))
            {
                BotAnimation.SetTakeHit();
            }
            else if (e.name.Equals("doexplosion1"))
            {
                // The three doexplosion events place pooled explosions at the centre, at (-20,-10)
                // and at (+20,+10) from Position; DoneEffect true keeps them cosmetic, since
                // HandleBulletPlayerCollision only deals damage with explosions that have it
                // false.
                AudioManager.PlayCue("smallexplosion");
                GenericExplosion explode = GetExplosion();
                explode.Location.X = (int)this.Position.X;
                explode.Location.Y = (int)this.Position.Y ;
                explode.ExplosionAnimation.SetAnimation("RocketHit", false);
                explode.Alive = true;
                explode.DoneEffect = true;
            }
            else if (e.name.Equals("doexplosion2"))
            {
                AudioManager.PlayCue("smallexplosion");
                GenericExplosion explode = GetExplosion();
                explode.Location.X = (int)this.Position.X - 20;
                explode.Location.Y = (int)this.Position.Y - 10;
                explode.ExplosionAnimation.SetAnimation("RocketHit", false);
                explode.Alive = true;
                explode.DoneEffect = true;
            }
            else if (e.name.Equals("doexplosion3"))
            {
                AudioManager.PlayCue("smallexplosion");
                GenericExplosion explode = GetExplosion();
                explode.Location.X = (int)this.Position.X + 20;
                explode.Location.Y = (int)this.Position.Y + 10;
                explode.ExplosionAnimation.SetAnimation("RocketHit", false);
                explode.Alive = true;
                explode.DoneEffect = true;
            }

            else if (e.name.Equals("rocket1"))
            {
                FireRocket(0);
            }
            else if (e.name.Equals("rocket2"))
            {
                FireRocket(1);
            }
            else if (e.name.Equals("rocket3"))
            {
                FireRocket(2);
            }
            else if (e.name.Equals("docrosshairs"))
            {

                // Setting WaitingOnSpecial halts attacks and advances in DoCombat and tells
                // UpdateBullets to send climbing rockets back down.
                WaitingOnSpecial = true;
                rocketIndex = 0;
                // Only the first crosshair may sit on the player; the other two are random, and
                // all three avoid a band around the boss, as GetCursorX shows.
                CursorLocation1.X = GetCursorX(true, player);
                CursorLocation2.X = GetCursorX(false, player);
                CursorLocation3.X = GetCursorX(false, player);
                CursorLocation1.Y = 1860;
                CursorLocation2.Y = 1860;
                CursorLocation3.Y = 1860;
                
                CursorAnimation.SetAnimation("target", false);
                

                // Live rockets are moved, in pool order, to the crosshair X values, so the first
                // three found fall onto the targets once UpdateBullets turns them around; any
                // further ones keep their X.
                for (int i = 0; i < MyShots.Count; i++)
                {
                    if (MyShots[i].Alive && MyShots[i].Special)
                    {
                        if (rocketIndex == 0)
                        {
                            MyShots[i].Location.X = CursorLocation1.X;
                            rocketIndex++;
                        }
                        else if(rocketIndex == 1)
                        {
                            MyShots[i].Location.X = CursorLocation2.X;
                            rocketIndex++;
                        }
                        else if (rocketIndex == 2)
                        {
                            MyShots[i].Location.X = CursorLocation3.X;
                            rocketIndex++;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Launches one rocket of the special attack, called from the rocket1 to rocket3 events
        /// with index 0 to 2. It takes the first dead shot, and when all five are alive it reuses
        /// shot 0, cutting that one short.
        /// </summary>
        private void FireRocket(int index)
        {
            AudioManager.PlayCue("rockets");
            GenericBullet bullet = null;
            for (int i = 0; i < MyShots.Count; i++)
            {
                if (!MyShots[i].Alive)
                {
                    bullet = MyShots[i];
                    break;
                }
            }
            if (bullet == null)
            {
                bullet = MyShots[0];
            }
            int offset = 0;
            // The launch offsets step 4 pixels apart per index and are mirrored by facing: with
            // AdvanceRight false index 0 starts at X+27, with it true at X-31.
            if (!AdvanceRight)
            {
                if (index == 0)
                {
                    offset = 27;
                }
                else if (index == 1)
                {
                    offset = 23;
                }
                else if (index == 2)
                {
                    offset = 19;
                }
            }
            else
            {
                if (index == 0)
                {
                    offset = -31;
                }
                else if (index == 1)
                {
                    offset = -27;
                }
                else if (index == 2)
                {
                    offset = -23;
                }
            }
            bullet.Location.Y = (int)this.Position.Y - 15;
            bullet.Location.X = (int)this.Position.X + offset;

            bullet.Velocity.X = 0;
            // Rockets climb 15 pixels per tick; Traveled falls by 15 each tick and passes -500 on
            // the 34th, when UpdateBullets decides whether to turn them.
            bullet.Velocity.Y = -15;
            bullet.Alive = true;
            bullet.Special = true;
            bullet.CollisionRadius = 20;
            bullet.Traveled = 0;
            // The hit box is the same 10 by 3 box used for normal shots, placed at the launch
            // point.
            bullet.CollisionRect.Width = 10;
            bullet.CollisionRect.Height = 3;
            bullet.CollisionRect.X = bullet.Location.X;
            bullet.CollisionRect.Y = bullet.Location.Y;
        }

        /// <summary>
        /// Draws on top of the scene: the three crosshairs while a special is pending and the boss
        /// is not dying, then the single normal-shot explosion and every live pooled explosion, all
        /// from one CursorAnimation or explosion instance per spot.
        /// </summary>
        public override void DrawForeGround(Camera cam)
        {
            Vector2 myDrawLocation = Vector2.Zero;

            if (WaitingOnSpecial && !IsDieing)
            {
                myDrawLocation.Y = CursorLocation1.Y;
                myDrawLocation.X = CursorLocation1.X;

                CursorAnimation.Animate(cam, myDrawLocation);
                myDrawLocation.Y = CursorLocation1.Y;
                myDrawLocation.X = CursorLocation2.X;

                CursorAnimation.Animate(cam, myDrawLocation);
                myDrawLocation.Y = CursorLocation1.Y;
                myDrawLocation.X = CursorLocation3.X;
                CursorAnimation.Animate(cam, myDrawLocation);


            }

            ExplosionAnimation.Animate(cam, ExplosionLocation);
            for (int i = 0; i < MyExplosions.Count; i++)
            {
                if (MyExplosions[i].Alive)
                {
                    myDrawLocation.X = MyExplosions[i].Location.X;
                    myDrawLocation.Y = MyExplosions[i].Location.Y;
                    MyExplosions[i].ExplosionAnimation.Animate(cam, myDrawLocation);
                }
            }
        }

        /// <summary>
        /// Shots are drawn before the Alive check, so projectiles in flight stay visible after the
        /// boss is gone. Normal shots use ShotAnimation with world coordinates; rockets are drawn
        /// from the atlas at a screen point found by subtracting the camera position, with the up
        /// or down sprite chosen by the sign of vertical velocity.
        /// </summary>
        public override void Draw(Camera cam)
        {
            Vector2 myDrawLocation = Vector2.Zero;
            Point drawLoc = Point.Zero;
            for (int i = 0; i < MyShots.Count; i++)
            {
                if (MyShots[i].Alive)
                {
                    myDrawLocation.X = MyShots[i].Location.X;
                    myDrawLocation.Y = MyShots[i].Location.Y;
                    if (!MyShots[i].Special)
                    {
                        ShotAnimation.Animate(cam, myDrawLocation);
                    }
                    else
                    {
                        drawLoc.X = (int)myDrawLocation.X - cam.position.X;
                        drawLoc.Y = (int)myDrawLocation.Y - cam.position.Y;
                        DRRectangle myRect;
                        if (MyShots[i].Velocity.Y < 0)
                        {
                            myRect = ThemeAtlas.GetSourceRectangle("boss_rocket_up");
                        }
                        else
                        {
                            myRect = ThemeAtlas.GetSourceRectangle("boss_rocket_down");
                        }
                        Textures.draw(ThemeAtlas.Texture, drawLoc, myRect);


                    }
                }
            }


            if (!Alive)
                return;

            // The captain is drawn only while the intro runs; from then on only BotAnimation is
            // drawn.
            if (MyState == 1)
            {

               
                BotAnimation2.Animate(cam, IntroPosition);
            }

            BotAnimation.Animate(cam, Position);


        }
        /// <summary>
        /// Fires one normal shot, called from the doshot animation event. It picks a shot the same
        /// way FireRocket does, launches it 6 pixels above the centre and 40 pixels out on the side
        /// IsAttackRight names, moving 9 pixels per tick sideways, and reloads the cooldown.
        /// </summary>
        private void FireBullet()
        {
            GenericBullet bullet = null;
            for (int i = 0; i < MyShots.Count; i++)
            {
                if (!MyShots[i].Alive)
                {
                    bullet = MyShots[i];
                    break;
                }
            }
            if (bullet == null)
            {
                bullet = MyShots[0];
            }

            
            bullet.Location.Y = (int)this.Position.Y - 6;


            int offset = 0;

            if (IsAttackRight)
            {
                offset = 40;
                bullet.Velocity.X = 9.0f;
                ShotAnimation.SetAnimation("BigShot_right", true);
            }
            else
            {
                ShotAnimation.SetAnimation("BigShot_left", true);
                offset = -40;
                bullet.Velocity.X = -9.0f;
            }

            


            bullet.Velocity.Y = 0.0f;
            bullet.Location.X = (int)this.Position.X + offset;
            bullet.Alive = true;
            bullet.Special = false;

            bullet.CollisionRect.Width = 10;
            bullet.CollisionRect.Height = 3;
            bullet.CollisionRect.X = bullet.Location.X;
            bullet.CollisionRect.Y = bullet.Location.Y;


            bullet.Traveled = 0;
            // The next attack waits AttackDelay ticks plus a random extra, counted down once per
            // combat tick in DoCombat.
            AttackCoolDown = AttackDelay + DataRegistry.Rand.Next(87);
        }


        /// <summary>
        /// Returns the first idle pooled explosion; when all five are busy it returns entry 0,
        /// which the caller then starts again at a new place.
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
        /// Ends a shot that hits a door or the ground. Normal shots are first tested against every
        /// DoorPurpleOneWay creature through its player-attack handler, passing 3 as damage;
        /// rockets skip this. Then each tile covered by the shot box is tested against the height
        /// map, and the first hit kills the shot and starts an explosion.
        /// </summary>
        private void BulletCollisions(GenericBullet bullet)
        {

            // check for door collisions first

            if (!bullet.Special)
            {

                for (int i = 0; i < DataRegistry.CurrentTileMap.Creatures.Count; i++)
                {
                    if (DataRegistry.CurrentTileMap.Creatures[i] is DoorPurpleOneWay)
                    {

                        DoorPurpleOneWay door = (DoorPurpleOneWay)DataRegistry.CurrentTileMap.Creatures[i];
                        if (door.HandlePlayerAttackCollision(bullet.CollisionRect, true, bullet.Velocity.X, 3))
                        {

                            bullet.Alive = false;
                            ExplosionLocation.X = bullet.Location.X;
                            ExplosionLocation.Y = bullet.Location.Y;

                            ExplosionAnimation.SetAnimation("Explode", false);
                            AudioManager.PlayCue("smallexplosion");
                            return;
                        }
                    }
                }
            }
            
                // Tile indexes covered by the 10 by 3 box at 32 pixels per tile: a shot at
                // (100,200) covers only column 3 and row 6, while one at (60,200) spans columns 1
                // and 2.
                int xMinIndex = bullet.Location.X / 32;
                int xMaxIndex = (bullet.Location.X + 10) / 32; // be careful about scaling too much if turret gets more ineligant
                int yIndex = (bullet.Location.Y) / 32;
                int yMaxIndex = (bullet.Location.Y + 3) / 32;
                int offset = 0;
                DRRectangle intersecting = new DRRectangle();
                intersecting.Width = 32;
                intersecting.Height = 32;
                Vector2 result;
                TileMap map = DataRegistry.CurrentTileMap;
                byte[,] heightmap = DataRegistry.CurrentHeigthMap;

                for (yIndex = (int)yIndex; yIndex <= yMaxIndex; yIndex++)
                {
                    for (int xIndex = xMinIndex; xIndex <= xMaxIndex; xIndex++)
                    {

                        Tile cellIndex = new Tile();
                        cellIndex.walkable = Walkability.Unknown;
                        cellIndex.tile_id = -1;
                        bool checkMe = true;
                        // Cells past the right or bottom edge, or at a negative index, either skip
                        // this block or keep checkMe false or the default Unknown tile, so they
                        // are never tested.
                        if (xIndex <= map.mapWidth - 1 && yIndex <= map.mapHeight - 1)
                        {
                            if (xIndex < 0)
                            {
                                checkMe = false; // this happens more than you think because the map is so close to the edge.  I hate it.
                            }
                            else if (yIndex < 0)
                            {
                                checkMe = false;
                            }
                            else if (yIndex > map.mapHeight - 1)
                            {
                                checkMe = false;
                            }
                            else
                            {
                                cellIndex = map.mapLayers[0].GetCellIndex(xIndex, yIndex);
                            }

                            if (checkMe && cellIndex.walkable != Walkability.Unknown)
                            { // we are now directly on a block;

                                
                                intersecting.X = (xIndex << 5);
                                intersecting.Y = (yIndex << 5);
                                result = RobotRiot.Misc.Collisions.GetIntersectionDepth(new DRRectangle(bullet.Location.X, bullet.Location.Y, 10, 3), intersecting);
                                // Only a horizontal overlap goes on; offset is then the column
                                // inside the tile, measured from the shot's right edge when the
                                // depth is negative and from its left edge otherwise, and capped
                                // at 31.
                                if (result.X > 0 || result.X < 0)
                                {

                                    if (result.X < 0)
                                    {
                                        offset = (Math.Abs(bullet.Location.X + 10 - (xIndex * 32)));

                                    }
                                    else
                                    {
                                        offset = (Math.Abs(bullet.Location.X - (xIndex * 32)));
                                    }
                                    if (offset >= 32)
                                    {
                                        offset = 31;
                                    }
                                    // The height map row is tile_id - 1, so tile ids used here
                                    // start at 1.
                                    int heightMarker = heightmap[cellIndex.tile_id - 1, offset];
                                    if (heightMarker > 0 && cellIndex.walkable == Walkability.Solid)
                                    {

                                        // final is the surface line from the height value moved up
                                        // one tile, and the shot explodes only when more than 25
                                        // pixels from it; for row 6 and height 20, final is 192 +
                                        // 12 - 32 = 172, so a shot at Y 200 (28 away) explodes and
                                        // one at Y 190 does not.
                                        int off = (32 - heightMarker);
                                        float final = ((yIndex) * 32 + off) - 32;
                                        if (Math.Abs(bullet.Location.Y - final) > 25)
                                        {

                                            // CREATE AN EXPLOSION HERE.

                                            if (!bullet.Special)
                                            {
                                                ExplosionAnimation.SetAnimation("Explode", false);
                                                ExplosionLocation.X = bullet.Location.X;
                                                ExplosionLocation.Y = bullet.Location.Y;
                                                AudioManager.PlayCue("smallexplosion");
                                            }
                                            else
                                            {
                                                // A rocket spawns a pooled explosion 30 pixels above
                                                // the impact with DoneEffect false, so it can still
                                                // hurt the player once in
                                                // HandleBulletPlayerCollision.
                                                GenericExplosion explode = GetExplosion();
                                                explode.Location.X = bullet.Location.X;
                                                explode.Location.Y = bullet.Location.Y - 30;
                                                explode.ExplosionAnimation.SetAnimation("RocketHit", false);
                                                explode.Alive = true;
                                                explode.DoneEffect = false;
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
        /// Moves every live shot one tick and then runs BulletCollisions on it. Normal shots also
        /// drift 1 pixel per tick toward the player's Y, and expire in the shared explosion once
        /// Traveled, the signed sum of their X steps, passes 500 either way: at 9 per tick that is
        /// the 56th tick.
        /// </summary>
        private void UpdateBullets(Sprite player)
        {
            for (int i = 0; i < MyShots.Count; i++)
            {
                if (MyShots[i].Alive)
                {
                    MyShots[i].Location.X += (int)MyShots[i].Velocity.X;
                    MyShots[i].Location.Y += (int)MyShots[i].Velocity.Y;
                    if (!MyShots[i].Special)
                    {
                        if (player.Position.Y > MyShots[i].Location.Y)
                        {
                            MyShots[i].Location.Y += 1;
                        }
                        else if (player.Position.Y < MyShots[i].Location.Y)
                        {
                            MyShots[i].Location.Y -= 1;

                        }
                        MyShots[i].Traveled += (int)MyShots[i].Velocity.X;
                    }
                    else
                    {
                        MyShots[i].Traveled += (int)MyShots[i].Velocity.Y;
                    }

                    MyShots[i].CollisionRect.X = MyShots[i].Location.X;
                    MyShots[i].CollisionRect.Y = MyShots[i].Location.Y;

                    if (!MyShots[i].Special)
                    {
                        if (MyShots[i].Traveled > 500 || MyShots[i].Traveled < -500)
                        {
                            ExplosionLocation.X = MyShots[i].Location.X;
                            ExplosionLocation.Y = MyShots[i].Location.Y;
                            ExplosionAnimation.SetAnimation("Explode", false);
                            MyShots[i].Alive = false;
                        }
                    }
                    else
                    {
                        // A rocket past -500 while a special is pending turns around at the same
                        // speed and restarts Traveled at 0, which then grows and never meets this
                        // test again; with no special pending it instead takes an extra step,
                        // climbing 30 pixels per tick. Falling rockets end only on ground, on the
                        // player or in Reset.
                        if (MyShots[i].Traveled < -500 && WaitingOnSpecial)
                        {
                            MyShots[i].Velocity.Y = MyShots[i].Velocity.Y * -1;
                            MyShots[i].Traveled = 0;
                        }
                        else if (MyShots[i].Traveled < -500)
                        {
                            MyShots[i].Location.Y += (int)MyShots[i].Velocity.Y;
                        }
                    }
                    BulletCollisions(MyShots[i]);
                }
            }
        }
        /// <summary>
        /// Runs when a crosshair animation finishes; it switches to targeted, but only while the
        /// special is still pending.
        /// </summary>
        private void CrossHairAnimationFinished()
        {
            if (WaitingOnSpecial)
            {
                CursorAnimation.SetAnimation("targeted", true);
            }
        }
        /// <summary>
        /// Finish callback given to BotAnimation and BotAnimation2. After the death it removes the
        /// boss, releases the camera and event scroll and sets tile map event 100, which Reset
        /// clears. After an attack it counts the attack and starts an advance toward the player's
        /// last X. After the special it turns idle toward the player, leaving the wait for rockets
        /// to WaitingOnSpecial.
        /// </summary>
        private void AnimationFinished()
        {

            if (IsDieing)
            {
                this.Alive = false;
                DataRegistry.CurrentTileMap.SetEvent(100);
                DataRegistry.EventScrollDone = true;
                DataRegistry.DoEventScroll = false;
                DataRegistry.CameraLock = false;
                return;
            }
            // The attack and special branches can both run in one call, and each sets AdvanceRight
            // from PlayerLastXPosition.
            if (WasAttacking)
            {
                IsAttacking = false;
                WasAttacking = false;
                DoAdvance = true;
                if (PlayerLastXPosition > Position.X) // if we are attacking from left
                {
                    AdvanceRight = true;
                }
                else
                {
                    AdvanceRight = false;
                }
                AdvanceFrameCount = 0;
                AttackCount++;
            }
            if (DoSpecialAttack)
            {
                if (PlayerLastXPosition > Position.X) // if we are attacking from left
                {
                    AdvanceRight = true;
                }
                else
                {
                    AdvanceRight = false;
                }

                if (AdvanceRight)
                {
                    BotAnimation.SetAnimation("idle_right", true);
                }
                else
                {
                    BotAnimation.SetAnimation("idle_left", true);
                }
                DoSpecialAttack = false;
            }

        }

        /// <summary>
        /// Applies a player attack and reports whether it landed. The boss cannot be hurt while
        /// idle, in the intro or while dying. Each hit subtracts dmg from Hits, so at 3 damage per
        /// hit it takes 17 hits from 50. The lethal hit picks die_left for a positive velocity and
        /// die_right otherwise, and AnimationFinished then removes the boss.
        /// </summary>
        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {
            if (!Alive || MyState == 0 || MyState == 1 || IsDieing)
            {
                return false;
            }

            bool I_collide = Misc.Collisions.BoundingBoxCheck(rect, new DRRectangle(this.Position.X + CollisionRect.X,
                this.Position.Y + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height));
            if (I_collide)
            {
                AudioManager.PlayCue("hit1");
                Hits -= dmg;
                if (Hits <= 0)
                {
                    IsDieing = true;
                    if (velocity > 0.0f)
                    {
                        BotAnimation.SetAnimation("die_left", false);
                    }
                    else
                    {
                        BotAnimation.SetAnimation("die_right", false);
                    }
                }
                else
                {
                    SeenPlayer = true;
                    BotAnimation.SetTakeHit();
                    LastSeenCount = 0;
                    MyState = 2; // force into combat state. :D
                }
            }
            return I_collide;
        }
        /// <summary>
        /// Body contact is reported in the idle and combat states but not during the intro, the
        /// death or after death.
        /// </summary>
        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            if (!Alive || IsDieing || MyState == 1)
            {
                return false;
            }

            bool I_Collide = Misc.Collisions.BoundingBoxCheck(rect, new DRRectangle(this.Position.X + CollisionRect.X,
                this.Position.Y + CollisionRect.Y, CollisionRect.Width, CollisionRect.Height));
            return I_Collide;
        }
        /// <summary>
        /// Returns the damage dealt to the player box this tick: 3 for each live shot touching it,
        /// and 3 for each live pooled explosion whose 30 pixel circle touches it and has not yet
        /// had its effect. Shots that hit are removed and explode at the box centre; a rocket's
        /// explosion is marked DoneEffect so it does not hurt again. A rocket hit while standing in
        /// a ground explosion gives 6.
        /// </summary>
        public override int HandleBulletPlayerCollision(DRRectangle rect)
        {
            int returnValue = 0;
            for (int i = 0; i < MyShots.Count; i++)
            {
                if (MyShots[i].Alive)
                {
                    bool collide = Misc.Collisions.BoundingBoxCheck(rect, MyShots[i].CollisionRect);
                    if (collide)
                    {
                        MyShots[i].Alive = false;
                        if (!MyShots[i].Special)
                        {
                            ExplosionLocation.X = rect.X + (rect.Width / 2);
                            ExplosionLocation.Y = rect.Y + (rect.Height / 2);
                            ExplosionAnimation.SetAnimation("Explode", false);
                            AudioManager.PlayCue("smallexplosion");

                        }
                        else
                        {
                            GenericExplosion explode = GetExplosion();
                            explode.Location.X = (int)(rect.X + (rect.Width / 2));
                            explode.Location.Y = (int)(rect.Y + (rect.Height / 2));
                            explode.ExplosionAnimation.SetAnimation("RocketHit", false);
                            AudioManager.PlayCue("smallexplosion");
                            explode.Alive = true;
                            explode.DoneEffect = true;
                        }
                        returnValue += 3;
                    }
                }

            }

            for (int i = 0; i < MyExplosions.Count; i++)
            {
                if (MyExplosions[i].Alive && !MyExplosions[i].DoneEffect)
                {
                    bool collide = Misc.Collisions.CircleRectangleCollide(MyExplosions[i].Location, 30, rect);
                    if (collide)
                    {
                        MyExplosions[i].DoneEffect = true;
                        returnValue += 3;
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the boss to its start: position, health 50, state 0 with the intro animations,
        /// no advance or special pending, every shot dead and the attack count cleared.
        /// ClearEvent(100) undoes the event set when the boss died.
        /// </summary>
        public override void Reset(bool fresh)
        {
            dockcount = 0;
            this.Alive = true;
            IsAttacking = false;
            Position.X = InitialLocation.X;
            Position.Y = InitialLocation.Y;
            GoingRight = true;
            Hits = 50;
            SeenPlayer = false;
            IsIdle = true;
            WasAttacking = false;
            BotAnimation2.SetAnimation("intro_captain", true);
            BotAnimation.SetAnimation("intro_base", true);
            TurnAround = false;
            IsDieing = false;
            MyState = 0;


            // The captain goes back to 550 pixels above so the next intro replays the drop.
            IntroPosition.Y = Position.Y - 550;
            DoAdvance = false;
            AdvanceFrameCount = 0;
            LastSeenCount = 0;
            rocketIndex = 0;
            WaitingOnSpecial = false;
            DoSpecialAttack = false;
            for (int i = 0; i < MyShots.Count; i++)
            {
                MyShots[i].Alive = false;
            }
            AttackCount = 0;
            DataRegistry.CurrentTileMap.ClearEvent(100);
        }
        /// <summary>
        /// Lowers the captain 5 pixels per tick until it reaches one pixel above Position, holds it
        /// there and counts docked ticks; on the 11th docked tick, 120 ticks after the intro began,
        /// the boss enters combat facing left.
        /// </summary>
        private void DoIntro(Sprite player)
        {
            IntroPosition.Y += 5.0f;
            if (IntroPosition.Y >= Position.Y - 1)
            {
                IntroPosition.Y = (Position.Y - 1);
                dockcount++;
                if (dockcount > 10)
                {
                    MyState = 2; // set to combat mode;
                    BotAnimation2.StopAnimating();
                    BotAnimation.SetAnimation("idle_left", true);
                    SeenPlayer = true;
                    LastSeenCount = 0;
                }
            }
        }

        /// <summary>
        /// Picks a crosshair X outside a 100 pixel band centred on the boss. The first crosshair
        /// takes the player's X when it lies outside the band; otherwise, and for the other
        /// crosshairs, values are drawn until one falls outside. With the boss at 700 the band is
        /// 650 to 750, so a player at 720 gets a random X instead.
        /// </summary>
        private int GetCursorX(bool first, Sprite player)
        {
            int minX = (int)Position.X - 50;
            int maxX = (int)Position.X + 50;
            int cursorX = 0;
            if (first)
            {
                cursorX = (int)player.Position.X;
                if (cursorX <= maxX && cursorX >= minX)
                {
                    do
                    {
                        cursorX = 533 + DataRegistry.Rand.Next(370); // these numbers look odd, but they are screen positions that allow the cursor to be visable obviously ON the screen.
                    } while (cursorX <= maxX && cursorX >= minX);
                }
                return cursorX;
            }
            else
            {
                do
                {
                    cursorX = 533 + DataRegistry.Rand.Next(370);
                } while (cursorX <= maxX && cursorX >= minX);
                return cursorX;
            }

        }

        /// <summary>
        /// Runs one combat tick, with checks in priority order: end a pending special once no
        /// rocket is alive, start a special after three attacks, keep advancing, then start an
        /// attack when the cooldown has run out, or else idle facing the player. The flags set by
        /// animation callbacks decide which branches run.
        /// </summary>
        private void DoCombat(Sprite player)
        {
            bool rocketsActive = false;
            if (WaitingOnSpecial && ! IsDieing)
            {
                for (int i = 0; i < MyShots.Count; i++)
                {
                    if (MyShots[i].Alive && MyShots[i].Special)
                    {
                        rocketsActive = true;
                        break;
                       
                    }
                }
                // With no rocket left the special is over and the boss advances toward the
                // player's last X.
                if (!rocketsActive)
                {
                    WaitingOnSpecial = false;
                    DoAdvance = true;
                    if (PlayerLastXPosition > Position.X) // if we are attacking from left
                    {
                        AdvanceRight = true;
                    }
                    else
                    {
                        AdvanceRight = false;
                    }
                }
            }

            if (AttackCount >= 3 && !IsDieing)
            {
                DoSpecialAttack = true;
                AttackCount = 0;
            }
            // The special animation is set on every tick while DoSpecialAttack holds;
            // AnimationFinished clears the flag.
            if (DoSpecialAttack && !IsDieing)
            {
                if (AdvanceRight)
                {
                    BotAnimation.SetAnimation("special_right", false);
                }
                else
                {
                    BotAnimation.SetAnimation("special_left", false);
                }
            }

            // An advance moves 2 pixels per tick for at most 35 ticks, 70 pixels, and stops early
            // at the X bounds 545 and 883.
            if (DoAdvance && !DoSpecialAttack && !WaitingOnSpecial && !IsDieing)
            {
                if (AdvanceRight)
                {
                    GoingRight = true;
                    Position.X += 2;
                    BotAnimation.SetAnimation("move_right", true);
                    AdvanceFrameCount++;
                    if (Position.X >= 883)
                    {
                        Position.X = 883;
                        DoAdvance = false;
                    }
                }
        
                else
                {
                    GoingRight = false;
                    Position.X -= 2;
                    AdvanceFrameCount++;
                    BotAnimation.SetAnimation("move_left", true);
                    if (Position.X <= 545)
                    {
                        Position.X = 545;
                        DoAdvance = false;
                    }
                }
                if (AdvanceFrameCount >= 35)
                {
                    DoAdvance = false;
                }
            }

            // Setting the attack animation only starts the attack; the shot comes from its doshot
            // event, and AnimationFinished ends it and starts the next advance.
            if (!IsDieing && !IsAttacking && AttackCoolDown <= 0 && !DoAdvance && !DoSpecialAttack && !WaitingOnSpecial)
            {

                if (player.Position.X > Position.X) // if we are attacking from left
                {
                    BotAnimation.SetAnimation("attack_right", false);
                    IsAttackRight = true;
                }
                else
                {
                    BotAnimation.SetAnimation("attack_left", false);
                    IsAttackRight = false;
                }
                IsAttacking = true;
                WasAttacking = true;
            }
            else if (!IsAttacking && !IsDieing && !DoAdvance && !DoSpecialAttack && !WaitingOnSpecial)
            {
                if (player.Position.X > Position.X) // if we are attacking from left
                {
                    BotAnimation.SetAnimation("idle_right", true);
                }
                else
                {
                    BotAnimation.SetAnimation("idle_left", true);
                }
            }
            // The cooldown falls every combat tick, including during advances and specials, so it
            // can already be spent when those end.
            AttackCoolDown--;
        }

        /// <summary>
        /// Stays in state 0 until DataRegistry.CameraLock is true, then starts the intro.
        /// </summary>
        private void DoIdle(Sprite player)
        {
            if (DataRegistry.CameraLock)
            {
                MyState = 1; // play into intro state
            }
        }

        /// <summary>
        /// Per-tick entry point. Shots, the shared explosion, the crosshair and pooled explosions
        /// update before the Alive check, so they play out even after the boss is gone; the boss
        /// animations and state logic run only while alive.
        /// </summary>
        public override void UpdateCreature(Sprite player)
        {
            this.player = player;
            UpdateBullets(player);
            ExplosionAnimation.Update();
            ShotAnimation.Update();
            CursorAnimation.Update();
            for (int i = 0; i < MyExplosions.Count; i++)
            {
                if (MyExplosions[i].Alive)
                {
                    MyExplosions[i].ExplosionAnimation.Update();
                    // A pooled explosion returns to the pool as soon as its animation reports
                    // finished.
                    if (MyExplosions[i].ExplosionAnimation.IsFinished())
                    {
                        MyExplosions[i].Alive = false;
                    }
                }
            }

            if (!Alive)
                return;

            PlayerLastXPosition = player.Position.X;
            BotAnimation2.Update();
            BotAnimation.Update();
            switch (MyState)
            {
                case 2: DoCombat(player); break;
                case 1: DoIntro(player); break;
                case 0: DoIdle(player); break;

            }
        }
    }
}
