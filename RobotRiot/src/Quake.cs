using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using NorriNex;

namespace RobotRiot
{
    //A Quake is when everything on X,Y on the screen is moved slightly off axis.
    public class Quake
    {
        //This value of quake should be a little over the time in seconds to shake 
        //Eg If it should be shakey for .2 seconds then value should start there
        public float val;

        public Quake()
        {
            val = 0.0f;
        }

        public Vector2 QuakeVector()
        {
            if (this.val <= 0.0f)
                return Vector2.Zero;

            Vector2 shake = new Vector2();
            // Each axis falls between -val and val times 10, so the shake is around the centre.
            // For example val 0.2 gives -2 to 2 pixels.
            shake.X = (float)((DataRegistry.Rand.NextDouble() * (this.val - -this.val)) - this.val) * 10;
            shake.Y = (float)((DataRegistry.Rand.NextDouble() * (this.val - -this.val)) - this.val) * 10;
            return shake;
            
        }

        //To be called every frame
        public void Update()
        {
            //The 33 is just a made up number. Basically I can eaisly change speed later
            //Eg. if number to low it won't register when it's over
            if (this.val > 0.0f)
                this.val -= 1.0f * (33/1000.0f);
            // Clamped at zero so QuakeVector returns zero once the shake is over.
            if (this.val < 0.0f)
                this.val = 0.0f;
        }
    }

}
