/*
 * Draws the game each frame: Draw renders the current screen into a 480x320 render target, chosen
 * by GameState, then lays the screen-transition animation over it and scales the result up by two
 * onto a 1280x720 back buffer. Two of the screens are capture cutscenes driven only by
 * DataRegistry.DeltaCount. In them a "kruppSmall" message panel unfolds, shows text and folds
 * away, SlugShip parks and flies off, and CopsShip fades in a "drag" sprite and pulls the captured
 * ship off screen. These methods also move ship fields, set animations and start screen
 * transitions, so each call advances the scene as well as drawing it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NorriNex;
using Microsoft.Xna.Framework.Design;

namespace RobotRiot
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>

    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Parameterless callback handed to DoScreenTransition; the cutscenes pass ToCutScene or
        /// ToShipSelect through it to name the screen that follows the transition.
        /// </summary>
        delegate void ScreenTransitionCallBack();
 
        /// <summary>
        /// Runs one frame of the capture cutscene. Every phase is picked by
        /// DataRegistry.DeltaCount, while the ship positions and velocities it changes are fields
        /// that persist between calls. The worked numbers below assume DeltaCount rises by one per
        /// call. Later draw calls land on top of earlier ones, so the ships cover the message
        /// panel.
        /// </summary>
        private void CapturePurpleShipDraw()
        {
            // These locals hold the panel's opened height for this call only and start again from
            // zero every frame.
            int TopLeftMaxHeight = 0;
            int TopLeftHeight = 0;
            bool TopLeftMaxed = false;

            // The background goes first so the panel, text and ships drawn after it appear over
            // it.
            MenuBackground.Draw(DataRegistry.MainCamera);

            // Phase one, counts 31 to 89: the panel grows downward 3 pixels per count at a fixed
            // width of 132. At 31 the height is -90 + 93 = 3, at 60 it is 90, and it stops at the
            // sprite's full height.
            if (DataRegistry.DeltaCount > 30 && DataRegistry.DeltaCount < 90)
            {
                DRRectangle source = MenuAtlas.GetSourceRectangle("kruppSmall");
                TopLeftMaxHeight =(int)source.Height;
                TopLeftHeight = -90 + DataRegistry.DeltaCount * 3;
                // Clamping here also marks the panel as fully open, and only then is the caption
                // drawn.
                if (TopLeftHeight > TopLeftMaxHeight)
                {
                    TopLeftMaxed = true;
                    TopLeftHeight = TopLeftMaxHeight;
                }

                Textures.draw(MenuAtlas.Texture, new Point(0, 0), 
                    new DRRectangle(source.X, source.Y, 132, TopLeftHeight), new Color(255, 255, 255, 255));

                if (TopLeftMaxed)
                {
                    // The caption blinks: it shows at 75 and 76, is hidden from 77 to 79, then
                    // stays on from 80 to 89.
                    if (DataRegistry.DeltaCount > 74 && DataRegistry.DeltaCount <= 76)
                    {
                        DataRegistry.font8x.DrawText("Incoming Message", new Vector2(21, 99), new Color(255, 255, 255, 255));
                        DataRegistry.font8x.DrawText("Commander Krupp", new Vector2(21, 111), new Color(255, 0, 0, 255));

                    }
                    else if (DataRegistry.DeltaCount > 79)
                    {
                        DataRegistry.font8x.DrawText("Incoming Message", new Vector2(21, 99), new Color(255, 255, 255, 255));
                        DataRegistry.font8x.DrawText("Commander Krupp", new Vector2(21, 111), new Color(255, 0, 0, 255));
                    }
                }
            }

            // Phase two, counts 90 to 262: the panel stays at full height until 100, then loses 3
            // pixels per count. Because 300 is 3 × 100 the height is continuous at the switch,
            // giving full height minus 3 at 101.
            if (DataRegistry.DeltaCount >= 90 && DataRegistry.DeltaCount < 263)
            {
                bool TopLeftWidthMaxed = false;
                bool TopRightWidthMaxed = false;
                int TopLeftWidth = 132;

                DRRectangle source = MenuAtlas.GetSourceRectangle("kruppSmall");
                TopLeftHeight = (int)source.Height;
                if (DataRegistry.DeltaCount > 100)
                {
                    TopLeftHeight = (int)source.Height + (300 - DataRegistry.DeltaCount * 3);
                }
                // Height never drops below 83; reaching that floor is what starts the sideways
                // growth below.
                if (TopLeftHeight < 83)
                {
                    TopLeftHeight = 83;
                    TopLeftWidthMaxed = true;
                }
                if (TopLeftWidthMaxed)
                {
                    // Once the height has hit its floor, the width is -216 + 3 × count, so at
                    // count 150 it is 234. It is capped at the sprite's full width.
                    TopLeftWidth = -216 + DataRegistry.DeltaCount * 3;
                    if (TopLeftWidth > source.Width)
                    {
                        // Reaching full width is the flag that lets the bounty message below
                        // appear.
                        TopRightWidthMaxed = true;
                        TopLeftWidth = (int)(source.Width);
                    }
                }

                Textures.draw(MenuAtlas.Texture, new Point(0, 0),
                    new DRRectangle(source.X, source.Y, TopLeftWidth, TopLeftHeight), new Color(255, 255, 255, 255));

                // The caption carries over from phase one, is hidden at 95 and 96, and is gone
                // after 100 as the panel starts to fold.
                if (DataRegistry.DeltaCount >= 90 && DataRegistry.DeltaCount <= 94)
                {
                    DataRegistry.font8x.DrawText("Incoming Message", new Vector2(21, 99), new Color(255, 255, 255, 255));
                    DataRegistry.font8x.DrawText("Commander Krupp", new Vector2(21, 111), new Color(255, 0, 0, 255));
                }
                if (DataRegistry.DeltaCount > 96 && DataRegistry.DeltaCount < 101)
                {
                    DataRegistry.font8x.DrawText("Incoming Message", new Vector2(21, 99), new Color(255, 255, 255, 255));
                    DataRegistry.font8x.DrawText("Commander Krupp", new Vector2(21, 111), new Color(255, 0, 0, 255));

                }

                if (TopRightWidthMaxed)
                {
                    // The message blinks, drawn only on even counts below 163, then shows steadily
                    // from 163 until the phase ends.
                    if ((DataRegistry.DeltaCount < 163 && DataRegistry.DeltaCount % 2 == 0)
                        || DataRegistry.DeltaCount >= 163)
                    {
                        // Six lines start at x 151 and y 6, each 12 pixels below the last. Only
                        // the first is red.
                        DataRegistry.font8x.DrawText("Good Job Slug,", new Vector2(151, 6), new Color(255, 0, 0, 255));
                        DataRegistry.font8x.DrawText("The bounty has", new Vector2(151, 18), new Color(255, 255, 255, 255));
                        DataRegistry.font8x.DrawText("been wired.", new Vector2(151, 30), new Color(255, 255, 255, 255));
                        DataRegistry.font8x.DrawText("Now get out of.", new Vector2(151, 42), new Color(255, 255, 255, 255));
                        DataRegistry.font8x.DrawText("There so we", new Vector2(151, 54), new Color(255, 255, 255, 255));
                        DataRegistry.font8x.DrawText("can tow him in.", new Vector2(151, 66), new Color(255, 255, 255, 255));
                    }
                }
            }

            //Shrink Horizontal
            if (DataRegistry.DeltaCount >= 262 && DataRegistry.DeltaCount < 391)
            {
                // Phase three, counts 262 to 390. It starts one count before phase two ends, so at
                // 262 both blocks draw the panel.
                bool TopLeftHeightMaxed = false;
                bool TopRightWidthMaxed = false;

                DRRectangle source = MenuAtlas.GetSourceRectangle("kruppSmall");
                int RightTopWidth = (int)source.Width;
                TopLeftHeight = 83;

                // 1048 is 4 × 262, so at 262 the width is exactly the sprite's width. It then
                // loses 4 pixels per count until it is held at 132.
                RightTopWidth = (int)source.Width + (1048 - DataRegistry.DeltaCount * 4);
                if (RightTopWidth < 132)
                {
                    RightTopWidth = 132;
                    TopRightWidthMaxed = true;
                }
                if (TopRightWidthMaxed)
                {
                    // Once the panel is narrow, its height becomes -787 + 3 × count, so at count
                    // 300 it is 113. It is capped at full height, and that cap is what enables the
                    // closing text.
                    TopLeftHeight = -787 + DataRegistry.DeltaCount * 3;
                    if (TopLeftHeight >= source.Height)
                    {
                        TopLeftHeight = (int)(source.Height);
                        TopLeftHeightMaxed = true;
                    }
                }

                if (TopLeftHeightMaxed)
                {
                    // "End message." shows only on even counts before 310, is hidden at 310, shows
                    // steadily from 311 to 314, and is gone from 315.
                    if ((DataRegistry.DeltaCount < 310 && DataRegistry.DeltaCount % 2 == 0) ||
                        (DataRegistry.DeltaCount > 310 && DataRegistry.DeltaCount < 315))
                    {
                        DataRegistry.font8x.DrawText("End message.", new Vector2(35,104), new Color(255, 255, 255, 255));
                    }
                }

                // From 331 the panel folds up 3 pixels per count. 990 is 3 × 330, so at 331 it is
                // full height minus 3. The floor of 0 keeps the source rectangle from getting a
                // negative height.
                if (DataRegistry.DeltaCount > 330)
                {
                    TopLeftHeight = (int)source.Height + (990 - DataRegistry.DeltaCount * 3);
                    if (TopLeftHeight <= 0)
                    {
                        TopLeftHeight = 0;
                    }
                }

                // The panel is drawn with whatever width and height the steps above settled on.
                // From count 391 it is no longer drawn at all.
                Textures.draw(MenuAtlas.Texture, new Point(0, 0),
                    new DRRectangle(source.X, source.Y, RightTopWidth, TopLeftHeight), new Color(255, 255, 255, 255));
            }
            // Counts 375 to 429: SlugShip moves straight toward (103, 143) at one pixel per count.
            // The under-1 test snaps it exactly onto that point, because another unit step would
            // overshoot. It also avoids normalizing a zero-length vector.
            if (DataRegistry.DeltaCount > 374 && DataRegistry.DeltaCount < 430)
            {
                Vector2 Difference = Vector2.Zero;
                Difference.X = 103 - SlugShipLocation.X;
                Difference.Y = 143 - SlugShipLocation.Y;
                float Distance = Difference.Length();
                if (Distance < 1)
                {
                    SlugShipLocation.X = 103;
                    SlugShipLocation.Y = 143;
                    SlugShip.SetAnimation("idle", true);
                }
                else
                {
                    Vector2 direction = Difference;
                    direction.Normalize();
                    SlugShipLocation.X += direction.X;
                    SlugShipLocation.Y += direction.Y;
                }
            }
            // Counts 430 to 475: SlugShipVelocity.X grows by 0.967 each count and is added to the
            // position, so the ship speeds up to the right. The velocity starts from whatever the
            // field held when this phase began.
            if (DataRegistry.DeltaCount >= 430 && DataRegistry.DeltaCount < 476)
            {
                SlugShip.SetAnimation("idle", true);
                SlugShipVelocity.X += 0.967f;
                SlugShipLocation.X += SlugShipVelocity.X;
            }
            // The alpha is local and reset to 0 every call, so the "drag" sprite is invisible
            // before count 476.
            float CopShipAlpha = 0;
            // Counts 476 to 605: CopsShip slides right 5 pixels per count until it parks at x 231.
            // Only then does its alpha ramp at 6 per count. 3372 is 6 × 562, so alpha is 0 at 562,
            // 252 at 604, and clamped to 255 at 605.
            if (DataRegistry.DeltaCount >= 476 && DataRegistry.DeltaCount < 606)
            {
                bool Maxed = false;
                CopShipLocation.X += 5;

                if (CopShipLocation.X >= 231)
                {
                    CopShipLocation.X = 231;
                    Maxed = true;
                }
                if (Maxed)
                {
                    CopShipAlpha = -3372 + DataRegistry.DeltaCount * 6;
                    if (CopShipAlpha >= 255)
                    {
                        CopShipAlpha = 255;
                    }
                }
            }

            // From count 606 on, CopsShip speeds up by 0.678 per count. CaptureShipLocation gets
            // the same step, so the captured ship moves in step with the ship towing it. The
            // animation switches to idle once the speed passes 2.
            if (DataRegistry.DeltaCount >= 606)
            {
                CopShipAlpha = 255;
                CopShipVelocity.X += 0.678f;
                if (CopShipVelocity.X > 2)
                {
                    CopsShip.SetAnimation("idle", true);
                }

                CopShipLocation.X += CopShipVelocity.X;
                CaptureShipLocation.X += CopShipVelocity.X;

                // x 800 lies beyond the 480-wide render target, so the scene ends after the ships
                // leave view. Only when all three WasOn fields equal -1 is NextGameState set to
                // MenuOutro before the ToCutScene transition. Any other value leads to
                // ToShipSelect.
                if (CopShipLocation.X > 800)
                {
                    if (DataRegistry.WasOnPurpleLevel == -1 &&
                        DataRegistry.WasOnRedLevel == -1 &&
                        DataRegistry.WasOnGreyLevel == -1)
                    {
                        NextGameState = MenuOutro;
                        DoScreenTransition(new ScreenTransitionCallBack(ToCutScene));
                    }
                    else
                        DoScreenTransition(new ScreenTransitionCallBack(ToShipSelect));
                }
            }


            // Pressing Start on ControllingPlayer's pad ends the scene at any count, and picks the
            // next screen by the same test as the exit above.
            if (GamePad.GetState(ControllingPlayer).Buttons.Start == Microsoft.Xna.Framework.Input.ButtonState.Pressed)
            {
                if (DataRegistry.WasOnPurpleLevel == -1 &&
                    DataRegistry.WasOnRedLevel == -1 &&
                    DataRegistry.WasOnGreyLevel == -1)
                {
                    NextGameState = MenuOutro;
                    DoScreenTransition(new ScreenTransitionCallBack(ToCutScene));
                }
                else
                    DoScreenTransition(new ScreenTransitionCallBack(ToShipSelect));
            }

            // Both ships are drawn after the panel each call, at the positions updated above, so
            // they appear over it.
            SlugShip.Animate(DataRegistry.MainCamera, new Vector2(SlugShipLocation.X, SlugShipLocation.Y),
                true);

            CopsShip.Animate(DataRegistry.MainCamera, new Vector2(CopShipLocation.X, CopShipLocation.Y),
                true);

            // The "drag" sprite is pinned 57 pixels left of and 28 pixels below CopShipLocation.
            // It takes the alpha worked out above, so it fades in only after CopsShip has parked.
            DRRectangle dragSource = MenuAtlas.GetSourceRectangle("drag");
            Textures.draw(MenuAtlas.Texture, new Vector2(CopShipLocation.X - 57, CopShipLocation.Y + 28), dragSource,
                new Color(255, 255, 255, (int)CopShipAlpha));

            // The captured ship is drawn last, on top of both ships and the "drag" sprite.
            DRRectangle shipSource = MenuAtlas.GetSourceRectangle("ship1");
            Textures.draw(MenuAtlas.Texture, CaptureShipLocation, shipSource, new Color(255, 255, 255, 255));
        }
      
     
     
        /// <summary>
        /// Plays the same timeline, with the same counts and ship fields, as CapturePurpleShipDraw.
        /// Only the captured ship's sprite differs, "redship_detail" instead of "ship1". The two
        /// methods share no code, so a timing change in one leaves the other as it was.
        /// </summary>
        private void CaptureRedShipDraw()
        {
            int TopLeftMaxHeight = 0;
            int TopLeftHeight = 0;
            bool TopLeftMaxed = false;

            MenuBackground.Draw(DataRegistry.MainCamera);

            // Phase one, counts 31 to 89: the panel opens 3 pixels per count from -90 + 3 × count.
            // At 31 that is 3, and it stops at the sprite's full height.
            if (DataRegistry.DeltaCount > 30 && DataRegistry.DeltaCount < 90)
            {
                DRRectangle source = MenuAtlas.GetSourceRectangle("kruppSmall");
                TopLeftMaxHeight = (int)source.Height;
                TopLeftHeight = -90 + DataRegistry.DeltaCount * 3;
                if (TopLeftHeight > TopLeftMaxHeight)
                {
                    TopLeftMaxed = true;
                    TopLeftHeight = TopLeftMaxHeight;
                }

                Textures.draw(MenuAtlas.Texture, new Point(0, 0),
                    new DRRectangle(source.X, source.Y, 132, TopLeftHeight), new Color(255, 255, 255, 255));

                if (TopLeftMaxed)
                {
                    if (DataRegistry.DeltaCount > 74 && DataRegistry.DeltaCount <= 76)
                    {
                        DataRegistry.font8x.DrawText("Incoming Message", new Vector2(21, 99), new Color(255, 255, 255, 255));
                        DataRegistry.font8x.DrawText("Commander Krupp", new Vector2(21, 111), new Color(255, 0, 0, 255));

                    }
                    else if (DataRegistry.DeltaCount > 79)
                    {
                        DataRegistry.font8x.DrawText("Incoming Message", new Vector2(21, 99), new Color(255, 255, 255, 255));
                        DataRegistry.font8x.DrawText("Commander Krupp", new Vector2(21, 111), new Color(255, 0, 0, 255));
                    }
                }
            }

            // Phase two, counts 90 to 262: the panel holds full height until 100, then shrinks 3
            // per count to a floor of 83. After that its width grows from -216 + 3 × count up to
            // full width.
            if (DataRegistry.DeltaCount >= 90 && DataRegistry.DeltaCount < 263)
            {
                bool TopLeftWidthMaxed = false;
                bool TopRightWidthMaxed = false;
                int TopLeftWidth = 132;

                DRRectangle source = MenuAtlas.GetSourceRectangle("kruppSmall");
                TopLeftHeight = (int)source.Height;
                if (DataRegistry.DeltaCount > 100)
                {
                    TopLeftHeight = (int)source.Height + (300 - DataRegistry.DeltaCount * 3);
                }
                if (TopLeftHeight < 83)
                {
                    TopLeftHeight = 83;
                    TopLeftWidthMaxed = true;
                }
                if (TopLeftWidthMaxed)
                {
                    TopLeftWidth = -216 + DataRegistry.DeltaCount * 3;
                    if (TopLeftWidth > source.Width)
                    {
                        TopRightWidthMaxed = true;
                        TopLeftWidth = (int)(source.Width);
                    }
                }

                Textures.draw(MenuAtlas.Texture, new Point(0, 0),
                    new DRRectangle(source.X, source.Y, TopLeftWidth, TopLeftHeight), new Color(255, 255, 255, 255));

                if (DataRegistry.DeltaCount >= 90 && DataRegistry.DeltaCount <= 94)
                {
                    DataRegistry.font8x.DrawText("Incoming Message", new Vector2(21, 99), new Color(255, 255, 255, 255));
                    DataRegistry.font8x.DrawText("Commander Krupp", new Vector2(21, 111), new Color(255, 0, 0, 255));
                }
                if (DataRegistry.DeltaCount > 96 && DataRegistry.DeltaCount < 101)
                {
                    DataRegistry.font8x.DrawText("Incoming Message", new Vector2(21, 99), new Color(255, 255, 255, 255));
                    DataRegistry.font8x.DrawText("Commander Krupp", new Vector2(21, 111), new Color(255, 0, 0, 255));

                }

                if (TopRightWidthMaxed)
                {
                    // The message appears on even counts below 163 only, then stays on steadily
                    // once full width is reached.
                    if ((DataRegistry.DeltaCount < 163 && DataRegistry.DeltaCount % 2 == 0)
                        || DataRegistry.DeltaCount >= 163)
                    {
                        DataRegistry.font8x.DrawText("Good Job Slug,", new Vector2(151, 6), new Color(255, 0, 0, 255));
                        DataRegistry.font8x.DrawText("The bounty has", new Vector2(151, 18), new Color(255, 255, 255, 255));
                        DataRegistry.font8x.DrawText("been wired.", new Vector2(151, 30), new Color(255, 255, 255, 255));
                        DataRegistry.font8x.DrawText("Now get out of.", new Vector2(151, 42), new Color(255, 255, 255, 255));
                        DataRegistry.font8x.DrawText("There so we", new Vector2(151, 54), new Color(255, 255, 255, 255));
                        DataRegistry.font8x.DrawText("can tow him in.", new Vector2(151, 66), new Color(255, 255, 255, 255));
                    }
                }
            }

            //Shrink Horizontal
            if (DataRegistry.DeltaCount >= 262 && DataRegistry.DeltaCount < 391)
            {
                // Phase three overlaps phase two at count 262. The width starts at full sprite
                // width, since 1048 is 4 × 262, and shrinks 4 per count to 132.
                bool TopLeftHeightMaxed = false;
                bool TopRightWidthMaxed = false;

                DRRectangle source = MenuAtlas.GetSourceRectangle("kruppSmall");
                int RightTopWidth = (int)source.Width;
                TopLeftHeight = 83;

                RightTopWidth = (int)source.Width + (1048 - DataRegistry.DeltaCount * 4);
                if (RightTopWidth < 132)
                {
                    RightTopWidth = 132;
                    TopRightWidthMaxed = true;
                }
                if (TopRightWidthMaxed)
                {
                    TopLeftHeight = -787 + DataRegistry.DeltaCount * 3;
                    if (TopLeftHeight >= source.Height)
                    {
                        TopLeftHeight = (int)(source.Height);
                        TopLeftHeightMaxed = true;
                    }
                }

                if (TopLeftHeightMaxed)
                {
                    if ((DataRegistry.DeltaCount < 310 && DataRegistry.DeltaCount % 2 == 0) ||
                        (DataRegistry.DeltaCount > 310 && DataRegistry.DeltaCount < 315))
                    {
                        DataRegistry.font8x.DrawText("End message.", new Vector2(35, 104), new Color(255, 255, 255, 255));
                    }
                }

                // From 331 the panel folds at 3 per count. 990 is 3 × 330, and the floor is 0.
                if (DataRegistry.DeltaCount > 330)
                {
                    TopLeftHeight = (int)source.Height + (990 - DataRegistry.DeltaCount * 3);
                    if (TopLeftHeight <= 0)
                    {
                        TopLeftHeight = 0;
                    }
                }

                Textures.draw(MenuAtlas.Texture, new Point(0, 0),
                    new DRRectangle(source.X, source.Y, RightTopWidth, TopLeftHeight), new Color(255, 255, 255, 255));
            }
            // Counts 375 to 429: SlugShip steps one pixel per count toward (103, 143) and snaps
            // onto it when closer than one pixel.
            if (DataRegistry.DeltaCount > 374 && DataRegistry.DeltaCount < 430)
            {
                Vector2 Difference = Vector2.Zero;
                Difference.X = 103 - SlugShipLocation.X;
                Difference.Y = 143 - SlugShipLocation.Y;
                float Distance = Difference.Length();
                if (Distance < 1)
                {
                    SlugShipLocation.X = 103;
                    SlugShipLocation.Y = 143;
                    SlugShip.SetAnimation("idle", true);
                }
                else
                {
                    Vector2 direction = Difference;
                    direction.Normalize();
                    SlugShipLocation.X += direction.X;
                    SlugShipLocation.Y += direction.Y;
                }
            }
            if (DataRegistry.DeltaCount >= 430 && DataRegistry.DeltaCount < 476)
            {
                SlugShip.SetAnimation("idle", true);
                SlugShipVelocity.X += 0.967f;
                SlugShipLocation.X += SlugShipVelocity.X;
            }
            float CopShipAlpha = 0;
            // Counts 476 to 605: CopsShip slides 5 per count to x 231, then fades in the "drag"
            // sprite with -3372 + 6 × count. That is 0 at 562 and clamped to 255 from 605.
            if (DataRegistry.DeltaCount >= 476 && DataRegistry.DeltaCount < 606)
            {
                bool Maxed = false;
                CopShipLocation.X += 5;

                if (CopShipLocation.X >= 231)
                {
                    CopShipLocation.X = 231;
                    Maxed = true;
                }
                if (Maxed)
                {
                    CopShipAlpha = -3372 + DataRegistry.DeltaCount * 6;
                    if (CopShipAlpha >= 255)
                    {
                        CopShipAlpha = 255;
                    }
                }
            }

            // From count 606, CopsShip and the captured ship share one growing velocity. The scene
            // ends once CopsShip passes x 800.
            if (DataRegistry.DeltaCount >= 606)
            {
                CopShipAlpha = 255;
                CopShipVelocity.X += 0.678f;
                if (CopShipVelocity.X > 2)
                {
                    CopsShip.SetAnimation("idle", true);
                }

                CopShipLocation.X += CopShipVelocity.X;
                CaptureShipLocation.X += CopShipVelocity.X;

                // Only when all three WasOn fields are -1 does the scene go to MenuOutro through
                // ToCutScene. Otherwise it goes to ToShipSelect.
                if (CopShipLocation.X > 800)
                {
                    if (DataRegistry.WasOnPurpleLevel == -1 &&
                        DataRegistry.WasOnRedLevel == -1 &&
                        DataRegistry.WasOnGreyLevel == -1)
                    {
                        NextGameState = MenuOutro;
                        DoScreenTransition(new ScreenTransitionCallBack(ToCutScene));
                    }
                    else
                        DoScreenTransition(new ScreenTransitionCallBack(ToShipSelect));
                }
            }


            if (GamePad.GetState(ControllingPlayer).Buttons.Start == Microsoft.Xna.Framework.Input.ButtonState.Pressed)
            {
                if (DataRegistry.WasOnPurpleLevel == -1 &&
                    DataRegistry.WasOnRedLevel == -1 &&
                    DataRegistry.WasOnGreyLevel == -1)
                {
                    NextGameState = MenuOutro;
                    DoScreenTransition(new ScreenTransitionCallBack(ToCutScene));
                }
                else
                    DoScreenTransition(new ScreenTransitionCallBack(ToShipSelect));
            }

            SlugShip.Animate(DataRegistry.MainCamera,
                new Vector2(SlugShipLocation.X, SlugShipLocation.Y),
                true);

            CopsShip.Animate(DataRegistry.MainCamera,
                new Vector2(CopShipLocation.X, CopShipLocation.Y),
                true);

            DRRectangle dragSource = MenuAtlas.GetSourceRectangle("drag");
            Textures.draw(MenuAtlas.Texture,
                new Vector2(CopShipLocation.X - 57, CopShipLocation.Y + 28), dragSource,
                new Color(255, 255, 255, (int)CopShipAlpha));

            // The one sprite that separates this scene from the purple one.
            DRRectangle shipSource = MenuAtlas.GetSourceRectangle("redship_detail");
            Textures.draw(MenuAtlas.Texture, CaptureShipLocation, shipSource, new Color(255, 255, 255, 255));
        }
        /// <summary>
        /// Runs each frame. It draws the active screen at a logical 480x320 size, adds the
        /// transition overlay, then scales the frame up to the window.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            // Everything is drawn into the 480x320 render target first, so screen code works in
            // those coordinates whatever the window size.
            GraphicsDevice.SetRenderTarget(rendertarget);
            Textures.SetViewPort(480, 320);

            Textures.begin();
            GraphicsDevice.Clear(Color.Black);

            // Only the listed states draw a screen. Any other GameState leaves just the black
            // clear with the transition overlay on top.
            switch (GameState)
            {
                case MenuSponsorSplash:
                    SponsorSplashDraw();
                    break;

                case MenuCompanySplash:
                    CompanySplashDraw();
                    break;

                case MenuTitleScreen:
                    TitleSplashDraw();
                    break;

                case MainGame:
                    MainGameDraw();
                    break;

                case MenuRedLevelSelect:
                    LevelSelectDraw();
                    break;

                case MenuShipSelect:
                    ShipSelectDraw();
                    break;

                case MenuCredits:
                    CreditsDraw();
                    break;

                case MenuIntro:
                    IntroDraw();
                    break;

                case MenuCaptureGreen:
                    CaptureGreenShipDraw();
                    break;

                case MenuCapturePurple:
                    CapturePurpleShipDraw();
                    break;

                case MenuCaptureRed:
                    CaptureRedShipDraw();
                    break;

                case MenuOutro:
                    OutroDraw();
                    break;
            }

            // Ending and reopening the batch puts the transition overlay in a later batch, so it
            // lands over the finished screen. It is drawn at (240, 160), the middle of 480x320,
            // through cam rather than DataRegistry.MainCamera.
            Textures.end();
            Textures.begin();

            ScreenTransition.Animate(cam, new Vector2(240, 160), true);

            Textures.end();

            // Passing null sends drawing back to the back buffer, which is then cleared so the
            // bars around the scaled frame come out black.
            GraphicsDevice.SetRenderTarget(null);

            GraphicsDevice.Clear(Color.Black);

            Textures.SetViewPort(1280, 720);

            // 960x640 is exactly twice 480x320. x 160 is (1280 − 960) / 2, which centres the frame
            // horizontally. y 55 leaves 55 black rows above it and 25 below.
            Textures.DrawRenderTarget(rendertarget, new DRRectangle(160, 55, 960, 640));

            // The base call comes last, after the back buffer has been filled.
            base.Draw(gameTime);
        }
    }
}
