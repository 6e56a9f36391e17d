/*
 * Runs one round. It creates the player, the enemy and pickable managers, the level, camera follow
 * and sound hooks, then moves through the states Ready, Playing, an optional SecondChance, and
 * GameOver. The constructor subscribes to its own GameStateChanged first, so every assignment to
 * CurrentGameState runs Game_GameStateChanged at once. The first non-zero input moves Ready to
 * Playing, which starts spawning and a score timer of one point per second. The first death enters
 * SecondChance, which OnSecondChanceGiven or a timer resolves, and a second death ends the game.
 * Score, pickup and enemy events are re-raised to outside listeners, and score changes also drive
 * enemy difficulty.
 */
using ALNERO.Entity;
using ALNERO.Utilities;
using ALNERO.Other;
using System.Collections;
using UnityEngine;
using ALNERO.Core.Upgrades;

namespace ALNERO.Core
{
	public class Game
	{
		#region Properties
        public enum GameState
		{
			Ready, 
			Playing, 
			SecondChance, 
			GameOver
		}

        public delegate void OnGameStateChanged(GameState newState);
		/// <summary>
		/// Raised from the CurrentGameState setter on every assignment, even when the value doesn't
		/// change.
		/// </summary>
		public event OnGameStateChanged GameStateChanged;

		public event CommonDelegates.IntBoolArgEventHandler ScoreChanged;
		public event CommonDelegates.IntArgEventHandler ScoreChangedDelta;
		public event ScoreManager.OnScoringModeChanged ScoringModeChanged;
		public event CommonDelegates.IntArgEventHandler ScoreComboMultiplierChanged;
		public event CommonDelegates.IntArgEventHandler CurrencyAdded;
		public event CommonDelegates.IntArgEventHandler PlayerHPChanged;
		public event CommonDelegates.EventHandler SecondSurvived;
		public event CommonDelegates.EventHandler EnemyDied;
		public event CommonDelegates.EventHandler BonusPickedUp;
		public event CommonDelegates.IntArgEventHandler GameOverScoreTranslate;
		public event CommonDelegates.TwoTexture2DArgEventDelegate ScreenshotTaken;
		public event CommonDelegates.EventHandler CardPickedUp;

		public GameState CurrentGameState
		{
			get
			{
				return _gameState;
			}
			private set
			{
				_gameState = value;

				if (GameStateChanged != null)
					GameStateChanged(_gameState);
			}
		}

		/// <summary>
		/// Write-only. It passes the flag to the player, both managers and the ambient sound
		/// controller, and restarts the crowd loop when sound is turned on.
		/// </summary>
		public bool SetSound
		{
			set
			{
                _player.SoundOn = value;
                _enemiesManager.SoundOn = value;
                _pickablesManager.SoundOn = value;
				_globalSoundController.SoundOn = value;

				if (value)
				{
                    _globalSoundController.PlayCrowdLoop();
				}
			}
		}
		public bool SetMusic
		{
			set
			{
				_music.enabled = value;
			}
		}

        public InputManager.InputType InputType
        {
            get
            {
                return _inputType;
            }
            set
            {
                _inputType = value;
                // Replacing the manager resets any heading the tap handler had built up. The input
                // coroutine reads this field every frame, so the new mode applies at once.
                _playerInputManager = new InputManager(value);
            }
        }
        #endregion

		#region Privates
		/// <summary>
		/// Seconds SecondChanceTimer waits before switching to game over.
		/// </summary>
		private readonly float _secondChanceWaitTime = Globals.SecondChanceWaitTime;

		private ScoreManager _scoreManager = null;
		private EnemiesManager _enemiesManager;
		private PickablesManager _pickablesManager;
        private InputManager _playerInputManager;
		private EndlessLevelManager _endlessLevelManager;

		private Player _player;
		private GameState _gameState = GameState.Ready;
		private InputManager.InputType _inputType = InputManager.InputType.Tap;

		/// <summary>
		/// Set on the first death. It stops StartGame from running again on revival and sends a
		/// second death straight to game over.
		/// </summary>
		private bool _secondChanceGiven = false;
		private FollowWithOffset _playerFollowObjects;

		private GameOverScreenshotRenderer _gameOverScreenshotRenderer;
		private AudioSource _music;
		private SurroundingSoundsController _globalSoundController;

		/// <summary>
		/// Static, so it counts rounds started across every Game instance in the running process;
		/// it is only used in analytics labels.
		/// </summary>
		private static int _launches = 0;

		/// <summary>
		/// Kept so each routine can later be stopped by reference.
		/// </summary>
		private IEnumerator _inputListenRoutine;
		private IEnumerator _scoreTimerRoutine;
		/// <summary>
		/// Durations set by ApplyUpgrades; they stay 0 unless a matching upgrade is passed.
		/// </summary>
		private float _speedBoostTime;
		private float _invulnTime;
		#endregion

