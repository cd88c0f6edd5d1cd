/*
 * Loads shipped purple levels directly through ShippedLevels.Load, without the game loop, and
 * drives single creatures by calling their update and collision methods with hand-made sprites and
 * rectangles. Private fields are read by reflection. DataRegistry statics are set up at the start
 * of a test, and the camera position is restored at the end, because the tests share the game's
 * static state. Each test first asserts that the fixture's Device is not null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Tile_Engine;
using Xunit;

namespace RobotRiot.Tests
{
    /// <summary>
    /// The rules the purple ship's boss fight, key doors and platforms rest on.
    /// </summary>
    [Collection("Game")]
    public class PurpleLevelTests
    {
        private const string BossLevel = @"Data\Levels\purplelevel5";

        private readonly GameFixture fixture;

        public PurpleLevelTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void TheCameraLockerWakesTheBossWhoseDeathFiresEvent100FreesTheCameraAndOpensTheGate()
        {
            Assert.NotNull(fixture.Device);
            TileMap map = ShippedLevels.Load(BossLevel, "Tiles_purple", "ThemePurple");
            DataRegistry.CurrentTileMap = map;
            // Clears lock state that another test may have left set.
            DataRegistry.CameraLock = false;
            DataRegistry.EventScrollDone = false;
            int cameraX = DataRegistry.MainCamera.position.X;
            CameraLocker locker = map.Creatures.OfType<CameraLocker>().Single();
            PurpleBoss boss = map.Creatures.OfType<PurpleBoss>().Single();
            TriggeredGate gate = map.Creatures.OfType<TriggeredGate>().Single();
            FieldInfo state = typeof(PurpleBoss).GetField("MyState", BindingFlags.NonPublic | BindingFlags.Instance);
            // A bot at the arena entrance, standing on the floor (Y = surface - 25).
            Sprite bot = new Sprite(null, new Vector2(505, boss.Position.Y + 20 - 25), Vector2.Zero, 0);

            // Before the locker fires, an update leaves the boss in state 0.
            boss.UpdateCreature(bot);
            Assert.Equal(0, state.GetValue(boss));

            // A 30 by 50 rectangle centred on the bot triggers the locker, setting CameraLock and
            // a lock point.
            locker.HandlePlayerCollision(new DRRectangle(505 - 15, (int)bot.Position.Y - 25, 30, 50));
            Assert.True(DataRegistry.CameraLock);
            // The locked screen holds the boss's hard-coded advance range 545..883 and crosshair
            // range 533..902 (PurpleBoss.cs:991-1091); the bot is held inside it (Game1.PhysicsAndMenuUpdates.cs:635-649).
            int lockX = (int)DataRegistry.CameraLockPoint.X;
            // A lock X from 422 to 533 means a 480 px span starting there covers the whole 533 to
            // 902 range.
            Assert.InRange(lockX, 902 - 480, 533);
            Assert.InRange(boss.Position.X, 545, 883);

            // Updates up to 200 times until the boss reaches state 2, the state in which it can be
            // hit.
            for (int frame = 0; frame < 200 && (int)state.GetValue(boss) != 2; frame++)
            {
                boss.UpdateCreature(bot);
            }
            Assert.Equal(2, state.GetValue(boss));
            // Event 100 stays unset while the boss is alive.
            Assert.False(map.EventIsSet(100));

            // A player shot leaves from the bot's Y + 4 (Game1.ContentAndBullets.cs:163).
            DRRectangle shot = new DRRectangle((int)boss.Position.X - 25, (int)bot.Position.Y + 4, 7, 3);
            // The shot rectangle sits 25 px left of the boss at shot height, and the hit must be
            // accepted.
            Assert.True(boss.HandlePlayerAttackCollision(shot, true, 14, 50));
            // Up to 600 updates let the death sequence run to its end.
            for (int frame = 0; frame < 600 && boss.Alive; frame++)
            {
                boss.UpdateCreature(bot);
            }

            Assert.False(boss.Alive);
            Assert.True(map.EventIsSet(100));
            Assert.False(DataRegistry.CameraLock);
            // The gate, updated with a sprite at X 900, sees event 100 and starts switching off.
            gate.UpdateCreature(new Sprite(null, new Vector2(900, bot.Position.Y), Vector2.Zero, 0));
            Assert.True((bool)typeof(TriggeredGate).GetField("IsSwitchingOff", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gate));
            // Puts the shared camera back where the test found it.
            DataRegistry.MainCamera.position.X = cameraX;
        }

        [Fact]
        public void AKeyOpensItsDoorAndAFreshResetClosesItAgain()
        {
            Assert.NotNull(fixture.Device);
            TileMap map = ShippedLevels.Load(@"Data\Levels\purplelevel1", "Tiles_purple", "ThemePurple");
            KeyCode key = map.Creatures.OfType<KeyCode>().Single();
            KeyDoorPurple door = map.Creatures.OfType<KeyDoorPurple>().Single();
            // The player sprite stands 12 px left of the door, the bot rectangle touches its left
            // edge, and the shot starts just inside it.
            Sprite player = new Sprite(null, new Vector2(door.myRect.X - 12, 391), Vector2.Zero, 0);
            DRRectangle bot = new DRRectangle(door.myRect.X - 20, 376, 22, 25);
            DRRectangle shot = new DRRectangle(door.myRect.X - 3, 395, 7, 3);
            DataRegistry.HasRedKey = false;

            // A rectangle centred on the key picks it up.
            key.HandlePlayerCollision(new DRRectangle(key.Position.X - 11, key.Position.Y - 12, 22, 25));
            Assert.True(DataRegistry.HasRedKey);
            door.HandlePlayerCollision(bot);
            // Ten updates give the door time to finish opening.
            for (int frame = 0; frame < 10; frame++)
            {
                door.UpdateCreature(player);
            }
            Assert.True(door.IsOff);
            // An open door lets the shot pass, so no hit is reported.
            Assert.False(door.HandlePlayerAttackCollision(shot, true, 14, 1));

            // A restart resets every creature and takes the keys away (Game1.Collisions.cs:1075-1104).
            foreach (Creature creature in map.Creatures)
            {
                creature.Reset(true);
            }
            DataRegistry.HasRedKey = false;
            Assert.False(door.IsOff);
            // After the fresh reset the door is closed again and blocks the shot.
            Assert.True(door.HandlePlayerAttackCollision(shot, true, 14, 1));
            // Without the key, touching and updating the door leaves it closed, and the key is
            // back in the level.
            door.HandlePlayerCollision(bot);
            door.UpdateCreature(player);
            Assert.False(door.IsOff);
            Assert.True(key.Alive);
        }

        [Fact]
        public void ATwirlingPlatformWaitsOutItsCooldownBeforeItsNextDelay()
        {
            Assert.NotNull(fixture.Device);
            TileMap map = ShippedLevels.Load(@"Data\Levels\purplelevel2", "Tiles_purple", "ThemePurple");
            // Its first platform waits 30 frames and cools down 50.
            TwirlingPlatform platform = map.Creatures.OfType<TwirlingPlatform>().First();
            List<int> waits = new List<int>();
            int wait = 0;
            // Counts each run of non-twirling frames and records it when twirling starts again.
            for (int frame = 0; frame < 500; frame++)
            {
                platform.UpdateCreature(null);
                if (!platform.Twirling)
                {
                    wait++;
                }
                else if (wait > 0)
                {
                    waits.Add(wait);
                    wait = 0;
                }
            }

            // The first wait is the delay alone; each later one is the cooldown, then the delay.
            Assert.True(waits.Count > 2);
            // The first wait is about 30 frames; each later one is about 80, the 50-frame cooldown
            // plus the 30-frame delay, each allowing one frame either way.
            Assert.InRange(waits[0], 29, 31);
            Assert.All(waits.Skip(1), later => Assert.InRange(later, 80, 82));
        }

        [Fact]
        public void AFinishedOneWayLiftGoesBackToItsStartOnAFreshReset()
        {
            // A level record: x, y, Delay1, Delay2, Acceleration1, Acceleration2, MaxSpeed1,
            // MaxSpeed2, Distance, Reverse, TouchActivate, OneWayTrip, Vertical, EventActivated,
            // EventID (PurplePlatformSmall.cs:52-78).
            MemoryStream record = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(record);
            // Start at 500, 400 with no delays, acceleration 2, top speed 4 and a 64 px run.
            foreach (int value in new[] { 500, 400, 0, 0, 2, 2, 4, 4, 64 })
            {
                writer.Write(value);
            }
            // One-way and vertical set, with no reverse, touch or event activation, and event id
            // 0.
            foreach (bool flag in new[] { false, false, true, true, false })
            {
                writer.Write(flag);
            }
            writer.Write(0);
            record.Position = 0;
            PurplePlatformSmall lift = new PurplePlatformSmall(null, new BinaryReader(record));
            Sprite player = new Sprite(null, new Vector2(500, 440), Vector2.Zero, 0);

            for (int frame = 0; frame < 60; frame++)
            {
                // The player stands near the lift, and 60 updates carry it the full 64 px, from Y
                // 400 to 464.
                lift.UpdateCreature(player);
            }
            Assert.Equal(new Vector2(500, 464), lift.Position);

            // The player restarts the level standing next to it.
            lift.Reset(false);
            // Reset(false) keeps the finished lift where it stopped; only Reset(true) returns it
            // to Y 400.
            Assert.Equal(new Vector2(500, 464), lift.Position);
            lift.Reset(true);
            Assert.Equal(new Vector2(500, 400), lift.Position);
        }
    }
}
