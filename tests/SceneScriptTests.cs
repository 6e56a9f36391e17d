using System;
using System.Collections.Generic;
using System.Globalization;
using ALNERO.Core;
using ALNERO.Entity;
using ALNERO.Other;
using ALNERO.UI;
using ALNERO.UI.Animated;
using Assets.Content.Scripts.Core.UI.Utils;
using Sniper.Menu.CustomUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.SceneUtils;
using Xunit;
using static Example.Build;

namespace Tests
{
    public class SceneScriptTests : GameTest
    {
        /// <summary>
        /// Positions match within 0.001.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + ", got " + actual);
        }

        static void Near(Quaternion expected, Quaternion actual)
        {
            // q and −q are the same rotation, so the sign of the dot product is ignored.
            float dot = expected.x * actual.x + expected.y * actual.y + expected.z * actual.z + expected.w * actual.w;
            Assert.True(Math.Abs(dot) > 0.9999f, "rotations differ");
        }

        /// <summary>
        /// The builder runs while the scene loads, and its result is handed back.
        /// </summary>
        static T Scene<T>(Func<T> build)
        {
            T made = default(T);
            Host.RegisterScene("t", () => made = build());
            Host.LoadScene("t");
            return made;
        }

        static Camera MainCamera(Vector3 at)
        {
            var cam = Go("Main Camera").At(at.x, at.y, at.z);
            // The tag lets Camera.main find this camera.
            cam.tag = "MainCamera";
            return cam.AddComponent<Camera>();
        }

        [Fact]
        public void EndlessFieldRecentresUnderTheMovingPlayer()
        {
            LaunchWithoutGift();
            var player = Find<Player>().transform;
            var map = Find<EndlessLevelManager>().transform;
            Host.Run(20f);
            var at = player.position;
            // After 20 s the player has run past z 90, far beyond the starting tiles.
            Assert.True(at.z > 90f);

            Vector3 sum = Vector3.zero;
            bool under = false;
            for (int i = 0; i < map.childCount; i++)
            {
                var p = map.GetChild(i).position;
                sum += p;
                // Every tile stays at height −1.3. One tile must lie within 5 of the player, and
                // the mean of the 25 tiles must lie within 10 of him.
                Assert.Equal(-1.3f, p.y, 3);
                under |= Math.Abs(p.x - at.x) <= 5 && Math.Abs(p.z - at.z) <= 5;
            }
            Assert.True(under);
            Assert.InRange(sum.x / 25 - at.x, -10f, 10f);
            Assert.InRange(sum.z / 25 - at.z, -10f, 10f);
        }

        [Fact]
        public void CameraRigFollowsThePlayerWithItsOffset()
        {
            LaunchWithoutGift();
            var rig = Find<FollowWithOffset>();
            var player = Find<Player>().transform;
            rig.Offset = new Vector3(1, 2, -3);
            Host.Run(2f);

            // It follows on physics steps, so it trails the running player by two frames at most.
            Assert.True(player.position.z > 8f);
            Assert.InRange(Vector3.Distance(player.position + rig.Offset, rig.transform.position), 0f, 0.2f);
            // The camera sits at (0, 12, −9) from the rig.
            Near(rig.transform.position + new Vector3(0, 12, -9), Camera.main.transform.position);
        }

        [Fact]
        public void ComboCanvasKeepsItsWorldRotationWhenThePlayerTurns()
        {
            LaunchWithoutGift();
            var player = Find<Player>();
            var canvas = player.GetComponentInChildren<StaticRotation>();
            // Turning the player must leave the canvas at its fixed world rotation.
            player.transform.rotation = Quaternion.Euler(0, 120, 0);
            Host.Run(0.1f);

            Near(Quaternion.Euler(90, 0, 0), canvas.transform.rotation);
        }

        [Fact]
        public void ShopModelsGetARandomSeedOneToFourWhileTheShopIsOpen()
        {
            LaunchWithoutGift();
            var animator = Example.Scenes.ShopView.Models[0].GetComponent<Animator>();
            // The seed is 0 until the shop opens, and within 120 frames every value from 1 to 4
            // must show up.
            Assert.Equal(0, animator.GetInteger("randomSeed"));

            Find<MainMenuWindow>().ToShop();
            var seen = new HashSet<int>();
            for (int i = 0; i < 120; i++)
            {
                Host.RunFrame();
                seen.Add(animator.GetInteger("randomSeed"));
            }
            Assert.Equal(new[] { 1, 2, 3, 4 }, new SortedSet<int>(seen));
        }

