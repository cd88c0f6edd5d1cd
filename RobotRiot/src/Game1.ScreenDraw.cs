/*
 * Draws every screen of the game for the partial Game1 class: credits, ship select, title, company
 * splash, gameplay and level select, one method per state, each run once per frame. All of them
 * draw backgrounds and atlas sprites through the shared Textures batch. Some end and restart that
 * batch so a full-screen fade or later layer lands on top. Several methods also change shared
 * state while drawing: they advance DataRegistry.AlphaFade, reset DeltaCount, switch screens,
 * start levels and add the mission bonus to the score. This makes the draw order and the per-frame
 * call rate part of the game logic.
 */
using System.Linq;
using NorriNex;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using RobotRiot.Tile_Engine;

namespace RobotRiot
{
    public partial class Game1 : Game
    {
        #region Screens

        /// <summary>
        /// Draws the scrolling credits over two camera-driven backgrounds, then runs the fade-out
        /// that leaves the screen once MenuFade is set.
        /// </summary>
        void CreditsDraw()
        {
            background.Draw(cam);
            background1.Draw(cam);


            // The two robot pictures sit at fixed screen points and ignore CreditsX and CreditsY,
            // so only the text moves.
            DRRectangle rect = this.MenuAtlas.GetSourceRectangle("creditbot1");
            Textures.draw(MenuAtlas.Texture,new Point(-15,198),rect);
            rect = this.MenuAtlas.GetSourceRectangle("creditbot2");
            Textures.draw(MenuAtlas.Texture,new Point(320,36),rect);

            // Each line is centred on x = 240, half of the 480-pixel screen, by subtracting half
            // its measured width, then shifted by CreditsX. For example, a width of 60 gives a
            // left edge of 210 + CreditsX. The fixed offsets added to CreditsY stack headings and
            // names in 15-pixel pairs with gaps between sections.
            int centerx = DataRegistry.scorefont.MeasureString("Design");
            DataRegistry.scorefont.DrawText("Design", new Vector2(240-centerx / 2+ CreditsX, CreditsY), new Color(255, 255, 255, 255));
            centerx = DataRegistry.scorefont.MeasureString("Alvilix and ralvonex");
            DataRegistry.scorefont.DrawText("Alvilix and ralvonex", new Vector2(240 -centerx/2 + CreditsX, CreditsY + 15), new Color(255, 255, 255, 255));
            centerx = DataRegistry.scorefont.MeasureString("Art");
            DataRegistry.scorefont.DrawText("Art", new Vector2(240-centerx/2 + CreditsX, CreditsY + 80), new Color(255, 255, 255, 255));

            centerx = DataRegistry.scorefont.MeasureString("ralvonex");
            DataRegistry.scorefont.DrawText("ralvonex", new Vector2(240-centerx/2 + CreditsX, CreditsY+95), new Color(255, 255, 255, 255));
            
            centerx = DataRegistry.scorefont.MeasureString("Programming");
            DataRegistry.scorefont.DrawText("Programming", new Vector2(240-centerx/2 + CreditsX, CreditsY+155), new Color(255, 255, 255, 255));
            centerx = DataRegistry.scorefont.MeasureString("Alvilix");
            DataRegistry.scorefont.DrawText("Alvilix", new Vector2(240-centerx/2 + CreditsX, CreditsY+170), new Color(255, 255, 255, 255));

            centerx = DataRegistry.scorefont.MeasureString("Music");
            DataRegistry.scorefont.DrawText("Music", new Vector2(240 - centerx / 2 + CreditsX, CreditsY + 235), new Color(255, 255, 255, 255));
            centerx = DataRegistry.scorefont.MeasureString("Lee Obvelin");
            DataRegistry.scorefont.DrawText("Lee Obvelin", new Vector2(240 - centerx / 2 + CreditsX, CreditsY + 250), new Color(255, 255, 255, 255));

            // Ending and restarting the batch flushes the credits first, so the fade rectangle
            // drawn next covers them.
            Textures.end();
            Textures.begin();
            if (MenuFade == true)
            {
                // AlphaFade (0 to 1) is scaled to a 0–255 alpha. It rises by 0.05 each frame, so a
                // fade starting at 0 reaches 1.0 after about 20 frames.
                Textures.fadeScreen(new Color(0, 0, 0, (int)(byte)(DataRegistry.AlphaFade * 255)), 480, 320);
                DataRegistry.AlphaFade += 0.05f;
                if (DataRegistry.AlphaFade >= 1.0f)
                {
                    DataRegistry.Score.GetScore();
                    // MenuFade is cleared so the fade does not run again on the next frame before
                    // the transition takes effect.
                    MenuFade = false;
                    DataRegistry.DeltaCount = 0;
                    DoScreenTransition(BackToMainMenu);
                }
                
            }

        }

