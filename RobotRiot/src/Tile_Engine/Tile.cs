/*
 * Plain data for the tile engine: the walkability kinds, one map cell, and the record of a
 * platform's placement and movement settings.
 */
using System;
using Microsoft.Xna.Framework;

namespace RobotRiot.Tile_Engine
{
    public enum Walkability
    {
        Unknown,
        Solid,
        Platform,
        /// <summary>
        /// Kill is pinned to 4, so no member has value 3 and WallJump is 5. Stored numeric values
        /// depend on this.
        /// </summary>
        Kill = 4,
        WallJump
    }

    public struct Tile
    {
        public int tile_id;
        public Walkability walkable;
        public int animating_index;

        public Tile(Walkability walkable, int tile_id)
        {
            this.walkable = walkable;
            this.tile_id = tile_id;
            // Only this constructor sets animating_index to -1. A default Tile has tile_id 0,
            // Unknown walkability and animating_index 0.
            animating_index = -1;
        }
    }

    /// <summary>
    /// Holds a platform's placement, its two-leg movement settings (speed, delay and acceleration
    /// per leg), running counters and flags, with no behaviour of its own.
    /// </summary>
    public struct PlatformData
    {
        public string TextureName;
        public Point Location;
        public Point InitialLocation;
        public int DistanceTraveled;
        public int MoveSpeed1;
        public int MoveSpeed2;
        public int DistanceToMove;
        public bool Moves;
        public bool VerticalMover;
        public bool OnReturnTrip;
        public int MoveDelay1;
        public int MoveDelayDelta1;
        public int MoveDelay2;
        public int MoveDelayDelta2;
        public int InitialDelay;
        public int InitialDelayDelta;
        public float Acceleration1;
        public float Acceleration2;
        public float Velocity;
        public bool NoJumpThru;
        public bool NoCollison;
        public bool NoRender;
        public bool IsCreature;
        public Int16 CreatureType;
        public NorriNex.DRRectangle CollisionRect;
        public bool IsBackground;
        public bool Centered;
    }
}