		#region Functions
		/// <summary>
		/// Sets up required things.
		/// </summary>
		public Game(SavedGameData gameData)
		{
			// Subscribed before anything sets the state, so the Ready assignment at the end of the
			// constructor already reaches the handler, which has no Ready case.
			GameStateChanged += Game_GameStateChanged;

            // Uses the default Tap input until InputType is set.
            _playerInputManager = new InputManager(InputType);

			_scoreManager = new ScoreManager();
			_scoreManager.ScoreChanged += ScoreManager_ScoreChanged;
			_scoreManager.ScoreChangedDelta += ScoreManager_ScoreChangedDelta;
			_scoreManager.ScoringModeChanged += ScoreManager_ScoringModeChanged;
			_scoreManager.ComboMultiplierChanged += ScoreManager_ComboMultiplierChanged;

			// The player prefab is chosen by the saved skin name inside the player prefab folder.
			GameObject playerPref = Object.Instantiate(Resources.Load("Prefabs/Entities/Player/" + gameData.CurrentSkin)) as GameObject;
			_player = playerPref.GetComponent<Player>();
			_player.StateChanged += Player_StateChanged;
			_player.ComboStateChanged += Player_ComboStateChanged;

            _player.InitStats();
			_player.OnSpawned();

			// Enemy spawning targets this player and also runs its loop on it.
			_enemiesManager = new EnemiesManager(_player);
			_enemiesManager.EnemyDied += EnemiesManager_EnemyDied;

			_pickablesManager = new PickablesManager(_player);
			_pickablesManager.PickablePickedUp += PickableManager_PickedUp;

			_playerFollowObjects = Object.FindObjectOfType<FollowWithOffset>();
			_playerFollowObjects.Target = _player.transform;

			_gameOverScreenshotRenderer = Object.FindObjectOfType<GameOverScreenshotRenderer>();
			_gameOverScreenshotRenderer.Init(_player, _enemiesManager, gameData.HighScore);
			_gameOverScreenshotRenderer.ScreenshotTaken += GameOverScreenshotRenderer_ScreenshotTaken;
			
			GameObject levelManager = new GameObject("levelMap");
			_endlessLevelManager = levelManager.AddComponent<EndlessLevelManager>();
			// The level generator tracks the player's follow object rather than the player itself.
			_endlessLevelManager.Init(_player.PlayerFollowObject);

			_music = Camera.main.GetComponent<AudioSource>();
			_globalSoundController = Object.FindObjectOfType<SurroundingSoundsController>();
			_globalSoundController.SoundOn = gameData.SoundOn;

            CurrentGameState = GameState.Ready;

            _globalSoundController.PlayCrowdLoop();
        }

		/// <summary>
		/// Runs from Game_GameStateChanged when the round is first set to Playing; a revival after
		/// a second chance does not run it again.
		/// </summary>
		private void StartGame()
		{
			// Counted once per round started, not per revival.
			_launches++;
			GoogleAnalyticsV4.instance.LogEvent("Game", "State Changed", "Started in a single launch: " + _launches, 1);

			// Each round started awards 10 currency through CurrencyAdded.
			if (CurrencyAdded != null)
				CurrencyAdded(10);

			_globalSoundController.Stop(true);

			_enemiesManager.StartSpawning();
			_pickablesManager.StartSpawning();

			// Stored so OnSecondChanceGiven can stop this exact instance before starting a new
			// one.
			_scoreTimerRoutine = ScoreTimer();
			_player.StartCoroutine(_scoreTimerRoutine);

			if (!_music.isPlaying)
			{
				_music.Play();
			}
		}

		private IEnumerator ScoreTimer()
		{
			// The state is checked again after each one-second wait, so the loop stops within a
			// second of leaving Playing. Each pass adds a point first, then raises SecondSurvived.
			while (CurrentGameState == GameState.Playing)
			{
				_scoreManager.AddScore(1, false, false);

				if (SecondSurvived != null)
					SecondSurvived();

				yield return new WaitForSeconds(1f);
			}
		}

