/*
 * Draws one parallax background layer cut from a named region of a sprite sheet, wrapped so it
 * repeats across a 640-pixel-wide screen. The constructor looks up the region, and Update advances
 * an internal offset only when auto-scroll is on. Draw takes the scroll from the camera position
 * or from that offset, times the layer's ratio, and blits the region in two pieces side by side.
 */
using System;
using NorriNex;
using Microsoft.Xna.Framework;

namespace RobotRiot
{
    public class Layer
    {
        private NorriNex.SpriteSheet sheet; //reference to larger spritesheet
        private NorriNex.DRRectangle SheetLocation;
        /// <summary>
        /// Working source rectangle, rewritten on each Draw for both pieces.
        /// </summary>
        private NorriNex.DRRectangle ReducedBlit;
        private float speedx,speedy;
        private bool AutoScroll;
        private float AutoScrollSpeed;
        /// <summary>
        /// Accumulated auto-scroll offset in pixels, used in place of the camera X when AutoScroll
        /// is set.
        /// </summary>
        private int AutoX;

        public Layer(NorriNex.SpriteSheet tex,string texname,float scrollratex,float scrollratey,bool autoscroll,float autoscrollspeed)
        {
            speedx = scrollratex;
            speedy = scrollratey;
            sheet = tex;

            SheetLocation = tex.GetSourceRectangle(texname);
            ReducedBlit = new NorriNex.DRRectangle(SheetLocation.X, SheetLocation.Y, SheetLocation.Width, SheetLocation.Height);

            AutoScroll = autoscroll;
            AutoScrollSpeed = autoscrollspeed;
            AutoX = 0;
        }

        public void Update()
        {
            if (AutoScroll)
            {
                // The speed is cut to a whole number on each step, so 1.7 advances 1 pixel per
                // update and any speed between -1 and 1 never moves.
                AutoX += (int)AutoScrollSpeed;
            }
        }

        public void Draw(Camera cam)
        {
            Point drawPos = new Point(0, 0);
            int layerWidth = (int)SheetLocation.Width;
            int layerHeight = (int)SheetLocation.Height;

            float floatscrollx;

            if (AutoScroll == false)
                floatscrollx = (int)(cam.position.X * speedx);
            else
                floatscrollx = (int)(AutoX * speedx);

            // Wraps the scroll into one layer width; e.g. camera X 1000, ratio 0.5 and width 640
            // give 500, no whole wraps, and floatscrollx = -500.
            int scrollcamposxprocessed = (int)(floatscrollx / layerWidth);
            floatscrollx = ((floatscrollx / layerWidth) - scrollcamposxprocessed) * (layerWidth * -1);


            drawPos.X = 0;

            float floatscrolly;

            if(AutoScroll==false)
                floatscrolly = (int)(cam.position.Y * speedy);
            else
                floatscrolly = (int)(0f * speedy);

            // Vertical scroll wraps the same way but only crops the source, and with auto-scroll
            // it is always 0.
            int scrollcamposyprocessed = (int)(floatscrolly / layerHeight);
            floatscrolly = ((floatscrolly / layerHeight) - scrollcamposyprocessed)* -layerHeight;


            // In the example the first piece starts 500 pixels into the region and is 140 wide,
            // drawn at screen x 0.
            ReducedBlit.X = (int)(SheetLocation.X + floatscrollx * -1);
            ReducedBlit.Width = (int)(SheetLocation.Width - Math.Abs(floatscrollx));

            ReducedBlit.Y = (int)(SheetLocation.Y + (floatscrolly) * -1); ;
            ReducedBlit.Height = (int)(SheetLocation.Height - Math.Abs(floatscrolly));

            Textures.draw(sheet.Texture, drawPos, ReducedBlit);


            drawPos.X = (int)ReducedBlit.Width;
            ReducedBlit.X = SheetLocation.X;
            // The second piece restarts at the region's left edge just after the first and fills
            // the rest of the 640-pixel screen (500 wide in the example).
            ReducedBlit.Width = 640 - ReducedBlit.Width;

            Textures.draw(sheet.Texture, drawPos, ReducedBlit);

        }
        

    }
}
