/*
 * Counts the timer down each frame and shows the time left. At zero it hides the player and
 * itself, and once the player reports a win it stops the same way.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Countdown : MonoBehaviour {
    public float timer;
    public GameObject player;
    public Text countdownText;
    public PlayerController playerController;

    void Start() {
        countdownText.text = "";
    }

    void Update() {
        timer -= Time.deltaTime;
        countdownText.text = "Time left until annhilation: " + timer.ToString();
        if (timer <= 0) {
            countdownText.text = "Canine annihilation successful.";
            player.SetActive(false);
            this.gameObject.SetActive(false);
        }
        // Checked after the timeout, so a win in the same frame overwrites the timeout text.
        if (playerController.gameWin == true) {
            countdownText.text = "Destruction aborted.";
            this.gameObject.SetActive(false);
        }
    }
}
