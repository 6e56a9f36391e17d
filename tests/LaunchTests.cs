using System;
using ALNERO.Entity;
using ALNERO.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LaunchTests : GameTest
    {
        [Fact]
        public void LaunchReadsSavedProgressIntoTheMainMenu()
        {
            PlayerPrefs.SetInt("balance", 120);
            PlayerPrefs.SetInt("inputType", 1);
            PlayerPrefs.SetString("_nextRewardDate", DateTime.Now.AddHours(5).Ticks.ToString());
            Launch(1f);

            var menu = Find<MainMenuWindow>();
            Assert.True(menu.gameObject.activeInHierarchy);
            Assert.NotNull(Find<Player>());
            Assert.Equal("120", Get<GameObject>(Find<UIManager>(), "_balance").GetComponentInChildren<Text>().text);
            Assert.Equal("challenge #1", Get<Text>(menu, "_challengeNum").text);
            Assert.False(string.IsNullOrEmpty(Get<Text>(menu, "_challengeDescr").text));
            Assert.Equal(0f, Get<Image>(menu, "_challengeFill").fillAmount);
            Assert.Equal(Color.white, Get<Image[]>(menu, "_joystickImages")[0].color);
            Assert.NotEqual(Color.white, Get<Image[]>(menu, "_tapImages")[0].color);
            Assert.True(Get<GameObject>(menu, "_shopNotificationIcon").activeSelf);
        }
    }
}
