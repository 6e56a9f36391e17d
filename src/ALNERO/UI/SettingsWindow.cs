/*
 * Holds the sound and music toggles. Each flag is shown as an icon chosen from a two-sprite array.
 * Init sets both flags without raising any event. ControlSound and ControlMusic each flip one
 * flag, refresh both icons, and raise the new value.
 */
using ALNERO.Utilities;
using UnityEngine;

namespace ALNERO.UI {
    using UI = UnityEngine.UI;

    public class SettingsWindow : Window {

        [SerializeField]
        private UI.Image _soundIcon;
        [Header("0 - off, 1 - on")]
        [SerializeField]
        private Sprite[] _soundSprites;
        [SerializeField]
        private UI.Image _musicIcon;
        [Header("0 - off, 1 - on")]
        [SerializeField]
        private Sprite[] _musicSprites;

        public event CommonDelegates.BoolArgEventHandler SoundConfigChanged;
        public event CommonDelegates.BoolArgEventHandler MusicConfigChanged;

        private bool _sound, _music;

        /// <summary>
        /// Meant for loading saved settings. It raises no events, so listeners are told only about
        /// changes the player makes.
        /// </summary>
        public void Init(bool soundOn, bool musicOn) {
            _sound = soundOn;
            _music = musicOn;
            UpdateIcons();
        }

        public void ControlSound() {
            _sound = !_sound;
            UpdateIcons();
            if (SoundConfigChanged != null) {
                SoundConfigChanged(_sound);
            }
        }

        public void ControlMusic() {
            _music = !_music;
            UpdateIcons();
            if (MusicConfigChanged != null) {
                MusicConfigChanged(_music);
            }
        }

        /// <summary>
        /// Each sprite array needs at least two entries, because index 1 is read whenever a flag is
        /// on.
        /// </summary>
        private void UpdateIcons() {
            _soundIcon.sprite = (_sound) ? _soundSprites[1] : _soundSprites[0];
            _musicIcon.sprite = (_music) ? _musicSprites[1] : _musicSprites[0];
        }
    }
}
