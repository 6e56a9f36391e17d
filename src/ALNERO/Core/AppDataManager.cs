/*
 * Keeps the player's progress and settings in Unity PlayerPrefs, with one fixed key per value;
 * each property reads or writes its key directly, so there is no cache to refresh. Opened skins
 * are the exception: the constructor parses the stored comma-separated string into an in-memory
 * list once, and AddSkin changes that list and writes it back. CurrentSkin checks that list before
 * storing a choice, so a skin must be added before it can be selected. Upgrade levels for each
 * pickable type are kept as separate integer keys and handed out or changed by pickable type.
 */
using static ALNERO.Entity.Pickable;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ALNERO.Core
{
    public class AppDataManager
    {
        private const string _highScoreKey = "highScore";
        private const string _inputTypeKey = "inputType";
        private const string _balanceKey = "balance";
        private const string _openedSkinsKey = "openedSkins";
        private const string _watchedVideosKey = "watchedVideos";
        private const string _currentSkinKey = "currentSkin";
        private const string _soundKey = "_sound";
        private const string _musicKey = "_music";
        private const string _challengeNumberKey = "_challengeNumber";
        private const string _challengeInfoKey = "_challengeInfo";
        private const string _nextRewardDateKey = "_nextRewardDate";
        private const string _daysInRowKey = "_daysInRow";
        private const string _bootsSpawnLevelKey = "_bootsSpawnLevel";
        private const string _bootsValueLevelKey = "_bootsValue";
        private const string _invulnSpawnLevelKey = "_invulnSpawnLevel";
        private const string _invulnValueLevelKey = "_invulnValue";
        private const string _cardSpawnLevelKey = "_cardSpawnLevel";

        /// <summary>
        /// Filled once by the constructor; AddSkin is the only code that changes it, so a change to
        /// the stored string made after construction is not seen here.
        /// </summary>
        private List<int> _openedSkinsList;

        public AppDataManager()
        {
            LoadSkinsList();
        }

        /// <summary>
        /// Example: a stored "1,4,7" becomes [1, 4, 7], and with nothing stored the default "1"
        /// gives [1]. int.Parse throws on an empty or non-numeric piece, as "1,,4" would give.
        /// </summary>
        private void LoadSkinsList()
        {
            _openedSkinsList = new List<int>();
            string[] skins = _openedSkins.Split(',');

            for (int i = 0; i < skins.Length; i++)
            {
                int id = int.Parse(skins[i]);
                _openedSkinsList.Add(id);
            }
        }

        /// <summary>
        /// Writes the list back in the same format, e.g. [1, 4] gives "1,4". It reads index 0
        /// without a check, which works here because its only caller adds an item first.
        /// </summary>
        private void SaveSkinsList()
        {
            string generatedLine = string.Empty;
            generatedLine += _openedSkinsList[0];
            for (int i = 1; i < _openedSkinsList.Count; i++)
            {
                generatedLine += "," + _openedSkinsList[i];
            }
            _openedSkins = generatedLine;
        }

        #region Public API

        /// <summary>
        /// Defaults to 0; the private setter means only OnScoreReceived can raise it.
        /// </summary>
        public int HighScore
        {
            get
            {
                return PlayerPrefs.GetInt(_highScoreKey, 0);
            }
            private set
            {
                PlayerPrefs.SetInt(_highScoreKey, value);
            }
        }

        /// <summary>
        /// Stored as the enum's integer, so the default 0 reads back as whichever InputType member
        /// has value 0.
        /// </summary>
        public InputManager.InputType ChosenInputType
        {
            get
            {
                return (InputManager.InputType)PlayerPrefs.GetInt(_inputTypeKey, 0);
            }
            private set
            {
                PlayerPrefs.SetInt(_inputTypeKey, (int)value);
            }
        }

        /// <summary>
        /// The private setter routes every change through ChangeBalance and its check.
        /// </summary>
        public int Balance
        {
            get
            {
                return PlayerPrefs.GetInt(_balanceKey, 0);
            }
            private set
            {
                PlayerPrefs.SetInt(_balanceKey, value);
            }
        }

        /// <summary>
        /// Returns a copy, so changing the array does not change the opened skins.
        /// </summary>
        public int[] Skins
        {
            get
            {
                return _openedSkinsList.ToArray();
            }
        }

        /// <summary>
        /// The getter builds a new dictionary on each read, so edits to it persist only when it is
        /// assigned back through the setter. Example: "3-2;5-1" gives {3: 2, 5: 1}. A key that
        /// appears twice makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<int, int> WatchedVideos
        {
            get
            {
                Dictionary<int, int> result = new Dictionary<int, int>();
                
                string source = PlayerPrefs.GetString(_watchedVideosKey, string.Empty);
                if (!string.IsNullOrEmpty(source))
                {
                    var records = source.Split(';');
                    foreach (var item in records)
                    {
                        var pair = item.Split('-');
                        result.Add(int.Parse(pair[0]), int.Parse(pair[1]));
                    }
                }

                return result;
            }
            // Writes the same "key-value;key-value" format; an empty dictionary stores an empty
            // string, which the getter reads back as an empty dictionary.
            set
            {
                string serializedString = string.Empty;
                var enumerator = value.Keys.GetEnumerator();
                // True until the first pair is written, so the ";" separator goes in front of
                // every pair except the first.
                bool firstItemPassed = true;
                while (enumerator.MoveNext())
                {
                    if (firstItemPassed)
                    {
                        firstItemPassed = false;
                    }
                    else
                    {
                        serializedString += ";";
                    }
                    serializedString += enumerator.Current + "-" + value[enumerator.Current];
                }

                PlayerPrefs.SetString(_watchedVideosKey, serializedString);
            }
        }

        /// <summary>
        /// Defaults to 1, the same ID as the default opened list "1", so on first run the current
        /// skin is already opened. Setting an ID that is not opened throws and leaves the stored
        /// value unchanged.
        /// </summary>
        public int CurrentSkin
        {
            get
            {
                return PlayerPrefs.GetInt(_currentSkinKey, 1);
            }
            set
            {
                if (_openedSkinsList.Contains(value))
                {
                    PlayerPrefs.SetInt(_currentSkinKey, value);
                }
                else
                {
                    throw new Exception("Skin ID " + value + " must be unlocked before using.");
                }
            }
        }

        /// <summary>
        /// Stored as 1 or 0 and on by default; any stored value other than 1 reads as off.
        /// </summary>
        public bool SoundOn 
        {
            get
            {
                return PlayerPrefs.GetInt(_soundKey, 1) == 1;
            }
            set
            {
                PlayerPrefs.SetInt(_soundKey, value ? 1 : 0);
            }
        }

        public bool MusicOn
        {
            get
            {
                return PlayerPrefs.GetInt(_musicKey, 1) == 1;
            }
            set
            {
                PlayerPrefs.SetInt(_musicKey, value ? 1 : 0);
            }
        }

        public int ChallengeNumber
        {
            get
            {
                return PlayerPrefs.GetInt(_challengeNumberKey, 1);
            }
            set
            {
                PlayerPrefs.SetInt(_challengeNumberKey, value);
            }
        }

        public string ChallengeInfo
        {
            get
            {
                return PlayerPrefs.GetString(_challengeInfoKey, string.Empty);
            }
            set
            {
                PlayerPrefs.SetString(_challengeInfoKey, value);
            }
        }

        /// <summary>
        /// Kept as a string because PlayerPrefs has no long accessor; the default "0" parses to 0,
        /// and a non-numeric stored string makes long.Parse throw.
        /// </summary>
        public long NextGiftDate
        {
            get
            {
                return long.Parse(PlayerPrefs.GetString(_nextRewardDateKey, "0"));
            }
            set
            {
                PlayerPrefs.SetString(_nextRewardDateKey, value.ToString());
            }
        }

        public int DaysInRow
        {
            get
            {
                return PlayerPrefs.GetInt(_daysInRowKey, 0);
            }
            set
            {
                // Wraps the streak at the limit: if MaxDaysDailyGift were 7, setting 6 stores 6
                // but setting 7 stores 0.
                if (value >= Other.Globals.MaxDaysDailyGift)
                {
                    value = 0;
                }
                PlayerPrefs.SetInt(_daysInRowKey, value);
            }
        }

        /// <summary>
        /// Backing string for the opened skins list; it is read only by LoadSkinsList and written
        /// only by SaveSkinsList.
        /// </summary>
        private string _openedSkins
        {
            get
            {
                return PlayerPrefs.GetString(_openedSkinsKey, "1");
            }
            set
            {
                PlayerPrefs.SetString(_openedSkinsKey, value);
            }
        }

        /// <summary>
        /// This level and the other upgrade levels below start at 1 when nothing is stored.
        /// </summary>
        private int _bootsSpawnLevel
        {
            get
            {
                return PlayerPrefs.GetInt(_bootsSpawnLevelKey, 1);
            }
            set
            {
                PlayerPrefs.SetInt(_bootsSpawnLevelKey, value);
            }
        }

        private int _bootsValueLevel
        {
            get
            {
                return PlayerPrefs.GetInt(_bootsValueLevelKey, 1);
            }
            set
            {
                PlayerPrefs.SetInt(_bootsValueLevelKey, value);
            }
        }

        private int _invulnSpawnLevel
        {
            get
            {
                return PlayerPrefs.GetInt(_invulnSpawnLevelKey, 1);
            }
            set
            {
                PlayerPrefs.SetInt(_invulnSpawnLevelKey, value);
            }
        }

        private int _invulnValueLevel
        {
            get
            {
                return PlayerPrefs.GetInt(_invulnValueLevelKey, 1);
            }
            set
            {
                PlayerPrefs.SetInt(_invulnValueLevelKey, value);
            }
        }

        private int _cardSpawnLevel
        {
            get
            {
                return PlayerPrefs.GetInt(_cardSpawnLevelKey, 1);
            }
            set
            {
                PlayerPrefs.SetInt(_cardSpawnLevelKey, value);
            }
        }

        public void OnScoreReceived(int newScore)
        {
            // Only a strictly higher score is stored and submitted, so matching the record does
            // not submit again.
            if (newScore > HighScore)
            {
                HighScore = newScore;
                Other.SocialManager.SubmitScore(HighScore);
            }
        }

        public void ChangeBalance(int amount)
        {
            // Refuses a spend larger than the balance without changing anything. Example: with a
            // balance of 50, an amount of -60 throws, while -50 is allowed and leaves 0.
            if (amount < 0 && Balance < -amount)
            {
                throw new Exception("Not enough balance.");
            }

            Balance += amount;
        }

        public void OnInputChanged(InputManager.InputType newInputType)
        {
            ChosenInputType = newInputType;
        }

        public void AddSkin(int id)
        {
            if (!_openedSkinsList.Contains(id))
            {
                _openedSkinsList.Add(id);
                SaveSkinsList();
            }
        }

        /// <summary>
        /// Builds a new dictionary on each call; each array holds the spawn level first and the
        /// value level second. Card has no stored value level, so its second element is always 1.
        /// </summary>
        public Dictionary<PickableType, int[]> GetUpgradeLevels()
        {
            Dictionary<PickableType, int[]> result = new Dictionary<PickableType, int[]>();
            result.Add(PickableType.Boots, new int[] { _bootsSpawnLevel, _bootsValueLevel });
            result.Add(PickableType.Invulnerability, new int[] { _invulnSpawnLevel, _invulnValueLevel });
            result.Add(PickableType.Card, new int[] { _cardSpawnLevel, 1 });

            return result;
        }

        /// <summary>
        /// isValue chooses between the value level and the spawn level. For Card it is ignored and
        /// the spawn level is always set. Any other pickable type matches no case and changes
        /// nothing.
        /// </summary>
        public void ApplyUpgrade(PickableType pickableType, bool isValue, int newValue)
        {
            switch (pickableType)
            {
                case PickableType.Boots:
                    if (isValue)
                    {
                        _bootsValueLevel = newValue;
                    }
                    else
                    {
                        _bootsSpawnLevel = newValue;
                    }
                    break;
                case PickableType.Invulnerability:
                    if (isValue)
                    {
                        _invulnValueLevel = newValue;
                    }
                    else
                    {
                        _invulnSpawnLevel = newValue;
                    }
                    break;
                case PickableType.Card:
                    _cardSpawnLevel = newValue;
                    break;
            }
        }

        #endregion
    }
}
