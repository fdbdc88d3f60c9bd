/*
 * Starts its dialog through CDialog.MainStart with its own sprites and key, but while timeScale is
 * 0 it sets a flag and Update starts the dialog on the first frame time runs again.
 */
using UnityEngine;

namespace game {
    public class InGameDialog : MonoBehaviour {
        public Sprite[] DialogSprites;
        public Sprite[] DialogImages;
        public string DialogKey;
        CDialog dialog;

        bool isDelaedStart = false;
        public void StartInGameDialog(CDialog _dialog) {
            dialog = _dialog;
            if (Time.timeScale == 0) {
                isDelaedStart = true;
            } else {
                dialog.MainStart(DialogSprites, DialogImages, DialogKey, true);
            }
        }

        void Update() {
            if (!isDelaedStart)
                return;
            if (Time.timeScale == 0)
                return;
            // The flag is cleared first so the deferred dialog starts only once.
            isDelaedStart = false;
            dialog.MainStart(DialogSprites, DialogImages, DialogKey, true);
        }
    }
}
