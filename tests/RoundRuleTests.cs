/*
 * Checks single game rules in isolation: the angle from taps, score thresholds for enemy types,
 * pool reuse, unit collisions, overlapping timers, footstep particles and the second-chance
 * timeout. Some facts build their own objects (an InputManager, an EnemiesManager, a Pool, a scene
 * holding two enemies) instead of playing a full round, then drive time with Host.Run or
 * Host.RunFrame. Chance, Count and Rates read the hidden second-chance window, the count of active
 * objects in a named pool and the footstep emission rates.
 */
using System;
using System.Linq;
using ALNERO.Core;
using ALNERO.Entity;
using ALNERO.UI;
using ALNERO.Utilities;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class RoundRuleTests : GameTest
    {
        /// <summary>
        /// Includes inactive children because the window is only active after a death.
        /// </summary>
        static SecondChanceSubWindow Chance => Find<UIManager>().GetComponentsInChildren<SecondChanceSubWindow>(true)[0];

        static int Count(EnemiesManager manager, string pool) => Get<Pool>(manager, pool).RequestActiveObjects().Length;

        /// <summary>
        /// Reads each footstep system's constant emission rate. The facts expect 1 / (0.09 ×
        /// MoveSpeed) / 2, about 5.556 at speed 1 (1 / 0.09 = 11.11, halved), and 0 while dead.
        /// </summary>
        static float[] Rates(Unit unit) => Get<ParticleSystem[]>(unit, "_footStepParticles").Select(s => s.emission.rate.constant).ToArray();

        [Fact]
        public void TapAngleWrapsBothWaysAndPressesOverUiAreIgnored()
        {
            LaunchWithoutGift();
            // A press while the pointer is over UI must not start the round, so the state stays
            // Ready.
            Host.PointerOverUI = true;
            Host.SetMouse(new Vector3(900, 500, 0), true);
            Host.Run(0.3f);
            Assert.Equal(Game.GameState.Ready, CurrentGame().CurrentGameState);

            // A fresh InputManager reports 0 before any frame has been read.
            var tap = new InputManager(InputManager.InputType.Tap);
            Assert.Equal(0f, tap.GetInputAngle());
            Host.PointerOverUI = false;
            float angle = 0;
            // Holding on the right for 111 frames is expected to give 10 degrees. Four frames on
            // the left then turn past 0, and the angle wraps to 356.67 (360 − 3.33) instead of
            // going negative.
            for (int i = 0; i < 111; i++) { Host.RunFrame(); angle = tap.GetInputAngle(); }
            Assert.Equal(10f, angle, 0.01f);
            Host.SetMouse(new Vector3(100, 500, 0), true);
            for (int i = 0; i < 4; i++) { Host.RunFrame(); angle = tap.GetInputAngle(); }
            Assert.Equal(356.67f, angle, 0.01f);
        }

        [Fact]
        public void MediumEnemiesComeFrom200StrongFrom600AndCapsRiseWithScore()
        {
            LaunchWithoutGift();
            var manager = new EnemiesManager(Find<Player>());
            manager.StartSpawning();
            // Each tuple gives a score and the expected active medium and strong enemies one
            // second later: none below 200, one medium from 200, a strong one from 600 and a
            // second medium at 1000. Keeping the score in the compared tuple shows which step
            // failed.
            foreach (var (score, medium, strong) in new[] { (199, 0, 0), (200, 1, 0), (599, 1, 0), (600, 1, 1), (999, 1, 1), (1000, 2, 1) })
            {
                manager.OnScoreChanged(score);
                Host.Run(1f);
                Assert.Equal((score, medium, strong), (score, Count(manager, "_mediumEnemiesPool"), Count(manager, "_strongEnemiesPool")));
            }
            // Basic enemies keep spawning alongside, with four active by the end.
            Assert.Equal(4, Count(manager, "_basicEnemiesPool"));
        }

        [Fact]
        public void APoolGrowsByItsStepWhenEmptyAndTakesBackAnObjectOnce()
        {
            var container = new GameObject("Container").transform;
            // One object is made up front and two more each time the pool is empty. The second Get
            // finds no free object, so the pool grows to three children.
            var pool = new Pool(Host.Prefab(() => new GameObject("Item")), 1, container, true, 2);
            var first = pool.Get();
            var second = pool.Get();
            Assert.Equal(3, container.childCount);
            Assert.True(first.activeSelf && second.activeSelf);

            // The second Return of first must count once, leaving the spare and first free. Get
            // then gives the spare, then first, then finds none and grows by two to five children.
            pool.Return(first);
            pool.Return(first);
            Assert.False(first.activeSelf);
            Assert.Equal(new[] { second }, pool.RequestActiveObjects());
            Assert.NotSame(pool.Get(), first);
            Assert.Same(first, pool.Get());
            Assert.NotSame(first, pool.Get());
            Assert.Equal(5, container.childCount);
        }

        [Fact]
        public void CollidingUnitsKickAndTakeTheStateOfTheirHpThreshold()
        {
            Enemy medium = null, strong = null;
            // The scene only instantiates the two prefabs. After 0.1 seconds they have collided,
            // leaving the medium one almost dead and the strong one injured with its right-hand IK
            // fully weighted; 0.5 seconds later each is one state further.
            Host.RegisterScene("t", () =>
            {
                medium = Object.Instantiate((GameObject)Resources.Load("Prefabs/Entities/Enemies/MediumEnemy")).GetComponent<Enemy>();
                strong = Object.Instantiate((GameObject)Resources.Load("Prefabs/Entities/Enemies/StrongEnemy")).GetComponent<Enemy>();
            });
            Host.LoadScene("t");
            Host.Run(0.1f);
            Assert.Equal(Unit.UnitState.AlmostDead, medium.State);
            Assert.Equal(Unit.UnitState.Injured, strong.State);
            Assert.Equal(1f, strong.GetComponent<Animator>().GetIKPositionWeight(AvatarIKGoal.RightHand));
            Host.Run(0.5f);
            Assert.Equal(Unit.UnitState.Dead, medium.State);
            Assert.Equal(Unit.UnitState.AlmostDead, strong.State);
        }

        [Fact]
        public void OverlappingBoostsAndInvulnerabilityEndWithTheLastTimerEvenAcrossADeathAndTheBlinkRestoresOpaqueMaterials()
        {
            LaunchWithoutGift();
            var p = Find<Player>();
            var body = Get<Renderer>(p, "_playerRenderer");
            var head = Get<Renderer>(p, "_playerHeadRenderer");
            // Overlapping timers: 2 s of invulnerability from 0, then 1 s from 0.5 s, which alone
            // would end at 1.5 s. It must still hold at 1.7 s and be over at 2.1 s, so the longer
            // timer wins, and the blink's transparent materials are then replaced by the opaque
            // ones.
            p.MakeInvulnerable(2f);
            Host.Run(0.5f);
            Assert.Same(Get<Material[]>(p, "_transparentMaterials"), body.materials);
            Assert.Same(Get<Material[]>(p, "_transparentHeadMaterials"), head.materials);
            p.MakeInvulnerable(1f);
            Host.Run(1.2f);
            Assert.False(p.Vulnerable);
            Host.Run(0.4f);
            Assert.True(p.Vulnerable);
            Assert.Same(Get<Material[]>(p, "_playerMaterials"), body.materials);
            Assert.Same(Get<Material[]>(p, "_headMaterials"), head.materials);

            // Speed boosts start at 0 and 0.5 s, each for 1 s. At 1.2 s the speed is still 2 with
            // the combo frozen; at 1.7 s it is back to 1 and the combo unfrozen.
            p.SpeedUp(2f, 1f);
            Host.Run(0.5f);
            p.SpeedUp(2f, 1f);
            Host.Run(0.7f);
            Assert.Equal(2f, p.MoveSpeed);
            Assert.True(Get<bool>(p, "_freezeCombo"));
            Host.Run(0.5f);
            Assert.Equal(1f, p.MoveSpeed);
            Assert.False(Get<bool>(p, "_freezeCombo"));

            // The 0.5-second invulnerability runs out during the second spent dead, so after the
            // revive only the player's own InvulnerabilityTime applies; 0.1 s past it he must be
            // vulnerable.
            p.MakeInvulnerable(0.5f);
            p.Kill();
            Host.Run(1f);
            CurrentGame().OnSecondChanceGiven(true);
            Host.Run(p.InvulnerabilityTime + 0.1f);
            Assert.True(p.Vulnerable);
        }

        [Fact]
        public void FootstepsFollowMoveSpeedOnSpawnAndReviveAndDeathPlaysTheAfterDeathSound()
        {
            LaunchWithoutGift();
            StartRound();
            var p = Find<Player>();
            // Append<Unit> adds the player to the live enemies, so one check covers each unit at
            // its own speed.
            foreach (var unit in LiveEnemies().Append<Unit>(p))
                Assert.All(Rates(unit), r => Assert.Equal(1f / (0.09f * unit.MoveSpeed) / 2f, r, 0.001f));

            KillPlayer();
            // Dying plays the death sound and then the after-death one, in that order, and the
            // footsteps stop.
            Assert.Equal(new[] { "Player_death", "player_after_death" }, p.GetComponent<AudioSource>().playedOneShots.Select(c => c.name));
            Assert.All(Rates(p), r => Assert.Equal(0f, r));

            // Reviving restores the rate for the player's current speed.
            Chance.RequestSecondChance();
            Assert.All(Rates(p), r => Assert.Equal(1f / (0.09f * p.MoveSpeed) / 2f, r, 0.001f));
        }

        [Fact]
        public void SecondChanceEndsTheRoundOnTimeoutSkipOrCancelAndToastsWithoutAnAd()
        {
            LaunchWithoutGift();
            StartRound();
            KillPlayer();
            // With no video ready, a second-chance request only shows a toast. The window then
            // times out between 1.7 and 2.0 seconds into game over.
            Advertisement.HostVideoReady = false;
            Chance.RequestSecondChance();
            Assert.Contains(AndroidNativePopups.HostToasts, t => t.Contains("ad unavailable"));
            Host.Run(1.7f);
            Assert.Equal(Game.GameState.SecondChance, CurrentGame().CurrentGameState);
            Host.Run(0.3f);
            Assert.Equal(Game.GameState.GameOver, CurrentGame().CurrentGameState);

            // A skipped video and a cancel must each end the round at once, with no wait; each
            // case starts from a fresh Relaunch.
            foreach (var end in new Action[] { () => { Advertisement.HostResult = ShowResult.Skipped; Chance.RequestSecondChance(); }, () => Chance.Cancel() })
            {
                Relaunch();
                StartRound();
                KillPlayer();
                end();
                Assert.Equal(Game.GameState.GameOver, CurrentGame().CurrentGameState);
            }
        }
    }
}