        [Fact]
        public void GlareSweepsOnceEachTimeTheMenuIsShown()
        {
            LaunchWithoutGift();
            var glare = Find<Glare>();
            var sweep = Get<GameObject>(glare, "_glare");
            var mask = Get<Mask>(glare, "_mask");
            Assert.True(sweep.activeSelf && mask.enabled);
            // A sweep starts between x 1 and 199. Within 2 s it ends at its target, hidden and
            // unmasked.
            Assert.InRange(sweep.transform.localPosition.x, 1f, 199f);

            Host.Run(2f);
            Assert.False(sweep.activeSelf || mask.enabled);
            Near(glare.ToLocal, sweep.transform.localPosition);

            // Leaving the menu and coming back starts a new sweep.
            Find<MainMenuWindow>().ToSettings();
            Host.Run(0.2f);
            Find<SettingsWindow>().OnBackPressed();
            Host.Run(0.2f);
            Assert.True(sweep.activeSelf && mask.enabled);
            Assert.InRange(sweep.transform.localPosition.x, 1f, 199f);
        }

        [Fact]
        public void SplashLoadsMain()
        {
            GameObject main = null;
            Host.RegisterScene("main", () => main = Go("MainRoot"));
            Host.LoadScene("splash");
            Host.RunFrame();

            // The splash moves to main within one frame and is then gone itself.
            Assert.Equal("main", SceneManager.GetSceneAt(0).name);
            Assert.True(main.activeInHierarchy);
            Assert.Null(Find<SplashScene>());
        }

        [Fact]
        public void MenuSceneLoaderInstantiatesItsMenuOnce()
        {
            var menuUI = Host.Prefab(() => Add<TextMesh>("Menu").gameObject);
            Scene(() => Set(Go("Loader").AddComponent<MenuSceneLoader>(), "menuUI", menuUI));
            Host.Run(0.1f);

            var menu = Find<TextMesh>();
            Assert.Equal("Menu(Clone)", menu.name);
            // Hiding the clone leaves no TextMesh found, so the loader made just one.
            menu.gameObject.SetActive(false);
            Assert.Null(Find<TextMesh>());
        }

