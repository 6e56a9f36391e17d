using ALNERO.Core;
using ALNERO.Entity;
using ALNERO.Other;
using ALNERO.UI;
using ALNERO.UI.Animated;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using static Example.Build;

namespace Example
{
    /// <summary>Scenes "splash" and "main" and every prefab Resources.Load serves, as Unity's editor would hold them.</summary>
    public static class Scenes
    {
        public const int SpawnPoints = 12;
        public const float SpawnDistance = 15f;

        /// <summary>Objects of the last built "main" that are inactive at times (Find* skips them).</summary>
        public static ShopViewController ShopView { get; private set; }

        /// <summary>Call after Host.Reset, then Host.LoadScene("splash").</summary>
        public static void Register()
        {
            Prefabs.Register();
            var adsProvider = Host.Prefab(Prefabs.AdsProviderPrefab);
            Host.RegisterScene("splash", () => Go("Splash").AddComponent<SplashScene>());
            Host.RegisterScene("main", () => BuildMain(adsProvider));
        }

        static void BuildMain(GameObject adsProvider)
        {
            var rig = Go("CameraRig");
            rig.AddComponent<FollowWithOffset>();
            var cam = Go("Main Camera", rig).At(0, 12, -9);
            cam.tag = "MainCamera";
            cam.transform.localRotation = Quaternion.Euler(50, 0, 0);
            cam.AddComponent<Camera>().fieldOfView = 60;
            cam.AddComponent<AudioSource>();
            var spawns = Go("SpawnPositions", rig);
            spawns.tag = "SpawnPositionsContainer";
            for (int i = 0; i < SpawnPoints; i++)
            {
                float a = i * 360f / SpawnPoints * Mathf.Deg2Rad;
                Go("SpawnPoint" + i, spawns).At(SpawnDistance * Mathf.Sin(a), 0, SpawnDistance * Mathf.Cos(a));
            }

            var shot = Go("GameOverScreenshotRenderer");
            var shotCam = Add<Camera>("ScreenshotCamera", shot);
            var shotCanvas = Ui("Canvas", shot);
            Set(shot.AddComponent<GameOverScreenshotRenderer>(), "_cam", shotCam,
                "_highScore", Label("HighScore", shotCanvas), "_score", Label("Score", shotCanvas));

            var sounds = Go("SurroundingSounds");
            Set(sounds.AddComponent<SurroundingSoundsController>(),
                "_source", sounds.AddComponent<AudioSource>(), "_oneShotSource", sounds.AddComponent<AudioSource>(),
                "_crowdEscalating", Clip("crowd_escalating"), "_whistles", new[] { Clip("whistle1"), Clip("whistle2") },
                "_notification", Clip("notification"));

            Go("EventSystem").AddComponent<EventSystem>();
            var controlRig = Go("MobileControlRig").AddComponent<MobileControlRig>();
            Ui("MobileJoystick", controlRig.gameObject);

            var ui = Ui("Canvas", null);
            var uiManager = ui.AddComponent<UIManager>();
            var balance = Ui("Balance", ui);
            Set(uiManager, "_menuWindow", MainMenu(ui), "_gameWindow", GameUi(ui), "_settingsWindow", Settings(ui),
                "_shopWindow", Shop(ui), "_giftWindow", DailyGift(ui), "_balance", balance,
                "_balanceValue", Label("Value", balance, "0"), "_coinsAnimation", Coins(ui),
                "_highlightImg", Clear(Ui<Image>("Highlight", ui)));

            Set(Go("ApplicationManager").AddComponent<ApplicationManager>(), "_uiManager", uiManager,
                "_mobileControlRig", controlRig, "_objsToInstantiate", new[] { adsProvider });
        }

        static Image Clear(Image image)
        {
            image.color = new Color(1, 1, 1, 0);
            return image;
        }

        static T Win<T>(string name, GameObject parent, bool hasBalance) where T : Window
        {
            var w = Ui<T>(name, parent, false);
            w.HasBalance = hasBalance;
            return w;
        }

