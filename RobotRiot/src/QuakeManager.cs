/*
 * Wraps one Quake, letting callers raise its strength, reset it to zero and advance it once per
 * Update call.
 */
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
    public class QuakeManager
    {
        public QuakeManager()
        {
            quake = new Quake();
        }

        public Quake quake;

        public void Update()
        {
            quake.Update();
        }

        public void EndQuake()
        {
            quake.val = 0;
        }

        /// <summary>
        /// This only ever raises val: a call with 0.3f while val is 0.5f changes nothing, and
        /// EndQuake is the only way to lower it.
        /// </summary>
        public void SetQuake(float val)
        {
            if (quake.val < val)
                quake.val = val;
        }
    }
}