        [Fact]
        public void SceneAndUrlLoaderTurnsThePauseMenuOffLoadsTheSceneAndOpensUrls()
        {
            GameObject panel = null, next = null;
            var loader = Scene(() =>
            {
                var go = Go("Loader");
                panel = Go("Panel", Add<PauseMenu>("PauseMenu", go).gameObject);
                return go.AddComponent<SceneAndURLLoader>();
            });
            Host.RegisterScene("next", () => next = Go("NextRoot"));
            // Time is frozen as if paused. Loading must restore scale 1 and hide the pause panel
            // at once, while the scene switch lands on the next frame.
            Time.timeScale = 0;

            loader.LoadURL("https://example.com/page");
            loader.SceneLoad("next");
            Assert.False(panel.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Host.RunFrame();

            Assert.Equal("next", SceneManager.GetSceneAt(0).name);
            Assert.True(next.activeInHierarchy);
            Assert.Equal(new[] { "https://example.com/page" }, Host.OpenedURLs);
        }

        [Fact]
        public void LevelResetClickReloadsTheScene()
        {
            int builds = 0;
            Host.RegisterScene("t", () => { builds++; Go("Reset").AddComponent<LevelReset>(); });
            Host.LoadScene("t");
            var first = Find<LevelReset>();
            first.OnPointerClick(new PointerEventData(EventSystem.current));
            Host.RunFrame();

            Assert.Equal(2, builds);
            Assert.Equal("t", SceneManager.GetSceneAt(0).name);
            // Unity's == reports a destroyed object as null, while Assert.Null would still see a
            // live reference.
            Assert.True(first == null);
            Assert.NotNull(Find<LevelReset>());
        }

        [Fact]
        public void CameraSwitchActivatesTheNextObjectWrappingAndShowsItsName()
        {
            var sw = Scene(() => Set(Go("Switch").AddComponent<CameraSwitch>(),
                "objects", new[] { Go("CamA"), Go("CamB", null, false), Go("CamC", null, false) },
                "text", Label("Name", Go("Canvas"))));
            // The first object starts active and names the label.
            Assert.Equal("CamA", sw.text.text);

            sw.NextCamera();
            Assert.Equal("CamB", sw.text.text);
            Assert.Equal(new[] { false, true, false }, Array.ConvertAll(sw.objects, o => o.activeSelf));
            // Two more steps wrap from CamC back to CamA.
            sw.NextCamera();
            sw.NextCamera();
            Assert.Equal("CamA", sw.text.text);
            Assert.Equal(new[] { true, false, false }, Array.ConvertAll(sw.objects, o => o.activeSelf));
        }

        public class TargetReceiver : MonoBehaviour
        {
            public Transform Target;
            public void SetTarget(Transform target) { Target = target; }
        }

        [Fact]
        public void ClickOnAColliderPlacesTheTargetOffTheSurfaceAndSendsIt()
        {
            var place = Scene(() =>
            {
                MainCamera(Vector3.zero);
                Go("Wall").At(0, 0, 10).AddComponent<SphereCollider>().radius = 1;
                var p = Go("Target").AddComponent<PlaceTargetWithMouse>();
                p.setTargetOn = Go("Receiver");
                p.setTargetOn.AddComponent<TargetReceiver>();
                return p;
            });
            // The sphere's front faces the camera at z 9, and the target lands 1.5 off that
            // surface towards the camera, at 7.5.
            Host.SetMouse(new Vector3(540, 960, 0), true);
            Host.RunFrame();

            Near(new Vector3(0, 0, 7.5f), place.transform.position);
            Assert.Same(place.transform, Find<TargetReceiver>().Target);
        }

        [Fact]
        public void TransformRotaterTurnsAboutZ()
        {
            var rot = Scene(() =>
            {
                var r = Go("Icon", Go("Parent")).AddComponent<TransformRotater>();
                // 90°/s for 1 s gives −90° about z, so a positive speed turns clockwise.
                r.RotationSpeed = 90;
                return r;
            });
            Host.Run(1f);

            Near(Quaternion.Euler(0, 0, -90), rot.transform.rotation);
        }

        [Fact]
        public void FpsShowsFramesPerRealSecondOverHalfSecondWindows()
        {
            Scene(() => Go("Fps").AddComponent<FPS>());
            // Game time runs at half speed, but the counter uses real seconds. The first window
            // has not closed at 0.4 s, so it shows 0.
            Time.timeScale = 0.5f;
            Host.Run(0.4f);
            Assert.Equal(new[] { "FPS:0" }, Host.Labels);

            Host.Run(0.8f);
            var label = Assert.Single(Host.Labels);
            Assert.StartsWith("FPS:", label);
            // It shows 60 frames per real second, whatever the time scale.
            Assert.Equal(60, Math.Round(float.Parse(label.Substring(4), CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void PerformanceOptimizerScalesAndCapsOncePerProcess()
        {
            Func<PerfomanceOptimizer> build = () =>
            {
                var o = Go("Optimizer").AddComponent<PerfomanceOptimizer>();
                o.targetScreenSize = 0.5f;
                o.targetFPS = 30;
                return o;
            };
            // Scales the screen to 540 × 960 and caps the frame rate to 30.
            Scene(build);
            Host.RunFrame();
            Assert.Equal((540, 960), (Screen.width, Screen.height));
            Assert.Equal(30, Application.targetFrameRate);

            // A second optimizer in the same process must change nothing, so the manually set 60
            // stays.
            Application.targetFrameRate = 60;
            Scene(build);
            Host.RunFrame();
            Assert.Equal((540, 960), (Screen.width, Screen.height));
            Assert.Equal(60, Application.targetFrameRate);
        }

        [Fact]
        public void ReflectionProbeMirrorsUnderTheMainCameraEveryThirdFrame()
        {
            var probe = Scene(() =>
            {
                MainCamera(new Vector3(1, 2, 3));
                var go = Go("Probe");
                go.AddComponent<ReflectionProbe>();
                go.AddComponent<ReflectionProbeController>();
                return go.GetComponent<ReflectionProbe>();
            });
            // Two frames in, the probe still sits at the origin. By frame 6 it has moved to the
            // camera's position mirrored in y.
            Host.Run(2 / 60f);
            Near(Vector3.zero, probe.transform.position);

            Host.Run(4 / 60f);
            Near(new Vector3(1, -2, 3), probe.transform.position);
            Assert.Equal(3, probe.RenderProbe());
        }

        [Fact]
        public void IconPreviewMakesOneNamedImagePerSprite()
        {
            // One child per sprite, named icon0 onward in order.
            var icons = new[] { Sprite("a"), Sprite("b"), Sprite("c") };
            var preview = Scene(() => Set(Go("Preview").AddComponent<IconPreview>(), "icons", icons));

            Assert.Equal(3, preview.transform.childCount);
            for (int i = 0; i < icons.Length; i++)
            {
                var child = preview.transform.GetChild(i);
                Assert.Equal("icon" + i, child.name);
                Assert.Same(icons[i], child.GetComponent<Image>().sprite);
            }
        }

        [Fact]
        public void LTtestLaysOutALabelledLoopingSpherePerCurve()
        {
            var test = Scene(() => Go("LTtest").AddComponent<LTtest>());
            Host.Run(1.5f);

            var spheres = Get<List<GameObject>>(test, "_animatedObjs");
            // One labelled, tweening sphere per LeanTweenType, placed at x = 5·(i+1): 5, 10, 15
            // and so on.
            var curves = (LeanTweenType[])Enum.GetValues(typeof(LeanTweenType));
            Assert.Equal(curves.Length, spheres.Count);
            for (int i = 0; i < curves.Length; i++)
            {
                var s = spheres[i];
                Assert.Equal(5f * (i + 1), s.transform.position.x);
                Assert.NotNull(s.GetComponent<Collider>());
                Assert.Equal(curves[i].ToString(), s.GetComponentInChildren<TextMesh>().text);
                Assert.True(LeanTween.isTweening(s));
            }
        }
    }
}
