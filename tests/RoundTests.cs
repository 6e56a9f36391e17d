using System;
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
        static Text Score => Get<Text>(Find<UIManager>().GetComponentsInChildren<GameWindow>(true)[0], "_scoreText");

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

        static GameObject Pickup(Pickable.PickableType type) =>
            Get<Pool[]>(Get<PickablesManager>(CurrentGame(), "_pickablesManager"), "_pools")[(int)type].RequestActiveObjects()
                .First(o => o.GetComponent<Collider>().enabled);

        static void Hit()
        {
            LiveEnemies()[0].transform.position = P.transform.position;
            Host.Run(0.1f);
        }

        static bool[] Hearts => Enumerable.Range(0, 3)
            .Select(i => Find<UIManager>().GetComponentsInChildren<Image>(true).First(im => im.name == "Heart" + i).gameObject.activeSelf).ToArray();

        [Fact]
        public void JoystickChoiceIsSavedShownAndSteersTheRound()
        {
            LaunchWithoutGift();
            var stick = Find<MobileControlRig>().transform.GetChild(0).gameObject;
            Assert.False(stick.activeSelf);
            CrossPlatformInputManager.SetAxis("Horizontal", -1);
            CrossPlatformInputManager.SetAxis("Vertical", 1);
            Host.Run(0.3f);
            Assert.Equal(Game.GameState.Ready, CurrentGame().CurrentGameState);

            Find<MainMenuWindow>().SetJoystickInput();
            Host.Run(0.5f);
            Assert.True(stick.activeSelf);
            Assert.Equal(Game.GameState.Playing, CurrentGame().CurrentGameState);
            Assert.Equal(315f, P.transform.rotation.eulerAngles.y, 0.5f);

            Relaunch();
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
            CurrentGame().EnemyDied += () => kills++;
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
            Assert.InRange(P.transform.rotation.eulerAngles.y, 90f, 101f);
            Tap(100, 1f);
            Host.Run(0.2f);
            Assert.Equal(260f, P.transform.rotation.eulerAngles.y, 1f);
        }

        [Fact]
        public void EnemiesSpawnAroundThePlayerAndADisqualifiedOneScoresAndReturnsToItsPool()
        {
            LaunchAndStartRound();
            var basics = Enemies("_basicEnemiesPool");
            Assert.InRange(basics.Length, 1, 4);
            Assert.All(basics, e => Assert.InRange(Vector3.Distance(e.transform.position, P.transform.position), 13.5f, 16.5f));
            Assert.Empty(Enemies("_mediumEnemiesPool"));

            var score = int.Parse(Score.text);
            basics[0].transform.position = P.transform.position;
            Host.Run(0.1f);
            Assert.Equal(Unit.UnitState.Dead, basics[0].State);
            Assert.Equal(score + 10, int.Parse(Score.text));
            Assert.Contains(Score.GetComponentsInChildren<Text>(), t => t.text == "+10");
            Host.Run(2.8f);
            Assert.True(basics[0].gameObject.activeSelf);
            Host.Run(0.2f);
            Assert.False(basics[0].gameObject.activeSelf);
        }

        [Fact]
        public void EnemiesNearbyFillTheComboAndKillsCountTimesARisingMultiplier()
        {
            LaunchAndStartRound();
            var near = LiveEnemies()[0];
            near.transform.position = P.transform.position + new Vector3(2, 0, 0);
            var ui = Find<UIManager>();
            var combo = ui.GetComponentsInChildren<Text>(true).First(t => t.name == "Multiplier");
            Assert.False(combo.gameObject.activeInHierarchy);
            Host.Run(4.5f);
            Assert.True(combo.gameObject.activeInHierarchy);
            Assert.True(Get<AudioSource>(Find<SurroundingSoundsController>(), "_source").isPlaying);

            var score = int.Parse(Score.text);
            LiveEnemies().First(e => e != near).transform.position = near.transform.position;
            Host.Run(0.05f);
            Assert.Equal(score + 10 + 20, int.Parse(Score.text));
            Assert.Equal("x3", combo.text);

            Host.Run(6.1f);
            Assert.False(combo.gameObject.activeInHierarchy);
        }

        [Fact]
        public void PickupsPayCoinsClearEnemiesAndFarOnesReturnToTheirPool()
        {
            LaunchAndStartRound();
            Host.Run(2.6f);
            Pickup(Pickable.PickableType.Bonus).transform.position = P.transform.position;
            Host.Run(0.1f);
            Assert.Equal(15, PlayerPrefs.GetInt("balance", 0));

            Host.Run(3f);
            var far = Pickup(Pickable.PickableType.Bonus);
            far.transform.position = P.transform.position + new Vector3(0, 0, 30);
            Host.RunFrame();
            Assert.False(far.activeSelf);

            Host.Run(19f);
            Pickup(Pickable.PickableType.Card).transform.position = P.transform.position;
            Host.Run(0.1f);
            Assert.All(Enemies("_basicEnemiesPool"), e => Assert.Equal(Unit.UnitState.Dead, e.State));
            Assert.True(Get<Image>(Find<UIManager>(), "_highlightImg").color.a > 0.5f);
        }

        [Fact]
        public void HitsCostHeartsWithBlinkingAndTheLastOneKills()
        {
            LaunchAndStartRound();
            Hit();
            Host.Run(0.3f);
            Assert.Equal(new[] { true, true, false }, Hearts);
            Assert.False(P.Vulnerable);
            Assert.Same(Get<Material[]>(P, "_transparentMaterials"), Get<Renderer>(P, "_playerRenderer").materials);
            Host.Run(1.8f);
            Assert.True(P.Vulnerable);

            Hit();
            Host.Run(2.1f);
            Hit();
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
            Hit(); Host.Run(2.1f); Hit(); Host.Run(2.1f); Hit();
            var chance = Find<UIManager>().GetComponentsInChildren<SecondChanceSubWindow>(true)[0];
            Assert.True(chance.gameObject.activeInHierarchy);
            Assert.Equal(Game.GameState.SecondChance, CurrentGame().CurrentGameState);

            Host.Run(1f);
            chance.RequestSecondChance();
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
        }
    }
}
