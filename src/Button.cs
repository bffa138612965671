/*
 * Handles a touch on a UI button, picking the action by the name of the GameObject it sits on, and
 * changes windows and settings on the Floor singleton. The replay button opens the replay window
 * only while no game is won. The sound and music buttons flip their settings. The difficulty
 * buttons on the start window set winID to 10, 13 or 15 and start showInterstitial. Closing the
 * start window works like easy, and names not listed do nothing.
 */
using UnityEngine;

using Syletix.Controllers;

public class Button : MonoBehaviour {

    private void xOnTouchBegan(TouchData touchData)
    {
        switch (name)
        {
            case "replay":
                if (Floor.instance.gameIsWin)
                {
                    break;
                }
                Floor.instance.replayWin.SetActive(true);
                break;
            // Confirming replay goes back to the start window, where a difficulty must be picked
            // again.
            case "replayOk":
                Floor.instance.StartWin.SetActive(true);
                Floor.instance.replayWin.SetActive(false);
                break;
            case "replayNo":
                Floor.instance.replayWin.SetActive(false);
                break;
            case "replayWin":
                Floor.instance.replayWin.SetActive(false);
                break;
            case "soundOn":
                Floor.instance.SoundOn = !Floor.instance.SoundOn;
                break;
            case "musicOn":
                Floor.instance.MusicOn = !Floor.instance.MusicOn;
                break;
            case "winClose":
                Floor.instance.EndWin.SetActive(false);
                Floor.instance.StartWin.SetActive(true);
                break;
            case "gameStartWin":
                Floor.instance.StartWin.SetActive(false);
                Floor.instance.winID = 10;
                // The coroutine runs on Floor rather than on this button, so it keeps going after
                // the button's window is hidden.
                Floor.instance.StartCoroutine(Floor.instance.showInterstitial());
                break;
            case "startClose":
                Floor.instance.StartWin.SetActive(false);
                Floor.instance.winID = 10;
                Floor.instance.StartCoroutine(Floor.instance.showInterstitial());
                break;
            case "easy":
                Floor.instance.StartWin.SetActive(false);
                Floor.instance.winID = 10;
                Floor.instance.StartCoroutine(Floor.instance.showInterstitial());
                break;
            case "medium":
                Floor.instance.StartWin.SetActive(false);
                Floor.instance.winID = 13;
                Floor.instance.StartCoroutine(Floor.instance.showInterstitial());
                break;
            case "hard":
                Floor.instance.StartWin.SetActive(false);
                Floor.instance.winID = 15;
                Floor.instance.StartCoroutine(Floor.instance.showInterstitial());
                break;

            default:
                break;
        }
    }
}
