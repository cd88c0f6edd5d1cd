/*
 * Runs a wall terminal whose position and message are read from a level stream. It fades a text
 * panel in while the player's box overlaps the terminal and fades it out after the player leaves.
 * HandlePlayerCollision sets the show and remove flags, DrawMsg advances the fade and draws the
 * panel, and UpdateCreature swaps the terminal's screen sprite after a random delay.
 */
using NorriNex;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using RobotRiot.Misc;

namespace RobotRiot
{
    /// <summary>
    /// A wall terminal that shows a message while the player stands near it
    /// </summary>
    public class MsgTerminal : Creature
    {
        /// <summary>
        /// World-space box of 47 by 45 pixels around Position, fixed at construction.
        /// </summary>
        private DRRectangle CollisionRectangle;
        private bool IsShowingMsg = false;
        private string Message;

        private int MyScreen = 0;
        private int TerminalCount = 0;
        private int TerminalChangeDelay = 0;

        /// <summary>
        /// Set when the player leaves while the message is showing; DrawMsg keeps drawing and
        /// fading until the alpha reaches zero, then clears it.
        /// </summary>
        private bool RemoveMessage = false;
        /// <summary>
        /// Opacity of the panel and text, from 0 to about 0.7, changed by 0.05 on each DrawMsg
        /// call.
        /// </summary>
        private float MsgAlpha = 0;
        

        public override bool BackgroundRender()
        {
            return true;
        }

        /// <summary>
        /// Reads, in this order, the X and Y position as 32-bit ints, a character count, and that
        /// many message characters, so the stream must be laid out the same way.
        /// </summary>
        public MsgTerminal(SpriteSheet tex, System.IO.BinaryReader br)
            : base(tex, Vector2.Zero, Vector2.Zero, 0)
        {
            int x = br.ReadInt32();
            int y = br.ReadInt32();
            Position.X = x;
            Position.Y = y;

            MsgAlpha = 0.10f;

            ThemeAtlas = tex;

            int charCount = br.ReadInt32();
            char[] chars = br.ReadChars(charCount);
            Message = new string(chars);

            IsShowingMsg = false;
            RemoveMessage = false;
            Alive = true;

            CollisionRectangle.X = (int)Position.X - 23;
            CollisionRectangle.Y = (int)Position.Y - 22;
            CollisionRectangle.Width = 47;
            CollisionRectangle.Height = 45;

            TerminalChangeDelay = DataRegistry.Rand.Next(200) + 150;
            MyScreen = 0;
        }

        /// <summary>
        /// An overlap shows the message, cancels any fade-out, restarts a fully faded panel at 0.10
        /// opacity and records this terminal as DataRegistry.LastActiveTerminal. The first check
        /// without overlap starts the fade-out. The method always returns false.
        /// </summary>
        public override bool HandlePlayerCollision(DRRectangle rect)
        {
            if (Collisions.BoundingBoxCheck(CollisionRectangle, rect))
            {
                IsShowingMsg = true;
                RemoveMessage = false;
                if (MsgAlpha <= 0f)
                {
                    MsgAlpha = 0.10f;
                }
                DataRegistry.LastActiveTerminal = this;
            }
            else if (IsShowingMsg)
            {
                IsShowingMsg = false;
                RemoveMessage = true;
            }
            return false;
        }

        /// <summary>
        /// Counts updates; once the count passes the current delay, picks a new screen and a new
        /// random delay, so the screen changes at irregular intervals.
        /// </summary>
        public override void UpdateCreature(Sprite player)
        {
            if (TerminalCount > TerminalChangeDelay)
            {
                MyScreen = DataRegistry.Rand.Next(3);
                TerminalCount = 0;
                TerminalChangeDelay = DataRegistry.Rand.Next(200) + 150;
            }

            TerminalCount++;
        }

        public void DrawMsg(Camera cam)
        {
            if (IsShowingMsg || RemoveMessage)
            {
                DRRectangle bgsrc = DRRectangle.Empty;
                // The panel size follows the measured text width: under 128 uses the smallest
                // panel, under 200 the small one, under 300 the medium one, and anything wider the
                // big one.
                int width = DataRegistry.font10x.MeasureString(Message);

                if (width < 128)
                {
                    bgsrc = ThemeAtlas.GetSourceRectangle("panel_smallest");
                }
                else if (width < 200)
                {
                    bgsrc = ThemeAtlas.GetSourceRectangle("panel_small");
                }
                else if (width < 300)
                {
                    bgsrc = ThemeAtlas.GetSourceRectangle("panel_med");
                }
                else
                {
                    bgsrc = ThemeAtlas.GetSourceRectangle("panel_big");
                }

                // Fading is driven by drawing, so its speed follows the draw rate; starting from
                // 0.10, it takes about twelve calls to reach 0.7.
                if (RemoveMessage == false)
                {
                    if (MsgAlpha < 0.7)
                    {
                        MsgAlpha += 0.05f;
                    }
                }

                if (RemoveMessage)
                {
                    MsgAlpha -= 0.05f;
                    if (MsgAlpha <= 0)
                    {
                        RemoveMessage = false;
                        MsgAlpha = 0;
                    }
                }

                Point pnl_pos = Point.Zero;
                pnl_pos.X = (int)(Position.X - (bgsrc.Width * 0.5) - cam.position.X);

                // The panel sits 102.5 pixels above Position; the text is placed 26 pixels below
                // the panel's top and centred on Position.X.
                pnl_pos.Y = (int)(Position.Y - 22.5 - 80D - cam.position.Y);

                // Alpha is scaled to 0..255 for the tint, so 0.7 gives 178.
                Textures.draw(ThemeAtlas.Texture, pnl_pos, bgsrc, new Color(255, 255, 255, (int)(byte)(MsgAlpha * 255)));

                int center = (int)(Position.X - (width * 0.5) - cam.position.X);
                DataRegistry.font10x.DrawText(Message,
                                              new Vector2(center, (float)pnl_pos.Y + 26),
                                              new Color(255, 255, 255, (int)(byte)(MsgAlpha * 255)));
            }
        }

        public override void Draw(Camera cam)
        {
            Point loc = Point.Zero;
            loc.X = (int)Position.X - cam.position.X;
            loc.Y = (int)Position.Y - cam.position.Y;

            DRRectangle src = DRRectangle.Empty;

            if (MyScreen == 0)
            {
                src = ThemeAtlas.GetSourceRectangle("msgterminal");
            }
            else if (MyScreen == 1)
            {
                src = ThemeAtlas.GetSourceRectangle("msgterminal2");
            }
            else if (MyScreen == 2)
            {
                src = ThemeAtlas.GetSourceRectangle("msgterminal3");
            }
            else if (MyScreen == 3)
            {
                src = ThemeAtlas.GetSourceRectangle("msgterminal4");
            }

            // The chosen screen sprite is centred on Position.
            loc.X = loc.X - (int)(src.Width * 0.5f);
            loc.Y = loc.Y - (int)(src.Height * 0.5f);
            Textures.draw(ThemeAtlas.Texture, loc, src);
        }
    }
}
