/*
 * Plays real rounds through the test host and checks what the player sees and what is saved: input
 * turning the player, enemies spawning and scoring, combo multipliers, pickups, hearts and
 * revival. Enemies and Pickup read the game's pools. Take and Hit wait for an event with RunUntil
 * under a time limit. Tap presses and releases the mouse at a screen x. Most facts start with
 * LaunchWithoutGift and then StartRound or a first tap, and advance time in fixed steps before
 * asserting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNERO.Core;
using ALNERO.Entity;
using ALNERO.Other;
using ALNERO.UI;
using ALNERO.Utilities;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

namespace Tests
{
    public class RoundTests : GameTest
    {
        static Player P => Find<Player>();
        /// <summary>
        /// GameWindow is searched among inactive children too, so the score text is found even
        /// while the window is hidden.
        /// </summary>
        static Text Score => Get<Text>(Find<UIManager>().GetComponentsInChildren<GameWindow>(true)[0], "_scoreText");

        /// <summary>
        /// Holds the mouse down at x for the given seconds, then releases. y is fixed at 500; the
        /// facts use x 900 for the right half and 100 for the left.
        /// </summary>
        static void Tap(float x, float seconds)
        {
            Host.SetMouse(new Vector3(x, 500, 0), true);
            Host.Run(seconds);
            Host.SetMouse(new Vector3(x, 500, 0), false);
        }

        static void LaunchAndStartRound()
        {
            LaunchWithoutGift();
            StartRound();
        }

        static GameObject[] Active(object manager, string pool) => Get<Pool>(manager, pool).RequestActiveObjects();

        static Enemy[] Enemies(string pool) =>
            Active(Get<EnemiesManager>(CurrentGame(), "_enemiesManager"), pool).Select(o => o.GetComponent<Enemy>()).ToArray();

        /// <summary>
        /// Returns the first active object in the type's pool whose collider is enabled, or null if
        /// there is none; pools are indexed by the PickableType value.
        /// </summary>
        static GameObject Pickup(Pickable.PickableType type) =>
            Get<Pool[]>(Get<PickablesManager>(CurrentGame(), "_pickablesManager"), "_pools")[(int)type].RequestActiveObjects()
                .FirstOrDefault(o => o.GetComponent<Collider>().enabled);

        /// <summary>
        /// Waits for a pickup of that type and puts it where the player runs.
        /// </summary>
        static void Take(Pickable.PickableType type)
        {
            // Waits up to 25 seconds for such a pickup, then moves it onto the player so the next
            // 0.1 seconds collect it.
            RunUntil(() => Pickup(type) != null, 25f);
            Pickup(type).transform.position = P.transform.position;
            Host.Run(0.1f);
        }

        static void Hit()
        {
            var p = P;
            var hp = p.HP;
            // HP is read once before the wait, so the wait ends on the first drop, within 15
            // seconds.
            RunUntil(() => p.HP < hp, 15f);
        }

        /// <summary>
        /// Reads Heart0 to Heart2 in order; First throws if one is missing.
        /// </summary>
        static bool[] Hearts => Enumerable.Range(0, 3)
            .Select(i => Find<UIManager>().GetComponentsInChildren<Image>(true).First(im => im.name == "Heart" + i).gameObject.activeSelf).ToArray();

        [Fact]
        public void JoystickChoiceIsSavedShownAndSteersTheRound()
        {
            LaunchWithoutGift();
            var stick = Find<MobileControlRig>().transform.GetChild(0).gameObject;
            Assert.False(stick.activeSelf);
            // Axes set while tap input is chosen must not move the player, so the game stays
            // Ready. Once SetJoystickInput switches input, the same axes start the round.
            CrossPlatformInputManager.SetAxis("Horizontal", -1);
            CrossPlatformInputManager.SetAxis("Vertical", 1);
            Host.Run(0.3f);
            Assert.Equal(Game.GameState.Ready, CurrentGame().CurrentGameState);

            Find<MainMenuWindow>().SetJoystickInput();
            Host.Run(0.5f);
            Assert.True(stick.activeSelf);
            Assert.Equal(Game.GameState.Playing, CurrentGame().CurrentGameState);
            // Horizontal −1 with vertical 1 points 45° left of forward, a yaw of 315. With
            // horizontal 0 the yaw returns to about 0, which reads as 0 or just under 360.
            Assert.Equal(315f, P.transform.rotation.eulerAngles.y, 0.5f);
            CrossPlatformInputManager.SetAxis("Horizontal", 0);
            Host.Run(0.5f);
            var ahead = P.transform.rotation.eulerAngles.y;
            Assert.True(ahead < 0.5f || ahead > 359.5f, "yaw " + ahead);

            Relaunch();
            // The choice is saved as inputType 1, and the stick shows again on the next launch.
            Assert.Equal(1, PlayerPrefs.GetInt("inputType", 0));
            Assert.True(Find<MobileControlRig>().transform.GetChild(0).gameObject.activeSelf);
        }

        [Fact]
        public void FirstTapStartsTheRoundPaysTenAndScoresEachSecond()
        {
            LaunchWithoutGift();
            var sounds = Find<SurroundingSoundsController>();
            var crowd = Get<AudioSource>(sounds, "_source");
            Assert.True(crowd.isPlaying);

            var kills = 0;
            // Kills are counted so the expected score can add 10 for each enemy death on top of
            // the base 3.
            CurrentGame().EnemyDied += () => kills++;
            // A one-frame tap on the right starts the round: whistle, 10 coins, the game window,
            // and music replacing the crowd loop.
            Tap(900, 1 / 60f);
            Host.Run(2.5f);
            Assert.Equal(Game.GameState.Playing, CurrentGame().CurrentGameState);
            Assert.Contains(Get<AudioSource>(sounds, "_oneShotSource").playedOneShots, c => c.name.StartsWith("whistle"));
            Assert.Equal(10, PlayerPrefs.GetInt("balance", 0));
            Assert.True(Find<GameWindow>().gameObject.activeInHierarchy);
            Assert.Equal(3 + 10 * kills, int.Parse(Score.text));
            Assert.True(Camera.main.GetComponent<AudioSource>().isPlaying);
            Assert.False(crowd.isPlaying);
        }

        [Fact]
        public void TapsOnTheRightAndLeftHalvesTurnThePlayer()
        {
            LaunchWithoutGift();
            Tap(900, 0.5f);
            // Half a second on the right turns the player to between 90 and 101 degrees; a second
            // on the left then brings the yaw to about 260.
            Assert.InRange(P.transform.rotation.eulerAngles.y, 90f, 101f);
            Tap(100, 1f);
            Host.Run(0.2f);
            Assert.Equal(260f, P.transform.rotation.eulerAngles.y, 1f);
        }

        [Fact]
        public void EnemiesSpawnAroundThePlayerRunAtHimAndADisqualifiedOneScoresAndReturnsToItsPool()
        {
            LaunchWithoutGift();
            Tap(900, 1 / 60f);
            var basics = Enemies("_basicEnemiesPool");
            // One or two basic enemies start about 15 units from the player (13.5 to 16.5), and no
            // medium ones yet.
            Assert.InRange(basics.Length, 1, 2);
            Assert.All(basics, e => Assert.InRange(Vector3.Distance(e.transform.position, P.transform.position), 13.5f, 16.5f));
            Assert.Empty(Enemies("_mediumEnemiesPool"));

            var enemy = basics[0];
            var score = 0;
            // The score is sampled every frame until the enemy dies, so the jump of exactly 10 is
            // measured from the last value before the death, leaving out per-second points gained
            // earlier.
            RunUntil(() => { if (enemy.State == Unit.UnitState.Dead) return true; score = int.Parse(Score.text); return false; }, 5f);
            Assert.InRange(Vector3.Distance(enemy.transform.position, P.transform.position), 0f, 2f);
            Assert.Equal(score + 10, int.Parse(Score.text));
            Assert.Contains(Score.GetComponentsInChildren<Text>(), t => t.text == "+10");
            // A dead enemy stays active for about 3 seconds (still on at 2.9, off at 3.1) before
            // it returns to its pool.
            Host.Run(2.9f);
            Assert.True(enemy.gameObject.activeSelf);
            Host.Run(0.2f);
            Assert.False(enemy.gameObject.activeSelf);
        }

        [Fact]
        public void EnemiesNearbyFillTheComboAndKillsCountTimesARisingMultiplier()
        {
            LaunchAndStartRound();
            var combo = Find<UIManager>().GetComponentsInChildren<Text>(true).First(t => t.name == "Multiplier");
            Assert.False(combo.gameObject.activeInHierarchy);
            // The combo label appears only once enemies come close, within 20 seconds.
            RunUntil(() => combo.gameObject.activeInHierarchy, 20f);
            Assert.True(Get<AudioSource>(Find<SurroundingSoundsController>(), "_source").isPlaying);

            var kills = new List<int>();
            // Deltas above 1 keep kill points and drop the one-point ticks. Two kills give 10 and
            // then 20, after which the label reads x3.
            CurrentGame().ScoreChangedDelta += d => { if (d > 1) kills.Add(d); };
            RunUntil(() => kills.Count >= 2, 10f);
            Assert.Equal(new[] { 10, 20 }, kills);
            Assert.Equal("x3", combo.text);

            // The combo must expire again, within 15 seconds.
            RunUntil(() => !combo.gameObject.activeInHierarchy, 15f);
        }

        [Fact]
        public void PickupsAheadAreTakenEachWithItsEffectAndFarOnesReturnToTheirPool()
        {
            // Card spawn level 5, the top level, is set so that a card pickup turns up within
            // Take's wait.
            PlayerPrefs.SetInt("_cardSpawnLevel", 5);
            LaunchAndStartRound();
            // Competitors run through a protected player, so the round lasts until the penalty line.
            P.MakeInvulnerable(19f);
            RunUntil(() => PlayerPrefs.GetInt("balance", 0) == 15, 8f);

            RunUntil(() => Pickup(Pickable.PickableType.Bonus) != null, 4f);
            var far = Pickup(Pickable.PickableType.Bonus);
            // A bonus moved 30 units ahead is returned to its pool on the very next frame.
            far.transform.position = P.transform.position + new Vector3(0, 0, 30);
            Host.RunFrame();
            Assert.False(far.activeSelf);

            Take(Pickable.PickableType.Boots);
            // Boots double the speed to 2 for less than three seconds.
            Assert.Equal(2f, P.MoveSpeed);
            Host.Run(3f);
            Assert.Equal(1f, P.MoveSpeed);

            // Invulnerability shows the blue aura, which is gone again after 3 seconds.
            Take(Pickable.PickableType.Invulnerability);
            var aura = Get<ParticleSystem>(P, "_blueAura");
            Assert.True(aura.isPlaying);
            Host.Run(3f);
            Assert.False(aura.isPlaying);

            Take(Pickable.PickableType.Card);
            // The card kills every active basic enemy and flashes the highlight image above half
            // opacity.
            Assert.All(Enemies("_basicEnemiesPool"), e => Assert.Equal(Unit.UnitState.Dead, e.State));
            Assert.True(Get<Image>(Find<UIManager>(), "_highlightImg").color.a > 0.5f);

            RunUntil(() => Pickup(Pickable.PickableType.PenaltyLine) != null, 5f);
            var hp = P.HP;
            // hp is read once the line has appeared, so only the line itself is counted; taking it
            // costs exactly one HP.
            Take(Pickable.PickableType.PenaltyLine);
            Assert.Equal(hp - 1, P.HP);
        }

        [Fact]
        public void HitsCostHeartsWithBlinkingAndTheLastOneKills()
        {
            LaunchAndStartRound();
            Hit();
            // After one hit the last heart is hidden and the player blinks with transparent
            // materials, becoming vulnerable again by 2.1 seconds.
            Host.Run(0.3f);
            Assert.Equal(new[] { true, true, false }, Hearts);
            Assert.False(P.Vulnerable);
            Assert.Same(Get<Material[]>(P, "_transparentMaterials"), Get<Renderer>(P, "_playerRenderer").materials);
            Host.Run(1.8f);
            Assert.True(P.Vulnerable);

            KillPlayer();
            // Death shows the ragdoll, pushes the ball, plays the death sound and narrows the
            // field of view to 30.
            Host.Run(0.6f);
            Assert.Equal(Unit.UnitState.Dead, P.State);
            Assert.True(Get<GameObject>(P, "_ragdollContainer").activeSelf);
            Assert.NotEmpty(P.Ball.GetComponent<Rigidbody>().addedForces);
            Assert.Contains(P.GetComponent<AudioSource>().playedOneShots, c => c.name == "Player_death");
            Assert.Equal(30f, Camera.main.fieldOfView, 0.1f);
        }

        [Fact]
        public void AFinishedVideoRevivesThePlayerAfterTheFirstDeath()
        {
            LaunchAndStartRound();
            KillPlayer();
            var chance = Find<UIManager>().GetComponentsInChildren<SecondChanceSubWindow>(true)[0];
            Assert.True(chance.gameObject.activeInHierarchy);
            Assert.Equal(Game.GameState.SecondChance, CurrentGame().CurrentGameState);

            // The video revive must not change the balance. A tap then resumes play with the
            // player healthy, protected and at full hearts, the field of view back at 60 and the
            // camera following him again.
            var balance = PlayerPrefs.GetInt("balance", 0);
            var seconds = 0;
            CurrentGame().SecondSurvived += () => seconds++;
            chance.RequestSecondChance();
            Assert.Equal(balance, PlayerPrefs.GetInt("balance", 0));
            var score = int.Parse(Score.text);
            Tap(900, 1f);
            Assert.Equal(Game.GameState.Playing, CurrentGame().CurrentGameState);
            Assert.Equal(Unit.UnitState.Healthy, P.State);
            Assert.False(P.Vulnerable);
            Assert.Equal(new[] { true, true, true }, Hearts);
            Assert.True(int.Parse(Score.text) > score);
            Assert.Equal(60f, Camera.main.fieldOfView, 0.1f);
            Assert.Same(P.transform, Find<FollowWithOffset>().Target);
            Assert.InRange(P.transform.rotation.eulerAngles.y, 150f, 290f);
            // The counter was attached before the revive, so its four counts cover the one-second
            // tap and the following 2.5 seconds.
            Host.Run(2.5f);
            Assert.Equal(4, seconds);
        }
    }
}
