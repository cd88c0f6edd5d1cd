/*
 * Loads each red level through ShippedLevels and drives single creatures by hand, update then
 * draw, with a player Sprite the test builds, reading private fields by reflection. Every test
 * first asserts fixture.Device so the run's one game, and its GraphicsDevice, exists before
 * anything is drawn. DataRegistry's statics (CameraLock, CameraLockPoint, DoEventScroll,
 * EventScrollDone) are shared by all creatures and tests, so each test sets the ones it relies on
 * and clears the lock or scroll flag it leaves set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using NorriNex;
using RobotRiot.Tile_Engine;
using Xunit;

namespace RobotRiot.Tests
{
    /// <summary>
    /// The rules the red ship's crates, switch, gate and bosses rest on, on its levels from
    /// Game1's own RedLevels list.
    /// </summary>
    [Collection("Game")]
    public class RedLevelTests
    {
        /// <summary>
        /// The run-wide fixture from the "Game" collection, shared with the other game tests, so
        /// these tests never run alongside them.
        /// </summary>
        private readonly GameFixture fixture;

        public RedLevelTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Read from Game1 by reflection on each access; the tests index it 0 to 4 and rely on that
        /// order to find the crates, the switch level and the three bosses.
        /// </summary>
        private List<string> Levels
        {
            get { return (List<string>)GameFixture.Field("RedLevels").GetValue(fixture.Game); }
        }

        /// <summary>
        /// Every red level loads with the same tile set and theme names; tests then search the
        /// returned map's Creatures.
        /// </summary>
        private static TileMap Load(string level)
        {
            return ShippedLevels.Load(level, "Tiles_Red", "ThemeRed");
        }

        // As the game loop: update, then draw, where the gate's state machine runs
        // (TriggeredGate.cs:173-221).
        private static void RunFrames(Creature creature, Sprite player, int frames)
        {
            Camera cam = new Camera(10);
            for (int i = 0; i < frames; i++)
            {
                creature.UpdateCreature(player);
                // Draw calls sit between Textures.begin and end, which is why each test needs the
                // fixture's device to exist first.
                Textures.begin();
                creature.Draw(cam);
                Textures.end();
            }
        }

        private static T Get<T>(object creature, string field)
        {
            // A wrong field name makes GetField return null and GetValue throw, and a wrong T
            // fails the cast, so a renamed private field breaks the test here.
            return (T)creature.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(creature);
        }

        // A player shot of 50 damage into the middle of the boss.
        private static bool Shoot(Creature boss)
        {
            // The 7 by 3 box spans Position.X - 3 to X + 4 at Position.Y; for a boss at X = 4000
            // that is 3997 to 4004. The 14 and 50 are the velocity and damage arguments.
            return boss.HandlePlayerAttackCollision(new DRRectangle(boss.Position.X - 3, boss.Position.Y, 7, 3), true, 14, 50);
        }

        // Frames until the condition holds, at most the given number; says whether it held.
        private static bool RunUntil(Creature creature, Sprite player, System.Func<bool> condition, int maxFrames)
        {
            // The condition is checked before every frame, so no frame runs if it already holds.
            for (int frame = 0; frame < maxFrames && !condition(); frame++)
            {
                RunFrames(creature, player, 1);
            }
            return condition();
        }

        [Fact]
        public void ACrateStaysWhereItStandsOnItsFirstUpdate()
        {
            Assert.NotNull(fixture.Device);
            TileMap map = Load(Levels[0]);
            RedCrate crate = map.Creatures.OfType<RedCrate>().First();
            Vector2 start = crate.Position;

            // A null player is passed; the test only compares Position before and after this one
            // update.
            crate.UpdateCreature(null);

            Assert.Equal(start, crate.Position);
        }

        [Fact]
        public void ShootingTheSwitchPansToItsGateAndOpensIt()
        {
            Assert.NotNull(fixture.Device);
            TileMap map = Load(Levels[1]);
            RedSwitch redSwitch = map.Creatures.OfType<RedSwitch>().Single();
            TriggeredGate gate = map.Creatures.OfType<TriggeredGate>().Single();
            // The player only needs a position here; it is never drawn.
            Sprite player = new Sprite(null, new Vector2(100, 551), Vector2.Zero, 0);

            // An event gate starts powering up and then blocks the way.
            DataRegistry.EventScrollDone = false;
            // Clearing both flags first means the gate sees no pending or finished event while it
            // powers up.
            DataRegistry.DoEventScroll = false;
            RunFrames(gate, player, 20);
            Assert.False(gate.IsOff);

            DataRegistry.DoEventScroll = false;
            // The shot lands 20 px left of and 3 px below the switch's Position with 1 damage, and
            // must register as a hit.
            DRRectangle shot = new DRRectangle(redSwitch.Position.X - 20, redSwitch.Position.Y + 3, 7, 3);
            Assert.True(redSwitch.HandlePlayerAttackCollision(shot, true, 14, 1));
            // The event is raised only when "redexplode" ends (RedSwitch.cs:44-73).
            for (int frame = 0; frame < 300 && !DataRegistry.DoEventScroll; frame++)
            {
                // Only the switch updates, for at most 300 frames, until it raises DoEventScroll.
                redSwitch.UpdateCreature(player);
            }
            Assert.True(DataRegistry.DoEventScroll);
            CameraEventDestination destination = map.Creatures.OfType<CameraEventDestination>().Single();
            Assert.Equal(new Point((int)destination.Position.X, (int)destination.Position.Y), DataRegistry.EventDestination);
            // The destination must lie within 32 px either side of the gate's X, so the pan shows
            // the gate that opens.
            Assert.True(gate.myRect.X - 32 < destination.Position.X && destination.Position.X < gate.myRect.X + 32);

            // Until the pan arrives the event reads as unset, and the gate holds.
            RunFrames(gate, player, 20);
            Assert.False(gate.IsOff);

            // The pan marks itself done (Game1.Update.cs:639-640); the gate then powers down.
            DataRegistry.EventScrollDone = true;
            DataRegistry.DoEventScroll = false;
            RunFrames(gate, player, 20);
            Assert.True(gate.IsOff);
            // Left cleared so a later test's gate does not read the event as already done.
            DataRegistry.EventScrollDone = false;
        }

        [Fact]
        public void EachBossWaitsUntilTheFloorWalkReachesItsCameraLockerAndFightsOnTheLockedScreen()
        {
            Assert.NotNull(fixture.Device);
            // Counts levels that hold a boss; exactly three must be found.
            int bosses = 0;
            foreach (string level in Levels)
            {
                TileMap map = Load(level);
                // SingleOrDefault throws if one level holds two bosses, which also fails the test.
                Creature boss = map.Creatures.SingleOrDefault(c => c is RedBoss1 || c is RedBoss2 || c is RedBoss3);
                if (boss == null)
                {
                    continue;
                }
                bosses++;
                FieldInfo state = boss.GetType().GetField("MyState", BindingFlags.NonPublic | BindingFlags.Instance);
                // Cleared so only this level's lockers can set the lock during the walk.
                DataRegistry.CameraLock = false;
                DataRegistry.CameraLockPoint = Point.Zero;
                CheckPoint start = DataRegistry.ActiveCheckPoint;
                // The bot stands 25 px above the first surface below the active checkpoint.
                float botY = ShippedLevels.SurfaceBelow(map, start.Position) - 25;
                Sprite player = new Sprite(null, new Vector2(start.Position.X, botY), Vector2.Zero, 0);

                // Walk the bot right along the floor (box: Game1.cs:215-225) until a locker fires.
                while (!DataRegistry.CameraLock && player.Position.X < map.mapWidth * 32)
                {
                    // The boss updates before each step and must stay in state 0 until the lock is
                    // set.
                    boss.UpdateCreature(player);
                    Assert.Equal(0, (int)state.GetValue(boss));
                    player.Position.X += 4;
                    // The box spans X - 11 to X + 11 and Y - 15 to Y + 10 around the player.
                    DRRectangle bot = new DRRectangle(player.Position.X - 11, player.Position.Y - 15, 22, 25);
                    foreach (CameraLocker locker in map.Creatures.OfType<CameraLocker>())
                    {
                        locker.HandlePlayerCollision(bot);
                    }
                }

                Assert.True(DataRegistry.CameraLock, level);
                int lockX = DataRegistry.CameraLockPoint.X;
                // The lock point must leave a full 480 px screen inside the map, whose width is
                // counted in 32 px tiles.
                Assert.True(lockX <= map.mapWidth * 32 - 480, level);
                Assert.True(player.Position.X > lockX + 18 && player.Position.X < boss.Position.X, level);
                // RedBoss3 ignores its record's X (RedBoss3.cs:211): its arena is fixed at 3838-4237.
                // RedBoss1 patrols 210 px left of its spawn, RedBoss2 210 px either side.
                float left = boss is RedBoss3 ? 3838 : boss.Position.X - 210;
                float right = boss is RedBoss3 ? 4237 : boss is RedBoss1 ? boss.Position.X : boss.Position.X + 210;
                // The arena plus a 25 px margin must fit on the locked screen; for RedBoss3 that
                // needs lockX between 3782 and 3813.
                Assert.True(left - 25 >= lockX && right + 25 <= lockX + 480, level);

                boss.UpdateCreature(player);
                // One update with the lock set is enough to start the fight.
                Assert.Equal(1, (int)state.GetValue(boss));
                DataRegistry.CameraLock = false;
                DataRegistry.CameraLockPoint = Point.Zero;
            }
            Assert.Equal(3, bosses);
        }

        [Fact]
        public void TheFirstBossFleesUnhurtAndHarmlessOnceItsTailHasExploded()
        {
            Assert.NotNull(fixture.Device);
            RedBoss1 boss = Load(Levels[2]).Creatures.OfType<RedBoss1>().Single();
            Sprite player = new Sprite(null, new Vector2(boss.Position.X - 100, boss.Position.Y + 300), Vector2.Zero, 0);
            // The lock is set directly, skipping the walk to a locker.
            DataRegistry.CameraLock = true;
            Assert.True(RunUntil(boss, player, () => Get<int>(boss, "MyState") == 2, 600));
            RunFrames(boss, player, 40);

            Assert.True(Shoot(boss));
            Assert.True(RunUntil(boss, player, () => Get<int>(boss, "MyState") == 3, 600));
            // Fleeing, it takes no more hits, so its death does not play again.
            Assert.False(Shoot(boss));
            Assert.False(Get<bool>(boss, "IsDieing"));

            Assert.True(RunUntil(boss, player, () => !Get<bool>(boss, "TailAlive"), 600));
            Point blade = Get<Point>(boss, "CollisionSphere");
            // A 22 by 25 box on the blade's point must deal 0 damage once the tail is gone.
            Assert.Equal(0, boss.HandleBulletPlayerCollision(new DRRectangle(blade.X - 11, blade.Y - 12, 22, 25)));
            Assert.True(RunUntil(boss, player, () => !boss.Alive, 600));
            // The boss clears the lock itself when it dies.
            Assert.False(DataRegistry.CameraLock);
        }

        [Fact]
        public void TheSecondBossRamsAfterItsLaserAndFleesUnhurt()
        {
            Assert.NotNull(fixture.Device);
            RedBoss2 boss = Load(Levels[3]).Creatures.OfType<RedBoss2>().Single();
            Sprite player = new Sprite(null, new Vector2(boss.Position.X, boss.Position.Y + 500), Vector2.Zero, 0);
            DataRegistry.CameraLock = true;

            // Its pattern opens with passes and two lasers, then a ram (RedBoss2.cs:100-103): the
            // ram fires no laser and crosses the arena, 420 px from edge to edge.
            Assert.True(RunUntil(boss, player, () => Get<bool>(boss, "DoRamAttack"), 3000));
            // Fetched once; the loop checks that every laser in this list stays dead during the
            // ram.
            List<GenericBullet> lasers = Get<List<GenericBullet>>(boss, "MyBotShots");
            float start = boss.Position.X;
            float farthest = 0;
            for (int frame = 0; frame < 300 && Get<bool>(boss, "DoRamAttack"); frame++)
            {
                RunFrames(boss, player, 1);
                Assert.DoesNotContain(lasers, laser => laser.Alive);
                farthest = System.Math.Max(farthest, System.Math.Abs(boss.Position.X - start));
            }
            // The ram's farthest reach from where it began must be exactly 420 px, the arena's
            // width from edge to edge.
            Assert.Equal(420f, farthest);

            Assert.True(Shoot(boss));
            Assert.True(RunUntil(boss, player, () => Get<int>(boss, "MyState") == 3, 600));
            Assert.False(Shoot(boss));
            Assert.True(RunUntil(boss, player, () => !boss.Alive, 600));
            Assert.False(DataRegistry.CameraLock);
        }

        [Fact]
        public void TheThirdBossFiresItsWholeFanAndFightsOnAfterAResetWhileDying()
        {
            Assert.NotNull(fixture.Device);
            RedBoss3 boss = Load(Levels[4]).Creatures.OfType<RedBoss3>().Single();
            // X = 4000 puts the player inside RedBoss3's fixed arena of 3838 to 4237.
            Sprite player = new Sprite(null, new Vector2(4000, boss.Position.Y), Vector2.Zero, 0);

            // The special fan's twenty ball events each put an energy ball in flight.
            OdinAnimationSet animation = Get<OdinAnimationSet>(boss, "BossAnimation");
            // The animation is stepped directly, without the boss's own update, so only its ball
            // events can put shots in flight.
            animation.SetAnimation("stage3_special", false);
            for (int frame = 0; frame < 100 && !animation.IsFinished(); frame++)
            {
                animation.Update();
            }
            Assert.Equal(20, Get<List<GenericBullet>>(boss, "MyBotShots").Count(shot => shot.Alive && shot.Special));

            DataRegistry.CameraLock = true;
            Assert.True(RunUntil(boss, player, () => Get<int>(boss, "MyState") == 2, 600));
            Assert.True(Shoot(boss));
            Assert.True(Get<bool>(boss, "IsDieing"));

            // The player dies while the boss is dying; the restart brings it back to fight again.
            boss.Reset(true);
            Assert.True(RunUntil(boss, player, () => Get<int>(boss, "MyState") == 2, 600));
            Assert.True(Shoot(boss));
            // Cleared so the lock does not carry into later tests.
            DataRegistry.CameraLock = false;
        }
    }
}
