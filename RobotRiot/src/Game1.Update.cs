/*
 * Runs the per-frame game logic. Update stores the GameTime, refreshes input, hands the frame to
 * the routine for the current GameState and then advances the screen transition. MainGameUpdate
 * handles the pause and mission menus, player input, creatures, collision damage, death and
 * respawn, the follow camera with quake shake, and the event-scroll camera sequence. All of these
 * share state through static DataRegistry fields and Game1 fields. The cutscene routines place
 * their ships on the frame where DataRegistry.DeltaCount is 0 and then count frames. DrawHud draws
 * health pips, key icons and the score panel from ThemeAtlas.
 */
using System;
using RobotRiot.Tile_Engine;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


using NorriNex;
namespace RobotRiot
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Advances one gameplay frame. Menus read input first, then gameplay, then the camera. The
        /// menu sprite updates at the end run even while paused, so bring-up and dismiss animations
        /// keep playing.
        /// </summary>
        private void MainGameUpdate()
        {

            // The quake is advanced only outside an event scroll. The camera code below reads its
            // shake vector.
            if (DataRegistry.DoEventScroll == false)
                DataRegistry.QuakeMang.Update();

            // The shield animation is held on its current frame during an event scroll.
            if (DataRegistry.HasShieldUp == true && DataRegistry.DoEventScroll == false)
            {

                ShieldAnims.Update();
            }
            // The gun sprite is set again every frame, so it follows the beam cannon flag as soon
            // as that flag changes.
            if (DataRegistry.HasBeamCannon == true)
                BotGunAnims.SetAnimation("beamgun", true);
            else
                BotGunAnims.SetAnimation("normalgun", true);

            //menus
            if (MissionFailedMenuUp == true && MissionMenuDismiss == false)
            {

                // The failed menu has two horizontal entries, 0 for retry and 1 for quit. The
                // highlight is chosen before input is read, so a new selection shows on the next
                // frame.
                if(GamePadMenuSelection == 0)
                    FailedMenu.SetAnimation("Failed Try Highlight", true);
                else if(GamePadMenuSelection == 1)
                    FailedMenu.SetAnimation("Failed Quit Highlight", true);

                // With only two entries, left and right set the selection directly instead of
                // stepping it.
                if(input.IsMenuLeft(ControllingPlayer, false) == true)
                    GamePadMenuSelection = 0;
                else if(input.IsMenuRight(ControllingPlayer, false) == true)
                    GamePadMenuSelection = 1;
                PlayerIndex playerindex;
                // Confirming sets MissionMenuDismiss, which stops this block from running again.
                // MissionMenuSelection records the choice: 0 for retry, 2 for quit. The passed
                // menu uses 0 and 1 and the pause menu has its own field, so the codes don't
                // overlap.
                if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerindex))
                {
                    if (GamePadMenuSelection == 0)
                    {
                        MissionMenuDismiss = true;
                        MissionMenuSelection = 0;
                        FailedMenu.SetAnimation("Failed Dismiss Try", false);
                    }
                    else if (GamePadMenuSelection == 1)
                    {
                        MissionMenuDismiss = true;
                        MissionMenuSelection = 2;
                        FailedMenu.SetAnimation("Failed Dismiss Quit", false);
                    }
                }
            }

            // The gameplay block below is skipped while MissionPassedMenuUp is set. The camera
            // therefore follows the bot here, with shake and clamping, so the view keeps moving
            // behind the menu.
            if (MissionPassedMenuUp == true && MissionMenuDismiss == false)
            {
                cam.LockToTarget(new Point((int)Bot.Position.X, (int)Bot.Position.Y), DataRegistry.CameraLockPoint1, new Vector2(40, 40), ScreenW, ScreenH, false, false, false);
                Vector2 shake = DataRegistry.QuakeMang.quake.QuakeVector();
                cam.position.X += (int)shake.X;
                cam.position.Y += (int)shake.Y;
                // The upper bounds are the layer size minus the screen size, so the camera's
                // corner never exposes space past the map. For example, a 3200 px wide layer and
                // ScreenW 800 limit X to 0..2400.
                cam.ClampToArea(0,0, tileMap.mapLayers[0].GetWidthInPixels() - ScreenW, tileMap.mapLayers[0].GetHeightInPixels() - ScreenH);

                if (GamePadMenuSelection == 0)
                    PassedMenu.SetAnimation("Passed Next Highlight", true);
                else if (GamePadMenuSelection == 1)
                    PassedMenu.SetAnimation("Passed Ship Highlight", true);

                if (input.IsMenuLeft(ControllingPlayer, false) == true)
                    GamePadMenuSelection = 0;
                else if (input.IsMenuRight(ControllingPlayer, false) == true)
                    GamePadMenuSelection = 1;
                PlayerIndex playerindex;
                // Any selection other than 0 counts as the ship choice (MissionMenuSelection 1).
                // Selection 0 continues to the next level (0).
                if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerindex))
                {
                    if (GamePadMenuSelection == 0)
                    {
                        MissionMenuDismiss = true;
                        MissionMenuSelection = 0;

                        PassedMenu.SetAnimation("Passed Dismiss Next", false);
                    }
                    else
                    {
                        MissionMenuDismiss = true;
                        MissionMenuSelection = 1;
                        PassedMenu.SetAnimation("Passed Dismiss Ship", false);

                    }
                }

            }
            

            // The pause menu is handled only while PAUSED is set and no dismiss is in progress. It
            // has three entries: continue 0, restart 1, main menu 2.
            if (PauseMenuUp == true && DataRegistry.PAUSED == true && PauseMenuDismiss == false)
            {

                if (GamePadMenuSelection == 0)
                    PauseMenu.SetAnimation("Pause Continue Highlight", true);
                else if (GamePadMenuSelection == 1)
                    PauseMenu.SetAnimation("Pause Restart Highlight", true);
                else if(GamePadMenuSelection == 2)
                    PauseMenu.SetAnimation("Pause Mainmenu Highlight", true);

                // Unlike the two-entry menus, left and right step by one and clamp to 0..2 without
                // wrapping. For example, pressing right at 2 leaves 2.
                if (input.IsMenuLeft(ControllingPlayer, false) == true)
                {
                    GamePadMenuSelection -=1;
                    if (GamePadMenuSelection < 0)
                        GamePadMenuSelection = 0;
                }
                else if (input.IsMenuRight(ControllingPlayer, false) == true)
                {
                    GamePadMenuSelection += 1;
                    if (GamePadMenuSelection > 2)
                        GamePadMenuSelection = 2;
                }
                PlayerIndex playerindex;
                // PauseMenuSelection keeps the confirmed entry, and the dismiss animation matching
                // it is started.
                if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerindex))
                {
                    if (GamePadMenuSelection == 0)
                    {
                        PauseMenuDismiss = true;
                        PauseMenuSelection = 0;
                        PauseMenu.SetAnimation("Pause Dismiss Continue", false);
                    }
                    else if (GamePadMenuSelection == 1)
                    {
                        PauseMenuDismiss = true;
                        PauseMenuSelection = 1;
                        PauseMenu.SetAnimation("Pause Dismiss Restart", false);

                    }
                    else if (GamePadMenuSelection == 2)
                    {
                        PauseMenuDismiss = true;
                        PauseMenuSelection = 2;
                        PauseMenu.SetAnimation("Pause Dismiss Mainmenu", false);

                    }
                }

            }

            // Gameplay runs only when the game is not paused and no mission menu is shown or being
            // brought up. Those states therefore freeze the world while their animations play.
            if (DataRegistry.PAUSED == false && MissionFailedMenuUp == false && MissionPassedMenuUp == false && BringingUpMissionPassedMenu == false
                && BringingUpMissionFailedMenu == false)
            {

                // Pausing records the total game time in milliseconds as a uint and resets the
                // highlight to Continue. The rest of this block still runs on this frame; gameplay
                // stops from the next one, because PAUSED is checked above.
                if (input.IsPauseGame(ControllingPlayer) == true)
                {
                    PauseMenu.SetAnimation("Pause Bring Up", false);
                    pauseTime = (uint)time.TotalGameTime.TotalMilliseconds;
                    DataRegistry.PAUSED = true;
                    GamePadMenuSelection = 0;
                }
                // wasDieing is captured before any damage is applied this frame. The later check
                // "wasDieing false and isDieing true" then fires only on the frame a death begins,
                // so the death cue plays once.
                if (DataRegistry.DoEventScroll == false)
                {

                    DataRegistry.ScoreDisplayEngine.Update();

                    UpdateBullets();
                    Anims.Update();
                    wasDieing = isDieing;
                }
                // During ExitFreeze the movement and facing are forced to the right. The input
                // block below is gated off by ExitFreeze, so steering cannot override this.
                if (ExitFreeze == true)
                {
                    isJumping = true;
                    movement = 1;
                    Dir = Right;
                    IdleDir = IdleRight;
                }
                // At level start, horizontal movement and velocity are zeroed and the bot faces
                // right.
                if (StartLevel == true)
                {
                    movement = 0.0f;
                    oldmovement = 0.0f;
                    IdleDir = IdleRight;
                    Dir = 3;
                    velocity.X = 0.0f;
                }

                // Creatures update even while the player is dying or respawning. During an event
                // scroll, only creatures whose UpdateDuringEventScroll returns true are updated.
                // Each creature receives the Bot.
                for (int i = 0; i < tileMap.Creatures.Count; i++)
                {
                    if (tileMap.Creatures[i].UpdateDuringEventScroll() == true && DataRegistry.DoEventScroll == true)
                        tileMap.Creatures[i].UpdateCreature(Bot);
                    else if (DataRegistry.DoEventScroll == false)
                        tileMap.Creatures[i].UpdateCreature(Bot);
                }
                // Player control, damage and physics run only while the player is alive, not
                // respawning, and no event scroll is active.
                if (isDieing == false && isRespawning == false && DataRegistry.DoEventScroll == false)
                {
                    // The previous frame's jump and attack states are saved before input changes
                    // them. WasAttacking is used below to return to the flight animation.
                    wasJumping = isJumping;
                    WasAttacking = IsAttacking;
                    // Invulnerability is counted in frames. After a hit resets the count to 0, it
                    // lasts until the count passes 60, which is 61 more frames.
                    if (PlayerInvunerable == true)
                        PlayerInvunerableCount++;
                    if (PlayerInvunerableCount > 60)
                        PlayerInvunerable = false;

                    // A rebound lasts until its counter passes 15 frames. Meanwhile the movement
                    // input block is skipped, so the knockback velocity is not overwritten by
                    // steering.
                    if (IsRebounding == true)
                        ReboundFrameCount++;
                    if (ReboundFrameCount > 15)
                        IsRebounding = false;

#region Input
                    // Horizontal steering is blocked during the special intro, level start or end,
                    // exit freeze, an attack, or a rebound.
                    if (IsSpecialIntro == false && EndLevel == false && StartLevel == false && ExitFreeze == false && IsAttacking == false && IsRebounding == false)
                    {
                        // The left arrow, the D-pad, or the stick pushed past -0.5 all count as
                        // left. Left is tested first, so it wins when both directions are held.
                        if ((Keyboard.GetState().IsKeyDown(Keys.Left) || GamePad.GetState(ControllingPlayer).DPad.Left == ButtonState.Pressed
                            || GamePad.GetState(ControllingPlayer).ThumbSticks.Left.X < -.5f))
                        {
                            // Reversing from right starts the turn animation, halves the
                            // horizontal speed and sets Turning. Turning blocks gamepad attacks
                            // and is cleared only when that animation finishes.
                            if (IdleDir == IdleRight)
                            {
                                Anims.SetAnimation("turn right to left", false);
                                IsAttacking = false;
                                Turning = true;
                                velocity.X *= 0.5f;
                            }

                            // oldmovement keeps the direction being reversed from. It is set to 1
                            // only when the bot was moving right.
                            if (movement == 1)
                                oldmovement = 1.0f;
                            movement = -1.0f;
                            IdleDir = IdleLeft;
                            Dir = Left;
                        }
                        else if ((Keyboard.GetState().IsKeyDown(Keys.Right) || GamePad.GetState(ControllingPlayer).DPad.Right == ButtonState.Pressed
                            || GamePad.GetState(ControllingPlayer).ThumbSticks.Left.X > .5f))
                        {
                            if (IdleDir == IdleLeft)
                            {
                                Anims.SetAnimation("turn left to right", false);
                                IsAttacking = false;
                                Turning = true;
                                velocity.X *= 0.5f;
                            }

                            oldmovement = -1.0f;
                            movement = 1.0f;
                            Dir = Right;
                            IdleDir = IdleRight;
                        }
                        else
                        {
                            // With no direction held, normal levels drop movement to 0 and keep
                            // the last value in oldmovement. Flyer levels leave movement
                            // unchanged, so the bot keeps going.
                            if (IsFlyerLevel == false)
                            {
                                oldmovement = movement;
                                movement = 0.0f;
                                Dir = 2;
                            }
                        }
                    }

                    if (EndLevel == false && StartLevel == false)
                    {
                        // Z or gamepad A holds a jump. With the beam cannon, a jump is not started
                        // during an attack. Releasing the button clears isJumping and resets
                        // wasJumpingFrameCount.
                        if ((Keyboard.GetState().IsKeyDown(Keys.Z) || GamePad.GetState(ControllingPlayer).Buttons.A == ButtonState.Pressed)
                            && EndLevel == false && StartLevel == false && ExitFreeze == false && IsSpecialIntro == false)
                        {
                            if (!DataRegistry.HasBeamCannon || !IsAttacking)
                            {
                                isJumping = true;
                            }
                        }
                        else
                        {
                            isJumping = false;
                            wasJumpingFrameCount = 0;
                        }

                        // X starts an attack. The bot position at the moment of firing is stored
                        // as whole pixels.
                        if (Keyboard.GetState().IsKeyDown(Keys.X)
                            || (GamePad.GetState(ControllingPlayer).Buttons.X == ButtonState.Pressed
                            && EndLevel == false && StartLevel == false && ExitFreeze == false
                            && IsSpecialIntro == false && Turning == false && IsFlyerLevel == false))
                        {
                            IsAttacking = true;
                            FiredXPosition = (int)Bot.Position.X;
                            FiredYPosition = (int)Bot.Position.Y;

                            // Either Dir or IdleDir pointing right counts as facing right.
                            // WeaponUpgraded is tested before HasBeamCannon, so with both flags
                            // set the dual gun animation plays.
                            if (Dir == Right || IdleDir == IdleRight)
                            {
                                if (DataRegistry.HasBeamCannon == false && DataRegistry.WeaponUpgraded == false)
                                    Anims.SetAnimation("Attack Right", false);
                                else if (DataRegistry.WeaponUpgraded == true)
                                   Anims.SetAnimation("Dual Gun Attack Right", false);
                                else if (DataRegistry.HasBeamCannon == true)
                                {
                                    Anims.SetAnimation("Attack Right BeamCannon", false);
                                }

                                AttackedRight = true;
                                DidDoAttack = true;

                                // Without the recoil upgrade or beam cannon, attacking pushes
                                // movement toward the facing direction. On the ground, horizontal
                                // speed in that direction is capped at 1.
                                if (DataRegistry.RecoilUpgrade == false && DataRegistry.HasBeamCannon == false)
                                    movement = 1.0f;
                                if (velocity.X > 1 && isOnGround == true)
                                    velocity.X = 1;
                            }
                            else
                            {
                                // This is the left-facing mirror of the branch above, with the
                                // same animation precedence.
                                if (DataRegistry.HasBeamCannon == false && DataRegistry.WeaponUpgraded == false)
                                    Anims.SetAnimation("Attack Left", false);
                                else if (DataRegistry.WeaponUpgraded == true)
                                    Anims.SetAnimation("Dual Gun Attack Left", false);
                                else if (DataRegistry.HasBeamCannon == true)
                                {
                                    Anims.SetAnimation("Attack Left BeamCannon", false);
                                }

                                AttackedRight = false;

                                DidDoAttack = true;
                                
                                // Mirrors the right branch: movement is forced to -1 and ground
                                // speed is capped at -1.
                                if (DataRegistry.RecoilUpgrade == false && DataRegistry.HasBeamCannon == false)
                                    movement = -1.0f;
                                if (velocity.X < -1 && isOnGround == true)
                                    velocity.X = -1;
                            }
                        }
                        else
                        {
                            // Releasing the button ends a normal attack. With the beam cannon,
                            // IsAttacking is left as it is. Once the attack animation has
                            // finished, the looping flight animation resumes.
                            if(DataRegistry.HasBeamCannon == false)
                                IsAttacking = false;
                            if (WasAttacking == true && Turning == false && Anims.IsFinished() == true)
                            {
                                
                                DidDoAttack = false;
                                if (Dir == Right || IdleDir == IdleRight)
                                    Anims.SetAnimation("fly right", true);
                                else
                                    Anims.SetAnimation("fly left", true);
                            }
                        }
                    }
#endregion

                    // A turn ends only when its one-shot animation finishes. The flight loop for
                    // the new facing is then set.
                    if (Turning == true && IsFlyerLevel == false)
                    {
                        if(Anims.IsFinished() == true)
                        {

                            if (Dir == Right || IdleDir == IdleRight)
                                Anims.SetAnimation("fly right", true);
                            else
                                Anims.SetAnimation("fly left", true);

                            Turning = false;
                        }
                    }
                    // Leaving the map to the right during ExitFreeze means the bot's X has passed
                    // mapWidth times tileSize. For example, 100 tiles of 32 px require X above
                    // 3200. The flag is turned into the passed-menu bring-up later in this frame.
                    if (ExitFreeze == true && Bot.Position.X > tileMap.mapWidth*tileMap.tileSize)
                    {
                        MissionSuccessMenuUp = true; 
                    }
                    // Any finished one-shot animation falls back to a looping flight animation.
                    // Flyer levels always use the single right-facing flyer loop.
                    if (Anims.IsFinished() == true)
                    {
                        if (IsFlyerLevel == false)
                        {
                            if (Dir == Right || IdleDir == IdleRight)
                                Anims.SetAnimation("fly right", true);
                            else
                                Anims.SetAnimation("fly left", true);
                        }
                        else
                        {
                            Anims.SetAnimation("bot_flyer_right", true);
                        }
                    }
                    // ScreenBounds is placed relative to the bot: 600 px to its left and 200 px
                    // below it.
                    ScreenBounds.X = Bot.Position.X - 600;
                    ScreenBounds.Y = Bot.Position.Y + 200;
                    // IsGravFree is cleared every frame and set again only while the bot touches a
                    // GravityElevator.
                    IsGravFree = false;
                    int damage = 0;
                    // Damage from all creatures is summed over the frame before it is applied.
                    // Contact damage counts unless the player is invulnerable, and creatures whose
                    // IgnoreInvunerability is true hit regardless.
                    for (int i = 0; i < tileMap.Creatures.Count; i++)
                    {
                        if (tileMap.Creatures[i].HandlePlayerCollision(GetBotRectangle()) == true)
                        {
                            if (PlayerInvunerable == false || tileMap.Creatures[i].IgnoreInvunerability())
                                damage += tileMap.Creatures[i].GetCollisionDamage();
                            // A gravity elevator lifts the bot by adding -0.5 to its vertical
                            // velocity each frame, instead of knocking it back.
                            if (tileMap.Creatures[i] is GravityElevator)
                            {
                                velocity.Y -= .5f;
                                IsGravFree = true;
                            }
                            else if (PlayerInvunerable == false || tileMap.Creatures[i].IgnoreInvunerability())
                            {
                                // Knockback pushes away from the creature's bounce X with speed 2.
                                // For example, bot X 100 and bounce X 140 give sign(-40) * 2 = -2,
                                // a push to the left. Equal X values give no horizontal push. The
                                // vertical velocity of -4 throws the bot upward.
                                velocity.X = (Math.Sign(Bot.Position.X - tileMap.Creatures[i].GetBounceX())) * 2;
                                velocity.Y = -4.0F;
                                IsRebounding = true;
                                ReboundFrameCount = 0;
                            }
                        }
                        // Bullets from each creature add damage only while the player is not
                        // invulnerable.
                        if (PlayerInvunerable == false)
                            damage += tileMap.Creatures[i].HandleBulletPlayerCollision(GetBotRectangle());

                    }
                    if (damage > 0)
                    {
                        

                        // A shield absorbs the whole frame's summed damage and is used up, unless
                        // a mine was hit. For example, 3 damage with the shield up becomes 0.
                        if (DataRegistry.HasShieldUp == true && DataRegistry.HitMine == false)
                        {
                            DataRegistry.HasShieldUp = false;

                            damage = 0;
                        }
                        if (damage > 0)
                        {
                                DataRegistry.HasShieldUp = false;

                                // Health drops by the full total and the invulnerability window
                                // starts. Health still above 0 plays the hit reaction. Otherwise
                                // the death animation starts and isDieing is set, which stops
                                // player control from the next frame.
                                DataRegistry.PlayerHealth -= damage;
                                PlayerInvunerable = true;
                                PlayerInvunerableCount = 0;
                                if (DataRegistry.PlayerHealth > 0)
                                {
                                    Anims.SetTakeHit();
                                    PerfectPlay = false;
                                }
                                else
                                {

                                    PlayerInvunerable = false;
                                    PerfectPlay = false;
                                    DataRegistry.HasShieldUp = false;
                                    if (Dir == Right || IdleDir == IdleRight)
                                        Anims.SetAnimation("Death Right", false);
                                    else
                                        Anims.SetAnimation("Death Left", false);
                                    isDieing = true;

                                }
                        }
                    }
                    // Physics is skipped entirely while Frozen is set.
                    if (Frozen == false)
                        ApplyPhysics();
                }
                if (DataRegistry.DoEventScroll == false)
                {
                    // This detects the first frame of a death: the cue plays once. A mine death
                    // uses its own animation regardless of facing.
                    if (wasDieing == false && isDieing == true)
                    {
                        if (DataRegistry.HitMine == false)
                        {
                            AudioManager.PlayCue("death");

                            if (Dir == Right || IdleDir == IdleRight)
                                Anims.SetAnimation("Death Right", false);
                            else
                                Anims.SetAnimation("Death Left", false);
                        }
                        else
                        {
                            AudioManager.PlayCue("death");

                            Anims.SetAnimation("Mine Death", false);
                        }
                    }
                    BotGunAnims.Update();
                    BotGunAnims2.Update();
                    for (int i = 0; i < BotAttackExplosions.Count; i++)
                        BotAttackExplosions[i].Update();

                    // The camera follows the bot unless it is locked, and during a respawn it
                    // follows the active checkpoint instead. Shake is added after the target is
                    // locked and before clamping, so shake can never push the view outside the
                    // map.
                    if(DataRegistry.CameraLock == false || isRespawning == true)
                    {
                        if (isRespawning == true)
                            cam.LockToTarget(new Point((int)DataRegistry.ActiveCheckPoint.Position.X, (int)DataRegistry.ActiveCheckPoint.Position.Y), DataRegistry.CameraLockPoint1, new Vector2(40, 40), ScreenW, ScreenH, false, false, true);
                        else
                            cam.LockToTarget(new Point((int)Bot.Position.X, (int)Bot.Position.Y), DataRegistry.CameraLockPoint1, new Vector2(40, 40), ScreenW, ScreenH, false, false, false);

                        Vector2 shake = DataRegistry.QuakeMang.quake.QuakeVector();
                        cam.position.X += (int)shake.X;
                        cam.position.Y += (int)shake.Y;
                        cam.ClampToArea(0,0 ,tileMap.mapLayers[0].GetWidthInPixels() - ScreenW, tileMap.mapLayers[0].GetHeightInPixels() - ScreenH);
                    }
                    else
                    {
                        // With the camera lock on, the same target call is made with an extra
                        // argument and without shake or clamping.
                        cam.LockToTarget(new Point((int)Bot.Position.X, (int)Bot.Position.Y), DataRegistry.CameraLockPoint1, new Vector2(40, 40), ScreenW, ScreenH, false, false, false, true);
                    }


                    background.Update();
                    background1.Update();
                    background2.Update();


                    // The death outcome is decided only after the death animation finishes. On
                    // flyer levels a screen transition starts and the method returns, which also
                    // skips the score and menu updates at the end.
                    if (isDieing == true && Anims.IsFinished() == true && isRespawning == false)
                    {
                        if (IsFlyerLevel == true)
                        {
                            DoScreenTransition(NextLevelGood);
                            return;
                        }

                        // A life is lost only outside level start. When exactly 0 lives remain,
                        // the failed menu is brought up. BringingUpMissionFailedMenu then gates
                        // the gameplay block, so no further life is subtracted.
                        if (StartLevel == false)
                            DataRegistry.Lifes--;

                        if (DataRegistry.Lifes == 0)
                        {
                            BringingUpMissionFailedMenu = true;
                            FailedMenu.SetAnimation("Failed Bring Up", false);
                        }
                        else if (IsFlyerLevel == false)
                        {
                            // Respawning clears both dying flags and starts the checkpoint's
                            // respawn. The bot is moved to the checkpoint immediately, so the
                            // camera follows from there.
                            if (DebugBuild == false)
                                isRespawning = true;
                            else
                            {
                                isRespawning = true;
                            }
                            isDieing = false;
                            wasDieing = false;
                            DataRegistry.ActiveCheckPoint.StartRespawn();
                            Bot.Position.X = DataRegistry.ActiveCheckPoint.Position.X;
                            Bot.Position.Y = DataRegistry.ActiveCheckPoint.Position.Y;
                        }
                        else
                        {
                            Bot.Position.X = FlyerStartLocation.X;
                            Bot.Position.Y = FlyerStartLocation.Y;
                            RespawnBot(new Vector2(FlyerStartLocation.X, FlyerStartLocation.Y));
                        }
                    }
                    // When DataRegistry.RespawnComplete is set, the bot is respawned at the active
                    // checkpoint and the level timer is reset.
                    if (wasDieing == false && isRespawning == true && DataRegistry.RespawnComplete == true && IsFlyerLevel == false)
                    {
                        RespawnBot(DataRegistry.ActiveCheckPoint.Position);
                        timer = 0;
                     }
                    // DeltaCount counts only frames in which the player is alive and not
                    // respawning.
                    if (isDieing == false && isRespawning == false)
                        DataRegistry.DeltaCount++;

                    // The one-shot success flag is turned into the passed-menu bring-up and
                    // cleared, so the bring-up animation starts only once.
                    if(MissionSuccessMenuUp)
                    {
                        BringingUpMissionPassedMenu = true;
                        PassedMenu.SetAnimation("Passed Bring Up", false);
                        MissionSuccessMenuUp = false;
                    }

                    UpdateTimer();
                    BeamExplosionAnimation.Update();
                    BotShotAnims.Update();



                }
                else
                {

                    // The event scroll is driven by cam.EventCount. Below 15 the camera heads to
                    // the event destination. From 10 on, EventScrollDone is set.
                    if (cam.EventCount < 15)
                        cam.LockToEventTarget(new Vector2(DataRegistry.EventDestination.X, DataRegistry.EventDestination.Y), ScreenW, ScreenH);

                    if (cam.EventCount >= 10)
                        DataRegistry.EventScrollDone = true;
                    // From 15 on, the camera heads back to the saved position. That target is
                    // oldposition plus half the screen, the same kind of point passed for the
                    // destination.
                    if (cam.EventCount >= 15)
                        cam.LockToEventTarget(new Vector2(cam.oldposition.X + ScreenW / 2, cam.oldposition.Y + ScreenH / 2), ScreenW, ScreenH);
                    // At 25 the camera snaps to the saved position and normal gameplay resumes on
                    // the next frame.
                    if (cam.EventCount >= 25)
                    {
                        cam.position.X = cam.oldposition.X;
                        cam.position.Y = cam.oldposition.Y;

                        DataRegistry.DoEventScroll = false;
                    }

                }
            }
            // The score and all three menu sprites update on every main-game frame, including
            // paused frames and frames with menus shown.
            DataRegistry.Score.Update();
            FailedMenu.Update();
            PauseMenu.Update();
            PassedMenu.Update();

        }

        protected override void UnloadContent()
        {


        }

        /// <summary>
        /// On the first intro frame (DeltaCount 0), the ships are placed and their velocities
        /// zeroed. The cop ship then slides in 5 px per frame until X reaches 300: from -200 this
        /// takes 100 frames.
        /// </summary>
        private void IntroUpdate()
        {
            if (DataRegistry.DeltaCount == 0)
            {
                CopShipLocation = new Vector2(-200, 161);
                SlugShipLocation = new Vector2(324, 224);
                SlugShip.SetAnimation("idle", true);
                CopsShip.SetAnimation("idle2", true);
                CopShipVelocity.X = 0;
                CopShipVelocity.Y = 0;
                SlugShipVelocity.X = 0;
                SlugShipVelocity.Y = 0;
            }
            DataRegistry.DeltaCount++;

            MenuBackground.Update();


            SlugShip.Update();
            CopsShip.Update();

            if (CopShipLocation.X < 300)
                CopShipLocation.X += 5;
                

        }
        /// <summary>
        /// The outro uses the same first-frame setup as the intro, but the cop ship stays
        /// off-screen at X -200 because nothing moves it.
        /// </summary>
        private void OutroUpdate()
        {
            if (DataRegistry.DeltaCount == 0)
            {
                CopShipLocation = new Vector2(-200, 161);
                SlugShipLocation = new Vector2(324, 224);
                SlugShip.SetAnimation("idle", true);
                CopsShip.SetAnimation("idle2", true);
                CopShipVelocity.X = 0;
                CopShipVelocity.Y = 0;
                SlugShipVelocity.X = 0;
                SlugShipVelocity.Y = 0;
            }
            DataRegistry.DeltaCount++;

            MenuBackground.Update();


            SlugShip.Update();
            CopsShip.Update();


        }
        /// <summary>
        /// The three capture screens share this pattern and differ only in their starting
        /// coordinates. They also place the capture ship, and the ships stay still.
        /// </summary>
        private void CaptureGreenUpdate()
        {
            if (DataRegistry.DeltaCount == 0)
            {
                SlugShipLocation = new Vector2(155, 158);
                CaptureShipLocation = new Vector2(145, 167);
                CopShipLocation = new Vector2(-200, 111);
                SlugShip.SetAnimation("idle2", true);
                CopsShip.SetAnimation("idle2", true);
                CopShipVelocity.X = 0;
                CopShipVelocity.Y = 0;
                SlugShipVelocity.X = 0;
                SlugShipVelocity.Y = 0;
            }
            DataRegistry.DeltaCount++;

            MenuBackground.Update();


            SlugShip.Update();
            CopsShip.Update();
        }
        private void CapturePurpleUpdate()
        {
            if (DataRegistry.DeltaCount == 0)
            {
                SlugShipLocation = new Vector2(161, 167);
                CaptureShipLocation = new Vector2(47, 177);
                CopShipLocation = new Vector2(-200, 111);
                SlugShip.SetAnimation("idle2", true);
                CopsShip.SetAnimation("idle2", true);
                CopShipVelocity.X = 0;
                CopShipVelocity.Y = 0;
                SlugShipVelocity.X = 0;
                SlugShipVelocity.Y = 0;
            }
            DataRegistry.DeltaCount++;

            MenuBackground.Update();


            SlugShip.Update();
            CopsShip.Update();
        }
        private void CaptureRedUpdate()
        {
            if (DataRegistry.DeltaCount == 0)
            {
                SlugShipLocation = new Vector2(162, 163);
                CaptureShipLocation = new Vector2(46, 156);
                CopShipLocation = new Vector2(-200, 111);
                SlugShip.SetAnimation("idle2", true);
                CopsShip.SetAnimation("idle2", true);
                CopShipVelocity.X = 0;
                CopShipVelocity.Y = 0;
                SlugShipVelocity.X = 0;
                SlugShipVelocity.Y = 0;
            }
            DataRegistry.DeltaCount++;

            MenuBackground.Update();


            SlugShip.Update();
            CopsShip.Update();
        
        }
        /// <summary>
        /// Runs once every frame.
        /// </summary>
        /// <param name="gameTime">Time elapsed since the last call to Update().</param>
        protected override void Update(GameTime gameTime)
        {

            // The GameTime is stored so that MainGameUpdate can read total game time when pausing.
            time = gameTime;
            // Input is refreshed before any screen routine, so new-press and menu queries see this
            // frame's state.
            input.Update();

            // GameState selects the screen routine. MainGameUpdate is the only one shown that runs
            // gameplay.
            if (GameState == MenuSponsorSplash)
                SponsorSplashUpdate();
            else if (GameState == MenuCompanySplash)
                CompanySplashUpdate();
            if (GameState == MenuTitleScreen)
                TitleSplashUpdate();


            else if (GameState == MainGame)
                MainGameUpdate();
            else if (GameState == MenuRedLevelSelect)
                LevelSelectUpdate();
            else if (GameState == MenuShipSelect)
                ShipSelectUpdate();
            else if (GameState == MenuCredits)
                CreditsUpdate();
            else if (GameState == MenuIntro)
                IntroUpdate();
            else if (GameState == MenuCaptureGreen)
                CaptureGreenUpdate();
            else if (GameState == MenuCapturePurple)
                CapturePurpleUpdate();
            else if (GameState == MenuCaptureRed)
                CaptureRedUpdate();
            else if (GameState == MenuOutro)
                OutroUpdate();


            // The screen transition is advanced on every frame whatever the state, after the
            // screen routine has run.
            ScreenTransition.Update();

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the empty health frame at the origin, then one pip per health point, starting at x
        /// 28 and stepping 7 px. For example, 3 health draws pips at x 28, 35 and 42, all at y 7.
        /// </summary>
        private void DrawHud()
        {
            DRRectangle sourcer = ThemeAtlas.GetSourceRectangle("hudhealth_inactive");
            Textures.draw(ThemeAtlas.Texture, new Point(0, 0), sourcer);

            int x = 28;
            int y = 7;
            for (int i = 0; i < DataRegistry.PlayerHealth; i++)
            {
                // Pips 0, 1 and 8 use the first sprite, 2 to 7 the second, and 9 the third. Any
                // index above 9 reuses the rectangle chosen last.
                if (i < 2 || i == 8)
                    sourcer = ThemeAtlas.GetSourceRectangle("health_hud1");
                else if (i >= 2 && i < 8)
                    sourcer = ThemeAtlas.GetSourceRectangle("health_hud2");
                    else if (i == 9)
                    sourcer = ThemeAtlas.GetSourceRectangle("health_hud3");
                Textures.draw(ThemeAtlas.Texture, new Point(x, y), sourcer);
                x+=7;
            }
            // Key icons are drawn at fixed spots at y 6: blue at x 112, the red-key flag at x 122
            // and yellow at x 132.
            if (DataRegistry.HasBlueKey == true)
            {
                sourcer = ThemeAtlas.GetSourceRectangle("hud_bluekey");
                Textures.draw(ThemeAtlas.Texture, new Point(112, 6), sourcer);

            }
            if (DataRegistry.HasYellowKey == true)
            {
                sourcer = ThemeAtlas.GetSourceRectangle("hud_yellowkey");
                Textures.draw(ThemeAtlas.Texture, new Point(132, 6), sourcer);

            }
            if (DataRegistry.HasRedKey == true)
            {
                sourcer = ThemeAtlas.GetSourceRectangle("hud_greenkey");
                Textures.draw(ThemeAtlas.Texture, new Point(122, 6), sourcer);

            }
            // The score panel is drawn below the health frame, at y 30.
            sourcer = ThemeAtlas.GetSourceRectangle("hud_score");
            Textures.draw(ThemeAtlas.Texture, new Point(0, 30), sourcer);

        }
    }
}