        /// <summary>
        /// Shows one ship per ShipSelectPage (0 grey, 1 purple, 2 red), with its picture, briefing
        /// text, briefing panel and buttons. A ship reached past its last level is drawn as busted:
        /// it gets different art and a stamp, and has no raid button.
        /// </summary>
        void ShipSelectDraw()
        {
            MenuBackground.Draw(cam);
            MenuBackground2.Draw(cam);
            
            DRRectangle rect = this.MenuAtlas.GetSourceRectangle("shipselect");
            Textures.draw(MenuAtlas.Texture, new Point(240 - (int)(rect.Width / 2), 10), rect);
            DRRectangle busted = this.MenuAtlas.GetSourceRectangle("busted");

            var size = DataRegistry.font8x.MeasureString("click to raid.");
            // The busted thresholds differ by ship: the grey ship is busted once CurrentGreyLevel
            // reaches 2, the others at 5. For example, page 1 with CurrentPurpleLevel 5 sets
            // BustedShip.
            bool BustedShip = false;
            if (ShipSelectPage == 0)
            {
                if (DataRegistry.CurrentGreyLevel >= 2)
                {
                    BustedShip = true;
                }
            }
            if (ShipSelectPage == 1)
            {
                if (DataRegistry.CurrentPurpleLevel >= 5)
                {
                    BustedShip = true;
                }                
            }
            if (ShipSelectPage == 2)
            {
                if (DataRegistry.CurrentRedLevel >= 5)
                {
                    BustedShip = true;
                }                
            }
            // Red page. shipClicked swaps in the highlight art. The picture is centred on x = 240
            // and on y = 75 using its own width and height.
            if (ShipSelectPage == 2)
            {
                if (BustedShip == true)
                {
                    //red busted
                    rect = this.MenuAtlas.GetSourceRectangle("redship_busted");
                }
                else
                {
                    if (shipClicked == false)
                    {
                        rect = this.MenuAtlas.GetSourceRectangle("redship_detail");
                    }
                    else
                    {
                        rect = this.MenuAtlas.GetSourceRectangle("ship2_highlight");
                    }     
                }

                Textures.draw(MenuAtlas.Texture, new Point(240 - (int)(rect.Width / 2), 75 - (int)(rect.Height / 2)), rect);
                DataRegistry.font8x.DrawText("SHIP NAME: Destrix.", new Vector2(10f, 138f), new Color(255, 255, 255, 255));
                DataRegistry.font8x.DrawText("Ship Difficulty: HARD.", new Vector2(10f, 158f), new Color(141, 164, 14, 255));
                DataRegistry.font8x.DrawText("Details: A styx class destroyer having gone", new Vector2(10f, 178f), new Color(141, 164, 14, 255));
                DataRegistry.font8x.DrawText("rogue at the end of the last war.", new Vector2(10f, 188f), new Color(141, 164, 14, 255));
                DataRegistry.font8x.DrawText("Expect heavy resistance from both bots", new Vector2(10f, 198f), new Color(141, 164, 14, 255));
                DataRegistry.font8x.DrawText("and automated systems.", new Vector2(10f, 208f), new Color(141, 164, 14, 255));
                DataRegistry.font8x.DrawText("This ship is a real challenge.", new Vector2(10f, 223f), new Color(141, 164, 14, 255));
                DataRegistry.font8x.DrawText("Destroy the power cores in each", new Vector2(10f, 243f), new Color(141, 164, 14, 255));
                DataRegistry.font8x.DrawText("section of the ship.", new Vector2(10f, 253f), new Color(141, 164, 14, 255));

                // When ShipInfo2 is set, every page shows the shared "brief_info4" panel instead
                // of its own. The panel's right edge is kept at x = 470, so a panel 100 wide
                // starts at 370.
                if (ShipInfo2 == true)
                {
                    rect = this.MenuAtlas.GetSourceRectangle("brief_info4");
                }
                else
                {
                    rect = this.MenuAtlas.GetSourceRectangle("brief_info1");
                }

                Textures.draw(MenuAtlas.Texture, new Point(470 - (int)(rect.Width), 130), rect);

            }
            // Grey page, laid out like the red one but with its own art, text lines and default
            // panel "brief_info3".
            if (ShipSelectPage == 0)
            {
                if (BustedShip == true)
                {
                    //grey,busted
                    rect = this.MenuAtlas.GetSourceRectangle("greyship_busted");
                }
                else
                {
                    if (shipClicked == false)
                    {
                        rect = this.MenuAtlas.GetSourceRectangle("ship0");
                    }
                    else
                    {
                        rect = this.MenuAtlas.GetSourceRectangle("ship0_highlight");
                    }    
                }
                Textures.draw(MenuAtlas.Texture, new Point(240 - (int)rect.Width / 2, 75 - (int)rect.Height / 2), rect);
                DataRegistry.font8x.DrawText("SHIP NAME: Weyland.", new Vector2(10f, 138f), new Color(255, 255, 255, 255));
                DataRegistry.font8x.DrawText("Ship Difficulty: EASY.", new Vector2(10f, 158f), new Color(141, 164, 14, 255));
                DataRegistry.font8x.DrawText("Details: A construction ship under hard", new Vector2(10f, 188f), new Color(141, 164, 14, 255));
                DataRegistry.font8x.DrawText("times with the recent galatic housing", new Vector2(10f, 198f), new Color(141, 164, 14, 255));
                DataRegistry.font8x.DrawText("crash.", new Vector2(10f, 208f), new Color(141, 164, 15, 255));
                DataRegistry.font8x.DrawText("Resistance is expected to be minimal.", new Vector2(10f, 233f), new Color(141, 164, 14, 255));
                DataRegistry.font8x.DrawText("Destroy the power cores in each", new Vector2(10f, 253f), new Color(141, 164, 14, 255));
                DataRegistry.font8x.DrawText("section of the ship.", new Vector2(10f, 263f), new Color(141, 164, 14, 255));
                if (ShipInfo2 == true)
                {
                    rect = this.MenuAtlas.GetSourceRectangle("brief_info4");
                }
                else
                {
                    rect = this.MenuAtlas.GetSourceRectangle("brief_info3");
                }

                Textures.draw(MenuAtlas.Texture, new Point(470 - (int)(rect.Width), 130), rect);

            }
            // Purple page, same layout again, with default panel "brief_info2".
            if (ShipSelectPage == 1)
            {
                if (BustedShip == true)
                {
                    //purple busted
                    rect = this.MenuAtlas.GetSourceRectangle("purpleship_busted");
                }
                else
                {
                    if (shipClicked == false)
                    {
                        rect = this.MenuAtlas.GetSourceRectangle("ship1");
                    }
                    else
                    {
                        rect = this.MenuAtlas.GetSourceRectangle("ship1_highlight");
                    }   
                }
                Textures.draw(MenuAtlas.Texture, new Point(240 - (int)rect.Width / 2, 75 - (int)rect.Height / 2), rect);
                DataRegistry.font8x.DrawText("SHIP NAME: Heimdall.", new Vector2(10f, 138f), new Color(255, 255, 255, 255));
                DataRegistry.font8x.DrawText("Ship Difficulty: MEDIUM.", new Vector2(10f, 158f), new Color(141, 164, 14, 255));
                DataRegistry.font8x.DrawText("Details: The Heimdall is an armed plasma", new Vector2(10f, 188f), new Color(141, 164, 14, 255));
                DataRegistry.font8x.DrawText("transport ship, that is in violation of", new Vector2(10f, 198f), new Color(141, 164, 14, 255));
                DataRegistry.font8x.DrawText("there cargo license.", new Vector2(10f, 208f), new Color(141, 164, 14, 255));
                DataRegistry.font8x.DrawText("The crew is experienced, expect resistance.", new Vector2(10f, 233f), new Color(141, 164, 14, 255));
                DataRegistry.font8x.DrawText("Destroy the power cores in each", new Vector2(10f, 253f), new Color(141, 164, 14, 255));
                DataRegistry.font8x.DrawText("section of the ship.", new Vector2(10f, 263f), new Color(141, 164, 14, 255));
                if (ShipInfo2 == true)
                {
                    rect = this.MenuAtlas.GetSourceRectangle("brief_info4");
                }
                else
                {
                    rect = this.MenuAtlas.GetSourceRectangle("brief_info2");
                }

                Textures.draw(MenuAtlas.Texture, new Point(470 - (int)(rect.Width), 130), rect);
            }
            // The busted stamp is centred on the screen point (240, 160), over the briefing area.
            if (BustedShip == true)
            {
                rect = this.MenuAtlas.GetSourceRectangle("busted");
                Textures.draw(MenuAtlas.Texture, new Point(240 - (int)rect.Width / 2, 160 - (int)rect.Height / 2), rect);
            }
            // The raid button and its label appear only for a ship that is not busted.
            if (BustedShip == false)
            {
                rect = this.MenuAtlas.GetSourceRectangle("abutton");
                Textures.draw(MenuAtlas.Texture, new Point(200, 280), rect);
                DataRegistry.font8x.DrawText("Raid Ship", new Vector2(235,289), new Color(255, 255, 255, 255));
            }
            //prev ship
            rect = this.MenuAtlas.GetSourceRectangle("xbutton");
            // The previous and next buttons are always drawn. Each label starts 35 pixels right of
            // its button icon, and the same spacing holds for the raid button.
            Textures.draw(MenuAtlas.Texture, new Point(10, 280), rect);
            DataRegistry.font8x.DrawText("Prev Ship", new Vector2(45, 289), new Color(255, 255, 255, 255));

            rect = this.MenuAtlas.GetSourceRectangle("bbutton");
            Textures.draw(MenuAtlas.Texture, new Point(380, 280), rect);
            DataRegistry.font8x.DrawText("Next Ship", new Vector2(415, 289), new Color(255, 255, 255, 255));

        }
        /// <summary>
        /// Draws the animated title menu. The option whose index equals GamePadMenuSelection is
        /// drawn fully opaque and the others at alpha 150. Index 0 is play, 1 is quit and 2 is buy.
        /// </summary>
        void TitleSplashDraw()
        {
            MenuAnims.Animate(cam,new Vector2(240,160),true);
            DRRectangle rect = this.MenuAtlas.GetSourceRectangle("mmplay");
            if(GamePadMenuSelection==0)
            {
                Textures.draw(MenuAtlas.Texture, new Point(246, 195), rect, new Color(255, 255, 255, 255));
            }
            else
            {
                Textures.draw(MenuAtlas.Texture, new Point(246, 195), rect, new Color(255, 255, 255, 150));
            }
            
            rect = this.MenuAtlas.GetSourceRectangle("mmquit");
            if (GamePadMenuSelection == 1)
            {
                Textures.draw(MenuAtlas.Texture, new Point(252, 236), rect, new Color(255, 255, 255, 255));
            }
            else
            {
                Textures.draw(MenuAtlas.Texture, new Point(252, 236), rect, new Color(255, 255, 255, 150));
            }
            // The buy option and its backing image exist only in trial mode, so selection index 2
            // is drawn only then.
            if(Guide.IsTrialMode == true)
            {
                rect = this.MenuAtlas.GetSourceRectangle("buybackground");
                Textures.draw(MenuAtlas.Texture, new Point(250, 275), rect);
                rect = this.MenuAtlas.GetSourceRectangle("mmbuy");
                if (GamePadMenuSelection == 2)
                {
                    Textures.draw(MenuAtlas.Texture, new Point(253, 275), rect, new Color(255, 255, 255, 255));
                }
                else
                {
                    Textures.draw(MenuAtlas.Texture, new Point(253, 275), rect, new Color(255, 255, 255, 150));
                }

            }
            // The continue prompt is drawn both while it is opening and while it is fully up, so
            // its animation shows during the transition.
            if (this.ContinueGameMenuUp || this.BringingUpContinueGamePrompt)
            {
                ContinueGamePrompt.Animate(cam, new Vector2(240, 160), true);
            }
            

        }
        /// <summary>
        /// The body is empty, so this state adds nothing to the frame.
        /// </summary>
        void SponsorSplashDraw()
        {

        }

