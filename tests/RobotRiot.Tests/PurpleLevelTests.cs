using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Tile_Engine;
using Xunit;

namespace RobotRiot.Tests
{
    /// <summary>
    /// The rules the boss fight of purplelevel5 rests on.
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
            DataRegistry.CameraLock = false;
            DataRegistry.EventScrollDone = false;
            int cameraX = DataRegistry.MainCamera.position.X;
            CameraLocker locker = map.Creatures.OfType<CameraLocker>().Single();
            PurpleBoss boss = map.Creatures.OfType<PurpleBoss>().Single();
            TriggeredGate gate = map.Creatures.OfType<TriggeredGate>().Single();
            FieldInfo state = typeof(PurpleBoss).GetField("MyState", BindingFlags.NonPublic | BindingFlags.Instance);
            // A bot at the arena entrance, standing on the floor (Y = surface - 25).
            Sprite bot = new Sprite(null, new Vector2(505, boss.Position.Y + 20 - 25), Vector2.Zero, 0);

            boss.UpdateCreature(bot);
            Assert.Equal(0, state.GetValue(boss));

            locker.HandlePlayerCollision(new DRRectangle(505 - 15, (int)bot.Position.Y - 25, 30, 50));
            Assert.True(DataRegistry.CameraLock);
            // The locked screen holds the boss's hard-coded advance range 545..883 and crosshair
            // range 533..902 (PurpleBoss.cs:991-1091); the bot is held inside it (Game1.4.cs:637-651).
            int lockX = (int)DataRegistry.CameraLockPoint.X;
            Assert.InRange(lockX, 902 - 480, 533);
            Assert.InRange(boss.Position.X, 545, 883);

            for (int frame = 0; frame < 200 && (int)state.GetValue(boss) != 2; frame++)
            {
                boss.UpdateCreature(bot);
            }
            Assert.Equal(2, state.GetValue(boss));
            Assert.False(map.EventIsSet(100));

            // A player shot leaves from the bot's Y + 4 (Game1.5.cs:164).
            DRRectangle shot = new DRRectangle((int)boss.Position.X - 25, (int)bot.Position.Y + 4, 7, 3);
            Assert.True(boss.HandlePlayerAttackCollision(shot, true, 14, 50));
            for (int frame = 0; frame < 600 && boss.Alive; frame++)
            {
                boss.UpdateCreature(bot);
            }

            Assert.False(boss.Alive);
            Assert.True(map.EventIsSet(100));
            Assert.False(DataRegistry.CameraLock);
            gate.UpdateCreature(new Sprite(null, new Vector2(900, bot.Position.Y), Vector2.Zero, 0));
            Assert.True((bool)typeof(TriggeredGate).GetField("IsSwitchingOff", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gate));
            DataRegistry.MainCamera.position.X = cameraX;
        }
    }
}