        static MainMenuWindow MainMenu(GameObject ui)
        {
            var w = Win<MainMenuWindow>("MainMenuWindow", ui, true);
            var go = w.gameObject;
            var joystick = Btn("JoystickInput", go);
            var tap = Btn("TapInput", go);
            var challenge = Ui<Image>("ChallengeBox", go).gameObject;
            var shop = Btn("Shop", go).gameObject;
            var glare = Ui("Glare", shop);
            Set(glare.AddComponent<Glare>(), "_mask", glare.AddComponent<Mask>(), "_glare", Ui<Image>("Sweep", glare, false).gameObject)
                .ToLocal = new Vector3(200, 0, 0);
            return Set(w, "_joystickImages", new[] { joystick.GetComponent<Image>() },
                "_tapImages", new[] { tap.GetComponent<Image>() },
                "_disabledControlColor", new Color(1, 1, 1, 0.4f),
                "_challengeNum", Label("Number", challenge), "_challengeDescr", Label("Description", challenge),
                "_challengeFill", Ui<Image>("Fill", challenge), "_challengeHighLight", Ui<Image>("Highlight", challenge),
                "_joystickAnimatedHandle", Ui<Image>("Handle", joystick.gameObject).gameObject,
                "_tapAnimatedHands", new[] { Ui<Image>("LeftHand", tap.gameObject).gameObject, Ui<Image>("RightHand", tap.gameObject).gameObject },
                "_shopNotificationIcon", Ui<Image>("Notification", shop).gameObject);
        }

        static GameWindow GameUi(GameObject ui)
        {
            var w = Win<GameWindow>("GameWindow", ui, true);
            var go = w.gameObject;
            var rect = Ui("ChallengeComplete", go).GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(1200, 0);

            var game = Win<GameSubWindow>("GameSubWindow", go, false);
            var combo = Ui("Combo", game.gameObject, false);
            Set(game, "_hearts", new[] { Ui<Image>("Heart0", game.gameObject), Ui<Image>("Heart1", game.gameObject), Ui<Image>("Heart2", game.gameObject) },
                "_frame", Ui<Image>("Frame", game.gameObject), "_comboUIContainer", combo,
                "_comboMultiplierText", Label("Multiplier", combo), "_damagedColor", new Color(1, 0, 0, 1),
                "_comboFrameColors", new[] { new Color(1, 0.8f, 0, 0.2f), new Color(1, 0.8f, 0, 1) },
                "_comboMultiplierTextColor", new Color(1, 0.8f, 0, 1));

            var chance = Win<SecondChanceSubWindow>("SecondChanceSubWindow", go, false);
            Set(chance, "_timerImage", Ui<Image>("Timer", chance.gameObject));

            var over = Win<GameOverSubWindow>("GameOverSubWindow", go, false);
            Set(over, "_screenShot", Ui<Image>("Screenshot", over.gameObject), "_highScore", Label("HighScore", over.gameObject),
                "_addCoinsButton", Btn("AddCoins", over.gameObject).gameObject);

            return Set(w, "_scoreText", Label("Score", go, "0"), "_challengeCompleteMessage", rect,
                "_gameSubWindow", game, "_secondChanceSubWindow", chance, "_gameOverSubWindow", over);
        }

        static SettingsWindow Settings(GameObject ui)
        {
            var w = Win<SettingsWindow>("SettingsWindow", ui, false);
            return Set(w, "_soundIcon", Btn("Sound", w.gameObject).GetComponent<Image>(),
                "_soundSprites", new[] { Sprite("sound_off"), Sprite("sound_on") },
                "_musicIcon", Btn("Music", w.gameObject).GetComponent<Image>(),
                "_musicSprites", new[] { Sprite("music_off"), Sprite("music_on") });
        }