		private IEnumerator HandleInputForPlayer()
		{
			// Short delay before input polling begins.
			yield return new WaitForSeconds(0.15f);
			// Polls every frame until the player dies. After a revival, StartListeningForInput
			// must be called to poll again.
			while(_player.State != Unit.UnitState.Dead)
			{
				float newInput = _playerInputManager.GetInputAngle();

				// An angle of 0 means no input, so only a real heading rotates the player. The
				// first such heading moves Ready to Playing and starts the round.
				if (newInput != 0)
				{
					if (CurrentGameState == GameState.Ready)
					{
						CurrentGameState = GameState.Playing;						
					}

					_player.SetDesiredEulerRotationAngleY(newInput);
				}

				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Adds up frame time while in SecondChance. If OnSecondChanceGiven moves the state on
		/// first, the loop exits without acting; otherwise it sets GameOver once the wait time is
		/// reached, which also ends the loop.
		/// </summary>
		private IEnumerator SecondChanceTimer()
		{
			float timer = 0;
			while (CurrentGameState == GameState.SecondChance)
			{
				yield return new WaitForEndOfFrame();

				timer += Time.deltaTime;

				if (timer >= _secondChanceWaitTime)
				{
					CurrentGameState = GameState.GameOver;
				}
			}
		}
		#endregion

		#region Callbacks

        /// <summary>
        /// Spawn rates default to 10, 15 and 25 for boots, invulnerability and cards when no
        /// upgrade of that type is passed. If a type appears twice, the later entry wins. Boots and
        /// invulnerability values become the effect durations used when those pickups are
        /// collected.
        /// </summary>
        public void ApplyUpgrades(UpgradeValue[] upgrades)
        {
            float bootsSpawnRate = 10;
            float invulnSpawnRate = 15;
            float cardsSpawnRate = 25;

            for (int i = 0; i < upgrades.Length; i++)
            {
                switch (upgrades[i].PickableType)
                {
                    case Pickable.PickableType.Boots:
                        bootsSpawnRate = upgrades[i].SpawnRate;
                        _speedBoostTime = upgrades[i].Value;
                        break;
                    case Pickable.PickableType.Invulnerability:
                        invulnSpawnRate = upgrades[i].SpawnRate;
                        _invulnTime = upgrades[i].Value;
                        break;
                    case Pickable.PickableType.Card:
                        cardsSpawnRate = upgrades[i].SpawnRate;
                        break;
                    default:
                        break;
                }
            }

            _pickablesManager.ConfigureSpawnRates(bootsRate: bootsSpawnRate,
                                                  invulnRate: invulnSpawnRate,
                                                  cardRate: cardsSpawnRate);
        }

		/// <summary>
		/// Success revives the player into Playing; any other result goes straight to GameOver.
		/// </summary>
		public void OnSecondChanceGiven(bool success)
		{
			if (success)
			{
				GoogleAnalyticsV4.instance.LogEvent("Game", "State Changed", "Second chance given in a single launch " + _launches, 1);

				// Because _secondChanceGiven is already true, the Playing handler only plays the
				// whistle and StartGame does not run again.
				CurrentGameState = GameState.Playing;

				_player.InitStats();
				_player.OnSpawned();
				// The old score loop is stopped by reference before a new one starts, so only one
				// loop adds points.
				_player.StopCoroutine(_scoreTimerRoutine);
				_scoreTimerRoutine = ScoreTimer();
				_player.StartCoroutine(_scoreTimerRoutine);
				// The earlier input loop ended when the player died, so it has to be restarted
				// here.
				StartListeningForInput();

				// The camera follows the player again after death switched it to the follow
				// object, and the revived player gets its standard invulnerability time.
				_playerFollowObjects.Target = _player.transform;
				_player.MakeInvulnerable(_player.InvulnerabilityTime);

				// Only pickable spawning is restarted. Calling the enemies manager's StartSpawning
				// again would add a second enemy loop.
				_pickablesManager.StartSpawning();

				// Tweens the field of view back to 60 over half a second, undoing the zoom to 30
				// on death.
				LeanTween.value(Camera.main.gameObject, (float value) => { Camera.main.fieldOfView = value; }, Camera.main.fieldOfView, 60f, .5f).setEaseInOutBounce();
            }
            else
			{
				GoogleAnalyticsV4.instance.LogEvent("Game", "State Changed", "Second chance video skipped" , 1);

                CurrentGameState = GameState.GameOver;
			}
		}

		public void StartListeningForInput()
		{
			_inputListenRoutine = HandleInputForPlayer();
			_player.StartCoroutine(_inputListenRoutine);
		}

		public void StopListeningForInput()
		{
			// Null until StartListeningForInput has run at least once.
			if (_inputListenRoutine != null)
				_player.StopCoroutine(_inputListenRoutine);
		}
		#endregion

		#region Event handlers
		private void GameOverScreenshotRenderer_ScreenshotTaken(Texture2D result, Texture2D lowResResult)
		{
			if (ScreenshotTaken != null)
				ScreenshotTaken(result, lowResResult);
		}

		/// <summary>
		/// There is no Ready case, so the constructor's first assignment does nothing here.
		/// </summary>
		private void Game_GameStateChanged(GameState newGameState)
		{
			switch (newGameState)
			{
				case GameState.Playing:
					_globalSoundController.PlayWhistle();
					if (!_secondChanceGiven)
						StartGame();
					break;
				case GameState.SecondChance:
					_player.StartCoroutine(SecondChanceTimer());
					break;
				case GameState.GameOver:
					_globalSoundController.PlayWhistle();

					if (GameOverScoreTranslate != null)
						GameOverScoreTranslate(_scoreManager.Score);

					GoogleAnalyticsV4.instance.LogEvent("Game", "State Changed", "Game over with score " + _scoreManager.Score + " in a single launch " + _launches, 1);
					_music.Stop();
					break;
			}
		}

		/// <summary>
		/// Any non-death state change during play gives the camera a short shake. On death the
		/// handler renders a score screenshot and picks SecondChance or GameOver, then points the
		/// camera at the follow object and zooms in to 30.
		/// </summary>
		private void Player_StateChanged(Unit sender, Unit.UnitState newState)
		{
			if (newState != Unit.UnitState.Dead)
			{
				if (CurrentGameState == GameState.Playing)
				{
					LeanTween.rotateAroundLocal(Camera.main.gameObject, Vector3.up, 2f, 0.3f).setEase(LeanTweenType.punch);
				}
			}
			else
			{
				_gameOverScreenshotRenderer.RenderScreenShot(_scoreManager.Score);

                if (_secondChanceGiven)
                {
                    CurrentGameState = GameState.GameOver;
                }
                else
                {
                    // Setting SecondChance starts SecondChanceTimer through the state handler.
                    CurrentGameState = GameState.SecondChance;
                    _secondChanceGiven = true;
                }

				_playerFollowObjects.Target = _player.PlayerFollowObject;

				LeanTween.value(Camera.main.gameObject, (float value) => { Camera.main.fieldOfView = value; }, Camera.main.fieldOfView, 30f, .5f).setEaseInOutBounce();
            }

			// PlayerHPChanged receives the unit state's numeric value. After a death the state is
			// no longer Playing, so this fires only for non-death changes.
			if (CurrentGameState == GameState.Playing && PlayerHPChanged != null)
				PlayerHPChanged((int)newState);
		}

		private void Player_ComboStateChanged(bool value)
		{
			_scoreManager.ScoringMode = (value) ? ScoreManager.ScoringModeState.Combo : ScoreManager.ScoringModeState.Regular;
		}

		private void ScoreManager_ScoreChanged(int newScore, bool animate)
		{
			if (ScoreChanged != null)
				ScoreChanged(newScore, animate);

			// Every score change also updates the enemy tier unlocks and caps.
			_enemiesManager.OnScoreChanged(newScore);
		}

		private void ScoreManager_ScoreChangedDelta(int value)
		{
			if (ScoreChangedDelta != null)
				ScoreChangedDelta(value);
		}

		private void ScoreManager_ScoringModeChanged(ScoreManager.ScoringModeState newState)
		{
            if (ScoringModeChanged != null)
                ScoringModeChanged(newState);

            // Entering combo shakes the camera and starts the crowd loop; leaving it stops the
            // ambient sound.
            if (newState == ScoreManager.ScoringModeState.Combo)
            {
                LeanTween.rotateAroundLocal(Camera.main.gameObject, Vector3.up, 2f, 0.3f).setEase(LeanTweenType.punch);
                _globalSoundController.PlayCrowdLoop();
            }
            else
            {
                _globalSoundController.Stop(true);
            }
        }

		private void ScoreManager_ComboMultiplierChanged(int newValue)
		{
			if (ScoreComboMultiplierChanged != null)
				ScoreComboMultiplierChanged(newValue);
		}

		private void EnemiesManager_EnemyDied(int rewardScore)
		{
			// Kills outside Playing earn no score, for example enemies that die during a second
			// chance.
			if (CurrentGameState == GameState.Playing)
			{
				_scoreManager.AddScore(rewardScore, true, true);

				if (EnemyDied != null)
					EnemyDied();
			}
		}

		private void PickableManager_PickedUp(Pickable.PickableType pickableType, int value)
		{
			switch (pickableType)
			{
				case Pickable.PickableType.Bonus:
					if (CurrencyAdded != null)
						CurrencyAdded(value);
					if (BonusPickedUp != null)
						BonusPickedUp();
					break;
				case Pickable.PickableType.Boots:
					// The pickup's value sets the speed change, and the upgraded boots time sets
					// how long it lasts.
					_player.SpeedUp(value, _speedBoostTime);
					break;
				case Pickable.PickableType.Invulnerability:
					_player.MakeInvulnerable(_invulnTime, true);
					break;
				case Pickable.PickableType.Card:
					// Clears the field by killing every active enemy.
					_enemiesManager.KillAll();

					if (CardPickedUp != null)
						CardPickedUp();
					break;
				case Pickable.PickableType.PenaltyLine:
					// A penalty line counts as an impact on the player, passed with both arguments
					// null, and then the whistle plays.
					_player.HandleImpact(null, null);
                    _globalSoundController.PlayWhistle();
                    break;
			}
		}
		#endregion
	}
}
