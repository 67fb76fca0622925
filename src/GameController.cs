/*
 * Runs a round: it starts the first music, then after spawnWait seconds spawns the pursuer from
 * the reaper prefab, turns on the countdown and switches to the second music and effect. Each
 * frame it shows lose or win text when the player is inactive or reports a win, hides the pursuer
 * and switches audio. R reloads the scene and Escape quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviour {
    public GameObject player;
    public GameObject reaper;
    public GameObject countdown;
    public float spawnWait;
    public Transform catSpawn;
    public PlayerController playerController;
    public SpriteRenderer playerSprite;

    private GameObject cat;
    
    public Text loseText;
    public Text restartText;
    public Text countdownText;
    public Text winText;

    public AudioSource musicSource;
    public AudioClip music1;

    public AudioSource musicSource2;
    public AudioClip music2;

    public AudioSource sfxSource;
    public AudioClip sfx1;
    public AudioClip sfx2;

    void Start() {
        countdown.SetActive(false);
        loseText.text = "";
        restartText.text = "";
        winText.text = "";
        countdownText.text = "";

        musicSource.clip = music1;
        musicSource.Play();

        // Invoke calls SpawnCat by name once, after spawnWait seconds.
        Invoke("SpawnCat", spawnWait);
    }

    void Update() {
        if (player.activeInHierarchy == false) {
            loseText.text = "You Lose!";
            restartText.text = "Press 'R' to restart";
            if (cat != null) cat.SetActive(false);
            // The clip check lets this block run only on the first frame of the loss, so the clip
            // is not restarted every frame.
            if(sfxSource.clip != sfx2) {
                musicSource2.volume = 0.33333f;
                sfxSource.Stop();
                sfxSource.clip = sfx2;
                sfxSource.volume = 1.0f;
                sfxSource.Play();
            }
        }
        
        if (playerController.gameWin == true) {
            winText.text = "You Win!";
            restartText.text = "Press 'R' to restart";
            if (cat != null) cat.SetActive(false);
            player.transform.position = new Vector2(80.0f, 100.0f);
            playerSprite.enabled = false;
            // After a spawn, musicSource still holds music2, since SpawnCat set it, so this switch
            // happens once. Before any spawn it already holds music1 and nothing changes.
            if (musicSource.clip != music1) {
                musicSource2.Stop();
                musicSource.clip = music1;
                musicSource.Play();
            }
        }

        if (Input.GetKeyDown(KeyCode.R)){
            SceneManager.LoadScene("SampleScene");
        }

        if (Input.GetKey("escape"))
            Application.Quit();
    }
    void SpawnCat() {
        // A round lost before the spawn leaves no active player for the pursuer to find.
        if (player.activeInHierarchy == false) return;
        Instantiate(reaper, catSpawn.position, catSpawn.rotation);
        countdown.SetActive(true);
        // Found by tag rather than taken from Instantiate's return, so the spawned prefab needs
        // the Reaper tag.
        cat = GameObject.FindWithTag("Reaper");
        
        musicSource.Stop();
        musicSource.clip = music2;
        musicSource2.clip = music2;
        musicSource2.Play();
        
        sfxSource.volume = 0.3333f;
        sfxSource.clip = sfx1;
        sfxSource.Play();
    }
}
