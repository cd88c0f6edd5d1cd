/*
 * Finishes the mission-passed and pause menus after their animations end, and hands out pooled bot
 * attack explosions. Each menu callback runs twice: the first run, with the menu not yet up,
 * switches to its idle animation and marks it up, and a later run with the dismiss flag set acts
 * on the player's selection. On the passed menu this moves the selected ship's level counter on,
 * raises its unlock, resets all progress once every ship is done, then starts a screen transition.
 * The pause callback either shifts the level timer past the paused span or leaves the level.
 */
using System;
using NorriNex;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace RobotRiot {
    public partial class Game1 : Game
    {
        /// <summary>
        /// Called when the passed menu's animation ends; which branch runs depends on
        /// MissionPassedMenuUp and MissionMenuDismiss.
        /// </summary>
        private void PassedMenuAnimationFinished()
        {
            // First finish, after the menu has animated in: hold the idle pose, put the gamepad
            // cursor on the first entry, and clear the bringing-up flag.
            if(MissionPassedMenuUp == false )
            {
                PassedMenu.SetAnimation("Passed Idle Up", true);;
                GamePadMenuSelection = 0;
                MissionPassedMenuUp = true;
                BringingUpMissionPassedMenu = false;
            }
            else if( MissionMenuDismiss )
            {
                // This be the only place this is set back.
                ExitFreeze = false;

                // Both flags are cleared first, so a later animation end without a new dismiss
                // request does nothing.
                MissionMenuDismiss = false;
                MissionPassedMenuUp = false;

                bool DidLose = false;
                bool GameCompleted = false;
                //This is only hit when we are coming from the victory menu!

                if (DataRegistry.SelectedShip == 0)
                {
                    // Example: grey level 0 becomes 1, and with unlock 1 the test 1 >= 1 passes,
                    // so if GreyLevels holds more than one level the unlock becomes 2.
                    DataRegistry.CurrentGreyLevel++;
                    if (DataRegistry.CurrentGreyLevel >= 2)
                    {
                        DidLose = true;
                    }
                    // The Count bound stops the unlock from passing the last level in the list.
                    if (DataRegistry.CurrentGreyLevel >= DataRegistry.CurrentGreyShipLevelUnlock &&
                        DataRegistry.CurrentGreyLevel < GreyLevels.Count)
                    {
                        DataRegistry.CurrentGreyShipLevelUnlock++;
                    }

                }
                else if (DataRegistry.SelectedShip == 1)
                {
                    // Same steps as the grey ship, but DidLose is set from 5.
                    DataRegistry.CurrentPurpleLevel++;
                    if (DataRegistry.CurrentPurpleLevel >= 5)
                    {
                        DidLose = true;
                    }
                    if (DataRegistry.CurrentPurpleLevel >= DataRegistry.CurrentPurpleShipLevelUnlock &&
                        DataRegistry.CurrentPurpleLevel < PurpleLevels.Count)
                    {
                        DataRegistry.CurrentPurpleShipLevelUnlock++;
                    }

                }
                else if (DataRegistry.SelectedShip == 2)
                {
                    DataRegistry.CurrentRedLevel++;
                    if (DataRegistry.CurrentRedLevel >= 5)
                    {
                        DidLose = true;
                    }
                    if (DataRegistry.CurrentRedLevel >= DataRegistry.CurrentRedShipLevelUnlock &&
                        DataRegistry.CurrentRedLevel < RedLevels.Count)
                    {
                        DataRegistry.CurrentRedShipLevelUnlock++;
                    }

                }

                // The reset is checked for every ship, not just the one flown, so it happens only
                // when all three counters have reached their limits.
                if (DataRegistry.CurrentGreyLevel >= 2 &&
                    DataRegistry.CurrentRedLevel >= 5 &&
                    DataRegistry.CurrentPurpleLevel >= 5)
                {
                    GameCompleted = true;
                }

                // Progress goes back to its starting values before the transition below is chosen,
                // so the transition does not undo it.
                if (GameCompleted)
                {
                    DataRegistry.GameInProgress = false;
                    DataRegistry.CurrentPurpleLevel = 0;
                    DataRegistry.CurrentRedLevel = 0;
                    DataRegistry.CurrentGreyLevel = 0;
                    DataRegistry.WasOnPurpleLevel = -1;
                    DataRegistry.WasOnRedLevel = -1;
                    DataRegistry.WasOnGreyLevel = -1;

                    DataRegistry.CurrentRedShipLevelUnlock = 1;
                    DataRegistry.CurrentPurpleShipLevelUnlock = 1;
                    DataRegistry.CurrentGreyShipLevelUnlock = 1;
                    //change all globals to well duh the beginning.
                }
                // Entry 0 goes on to the next level and entry 1 goes to ship select, unless
                // DidLose is set.
                if (MissionMenuSelection == 0)
                {
                    if (DidLose == false)
                    {
                        DoScreenTransition(NextLevelGood);
                    }
                    else
                    {
                        // NextGameState must be set before the cut-scene transition starts, so the
                        // cut scene knows which capture screen to show for this ship.
                        if (DataRegistry.SelectedShip == 0)
                        {
                            NextGameState = MenuCaptureGreen;
                        }
                        else if (DataRegistry.SelectedShip == 1)
                        {
                            NextGameState = MenuCapturePurple;
                        }
                        else if (DataRegistry.SelectedShip == 2)
                        {
                            NextGameState = MenuCaptureRed;
                        }
                        DoScreenTransition(ToCutScene);
                    }
                }
                else if (MissionMenuSelection == 1)
                {
                    if (DidLose == false)
                    {
                        DoScreenTransition(ToShipSelect);
                    }
                    else
                    {
                        if (DataRegistry.SelectedShip == 0)
                        {
                            NextGameState = MenuCaptureGreen;
                        }
                        else if (DataRegistry.SelectedShip == 1)
                        {
                            NextGameState = MenuCapturePurple;
                        }
                        else if (DataRegistry.SelectedShip == 2)
                        {
                            NextGameState = MenuCaptureRed;
                        }
                        DoScreenTransition(ToCutScene);
                    }
                }
            }

            
        }

        /// <summary>
        /// Mirrors the passed-menu callback; the cursor is reset on both passes.
        /// </summary>
        private void PauseMenuAnimationFinished()
        {
            GamePadMenuSelection = 0;
            if (PauseMenuUp == false)
            {
                PauseMenu.SetAnimation("Pause Idle Up", true);
                PauseMenuUp = true;
            }
            else
            {
                // Only a dismiss acts on the selection; PAUSED is cleared for every choice.
                if (PauseMenuDismiss)
                {
                    PauseMenuDismiss = false;
                    PauseMenuDismiss = false;
                    DataRegistry.PAUSED = false;
                    PauseMenuUp = false;
                    if (PauseMenuSelection == 0)
                    {
                        // Moves startTime forward by the time spent paused, so level timing leaves
                        // out the pause; paused at 10000 ms and resumed at 13000 ms gives 3000,
                        // added to startTime.
                        elapsedpauseTime = (uint)time.TotalGameTime.TotalMilliseconds - pauseTime;
                        startTime += elapsedpauseTime;
                    }
                    else if (PauseMenuSelection == 1)
                    {
                        // Selection 1 sets the fade to zero and flags the level to end, leaving
                        // the rest to whatever code reads EndLevel.
                        DataRegistry.AlphaFade = 0.0f;
                        EndLevel = true;
                    }
                    else if( PauseMenuSelection == 2 )
                    {
                        // Selection 2 returns to the main menu through a screen transition.
                        DoScreenTransition(BackToMainMenu);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first pooled explosion that is available, so the pool never grows.
        /// </summary>
        private BotAttackExplosion GetBotAttackExplosion()
        {
            for( int i = 0; i < BotAttackExplosions.Count; i++ )
            {
                if( BotAttackExplosions[i].IsAvailable )
                {
                    return BotAttackExplosions[i];
                }
            }
            // When none is free, the first one is handed back and reused; the list must not be
            // empty, or this index throws.
            return BotAttackExplosions[0];
        }
    }
}