        static ShopWindow Shop(GameObject ui)
        {
            var w = Win<ShopWindow>("ShopWindow", ui, true);
            var go = w.gameObject;
            var view = ShopView = Add<ShopViewController>("ShopView", null, false);
            view.Models = new GameObject[Prefabs.SkinIds.Length];
            for (int i = 0; i < view.Models.Length; i++)
            {
                var model = Go("Model" + Prefabs.SkinIds[i], view.gameObject);
                model.AddComponent<Animator>();
                model.AddComponent<ShopViewModel>();
                view.Models[i] = model;
            }

            var skins = Ui("Skins", go);
            var choose = Ui("Choose", skins);
            var buy = Ui("Buy", skins);
            var video = Ui("WatchVideo", skins);
            var upgrades = Ui("Upgrades", go, false);
            Set(w, "_shopViewController", view, "_skinName", Label("Name", skins), "_chooseContainer", choose,
                "_buyContainer", buy, "_price", Label("Price", buy), "_watchVideoContainer", video,
                "_remainingVideos", Label("Remaining", video), "_prevButton", Btn("Previous", skins),
                "_nextButton", Btn("Next", skins), "_counter", Label("Counter", skins),
                "_skinObjects", new[] { skins }, "_updateObjects", new[] { upgrades });
            var toSkins = Btn("ToSkins", go);
            var toUpgrades = Btn("ToUpgrades", go);
            Set(w, "_toSkinsButton", toSkins, "_toSkinsButtonIcon", Ui<Image>("Icon", toSkins.gameObject),
                "_toUpdatesButton", toUpgrades, "_toUpdatesButtonIcon", Ui<Image>("Icon", toUpgrades.gameObject),
                "_upgradesNotificationIcon", Ui<Image>("Notification", toUpgrades.gameObject).gameObject);
            Row(w, upgrades, "speedSpawnRate", "speedSpawnUpgrade");
            Row(w, upgrades, "speedDuration", "speedDurationUpgrade");
            Row(w, upgrades, "shieldSpawnRate", "shieldSpawnUpgrade");
            Row(w, upgrades, "shieldDuration", "shieldDurationUpgrade", "_shieldDuratioinUpgradeButton");
            Row(w, upgrades, "cardSpawnRate", "cardSpawnUpgrade");
            return w;
        }

        static void Row(ShopWindow shop, GameObject parent, string status, string upgrade, string button = null)
        {
            var row = Ui(status, parent);
            Set(shop, "_" + status, Label("Level", row), "_" + upgrade + "Price", Label("Price", row),
                "_" + upgrade + "Coin", Ui<Image>("Coin", row).gameObject, "_" + upgrade + "MaxIcon", Ui<Image>("Max", row, false).gameObject,
                button ?? "_" + upgrade + "Button", Btn("Upgrade", row));
        }

        static DailyGiftWindow DailyGift(GameObject ui)
        {
            var w = Win<DailyGiftWindow>("DailyGiftWindow", ui, false);
            w.HasShowAnimation = true;
            var popup = Ui("Popup", w.gameObject);
            var values = new Text[Globals.MaxDaysDailyGift];
            var marks = new GameObject[values.Length];
            var backgrounds = new Image[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                backgrounds[i] = Ui<Image>("Day" + (i + 1), popup);
                backgrounds[i].At(-400 + 200 * i, 0, 0);
                values[i] = Label("Value", backgrounds[i].gameObject);
                marks[i] = Ui<Image>("Received", backgrounds[i].gameObject, false).gameObject;
            }
            return Set(w, "_giftValues", values, "_receivedMarks", marks, "_dayBackgrounds", backgrounds,
                "_timeLeftText", Label("TimeLeft", popup), "_balance", Label("Balance", popup),
                "_dayHighlightBackground", Sprite("day_highlight"), "_dayHighlightReceivedMark", Sprite("received_highlight"),
                "_popup", popup);
        }

        static CoinsAnimation Coins(GameObject ui)
        {
            var anim = Go("CoinsAnimation", ui).AddComponent<CoinsAnimation>();
            var container = Ui("Coins", anim.gameObject);
            for (int i = 0; i < 6; i++) Ui<Image>("Coin" + i, container).At(30 * (i % 3) - 30, 30 * (i / 3), 0);
            return Set(anim, "_container", container.transform);
        }
    }
}