        /// <summary>
        /// Shows the centred company logo, then fades to black with the same 0.05-per-frame step as
        /// the credits. When the fade finishes it sets GameState to MenuTitleScreen directly rather
        /// than going through DoScreenTransition.
        /// </summary>
        void CompanySplashDraw()
        {
            MenuBackground.Draw(cam);

            DRRectangle rect = this.MenuAtlas.GetSourceRectangle("company");
            Textures.draw(MenuAtlas.Texture, new Point(240 - (int)rect.Width / 2, 160 - (int)rect.Height / 2), rect);

            Textures.end();
            Textures.begin();
            if (MenuFade == true)
            {
                Textures.fadeScreen(new Color(0, 0, 0, (int)(byte)(DataRegistry.AlphaFade * 255)), 480, 320);
                DataRegistry.AlphaFade += 0.05f;
                if (DataRegistry.AlphaFade >= 1.0f)
                {
                    MenuFade = false;
                    DataRegistry.DeltaCount = 0;
                    GameState = MenuTitleScreen;
                }

            }
        }
        #endregion
        #region Time Handler
        /// <summary>
        /// Converts a millisecond count to whole seconds from the minutes and seconds parts only.
        /// Whole hours are split off and left out of the result, and leftover milliseconds are
        /// truncated. For example, 95,300 ms gives 1 minute 35 s, returning 95, while 3,725,500 ms
        /// gives 1 h 2 min 5 s, returning 125.
        /// </summary>
        int time_to_int(uint time_to_convert)
        {
            uint hours = time_to_convert / 3600000;
            uint rest = time_to_convert - (hours * 3600000);
            uint minutes = rest / 60000;
            rest -= (minutes * 60000);
            uint seconds = rest / 1000;
            rest -= (seconds * 1000);
            return (int)(seconds + minutes * 60);
        }
        #endregion
        /// <summary>
        /// Draws one gameplay frame back to front: parallax backgrounds, background creatures,
        /// background platforms, the tile map, foreground platforms, player and guns, shield,
        /// foreground creatures, effects, shots, floating scores, the HUD, then the full-screen
        /// flashes and menus. It also consumes the EndLevel and StartLevel flags and adds the
        /// mission bonus once.
        /// </summary>
        void MainGameDraw()
        {
            background.Draw(cam);
            background1.Draw(cam);
            background2.Draw(cam);

            // Creatures whose BackgroundRender returns true are drawn here so platforms and tiles
            // cover them. The rest are drawn later, after the player.
            for (int i = 0; i < tileMap.Creatures.Count; i++)
            {
                var robot = tileMap.Creatures[i];
                if (robot.BackgroundRender() == true)
                {
                    robot.Draw(cam);
                }
            }
            for (int i = 0; i < tileMap.PlatformCount; i++)
            {
                var plat = tileMap.Platforms[i];
                if (plat.NoRender == false && plat.IsBackground == true)
                {
                    // Background platforms are drawn only when within 640 pixels horizontally of
                    // the bot. With the bot at x = 1000, a platform at 1700 is skipped because
                    // 1700 > 1640.
                    if (!(Bot.Position.X - 640 > plat.Location.X || plat.Location.X > Bot.Position.X + 640))
                    {
                        DRRectangle rect = ThemeAtlas.GetSourceRectangle(plat.TextureName);
                        // World coordinates become screen coordinates by subtracting the camera
                        // position.
                        Textures.draw(ThemeAtlas.Texture, new Point(plat.Location.X - cam.position.X, plat.Location.Y - cam.position.Y), rect);
                    }
                }
            }
            // The flush around the tile map keeps it layered above the background platforms and
            // below the foreground ones.
            Textures.end();
            Textures.begin();
            tileMap.Draw(cam, 480, 320);
            Textures.end();
            Textures.begin();
            for (int i = 0; i < tileMap.PlatformCount; i++)
            {
                var plat = tileMap.Platforms[i];
                if (plat.NoRender == false && plat.IsBackground == false)
                {
                    // Foreground platforms use ScreenW rather than 640 as the horizontal culling
                    // distance around the bot.
                    if (!(Bot.Position.X - ScreenW > plat.Location.X || plat.Location.X > Bot.Position.X + ScreenW))
                    {
                        DRRectangle rect = ThemeAtlas.GetSourceRectangle(plat.TextureName);
                        Textures.draw(ThemeAtlas.Texture, new Point(plat.Location.X - cam.position.X, plat.Location.Y - cam.position.Y), rect);
                    }
                }

            }
            // The player is always drawn when not invulnerable. While invulnerable it is drawn
            // only on even DeltaCount frames, which makes it flicker, and it is not drawn at all
            // while also dying.
            if (PlayerInvunerable == false || (PlayerInvunerable == true && DataRegistry.DeltaCount % 2 == 0 && isDieing == false))
            {
                // PlayerGunBehind swaps the layering of the two gun sprites around the body. In
                // this branch the first gun goes under the body and the upgraded gun over it; the
                // else branch reverses them. Both guns are hidden while attacking, dying,
                // respawning, at level start or on a flyer level. The second gun appears only when
                // WeaponUpgraded is set.
                if (PlayerGunBehind == true)
                {
                    if (Bot.Alive == true)
                    {
                        if (IsAttacking == false && isDieing == false && isRespawning == false && StartLevel == false && IsFlyerLevel == false)
                        {
                            BotGunAnims.Animate(cam, new Vector2(Bot.Position.X, Bot.Position.Y + Anims.GetPartYOffset()));
                        }
                        Anims.Animate(cam, Bot.Position);
                        if (DataRegistry.WeaponUpgraded == true && IsAttacking == false && isDieing == false && isRespawning == false && StartLevel == false && IsFlyerLevel == false)
                        {
                            BotGunAnims2.Animate(cam, new Vector2(Bot.Position.X, Bot.Position.Y + Anims.GetPartYOffset()));
                        }
                    }
                }
                else
                {
                    if (Bot.Alive == true)
                    {
                        if (DataRegistry.WeaponUpgraded == true && IsAttacking == false && isDieing == false && isRespawning == false && StartLevel == false && IsFlyerLevel == false)
                        {
                            BotGunAnims2.Animate(cam, new Vector2(Bot.Position.X, Bot.Position.Y + Anims.GetPartYOffset()));
                        }
                        Anims.Animate(cam, Bot.Position);
                        if (IsAttacking == false && isDieing == false && isRespawning == false && StartLevel == false && IsFlyerLevel == false)
                        {
                            BotGunAnims.Animate(cam, new Vector2(Bot.Position.X, Bot.Position.Y + Anims.GetPartYOffset()));
                        }
                    }
                }
            }
            if (DataRegistry.HasShieldUp == true)
            {
                // The shield follows the bot's animated part offset and sits 3 pixels higher.
                ShieldAnims.Animate(cam, new Vector2(Bot.Position.X, Bot.Position.Y - 3 + Anims.GetPartYOffset()));
            }

            for (int i = 0; i < tileMap.Creatures.Count; i++)
            {
                var robot = tileMap.Creatures[i];
                // DrawForeGround runs for every creature, including those already drawn in the
                // background pass.
                robot.DrawForeGround(cam);
                if (robot.BackgroundRender() == false)
                {
                    robot.Draw(cam);
                }

            }

            Vector2 location = Vector2.Zero;
            location.X = BeamExplosionLocation.X;
            location.Y = BeamExplosionLocation.Y;

            // The beam explosion animation is advanced and drawn each frame at
            // BeamExplosionLocation.
            BeamExplosionAnimation.Animate(cam, location);

            for (int i = 0; i < MyBotShots.Count; i++)
            {
                // Only live shots are drawn; dead entries stay in the list and are skipped.
                if (MyBotShots[i].Alive == true)
                {
                    MyBotShots[i].ShotAnimation.Animate(cam, new Vector2(MyBotShots[i].Location.X, MyBotShots[i].Location.Y));
                }
            }


            DataRegistry.ScoreDisplayEngine.DrawFloatingScores(cam);


            for (int i = 0; i < BotAttackExplosions.Count; i++)
            {
                BotAttackExplosions[i].Draw(cam);
            }

            // The active terminal's message is hidden while a result menu or the pause menu is up,
            // or while the level is ending.
            if (DataRegistry.LastActiveTerminal != null && MissionFailedMenuUp == false && MissionPassedMenuUp == false && EndLevel == false && PauseMenuUp == false)
            {
                DataRegistry.LastActiveTerminal.DrawMsg(cam);
            }

            DrawHud();

            // The "d6" format pads the score to at least six digits, so 1234 shows as 001234.
            // Longer numbers are shown in full.
            DataRegistry.hudfont.DrawText(string.Format("{0:d6}", DataRegistry.Score.GetScore()), new Vector2(5, 35), new Color(255, 255, 255, 255));
            DRRectangle livesIcon = ThemeAtlas.GetSourceRectangle("bot_right");
            Textures.draw(ThemeAtlas.Texture, new Point((int)(22 - livesIcon.Width / 2), (int)(302 - livesIcon.Height / 2)), livesIcon);

            // The lives count is shown only when Lifes is zero or more; the icon is drawn either
            // way.
            if (DataRegistry.Lifes >= 0)
            {
                DataRegistry.hudfont.DrawText("x " + DataRegistry.Lifes, new Vector2(40, 288), new Color(255, 255, 255, 255));
            }


            // InitLevel receives false when the success menu is up and true otherwise.
            if (EndLevel == true)
            {
                if (MissionSuccessMenuUp == true)
                {
                    InitLevel(false);
                }
                else
                {
                    InitLevel(true);
                }

            }
            // StartLevel is handled once. It is cleared, the start time is taken from total game
            // time in milliseconds, and elapsedTime is reset. On a non-flyer level the player
            // respawns at the active checkpoint.
            if (StartLevel == true)
            {
                StartLevel = false;
                startTime = (uint)time.TotalGameTime.TotalMilliseconds;
                if (IsFlyerLevel == false)
                {
                    isRespawning = true;
                    DataRegistry.ActiveCheckPoint.StartRespawn();
                }
                elapsedTime = 0;
            }
            // This flush lets the white flashes and menus cover every layer drawn above.
            Textures.end();
            Textures.begin();
            // The white flash fades out: AlphaFade drops by 0.02 per frame, about 50 frames from
            // 1.0. It is then reset to 1.0 for the next flash. The power core flash shares
            // AlphaFade, so if both flags are set in one frame it drops 0.04.
            if (DataRegistry.HitMine == true)
            {
                Textures.fadeScreen(new Color(255, 255, 255, (int)(byte)(DataRegistry.AlphaFade * 255)), ScreenW, ScreenH);
                DataRegistry.AlphaFade -= 0.02f;
                if (DataRegistry.AlphaFade <= 0)
                {
                    DataRegistry.HitMine = false;
                    DataRegistry.AlphaFade = 1.0f;
                }
            }
            if (DataRegistry.PowerCoreDestroyed == true)
            {
                Textures.fadeScreen(new Color(255, 255, 255, (int)(byte)(DataRegistry.AlphaFade * 255)), ScreenW, ScreenH);
                DataRegistry.AlphaFade -= 0.02f;
                if (DataRegistry.AlphaFade <= 0)
                {
                    DataRegistry.PowerCoreDestroyed = false;
                    DataRegistry.AlphaFade = 1.0f;
                    // Finishing the power core flash is what raises the mission success menu.
                    MissionSuccessMenuUp = true;

                }
            }


            if (DataRegistry.PAUSED == true)
            {
                // The pause, failed and passed menus are centred on the screen.
                PauseMenu.Animate(cam, new Vector2(ScreenW / 2, ScreenH / 2), true);

            }

            if (BringingUpMissionFailedMenu == true || MissionFailedMenuUp == true)
            {
                FailedMenu.Animate(cam, new Vector2(ScreenW / 2, ScreenH / 2), true);
            }
            if (BringingUpMissionPassedMenu == true || MissionPassedMenuUp == true)
            {

                // Draws the mission tally. Every figure uses the passed menu's alpha so the
                // numbers fade in with the panel.
                PassedMenu.Animate(cam, new Vector2(ScreenW / 2, ScreenH / 2), true);
                //diamonds
                int diamondScore = 0;
                // The 2000-point diamond bonus needs the collected count to equal the level's
                // diamond count exactly.
                if (LevelDiamondCount == DataRegistry.LevelDiamondsCollected)
                {
                    diamondScore = 2000;
                }
                DataRegistry.font8x.DrawText("" + diamondScore.ToString(), new Vector2(417, 115), new Color(255, 255, 255, (int)(byte)(PassedMenu.GetAlpha() * 255)), true);

                // TimeBonus stays 0 when the time limit is passed, so the total below only ever
                // adds a time bonus the player earned.
                int TimeBonus = 0;
                // The time bonus is 10 points per second under 120 seconds. A 95-second clear
                // gives (120 − 95) × 10 = 250, and 120 seconds or more gives 0.
                int ElapsedTime = time_to_int(elapsedTime);
                if (120 - ElapsedTime > 0)
                {
                    TimeBonus = (120 - ElapsedTime) * 10;
                    DataRegistry.font8x.DrawText("" + TimeBonus.ToString(), new Vector2(417, 129), new Color(255, 255, 255, (int)(byte)(PassedMenu.GetAlpha() * 255)), true);

                }
                else
                {
                    DataRegistry.font8x.DrawText("0", new Vector2(417, 129), new Color(255, 255, 255, (int)(byte)(PassedMenu.GetAlpha() * 255)), true);
                }

                //life bonus
                // Each remaining life is worth 2000: 3 lives give 6000. A negative Lifes value
                // would make this bonus negative and lower the total.
                int LifeBonus = DataRegistry.Lifes * 2000;
                DataRegistry.font8x.DrawText("" + LifeBonus.ToString(), new Vector2(417, 143), new Color(255, 255, 255, (int)(byte)(PassedMenu.GetAlpha() * 255)), true);

                // A perfect play adds a flat 20000.
                int PerfectPlayBonus = 0;
                if (PerfectPlay == true)
                {
                    PerfectPlayBonus = 20000;
                }
                DataRegistry.font8x.DrawText("" + PerfectPlayBonus.ToString(), new Vector2(417, 157), new Color(255, 255, 255, (int)(byte)(PassedMenu.GetAlpha() * 255)), true);
                // For example, all diamonds, 95 seconds, 3 lives and no perfect play give 2000 +
                // 250 + 6000 + 0 = 8250.
                int TotalScore = diamondScore + TimeBonus + LifeBonus + PerfectPlayBonus;

                // This block runs every frame while the menu is shown. ScoreAdded stays true after
                // the first frame, so the total is added to the score only once.
                if (ScoreAdded == false)
                {
                    DataRegistry.Score.AddScore(TotalScore);
                    ScoreAdded = true;
                }
                DataRegistry.font8x.DrawText("" + TotalScore.ToString(), new Vector2(417, 171), new Color(255, 255, 255, (int)(byte)(PassedMenu.GetAlpha() * 255)), true);
                // The running score shown here already includes this mission's total.
                DataRegistry.font8x.DrawText("" + DataRegistry.Score.GetScore().ToString(), new Vector2(417, 195), new Color(255, 255, 255, (int)(byte)(PassedMenu.GetAlpha() * 255)), true);


            }


        }
        /// <summary>
        /// Draws the level select screen with one frame per level in a row, 80 pixels apart. Ship 0
        /// has 2 levels starting at x = 198 (198, 278). Other ships have 5 starting at x = 78 (78,
        /// 158, 238, 318, 398). LevelSelectFrames must hold at least five entries.
        /// </summary>
        void LevelSelectDraw()
        {

            MenuBackground.Draw(cam);
            MenuBackground2.Draw(cam);
            LevelSelectAnims.Animate(cam, new Vector2(240, 160), true);
            LevelNumbersAnims.Animate(cam, new Vector2(225, 130), true);
            Vector2 loc = Vector2.Zero;
                if (DataRegistry.SelectedShip == 0)
                {
                    loc.X = 198;
                    loc.Y = 223;
                }
                else
                {
                    loc.X = 78;
                    loc.Y = 223;
                }
           
  
            int NumberOfLevels = 5;
            if (DataRegistry.SelectedShip == 0)
            {
                NumberOfLevels = 2;
            }
            for (int i = 0; i < NumberOfLevels; i++)
            {
                LevelSelectFrames[i].Animate(cam, loc, true);
                loc.X += 80;
            }
            //launch button
            DRRectangle rect = this.MenuAtlas.GetSourceRectangle("abutton");
            // The launch and back buttons use the same 30-pixel label offset from their icons.
            Textures.draw(MenuAtlas.Texture, new Point(120, 280), rect);
            DataRegistry.font8x.DrawText("Launch", new Vector2(150, 289), new Color(255, 255, 255, 255));
            rect = this.MenuAtlas.GetSourceRectangle("bbutton");
            Textures.draw(MenuAtlas.Texture, new Point(10, 280), rect);
            DataRegistry.font8x.DrawText("Back", new Vector2(40, 289), new Color(255, 255, 255, 255));

        }

    }
}
