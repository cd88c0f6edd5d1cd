/*
 * A short-lived text popup that rises, fades and then expires, drawn relative to a camera. Init or
 * InitString arms an instance and restarts its counters, so one object can be reused; Update then
 * runs once per tick and Draw reads the position and alpha it leaves. The text rises 1 pixel on
 * each of the first 15 updates, starts fading by 0.05 on the 22nd update and reaches zero over 20
 * updates, while Alive turns false once Count passes Duration.
 */
using Microsoft.Xna.Framework;
using NorriNex;
namespace RobotRiot.Misc
{
    public class FloatingScore
    {
        public bool Alive;
        string Score;
        Vector2 Location; // screen location only.
        Vector2 TempLoc; // for drawing calcs.
        int Duration;
        int Count;
        int LocationIncrement;
        float Alpha;

        public FloatingScore()
        {
            Alive = false;
            Alpha = 1.0f;
            Count = 0;
            LocationIncrement = 0;
        }

        /// <summary>
        /// The Point is copied into the float Location, and every counter restarts so a spent popup
        /// can be armed again.
        /// </summary>
        public void InitString(string text, Point location, int duration)
        {
            Score = text;
            Location.X = location.X;
            Location.Y = location.Y;
            Duration = duration;
            Count = 0;
            LocationIncrement = 0;
            Alive = true;
            Alpha = 1;
        }

        public void Init(int score, Point location, int duration)
        {
            Score = score.ToString();
            Location.X = location.X;
            Location.Y = location.Y;
            Duration = duration;
            Count = 0;
            LocationIncrement = 0;
            Alive = true;
            Alpha = 1;
        }

        public void Update()
        {
            if (LocationIncrement < 15)
            {
                Location.Y -= 1;
            }
            if (LocationIncrement > 20)
            {
                Alpha -= 0.05f;
            }
            if (Alpha < 0.0f)
            {
                Alpha = 0.0f;
            }
            LocationIncrement++;
            Count++;
            if (Count > Duration)
            {
                Alive = false;
            }
            
        }
        public void Draw(Camera cam)
        {
            if (!Alive)
            {
                return;
            }
            int width = DataRegistry.scorefont.MeasureString(Score);

            // Subtracting half the measured width centres the text on Location, and subtracting
            // the camera position turns the world point into a screen point; width 30 at X 100
            // with camera X 40 draws at 45.
            TempLoc.X = Location.X - (width / 2) - cam.position.X;
            TempLoc.Y = Location.Y - cam.position.Y;

            if (LocationIncrement < 20)
            {
                DataRegistry.scorefont.DrawText(Score, TempLoc, new Color(255, 255, 255, 255));
            }
            else
            {
                DataRegistry.scorefont.DrawText(Score, TempLoc, new Color(255, 255, 255, (int)(Alpha * 255.0f)));
            }
        }
    }
}
