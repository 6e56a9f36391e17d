/*
 * Builds the game-over screenshot. RenderScreenShot fills in the score labels and, if any listener
 * is subscribed, shows this object and runs a coroutine on the player. That coroutine places a
 * dedicated camera behind the player and renders the scene twice off-screen, once at 1024×1024 and
 * once at 256×256. It hands both textures to ScreenshotTaken and then hides the object again. Init
 * must run first, because it supplies the player and enemies manager and also disables the camera
 * and this object.
 */
using ALNERO.Core;
using ALNERO.Entity;
using ALNERO.Utilities;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ALNERO.Other
{
    public class GameOverScreenshotRenderer : MonoBehaviour
    {
        [SerializeField]
        private Camera _cam = null;

        [SerializeField]
        private Text _highScore = null;

        [SerializeField]
        private Text _score = null;

        private Player _player;
        private EnemiesManager _enemiesManager;

        /// <summary>
        /// Best score known at Init; compared against the score of the finished run.
        /// </summary>
        private int _highScoreValue;

        public event CommonDelegates.TwoTexture2DArgEventDelegate ScreenshotTaken;

        public void Init(Player player, EnemiesManager enemiesManager,int highScore)
        {
            _player = player;
            _enemiesManager = enemiesManager;
            _highScoreValue = highScore;

            _cam.enabled = false;
            gameObject.SetActive(false);
        }

        public void RenderScreenShot(int currentScore)
        {
            // Shows the larger of the two. Example: a current score of 120 against a stored 100
            // shows 120.
            _highScore.text = currentScore > _highScoreValue ? currentScore.ToString() : _highScoreValue.ToString();
            _score.text = currentScore.ToString();
            
            // Rendering only happens if something will receive the images.
            if (ScreenshotTaken!=null)
            {
                gameObject.SetActive(true);
                _player.StartCoroutine(RenderWithPause());
            }
        }

        IEnumerator RenderWithPause()
        {
            // Waits for the end of the current frame before moving the camera.
            yield return new WaitForEndOfFrame();
                       

            _cam.transform.SetParent(_player.PlayerFollowObject);
            // The camera sits 4 up and 2 along z relative to the player's follow object, aimed at
            // the player.
            _cam.transform.localPosition = new Vector3(0f, 4f, 2f);
            _cam.transform.LookAt(_player.transform);
            _cam.enabled = true;
            

            yield return new WaitForEndOfFrame();

            // Detaching keeps the camera's world pose, so it stays put for the manual renders
            // below.
            _cam.enabled = false;
            _cam.transform.SetParent(null);
            _enemiesManager.ForceMaxLOD();

            RenderTexture rt = new RenderTexture(1024, 1024, 16);
            _cam.targetTexture = rt;
            // ReadPixels copies from the active render texture, so the texture must be made active
            // before the copy.
            RenderTexture.active = rt;
            _cam.Render();

            Texture2D image = new Texture2D(rt.width, rt.height);
            image.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
            Destroy(rt);


            rt = new RenderTexture(256, 256, 16);
            _cam.targetTexture = rt;
            RenderTexture.active = rt;
            _cam.Render();

            Texture2D lowResImage = new Texture2D(rt.width, rt.height);
            lowResImage.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
            lowResImage.Apply();

            // Resets both targets so later rendering goes back to the screen.
            RenderTexture.active = null;
            _cam.targetTexture = null;
            Destroy(rt);

            ScreenshotTaken(image, lowResImage);

            gameObject.SetActive(false);
        }
    }
}
