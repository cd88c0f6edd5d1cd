/*
 * A motionless marker creature that only carries an event number given at construction; its update
 * does nothing, so other code can find it by EventID.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using NorriNex;
using RobotRiot.Misc;

namespace RobotRiot
{
    public class CameraEventDestination : Creature
    {
        public int EventID;

        public CameraEventDestination(SpriteSheet tex, Vector2 position, int eventid)
            : base(tex, position, Vector2.Zero, 0)
        {
            EventID = eventid;
        }

        public override void UpdateCreature(Sprite player)
        {
        }
    }
}
