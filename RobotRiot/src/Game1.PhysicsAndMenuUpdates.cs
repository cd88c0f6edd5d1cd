/*
 * Moves the robot and drives several menu and splash screens for the game class. ApplyPhysics
 * saves the old position and turns a jump press into upward velocity. It then runs two sub-steps
 * of gravity, input acceleration, recoil, friction, conveyor push and speed clamps, each moving
 * Bot by the velocity. After that it calls UpdatePlatforms so the robot rides any platform it
 * stands on, then HandleCollisions, then checks for death, map edges and the camera lock. The menu
 * updates share DataRegistry.DeltaCount as a call counter, and most return early while
 * DoingTransition is set, after advancing their animations.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NorriNex;
using RobotRiot.Tile_Engine;


#endregion

namespace RobotRiot
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {

        /// <summary>
        /// For each creature in the tile map that is a platform with PlayerIsOn set, shifts
        /// Bot.Position by how far that platform moved since its last position, so the robot rides
        /// along. It runs after ApplyPhysics has moved the robot and before collisions are
        /// resolved. Vertical carries also set previousBottom to the new Y so it stays in step with
        /// the ride.
        /// </summary>
        private void UpdatePlatforms()
        {

            //handle all of the platform special functions sucg as moving platforms and rotating platforms

            for (int i = 0; i < tileMap.Creatures.Count; i++)
            {
                // A rotating platform holds several sub-platforms, each checked on its own. The
                // move for each one is NextPoint minus LastPlatformPosition, applied on both axes
                // at once.
                if (tileMap.Creatures[i] is RotatingPlatform)
                {
                    RotatingPlatform rot = ((RotatingPlatform)tileMap.Creatures[i]);

                    for (int t = 0; t < rot.Platforms.Count; t++)
                    {
                        if (rot.Platforms[t].PlayerIsOn == true)
                        {
                            // The direction flags decide the sign and Math.Abs gives the size.
                            // Example: LastPlatformPosition.X 100 and NextPoint.X 97 leave
                            // goingRight false, so platformMovex is -3 and the robot moves left by
                            // 3. An unchanged X also takes the left branch, but it moves by 0.
                            bool goingUp = false;
                            bool goingRight = false;

                            int platformMovex = 0;
                            int platformMovey = 0;

                            // Screen Y grows downward, so a last Y greater than the next Y means
                            // the platform is rising.
                            if (rot.Platforms[t].LastPlatformPosition.Y > rot.Platforms[t].NextPoint.Y)
                            {
                                goingUp = true;
                            }

                            if (rot.Platforms[t].LastPlatformPosition.X < rot.Platforms[t].NextPoint.X)
                            {
                                goingRight = true;
                            }

                            //Horizontal                                                                                                                                       
                            if (goingRight == true)
                            {
                                platformMovex = (rot.Platforms[t].NextPoint.X) - (rot.Platforms[t].LastPlatformPosition.X);
                                Bot.Position.X +=  Math.Abs(platformMovex);                               
                            }
                            else
                            {
                                platformMovex = (rot.Platforms[t].NextPoint.X) - (rot.Platforms[t].LastPlatformPosition.X);
                                Bot.Position.X -=  Math.Abs(platformMovex);
                            }

                            //vertical
                            if (goingUp == true)
                            {
                                platformMovey = (rot.Platforms[t].NextPoint.Y) - (rot.Platforms[t].LastPlatformPosition.Y);


                                Bot.Position.Y -=  Math.Abs(platformMovey) ;

                                previousBottom = Bot.Position.Y;
                            }
                            else
                            {
                                platformMovey = (rot.Platforms[t].NextPoint.Y) - (rot.Platforms[t].LastPlatformPosition.Y);


                                Bot.Position.Y +=  Math.Abs(platformMovey);

                                previousBottom = Bot.Position.Y;
                            }
                        }
                    }

                }


                // The continue moves on to the next creature when the robot is not standing on
                // this platform. Vertical selects which single axis the robot is carried along.
                if (tileMap.Creatures[i] is PurplePlatformBig)
                {
                    PurplePlatformBig pl = (PurplePlatformBig)tileMap.Creatures[i];

                    if (pl.PlayerIsOn == false)
                    {
                        continue;
                    }

                    if (pl.Vertical == false)
                    {
                        bool GoingRight = false;

                        if (pl.LastPlatformPosition.X < pl.Position.X)
                        {
                            GoingRight = true;
                        }
    
                        //horizontal
                        int platformMovex = (int)Math.Abs(pl.Position.X - pl.LastPlatformPosition.X);

                        float speed = Math.Abs(velocity.X);

                        // The carry applies only when the platform moved farther than the robot's
                        // own horizontal speed. Example: a platform move of 3 with |velocity.X| 2
                        // carries the robot 3, but with |velocity.X| 4 it is not carried at all.
                        // velocity.X here is the value left by ApplyPhysics' sub-steps.
                        if (platformMovex > speed)
                        {
                            if (GoingRight == true)
                            {
                                Bot.Position.X += platformMovex;
                            }
                            else
                            {
                                Bot.Position.X -= platformMovex;
                            }
                        }
                    }
                    else
                    {
                        bool GoingUp = false;

                        if (pl.LastPlatformPosition.Y > pl.Position.Y)
                        {
                            GoingUp = true;
                        }

                        //vertical
                        int platformMovey = (int)(pl.Position.Y - pl.LastPlatformPosition.Y);

                        if (GoingUp == true)
                        {
                            Bot.Position.Y -= Math.Abs(platformMovey);
                        }
                        else
                        {
                            Bot.Position.Y += Math.Abs(platformMovey);
                        }

                        previousBottom = Bot.Position.Y;



                    }

                }


                // Same single-axis carry as the big purple platform, with the same truncation and
                // speed test.
                if (tileMap.Creatures[i] is PurplePlatformSmall)
                {
                    PurplePlatformSmall pl = (PurplePlatformSmall)tileMap.Creatures[i];

                    if (pl.PlayerIsOn == false)
                    {
                        continue;
                    }

                    if (pl.Vertical == false)
                    {
                        bool GoingRight = false;

                        if (pl.LastPlatformPosition.X < pl.Position.X)
                        {
                            GoingRight = true;
                        }

                        //horizontal
                        int platformMovex = (int)Math.Abs(pl.Position.X - pl.LastPlatformPosition.X);

                        float speed = Math.Abs(velocity.X);

                        if (platformMovex > speed)
                        {
                            if (GoingRight == true)
                            {
                                Bot.Position.X += platformMovex;
                            }
                            else
                            {
                                Bot.Position.X -= platformMovex;
                            }
                        }
                    }
                    else
                    {
                        bool GoingUp = false;

                        if (pl.LastPlatformPosition.Y > pl.Position.Y)
                        {
                            GoingUp = true;
                        }

                        //vertical
                        int platformMovey = (int)(pl.Position.Y - pl.LastPlatformPosition.Y);

                        if (GoingUp == true)
                        {
                            Bot.Position.Y -= Math.Abs(platformMovey);
                        }
                        else
                        {
                            Bot.Position.Y += Math.Abs(platformMovey);
                        }

                        previousBottom = Bot.Position.Y;
                    }
  
                }


                if (tileMap.Creatures[i] is FlyingPlatform)
                {
                    FlyingPlatform pl = (FlyingPlatform)tileMap.Creatures[i];

                    if (pl.PlayerIsOn == false)
                    {
                        continue;
                    }

                    if (pl.Vertical == false)
                    {

                        bool GoingRight = false;

                        if (pl.LastPlatformPosition.X < pl.Position.X)
                        {
                            GoingRight = true;
                        }


                        //horizontal
                        float platformMovex = Math.Abs(pl.Position.X - pl.LastPlatformPosition.X);

                        float speed = Math.Abs(velocity.X);

                        if (platformMovex > speed)
                        {
                            if (GoingRight == true)
                            {
                                Bot.Position.X += platformMovex;
                            }
                            else
                            {
                                Bot.Position.X -= platformMovex;
                            }
                        }
                    }
                    else
                    {
                        bool GoingUp = false;

                        if (pl.LastPlatformPosition.Y > pl.Position.Y)
                        {
                            GoingUp = true;
                        }

                        int platformMovey = (int)(pl.Position.Y - pl.LastPlatformPosition.Y);

                        if (GoingUp == true)
                        {
                            Bot.Position.Y -= Math.Abs(platformMovey);
                        }
                        else
                        {
                            Bot.Position.Y += Math.Abs(platformMovey);
                        }

                        previousBottom = Bot.Position.Y;

                           
                    }
                }

            }





        }

        /// <summary>
        /// Advances the robot by one call's worth of movement. The jump is applied first, then two
        /// velocity-and-move sub-steps, then the platform carry, then collision resolution, then
        /// death, edge and camera checks. The grounded state read here comes from earlier calls,
        /// and HandleCollisions presumably refreshes it for the next call.
        /// </summary>
        private void ApplyPhysics()
        {

            // The position from before any movement is kept so that, after collisions, a vertical
            // position equal to it can be detected.
            previousPosition.X = Bot.Position.X;
            previousPosition.Y = Bot.Position.Y;

            // After leaving a belt, WasOnConveyor stays set for a short while, so the belt push
            // and belt clamps continue briefly. Counting from zero, the sixth call off the belt
            // pushes ConveyorCount past 5 and clears the flag.
            if (!OnConveyorBelt && WasOnConveyor)
            {
                ConveyorCount++;
                if (ConveyorCount > 5)
                {
                    WasOnConveyor = false;
                    ConveyorCount = 0; 
                }
            }

            // jumpDelay is set by the press check below, so a jump press takes effect on the next
            // call. Applying it sets upward velocity, clears the ground and platform state, sets
            // OnPlatformID to -1 and bumps JumpCount.
            if (jumpDelay)
            {
                velocity.Y = JumpVelocity;
                jumpDelay = false;

                isOnGround = false;
                isOnPlatform = false;

                OnPlatformID = -1;

                didJump = true;
                JumpCount++;
                FallingCount = 0;

            }



            // Only a fresh press counts, meaning jump is held now but was not held before.
            // JumpCount below 1 allows a single jump until landing resets JumpCount at the end of
            // the method. Flyer levels never jump.
            if (JumpCount < 1 && isJumping && !wasJumping && !IsFlyerLevel)
            {
                jumpDelay = true;

            }


            // Releasing jump while rising fast caps upward speed at 4. Example: -9 becomes -4,
            // while -3 is left as it is.
            if (wasJumping && !isJumping && !IsFlyerLevel) //cut the jump short if the key is released
            {
                if (velocity.Y < -4f)
                {
                    velocity.Y = -4f;
                }
            }



            // Two sub-steps per call. Each one adds gravity and acceleration and moves the robot
            // by the velocity, so the robot travels about twice its velocity per call.
            for (int i = 0; i < 2; i++)
            {

                //Apply gravity
                if ((ExitFreeze && Bot.Position.X + 40 > (tileMap.mapWidth * tileMap.tileSize)) || IsFlyerLevel)
                {
                    if (ExitFreeze)
                    {
                        velocity.Y = 0;
                    }
                }
                else
                {
                    velocity.Y += Gravity;
                }

                // Input acceleration is ignored while attacking or rebounding. On flyer levels a
                // constant rightward push of three times Acceleration replaces steering by
                // movement.
                if (!IsAttacking && !IsRebounding)
                {

                    if (!IsFlyerLevel)
                    {


                        //Move the player with accelerated velocity
                        if (movement == 1)
                        {
                            velocity.X +=Acceleration;
                        }

                        if (movement == -1)
                        {
                            velocity.X -=Acceleration;
                        }

                    }
                    else
                    {
                        velocity.X += Acceleration * 3;
                    }
                }


                // When attacking on the ground without RecoilUpgrade or HasBeamCannon, each
                // sub-step pushes the robot opposite its facing by 12% of Acceleration. The robot
                // counts as facing right when either Dir or IdleDir says right.
                if (IsAttacking && isOnGround && !DataRegistry.RecoilUpgrade && !DataRegistry.HasBeamCannon && !IsRebounding)
                {
                    if (Dir == Right || IdleDir == IdleRight)
                    {


                        velocity.X -= Acceleration * .12f;
                    }
                    else
                    {
                        velocity.X += Acceleration * .12f;
                    }

                }

                //Apply FallingFriction



                if (velocity.Y < -4 && Math.Abs(velocity.X) > .125)
                {
                    velocity.X *= AirDrag;
                }


                // && binds tighter than ||. Friction therefore applies when grounded or on a
                // platform with no input, some horizontal speed and no attack, or whenever
                // attacking while grounded or on a platform.
                if (((isOnGround || isOnPlatform) && movement == 0) && (velocity.X > 0 || velocity.X < 0) && !IsAttacking
                    || IsAttacking && (isOnGround || isOnPlatform))
                {



                    // Ordinary friction pulls speed toward zero without overshooting. Example: 0.3
                    // minus a friction of 0.5 gives -0.2, which is set to 0.
                    if (!IsAttacking || DataRegistry.RecoilUpgrade || DataRegistry.HasBeamCannon)
                    {
                        if (velocity.X > 0)
                        {


                            velocity.X -= Friction;

                            if (velocity.X < 0)
                            {
                                velocity.X = 0;
                            }
                        }
                        else if (velocity.X < 0)
                        {
                            velocity.X += Friction;


                            if (velocity.X > 0)
                            {
                                velocity.X = 0;
                            }
                        }
                    }

                    else
                    {
                        // During a recoil attack, friction only slows motion in the attack's
                        // direction. Motion the other way, such as the recoil push, is not reduced
                        // here.
                        if (AttackedRight && velocity.X > 0)
                        {
                            velocity.X -= Friction;
                        }
                        else if (!AttackedRight && velocity.X < 0)
                        {
                            velocity.X += Friction;
                        }
                    }


                }



                // While the belt flag is set and there is no input, or the robot is attacking,
                // horizontal velocity is forced to 2 in the belt's direction. This replaces
                // whatever friction and recoil produced.
                if (WasOnConveyor)
                {
                    if (movement == 0 || IsAttacking)
                    {
                        if (ConveyorGoingLeft)
                        {
                            velocity.X = -2;
                        }
                        else
                        {
                            if (movement == 0 || IsAttacking)
                            {
                                if (!ConveyorGoingLeft)
                                {
                                    velocity.X = 2;
                                }
                            }
                        }
                    }
                }


                //Apply velocity max
                if (WasOnConveyor && ConveyorGoingLeft)
                {
                    // On a belt, speed against the belt is limited to 1.8 and speed with the belt
                    // to MaxSpeed.
                    velocity.X = MathHelper.Clamp(velocity.X, -MaxSpeed, 1.8f);
                }
                else if (WasOnConveyor && !ConveyorGoingLeft)
                {
                    velocity.X = MathHelper.Clamp(velocity.X, -1.8f, MaxSpeed);
                }
                else if (!IsAttacking && !IsFlyerLevel)
                {
                    // Off belts, a normal level that is not attacking clamps horizontal speed to
                    // plus or minus MaxSpeed.
                    velocity.X = MathHelper.Clamp(velocity.X, -MaxSpeed, MaxSpeed);
                }
                else if (IsAttacking && isOnGround && !WasOnConveyor)
                {
                    // This branch is reached only when attacking or on a flyer level. Attacking on
                    // the ground is held to ±0.5, while attacking in the air on a normal level
                    // gets no horizontal clamp at all.
                    velocity.X = MathHelper.Clamp(velocity.X, -.5f, .5f);
                }

                else if (IsFlyerLevel)
                {
                    // Flyer levels have no hard horizontal cap. Above twice MaxSpeed the robot
                    // loses 0.35 per sub-step.
                    if (velocity.X > MaxSpeed * 2)
                    {
                        velocity.X -= .35f;
                    }
                }


                // Gravity-free levels limit upward speed to 4. Every other level clamps vertical
                // speed symmetrically to MaxAirYSpeed, and the flyer and normal branches use the
                // same clamp.
                if (IsGravFree && !IsFlyerLevel)
                {
                    velocity.Y = MathHelper.Clamp(velocity.Y, -4, MaxAirYSpeed);
                }
                else if (!IsFlyerLevel)
                {
                    velocity.Y = MathHelper.Clamp(velocity.Y, -MaxAirYSpeed, MaxAirYSpeed);
                }
                else
                {
                    velocity.Y = MathHelper.Clamp(velocity.Y, -MaxAirYSpeed, MaxAirYSpeed);
                }



                // Position changes by the clamped velocity once per sub-step.
                Bot.Position.X += velocity.X;
                Bot.Position.Y += velocity.Y;


            }
            // The platform carry runs after both sub-steps, so it compares against the final
            // velocity.X. It also runs before collisions, so collision handling sees the carried
            // position.
            UpdatePlatforms();
            //do platform moving here




            // Resolve collision

            bool OnHazard = HandleCollisions();


            // An exact float match means collisions put the robot back to its starting height.
            // Vertical velocity is then cleared, so gravity does not build up while standing.
            if (Bot.Position.Y == previousPosition.Y)
            {
                velocity.Y = 0;
            }

            if (isJumping)
            {
                // Counts the calls on which jump is held.
                wasJumpingFrameCount++;
            }


            // Falling below the map bottom, offset by 20, kills the robot unless the
            // end-level menu is showing or has been shown.
            if (Bot.Position.Y > (tileMap.mapHeight * tileMap.tileSize) - 20 && !ShowEndLevelMenu && !DidShowEndLevelMenu)
            {
                isDieing = true;
            }



            // HandleCollisions returning true, for contact with a hazard, starts the death state.
            if (OnHazard)
            {
                isDieing = true;
            }



            // Outside flyer levels the robot is kept 25 inside both map edges. Example: a map 3200
            // wide limits X to the range 25 to 3175.
            if (!IsFlyerLevel)
            {
                if (Bot.Position.X < 0 + 25)
                {
                    Bot.Position.X = 0 + 25;
                }

                else if (Bot.Position.X + 25 > (tileMap.mapWidth * tileMap.tileSize))
                {
                    Bot.Position.X = (tileMap.mapWidth * tileMap.tileSize) - 25;
                }
            }

            // A camera lock keeps the robot on the locked screen, with a margin of 18 on the left
            // and 25 on the right. Example: a lock X of 1000 with ScreenW 800 limits X to the
            // range 1018 to 1775.
            if (DataRegistry.CameraLock)
            {
                if (Bot.Position.X - 18 < DataRegistry.CameraLockPoint.X)
                {
                    Bot.Position.X = DataRegistry.CameraLockPoint.X + 18;
                }

                else if (Bot.Position.X + 25 > DataRegistry.CameraLockPoint.X + ScreenW)
                {
                    Bot.Position.X = (DataRegistry.CameraLockPoint.X + ScreenW) - 25;
                }

            }

            // Landing resets FallingCount and JumpCount, which allows the next jump. In the air,
            // FallingCount counts the calls on which the robot moves downward.
            if (isOnGround || isOnPlatform)
            {
                FallingCount = 0;
                JumpCount = 0;
            }
            else
            {
                if (velocity.Y > 0)
                {
                    FallingCount++;
                }
            }


        }

        /// <summary>
        /// Updates the ship select screen. It first advances the backgrounds and toggles ShipInfo2
        /// on the shared DeltaCount timer: the flag turns on at the 121st call and back off 111
        /// calls later. It then works out whether the current page is locked, returns early during
        /// a transition, and handles the page and select buttons.
        /// </summary>
        private void ShipSelectUpdate()
        {

         


            MenuBackground.Update();
            MenuBackground2.Update();
            shipClicked = false;

            DataRegistry.DeltaCount++;

            if (ShipInfo2 == false && DataRegistry.DeltaCount > 120)
            {
                ShipInfo2 = true;
                DataRegistry.DeltaCount = 0;
            }
            else if (ShipInfo2 == true && DataRegistry.DeltaCount > 110)
            {
                ShipInfo2 = false;
                DataRegistry.DeltaCount = 0;
            }


            // A page is locked when that ship's current level has reached its level count: 2 for
            // grey, 5 for purple and red. These are the same limits PrepLevelSelectScreen uses to
            // decide whether a frame opens. The lock is worked out before X or B change the page
            // in this call.
            bool Locked = false;

            PlayerIndex Pl;

            if (ShipSelectMenuChange == false)
            {
                if (ShipSelectPage == 0)
                {
                    if (DataRegistry.CurrentGreyLevel >=2)
                    {
                        Locked = true;
                    }
                }
                else if (ShipSelectPage == 1)
                {
                    if (DataRegistry.CurrentPurpleLevel >= 5)
                    {
                        Locked = true;
                    }
                }

                else if (ShipSelectPage == 2)
                {
                    if (DataRegistry.CurrentRedLevel >= 5)
                    {
                        Locked = true;
                    }
                }
            }


            if (DoingTransition == true)
            {
                return;
            }

            DRRectangle shipRec = DRRectangle.Empty;

            if (ShipSelectMenuChange == false)
            {



                DRRectangle rec2 = new DRRectangle(7, 285, 72, 30);

                // X steps back and B steps forward through pages 0 to 2, wrapping around. Example:
                // X on page 0 goes to page 2.
                if (input.IsNewButtonPress(Buttons.X, ControllingPlayer, out Pl))
                {
                    ShipSelectPage--;
                    if (ShipSelectPage < 0)
                    {
                        ShipSelectPage = 2;
                    }
                }

                if (input.IsNewButtonPress(Buttons.B, ControllingPlayer, out Pl))
                {
                    ShipSelectPage++;
                    if (ShipSelectPage > 2)
                    {
                        ShipSelectPage = 0;
                    }
                }



                if (ShipSelectPage == 0)
                {
                    shipRec = new DRRectangle(138, 45, 217, 85);
                }
                else if (ShipSelectPage == 1)
                {
                    shipRec = new DRRectangle(41, 45, 403, 60);
                }
                else if (ShipSelectPage == 2)
                {
                    shipRec = new DRRectangle(41, 45, 400, 60);
                }


                // A on an unlocked page stores the page number as SelectedShip and starts the
                // transition to level select.
                if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out Pl))
                {
                    if (!Locked)
                    {
                        DataRegistry.SelectedShip = ShipSelectPage;

                        DoScreenTransition(MainMenuToLevelSelect);

                    }

                }
            }



        }

        /// <summary>
        /// Returns true only when a signed-in gamer at that PlayerIndex has the
        /// AllowPurchaseContent privilege. It returns false when no gamer is signed in at that
        /// index.
        /// </summary>
        private bool CanPurchase(PlayerIndex current)
        {
            foreach (SignedInGamer signedInGamer in Gamer.SignedInGamers)
            {
                if (signedInGamer.PlayerIndex == current && signedInGamer.Privileges.AllowPurchaseContent)
                {
                    return true;
                }

            }

            return false;

        }



        /// <summary>
        /// Title menu driven by GamePadMenuSelection: 0 starts the intro cut scene, 1 exits the
        /// game, and 2 opens sign-in or the marketplace. Entry 2 can only be reached in trial mode.
        /// It also pulses mAlphaValue for a blinking effect.
        /// </summary>
        private void TitleSplashUpdate()
        {
            MenuAnims.SetAnimation("idle", true);

            MenuAnims.Update();
            if (DoingTransition == true)
            {
                return;
            }
            // With null, a press on any pad counts, and the pad that pressed is written to
            // ControllingPlayer. ShipSelectUpdate and LevelSelectUpdate later read only that pad.
            if (input.IsNewButtonPress(Buttons.Start, null, out ControllingPlayer) || input.IsNewButtonPress(Buttons.A, null, out ControllingPlayer))
            {
                if (GamePadMenuSelection == 0)
                {

                    NextGameState = MenuIntro;
                    DoingIntro = true;

                    // Fade the old screen entirely out.
                    DoScreenTransition(ToCutScene);
                }
            }
            if (input.IsNewButtonPress(Buttons.Start, null, out ControllingPlayer) || input.IsNewButtonPress(Buttons.A, null, out ControllingPlayer))
            {
                if (GamePadMenuSelection == 1)
                {
                    this.Exit();
                }
            }
            if (input.IsNewButtonPress(Buttons.Start, null, out ControllingPlayer) || input.IsNewButtonPress(Buttons.A, null, out ControllingPlayer))
            {
                if (GamePadMenuSelection == 2)
                {
                    // Exceptions from the Guide calls are caught and ignored. A player who cannot
                    // purchase is shown the sign-in guide; otherwise the marketplace opens and the
                    // selection returns to 0.
                    try
                    {
                        if (!Guide.IsVisible)
                        {
                            if (!CanPurchase(ControllingPlayer))
                            {
                                Guide.ShowSignIn(1, true);
                            }
                            else
                            {
                                Guide.ShowMarketplace(ControllingPlayer);
                                GamePadMenuSelection = 0;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // Down moves the selection up to 2 in trial mode and up to 1 otherwise. Up stops at 0.
            if (input.IsMenuDown(null, false))
            {
                GamePadMenuSelection++;

                if (Guide.IsTrialMode == true)
                {
                    if (GamePadMenuSelection > 2)
                    {
                        GamePadMenuSelection = 2;
                    }
                }
                else
                {
                    if (GamePadMenuSelection > 1)
                    {
                        GamePadMenuSelection = 1;
                    }
                }
            }
            if (input.IsMenuUp(null, false))
            {
                GamePadMenuSelection--;
                if (GamePadMenuSelection < 0)
                {
                    GamePadMenuSelection = 0;
                }
            }


            // Every 0.035 seconds the alpha steps by mFadeIncrement, and the step reverses at 255
            // or above or at 80 or below. The alpha therefore bounces between about 80 and 255 and
            // may pass either limit by up to one step.
            mFadeDelay -= time.ElapsedGameTime.TotalSeconds;
            if (mFadeDelay <= 0)
            {
                // Set delay counter
                mFadeDelay = 0.035;
                mAlphaValue += mFadeIncrement;

                if (mAlphaValue >= 255 || mAlphaValue <= 80)
                    mFadeIncrement = mFadeIncrement * (-1);
            }
        }

        /// <summary>
        /// After 121 calls, resets AlphaFade to 0 and starts MenuFade once; the MenuFade test keeps
        /// it from firing again. DeltaCount is not reset here.
        /// </summary>
        private void SponsorSplashUpdate()
        {
            DataRegistry.DeltaCount++;

            if (DataRegistry.DeltaCount > 120 && MenuFade == false)
            {
                DataRegistry.AlphaFade = 0;
                MenuFade = true;
            }

        }

        /// <summary>
        /// Same timing as the sponsor splash: the fade starts after 121 calls.
        /// </summary>
        private void CompanySplashUpdate()
        {
            DataRegistry.DeltaCount++;

            if (DataRegistry.DeltaCount > 120 && MenuFade == false)
            {
                DataRegistry.AlphaFade = 0;
                MenuFade = true;
            }
        }

        /// <summary>
        /// Holds the credits for 601 calls before starting the fade.
        /// </summary>
        private void CreditsUpdate()
        {
            DataRegistry.DeltaCount++;

            if (DataRegistry.DeltaCount > 600 && MenuFade == false)
            {
                DataRegistry.AlphaFade = 0;
                MenuFade = true;
            }
        }

        /// <summary>
        /// Level time is the total game time in milliseconds, minus the level's start, which each
        /// resume moves on by the time spent paused. It is frozen while the level is starting or
        /// ending.
        /// </summary>
        private void UpdateTimer()
        {

            if (!EndLevel && !StartLevel)
            {

                // TotalMilliseconds is truncated to a whole uint before startTime is subtracted.
                elapsedTime = ((uint)(time.TotalGameTime.TotalMilliseconds)) - startTime;
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Readies the level select screen for a ship. All three ships use RedLevelSelectAnims,
        /// whose unlocked animation is picked from that ship's unlock count. The ship's frames are
        /// closed (2 for grey, 5 otherwise), then the frame at the current level index is opened.
        /// Example: CurrentPurpleLevel 3 closes frames 0 to 4 and opens frame 3.
        /// </summary>
        private void PrepLevelSelectScreen(int selectedShip)
        {
            if (selectedShip == 0)
            {
                LevelSelectAnims = RedLevelSelectAnims;
                // Grey has two states: an unlock count of 1 picks the first animation and any
                // other value picks the second.
                if (DataRegistry.CurrentGreyShipLevelUnlock == 1)
                {
                    RedLevelSelectAnims.SetAnimation("GreyLevel1Unlocked", true);
                }
                else
                {
                    RedLevelSelectAnims.SetAnimation("GreyLevel2Unlocked", true);
                }
                for (int i = 0; i < 2; i++)
                {
                    LevelSelectFrames[i].SetAnimation("Closed", true);
                }

                // A current level equal to the count means every level is done, so no frame is
                // opened. This also keeps the index inside the frames closed above.
                if (DataRegistry.CurrentGreyLevel < 2)
                {
                    LevelSelectFrames[DataRegistry.CurrentGreyLevel].SetAnimation("OpenFrame", false);
                }
            }
            if (selectedShip == 1)
            {
                LevelSelectAnims = RedLevelSelectAnims;

                // Unlock counts outside 1 to 5 leave the current animation unchanged.
                if (DataRegistry.CurrentPurpleShipLevelUnlock == 1)
                {
                    RedLevelSelectAnims.SetAnimation("PurpleLevel1Unlocked", true);
                }
                else if (DataRegistry.CurrentPurpleShipLevelUnlock == 2)
                {
                    RedLevelSelectAnims.SetAnimation("PurpleLevel2Unlocked", true);
                }
                else if (DataRegistry.CurrentPurpleShipLevelUnlock == 3)
                {
                    RedLevelSelectAnims.SetAnimation("PurpleLevel3Unlocked", true);
                }
                else if (DataRegistry.CurrentPurpleShipLevelUnlock == 4)
                {
                    RedLevelSelectAnims.SetAnimation("PurpleLevel4Unlocked", true);
                }
                else if (DataRegistry.CurrentPurpleShipLevelUnlock == 5)
                {
                    RedLevelSelectAnims.SetAnimation("PurpleLevel5Unlocked", true);
                }

                for (int i = 0; i < 5; i++)
                {
                    LevelSelectFrames[i].SetAnimation("Closed", true);
                }


                if (DataRegistry.CurrentPurpleLevel < 5)
                {
                    LevelSelectFrames[DataRegistry.CurrentPurpleLevel].SetAnimation("OpenFrame", false);
                }
            }



            else if (selectedShip == 2)
            {
                LevelSelectAnims = RedLevelSelectAnims;


                if (DataRegistry.CurrentRedShipLevelUnlock == 1)
                {
                    RedLevelSelectAnims.SetAnimation("RedLevel1Unlocked", true);
                }
                else if (DataRegistry.CurrentRedShipLevelUnlock == 2)
                {
                    RedLevelSelectAnims.SetAnimation("RedLevel2Unlocked", true);
                }
                else if (DataRegistry.CurrentRedShipLevelUnlock == 3)
                {
                    RedLevelSelectAnims.SetAnimation("RedLevel3Unlocked", true);
                }
                else if (DataRegistry.CurrentRedShipLevelUnlock == 4)
                {
                    RedLevelSelectAnims.SetAnimation("RedLevel4Unlocked", true);
                }
                else if (DataRegistry.CurrentRedShipLevelUnlock == 5)
                {
                    RedLevelSelectAnims.SetAnimation("RedLevel5Unlocked", true);
                }


                for (int i = 0; i < 5; i++)
                {
                    LevelSelectFrames[i].SetAnimation("Closed", true);
                }

                if (DataRegistry.CurrentRedLevel < 5)
                {
                    LevelSelectFrames[DataRegistry.CurrentRedLevel].SetAnimation("OpenFrame", false);
                }
            }


        }

        /// <summary>
        /// Updates the level select screen. It advances the backgrounds, back button and
        /// animations, and sets the grey or default number animation unless a level click is
        /// playing. It updates all frames and returns during transitions. Otherwise B returns to
        /// ship select and A starts the level transition.
        /// </summary>
        private void LevelSelectUpdate()
        {


        
            MenuBackground.Update();
            MenuBackground2.Update();
            BackButton.Update();

            LevelSelectAnims.Update();
            LevelNumbersAnims.Update();


            if (DoingLevelClick == false)
            {
                if (DataRegistry.SelectedShip == 0)
                {
                    LevelNumbersAnims.SetAnimation("idle_grey", true);
                }
                else
                {
                    LevelNumbersAnims.SetAnimation("idle", true);
                }

            }


            // Ten frames are updated whatever the ship, so LevelSelectFrames must hold at least
            // ten. PrepLevelSelectScreen only sets the first two or five of them.
            for (int i = 0; i < 10; i++)
            {
                LevelSelectFrames[i].Update();
            }


            if (DoingTransition == true)
            {
                return;
            }

            int currentUnlock;

            int currentLevel;


            if (DataRegistry.SelectedShip == 0)
            {
                currentUnlock = DataRegistry.CurrentGreyShipLevelUnlock;
                currentLevel = DataRegistry.CurrentGreyLevel;
            }
            else if (DataRegistry.SelectedShip == 1)
            {
                currentUnlock = DataRegistry.CurrentPurpleShipLevelUnlock;
                currentLevel = DataRegistry.CurrentPurpleLevel;
            }
            else if (DataRegistry.SelectedShip == 2)
            {
                currentUnlock = DataRegistry.CurrentRedShipLevelUnlock;
                currentLevel = DataRegistry.CurrentRedLevel;
            }



            PlayerIndex Pl;


            //show the ship select screen
            if (input.IsNewButtonPress(Buttons.B, ControllingPlayer, out Pl))
            {
                DoScreenTransition(ToShipSelect);

            }

            // A starts the level transition. If B was also newly pressed in the same call, both
            // transitions are requested, B's first.
            if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out Pl))
            {
                DoScreenTransition(LevelStart);
            }

            

        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any app-free content.
        /// </summary>
        protected override void Initialize()
        {
            // NorriNex is initialised with the graphics device before the base Initialize,
            // which is where the content loading begins.
            DRCore.Init(GraphicsDevice);
            base.Initialize();
        }

        
    }
}
