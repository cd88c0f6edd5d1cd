/*
 * A one-shot switch that fires a map event when a player attack hits it. The first hit marks it
 * switched and plays an explode animation. When that animation finishes, the callback sets the
 * event, shows the off state and looks for a camera destination with the same event ID to start a
 * camera scroll toward it. If no such destination exists, the scroll is marked done. A fresh reset
 * clears the event and restores the on state.
 */
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Misc;
using RobotRiot.Tile_Engine;

namespace RobotRiot
{
    public class RedSwitch : Creature
    {
        OdinAnimationSet SwitchAnimation;
        OdinAnimationSet SwitchGlowAnimation;

        DRRectangle myRect;
        bool HasBeenSwitched;
        int EventID;

        bool IsDieing;

        public RedSwitch(SpriteSheet tex, Vector2 position, int eventid) : base (tex, position, Vector2.Zero, 0) 
        {
            ThemeAtlas = tex;
            HasBeenSwitched = false;
            EventID = eventid;
            Alive = true;
            SwitchAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\Switches", tex, new OdinAnimationSet.AnimationFinishedCallBack(this.AnimationFinished), new OdinAnimationSet.AnimationEventCallBack(this.AnimationEvent));
            SwitchAnimation.SetAnimation("redon", true);
            SwitchGlowAnimation = OdinAnimationSet.LoadAnimationSet("Data\\Animations\\SwitchGlow", tex, null, null);
            SwitchGlowAnimation.SetAnimation("idle", true);
            // The hit box is fixed at construction as 32 by 32 centred on the starting position,
            // and later position changes do not move it.
            myRect.X = (int)Position.X - 16;
            myRect.Y = (int)Position.Y - 16;
            myRect.Width = 32;
            myRect.Height = 32;
            IsDieing = false;
        }

        void AnimationFinished()
        {
            // Acts only after a hit has set IsDieing; otherwise the finished callback does
            // nothing.
            if (IsDieing == true)
            {
                DataRegistry.CurrentTileMap.SetEvent(EventID);
                SwitchAnimation.SetAnimation("redoff", true);
                // Only the first matching destination is used; its position becomes the scroll
                // target and the camera's event counter restarts.
                for (int a = 0; a < DataRegistry.CurrentTileMap.Creatures.Count; a++)
                {
                    if (DataRegistry.CurrentTileMap.Creatures[a] is CameraEventDestination)
                    {
                        CameraEventDestination destination = (CameraEventDestination)DataRegistry.CurrentTileMap.Creatures[a];
                        if (destination.EventID == EventID)
                        {
                            DataRegistry.EventDestination.X = (int)destination.Position.X;
                            DataRegistry.EventDestination.Y = (int)destination.Position.Y;
                            DataRegistry.DoEventScroll = true;
                            DataRegistry.MainCamera.EventCount = 0;
                            DataRegistry.EventScrollDone = false;
                            return;
                        }
                    }
                }
                // With no matching destination, the scroll is flagged finished immediately instead
                // of waiting for a scroll.
                DataRegistry.EventScrollDone = true;
                DataRegistry.DoEventScroll = false;
            }
        }

        void AnimationEvent(OdinAnimationSet animation, OdinEvent e)
        {
            // An animation event named dohit plays the hit effect on the switch's own animation.
            if (e.name == "dohit")
            {
                SwitchAnimation.SetTakeHit();
            }
        }

        public override void Draw(Camera cam)
        {
            // The glow is drawn only until the switch has been hit.
            if (!HasBeenSwitched)
            {
                SwitchGlowAnimation.Animate(cam, Position);
            }
            SwitchAnimation.Animate(cam, Position);
        }
        public override bool HandlePlayerAttackCollision(DRRectangle rect, bool fresh, float velocity, int dmg)
        {

            bool val = Collisions.BoundingBoxCheck(rect, myRect);
            if (val == true)
            {
                // Later hits still report overlap, so attacks stop on the switch, but they change
                // nothing.
                if (HasBeenSwitched == false)
                {
                    HasBeenSwitched = true;
                    IsDieing = true;
                    SwitchAnimation.SetAnimation("redexplode", false);
                    
                }
            }
            return val;
        }

        /// <summary>
        /// Only a fresh reset rearms the switch and clears its map event; a non-fresh reset keeps
        /// it switched.
        /// </summary>
        public override void Reset(bool fresh)
        {
            if (fresh == true)
            {
                HasBeenSwitched = false;
                DataRegistry.CurrentTileMap.ClearEvent(EventID);
                SwitchAnimation.SetAnimation("redon", true);
                Alive = true;
                IsDieing = false;
            }
        }

        public override void UpdateCreature(Sprite player)
        {
            SwitchAnimation.Update();
            SwitchGlowAnimation.Update();
        }
    }
}
