/*
 * Plays three timed cutscenes, one per method, each called once per drawn frame. Each method reads
 * DataRegistry.DeltaCount as the scene's counter and chooses what to draw and move from fixed
 * ranges of it. Ship positions and velocities are fields that these methods change as they draw,
 * so motion builds up from one call to the next. CaptureGreenShipDraw resets that state when the
 * counter is 0; IntroDraw and OutroDraw use whatever values they find. Each scene ends through
 * DoScreenTransition, either when the counter passes a limit or when Start is pressed on
 * ControllingPlayer's pad.
 */
#region Using Statements
using System;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using NorriNex;
#endregion

namespace RobotRiot
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        // Background Intro Draw Function
        private void IntroDraw()
        {
            // displayedHeight is the number of source rows drawn, so a sprite appears to unroll
            // downward from a fixed top edge. stopFlag becomes true only once the laptop reaches
            // its full atlas height, and it gates the message text.
            int menuHeight = 0;
            int displayedHeight = 0;
            bool stopFlag = false;

            // Background Layer Draw
            MenuBackground.Draw(DataRegistry.MainCamera);

            // Draw the ships.
            SlugShip.Animate(DataRegistry.MainCamera, new Vector2(SlugShipLocation.X, SlugShipLocation.Y), true);
            CopsShip.Animate(DataRegistry.MainCamera, new Vector2(CopShipLocation.X, CopShipLocation.Y), true);

            // Laptop Draw
            if (DataRegistry.DeltaCount > 40 && DataRegistry.DeltaCount < 150)
            {
                DRRectangle source_rectangle = MenuAtlas.GetSourceRectangle("kruppSmall");
                menuHeight = (int)source_rectangle.Height;
                // The height grows 2 per frame: 2 at count 41, 4 at 42, and so on. When it passes
                // the atlas height it is clamped to that height and stopFlag is set. The source
                // width stays fixed at 132 whatever the atlas width is.
                displayedHeight = -80 + (DataRegistry.DeltaCount * 2);
                if (displayedHeight > menuHeight)
                {
                    stopFlag = true;
                    displayedHeight = menuHeight;
                }
                Textures.draw(MenuAtlas.Texture, new Point(20, 20), new DRRectangle(source_rectangle.X, source_rectangle.Y, 132, displayedHeight), new Color(255, 255, 255, 255));
                // Write some beeping lights.
                if (stopFlag)
                {
                    // Once the laptop is fully open, the text shows at counts 107–108, is skipped
                    // at 109, then shows again from 110 through 149, which makes it blink.
                    if (DataRegistry.DeltaCount > 106 && DataRegistry.DeltaCount <= 108)
                    {
                        DataRegistry.font8x.DrawText("Incoming Message", new Vector2(41, 119), new Color(255, 255, 255, 255));
                        DataRegistry.font8x.DrawText("Commander Krupp", new Vector2(41, 131), new Color(255, 0, 0, 255));
                    }
                    else if (DataRegistry.DeltaCount > 109)
                    {
                        DataRegistry.font8x.DrawText("Incoming Message", new Vector2(41, 119), new Color(255, 255, 255, 255));
                        DataRegistry.font8x.DrawText("Commander Krupp", new Vector2(41, 131), new Color(255, 0, 0, 255));
                    }
                }
            }
            // The laptop stays at full height through count 158. From 159 the height is H+316-2c,
            // which is H-2 at 159 and falls 2 per frame. It is clamped at 0 so the source
            // rectangle never gets a negative height.
            if (DataRegistry.DeltaCount >= 150)
            {
                // Show It again!
                DRRectangle source_rectangle = MenuAtlas.GetSourceRectangle("kruppSmall");
                displayedHeight = (int)source_rectangle.Height;
                if (DataRegistry.DeltaCount > 158)
                {
                    displayedHeight = (int)source_rectangle.Height + 316 - (DataRegistry.DeltaCount * 2);
                }
                if (displayedHeight < 0)
                    displayedHeight = 0;
                Textures.draw(MenuAtlas.Texture, new Point(20, 20), new DRRectangle(source_rectangle.X, source_rectangle.Y, 132, displayedHeight), new Color(255, 255, 255, 255));
                // The two branches cover adjoining ranges, so the text stays up from 150 through
                // 157 and vanishes once the laptop starts closing.
                if (DataRegistry.DeltaCount >= 150 && DataRegistry.DeltaCount <= 153)
                {
                        DataRegistry.font8x.DrawText("Incoming Message", new Vector2(41, 119), new Color(255, 255, 255, 255));
                        DataRegistry.font8x.DrawText("Commander Krupp", new Vector2(41, 131), new Color(255, 0, 0, 255));
                }
                else if (DataRegistry.DeltaCount > 153 && DataRegistry.DeltaCount < 158)
                {
                    DataRegistry.font8x.DrawText("Incoming Message", new Vector2(41, 119), new Color(255, 255, 255, 255));
                    DataRegistry.font8x.DrawText("Commander Krupp", new Vector2(41, 131), new Color(255, 0, 0, 255));
                }
            }

            // Intro Draw
            if (DataRegistry.DeltaCount > 180)
            {
                DRRectangle source_rectangle = MenuAtlas.GetSourceRectangle("Intro");
                menuHeight = (int)source_rectangle.Height;
                // Alpha and height use the same ramp: 0 at count 180, 6 at 181, and 258 at 223,
                // which is clamped to 255. The height is clamped to the atlas height instead. The
                // draw point subtracts half the full width and height from (240,160), so the
                // panel's top edge stays fixed while it unrolls.
                int intro_alpha = (-1080) + (DataRegistry.DeltaCount * 6);
                displayedHeight = (-1080) + (DataRegistry.DeltaCount * 6);
                if (displayedHeight > menuHeight)
                    displayedHeight = menuHeight;
                if (intro_alpha > 255)
                    intro_alpha = 255;
                Textures.draw(MenuAtlas.Texture, new Point((240 - ((int)source_rectangle.Width / 2)), (160 - ((int)source_rectangle.Height / 2))), new DRRectangle(source_rectangle.X, source_rectangle.Y, source_rectangle.Width, displayedHeight), new Color(255, 255, 255, intro_alpha));
            }

            // Check to leave the draw phase
            if (DataRegistry.DeltaCount > 600)
                DoScreenTransition(ToShipSelect);

            // Drop Out...
            if (GamePad.GetState(ControllingPlayer).Buttons.Start == ButtonState.Pressed)
                DoScreenTransition(ToShipSelect);
        }

        /// <summary>
        /// Plays the ending sequence. It repeats IntroDraw's laptop timeline, fades in the Outro
        /// panel, launches the slug ship, then shows the gameover sprite while the cop ship speeds
        /// off, and finally goes to the credits. Ship velocities are added to here and never reset,
        /// so they carry on from their current values.
        /// </summary>
        private void OutroDraw()
        {
            int menuHeight = 0;
            int displayedHeight = 0;
            bool stopFlag = false;

            // Background Layer Draw
            MenuBackground.Draw(DataRegistry.MainCamera);

            // Drag the Cops into place
            DRRectangle source_rectangle;
            int alpha = 0;

            // The check runs before the add, so the cop ship moves 5 per call until X reaches 300
            // (800-500). If it starts off that 5-step grid, the last step can overshoot to as much
            // as 304.
            if (CopShipLocation.X < 800 - 500)
                CopShipLocation.X += 5;

            // This block, and the one after it, follow the same counts and formulas as IntroDraw's
            // laptop.
            if (DataRegistry.DeltaCount > 40 && DataRegistry.DeltaCount < 150)
            {
                source_rectangle = MenuAtlas.GetSourceRectangle("kruppSmall");
                menuHeight = (int)source_rectangle.Height;
                displayedHeight = -80 + (DataRegistry.DeltaCount * 2);
                if (displayedHeight > menuHeight)
                {
                    stopFlag = true;
                    displayedHeight = menuHeight;
                }
                Textures.draw(MenuAtlas.Texture, new Point(20, 20), new DRRectangle(source_rectangle.X, source_rectangle.Y, 132, displayedHeight), new Color(255, 255, 255, 255));
                // Write some beeping lights.
                if (stopFlag)
                {
                    if (DataRegistry.DeltaCount > 106 && DataRegistry.DeltaCount <= 108)
                    {
                        DataRegistry.font8x.DrawText("Incoming Message", new Vector2(41, 119), new Color(255, 255, 255, 255));
                        DataRegistry.font8x.DrawText("Commander Krupp", new Vector2(41, 131), new Color(255, 0, 0, 255));
                    }
                    else if (DataRegistry.DeltaCount > 109)
                    {
                        DataRegistry.font8x.DrawText("Incoming Message", new Vector2(41, 119), new Color(255, 255, 255, 255));
                        DataRegistry.font8x.DrawText("Commander Krupp", new Vector2(41, 131), new Color(255, 0, 0, 255));
                    }
                }
            }
            if (DataRegistry.DeltaCount >= 150)
            {
                // Show It again!
                source_rectangle = MenuAtlas.GetSourceRectangle("kruppSmall");
                displayedHeight = (int)source_rectangle.Height;
                if (DataRegistry.DeltaCount > 158)
                {
                    displayedHeight = (int)source_rectangle.Height + 316 - (DataRegistry.DeltaCount * 2);
                }
                if (displayedHeight < 0)
                    displayedHeight = 0;
                Textures.draw(MenuAtlas.Texture, new Point(20, 20), new DRRectangle(source_rectangle.X, source_rectangle.Y, 132, displayedHeight), new Color(255, 255, 255, 255));
                if (DataRegistry.DeltaCount >= 150 && DataRegistry.DeltaCount <= 153)
                {
                    DataRegistry.font8x.DrawText("Incoming Message", new Vector2(41, 119), new Color(255, 255, 255, 255));
                    DataRegistry.font8x.DrawText("Commander Krupp", new Vector2(41, 131), new Color(255, 0, 0, 255));
                }
                else if (DataRegistry.DeltaCount > 153 && DataRegistry.DeltaCount < 158)
                {
                    DataRegistry.font8x.DrawText("Incoming Message", new Vector2(41, 119), new Color(255, 255, 255, 255));
                    DataRegistry.font8x.DrawText("Commander Krupp", new Vector2(41, 131), new Color(255, 0, 0, 255));
                }
            }

            // OutIntro Draw
            if (DataRegistry.DeltaCount > 180 && DataRegistry.DeltaCount < 350)
            {
                source_rectangle = MenuAtlas.GetSourceRectangle("Outro");
                menuHeight = (int)source_rectangle.Height;
                // Same ramp as the intro panel: alpha 6 at count 181, clamped to 255 from 223.
                // Both values stay in locals for the final Outro draw at the end of the method.
                alpha = (-1080) + (DataRegistry.DeltaCount * 6);
                displayedHeight = (-1080) + (DataRegistry.DeltaCount * 6);
                if (displayedHeight > menuHeight)
                    displayedHeight = menuHeight;
                if (alpha > 255)
                    alpha = 255;
            }

            // Start the Level to Go, fade the panel back out
            if (DataRegistry.DeltaCount > 350 && DataRegistry.DeltaCount < 372)
            {
                // For counts 351 through 371 this gives 249 down to 129, which is always positive,
                // so it is set to 0 every time and the alpha == 0 branch always runs. The slug
                // ship then gains 0.967 velocity per frame. At count 350 neither block runs and
                // alpha keeps its initial 0.
                alpha = 2355 - (DataRegistry.DeltaCount * 6);
                if (alpha > 0)
                    alpha = 0;
                if (alpha == 0)
                {
                    // Drag out the ship.
                    SlugShipVelocity.X += 0.967f;
                    SlugShipLocation.X += SlugShipVelocity.X;
                }
            }

            // Draw caught warning
            if (DataRegistry.DeltaCount > 371)
            {
                // The gameover sprite is centred the same way as the panels. The cop and capture
                // ships move by the same velocity each frame so they stay together. The transition
                // to the credits fires once the cop ship's X passes 800.
                source_rectangle = MenuAtlas.GetSourceRectangle("gameover");
                Textures.draw(MenuAtlas.Texture, new Point((240 - ((int)source_rectangle.Width / 2)), (160 - ((int)source_rectangle.Height / 2))), source_rectangle, new Color(255, 255, 255, 255));
                CopShipVelocity.X += .678f;
                CopShipLocation.X += CopShipVelocity.X;
                CaptureShipLocation.X += CopShipVelocity.X;
                if (CopShipLocation.X > 800)
                    DoScreenTransition(ToCredits);
            }

            // Draw the ships.
            SlugShip.Animate(DataRegistry.MainCamera, new Vector2(SlugShipLocation.X, SlugShipLocation.Y), true);
            // The ships are drawn after the gameover sprite and before the Outro panel, in that
            // order each frame.
            CopsShip.Animate(DataRegistry.MainCamera, new Vector2(CopShipLocation.X, CopShipLocation.Y), true);

            // Draw the OUTRO
            source_rectangle = MenuAtlas.GetSourceRectangle("Outro");
            // displayedHeight here is whatever value was assigned last this frame: the Outro ramp
            // during 181–349, otherwise the laptop block's value, or 0 before count 41. Outside
            // 181–349 alpha is 0.
            Textures.draw(MenuAtlas.Texture, new Point((240 - ((int)source_rectangle.Width / 2)), (160 - ((int)source_rectangle.Height / 2))), new DRRectangle(source_rectangle.X, source_rectangle.Y, source_rectangle.Width, displayedHeight), new Color(255, 255, 255, alpha));
        }

        /// <summary>
        /// Plays the capture scene. The laptop opens and delivers a message, then closes. The slug
        /// ship glides to a fixed spot and flies off. The cop ship arrives with the drag sprite
        /// fading in, then tows the captured ship away. The scene ends in the outro cutscene or in
        /// ship select.
        /// </summary>
        private void CaptureGreenShipDraw()
        {                
            // Resetting at count 0 fixes the starting layout. The later timings depend on it: the
            // slug ship's glide length and the count at which the cop ship arrives.
            if (DataRegistry.DeltaCount == 0)
            {
                SlugShipLocation = new Vector2(155, 158);
                CaptureShipLocation = new Vector2(145, 167);
                CopShipLocation = new Vector2(-200, 111);
                SlugShip.SetAnimation("idle2", true);
                CopShipVelocity.X = 0;
                CopShipVelocity.Y = 0;
                SlugShipVelocity.X = 0;
                SlugShipVelocity.Y = 0;
            }

            int menuHeight = 0;
            int displayedHeight = 0;
            bool stopFlag = false;

            // Background Layer Draw
            MenuBackground.Draw(DataRegistry.MainCamera);

            // Drag the Cops into place
            DRRectangle source_rectangle;
            int alpha = 0;
            bool isDone = false;

            // Laptop Draw
            if (DataRegistry.DeltaCount > 30 && DataRegistry.DeltaCount < 90)
            {
                source_rectangle = MenuAtlas.GetSourceRectangle("kruppSmall");
                menuHeight = (int)source_rectangle.Height;
                // The laptop opens 3 per frame at the screen origin: height 3 at count 31. Once it
                // is fully open, the text shows at counts 75–76 and 80–89.
                displayedHeight = -90 + (DataRegistry.DeltaCount * 3);
                if (displayedHeight > menuHeight)
                {
                    stopFlag = true;
                    displayedHeight = menuHeight;
                }
                Textures.draw(MenuAtlas.Texture, new Point(0, 0), new DRRectangle(source_rectangle.X, source_rectangle.Y, 132, displayedHeight), new Color(255, 255, 255, 255));
                // Write some beeping lights.
                if (stopFlag)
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
            // This block covers counts 90–262. It overlaps the closing block at 262, so the laptop
            // is drawn twice on that frame.
            if (DataRegistry.DeltaCount >= 90 && DataRegistry.DeltaCount < 263)
            {
                // Show It again!
                bool laptopheightDone = false;
                bool notImplodeDone = false;
                int laptopWidth = 132;
                source_rectangle = MenuAtlas.GetSourceRectangle("kruppSmall");
                displayedHeight = (int)source_rectangle.Height;
                if (DataRegistry.DeltaCount > 100)
                {
                    // From count 101 the height is H+300-3c, which is H-3 at 101 and falls 3 per
                    // frame. It stops at 83 rather than 0, leaving a strip. After that the width
                    // follows -216+3c until it is clamped to the atlas width, and notImplodeDone
                    // marks full width.
                    displayedHeight = (int)source_rectangle.Height + 300 - (DataRegistry.DeltaCount * 3);
                }
                if (displayedHeight < 83)
                {
                    displayedHeight = 83;
                    laptopheightDone = true;
                }
                if (laptopheightDone)
                {
                    laptopWidth = -216 + (DataRegistry.DeltaCount * 3);
                    if (laptopWidth > source_rectangle.Width)
                    {
                        notImplodeDone = true;
                        laptopWidth = (int)source_rectangle.Width;
                    }
                }
                Textures.draw(MenuAtlas.Texture, new Point(0, 0), new DRRectangle(source_rectangle.X, source_rectangle.Y, laptopWidth, displayedHeight), new Color(255, 255, 255, 255));
                // The two ranges leave counts 95–96 empty, so "Incoming Message" blinks once
                // before the laptop starts shrinking.
                if (DataRegistry.DeltaCount >= 90 && DataRegistry.DeltaCount <= 94)
                {
                    DataRegistry.font8x.DrawText("Incoming Message", new Vector2(21, 99), new Color(255, 255, 255, 255));
                    DataRegistry.font8x.DrawText("Commander Krupp", new Vector2(21, 111), new Color(255, 0, 0, 255));
                }
                else if (DataRegistry.DeltaCount > 96 && DataRegistry.DeltaCount < 101)
                {
                    DataRegistry.font8x.DrawText("Incoming Message", new Vector2(21, 99), new Color(255, 255, 255, 255));
                    DataRegistry.font8x.DrawText("Commander Krupp", new Vector2(21, 111), new Color(255, 0, 0, 255));
                }
                if (notImplodeDone)
                {
                    // At full width the bounty message shows only on even counts before 163, which
                    // makes it flicker. From 163 through 262 it stays on.
                    if ((DataRegistry.DeltaCount < 163 && DataRegistry.DeltaCount % 2 == 0) || DataRegistry.DeltaCount >= 163)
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

            // Close Laptop Draw
            if (DataRegistry.DeltaCount >= 262 && DataRegistry.DeltaCount < 391)
            {
                bool laptopheightDone = false;
                bool notImplodeDone = false;
                source_rectangle = MenuAtlas.GetSourceRectangle("kruppSmall");
                int laptopWidth = (int)source_rectangle.Width;
                displayedHeight = 83;
                // The width starts at W at count 262 (W+1048-1048) and falls 4 per frame down to a
                // floor of 132. Until it reaches that floor, the height stays at the 83-row strip.
                laptopWidth = (int)source_rectangle.Width + 1048 - (DataRegistry.DeltaCount * 4);
                if (laptopWidth < 132)
                {
                    laptopWidth = 132;
                    notImplodeDone = true;
                }
                if (notImplodeDone)
                {
                    // Once the width is at 132, the height follows -787+3c (2 at count 263) until
                    // it is clamped to the atlas height, which sets laptopheightDone.
                    displayedHeight = -787 + (DataRegistry.DeltaCount * 3);
                    if (displayedHeight >= source_rectangle.Height)
                    {
                        displayedHeight = (int)source_rectangle.Height;
                        laptopheightDone = true;
                    }
                }
                // Three followups
                if (laptopheightDone)
                {
                    // With the laptop at full height, "End message." shows on even counts below
                    // 310. It is skipped at 310 and shows steadily from 311 to 314.
                    if ((DataRegistry.DeltaCount < 310 && DataRegistry.DeltaCount % 2 == 0) || (DataRegistry.DeltaCount > 310 && DataRegistry.DeltaCount < 315))
                    {
                        DataRegistry.font8x.DrawText("End message.", new Vector2(35, 104), new Color(255, 255, 255, 255));
                    }
                }
                if (DataRegistry.DeltaCount > 330)
                {
                    // After count 330 this overrides the value above: H+990-3c, which is H-3 at
                    // 331. It falls 3 per frame and is clamped at 0.
                    displayedHeight = (int)source_rectangle.Height + 990 - (DataRegistry.DeltaCount * 3);
                    if (displayedHeight <= 0)
                    {
                        displayedHeight = 0;
                    }
                }
                Textures.draw(MenuAtlas.Texture, new Point(0, 0), new DRRectangle(source_rectangle.X, source_rectangle.Y, laptopWidth, displayedHeight), new Color(255, 255, 255, 255));

            }

            // Capture Ship Travel
            if (DataRegistry.DeltaCount > 374 && DataRegistry.DeltaCount < 430)
            {
                // Drag capture ship to the center
                Vector2 distanceCheck = Vector2.Zero;
                // From the reset position (155,158), the target (103,143) is about 54.1 away.
                // Moving 1 unit per frame, the ship is within 1 on the 55th call and snaps there,
                // which is count 429, the last count of this range.
                distanceCheck.X = 103f - SlugShipLocation.X;
                distanceCheck.Y = 143f - SlugShipLocation.Y;
                float distanceScalar = distanceCheck.Length();
                if (distanceScalar < 1)
                {
                    SlugShipLocation.X = 103;
                    SlugShipLocation.Y = 143;
                    // Once snapped, the distance stays 0, so this branch and its SetAnimation call
                    // repeat on every remaining frame of the range.
                    SlugShip.SetAnimation("idle", true);
                }
                else
                {
                    Vector2 distanceNorm = distanceCheck;
                    distanceNorm.Normalize();
                    SlugShipLocation.X += distanceNorm.X;
                    SlugShipLocation.Y += distanceNorm.Y;
                }
            }

            if (DataRegistry.DeltaCount >= 430 && DataRegistry.DeltaCount < 476)
            {
                // Drag out the ship.
                SlugShipVelocity.X += 0.967f;
                // Over counts 430–475 the velocity reaches about 44.5, moving the ship roughly
                // 1045 units to the right. It is only reset to 0 at count 0.
                SlugShipLocation.X += SlugShipVelocity.X;
            }

            // Drag the Cops into place
            if (DataRegistry.DeltaCount >= 476 && DataRegistry.DeltaCount < 606)
            {
                isDone = false;
                // Starting from -200, five units per frame reaches 235 on the 87th step, at count
                // 562, and is clamped to 231. Alpha then ramps as -3372+6c: 0 at 562, 252 at 604,
                // and 255 at 605.
                CopShipLocation.X += 5;
                if (CopShipLocation.X >= 231)
                {
                    CopShipLocation.X = 231;
                    isDone = true;
                }
                if (isDone)
                {
                    alpha = -3372 + (DataRegistry.DeltaCount * 6);
                    if (alpha >= 255)
                        alpha = 255;
                }
            }

            if (DataRegistry.DeltaCount >= 606)
            {
                alpha = 255;
                CopShipVelocity.X += .678f;
                // Velocity goes 0.678, 1.356, 2.034, so the animation switches on the third frame,
                // at count 608, and again on every frame after.
                if (CopShipVelocity.X > 2)
                {
                    CopsShip.SetAnimation("idle", true);
                }
                CopShipLocation.X += CopShipVelocity.X;
                CaptureShipLocation.X += CopShipVelocity.X;
                if (CopShipLocation.X > 800)
                {
                    // When all three WasOn flags equal -1, NextGameState is set to MenuOutro
                    // before the cutscene transition. Otherwise the scene goes to ship select.
                    if (DataRegistry.WasOnPurpleLevel == -1 && DataRegistry.WasOnRedLevel == -1 && DataRegistry.WasOnGreyLevel == -1)
                    {
                        NextGameState = MenuOutro;
                        DoScreenTransition(ToCutScene);
                    }
                    else
                    {
                        DoScreenTransition(ToShipSelect);
                    }
                }
            }

            // Start applies the same branch at any count. The rest of this frame still draws after
            // it.
            if (GamePad.GetState(ControllingPlayer).Buttons.Start == ButtonState.Pressed)
            {
                if (DataRegistry.WasOnPurpleLevel == -1 && DataRegistry.WasOnRedLevel == -1 && DataRegistry.WasOnGreyLevel == -1)
                {
                    NextGameState = MenuOutro;
                    DoScreenTransition(ToCutScene);
                }
                else
                {
                    DoScreenTransition(ToShipSelect);
                }
            }

            // Draw the ships.
            SlugShip.Animate(DataRegistry.MainCamera, new Vector2(SlugShipLocation.X, SlugShipLocation.Y), true);
            CopsShip.Animate(DataRegistry.MainCamera, new Vector2(CopShipLocation.X, CopShipLocation.Y), true);

            // Copsfaked Ship = drag.
            source_rectangle = MenuAtlas.GetSourceRectangle("drag");
            // The drag sprite stays 57 left of and 28 below the cop ship. Its alpha is 0 until
            // count 562 and 255 from 605 on.
            Textures.draw(MenuAtlas.Texture, new Vector2(CopShipLocation.X - 57, CopShipLocation.Y + 28), source_rectangle, new Color(255, 255, 255, alpha));


            // Draw the captured ship
            source_rectangle = MenuAtlas.GetSourceRectangle("ship0");
            // The captured ship is always drawn at full opacity. It moves only when the cop ship
            // moves, from count 606 on.
            Textures.draw(MenuAtlas.Texture, CaptureShipLocation, source_rectangle, new Color(255, 255, 255, 255));
        }

    }
}
