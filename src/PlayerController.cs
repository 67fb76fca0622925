/*
 * Moves the player with horizontal force from input, and Update turns the last input into the
 * animator State and the sprite facing. Collision callbacks track ground contact, which gates the
 * jump and the airborne state 2. Triggers collect pickups and take lives on enemies. The text
 * setters also apply the score and lives rules, including the win flag that other controllers
 * read.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour {
    private Rigidbody2D rb2d;
    private bool TouchingGround;
    private int Score;
    private int lives;
    private Animator anim;
    private float moveHorizontal;
    private bool facingRight = true;

    public float speed;
    public float jumpForce;
    public Text scoreText;
    public Text livesText;
    public bool gameWin;

    void Start() {
        rb2d = GetComponent<Rigidbody2D>();
        TouchingGround = false;
        gameWin = false;
        lives = 5;
        SetLivesText();
        Score = 0;
        SetScoreText();
        anim = GetComponent<Animator>();
        
    }
    void Update() {
        
        if (TouchingGround == true) {
            if (moveHorizontal > 0.0f) {
                anim.SetInteger("State", 1);
            } 
            else if (moveHorizontal < 0.0f) {
                anim.SetInteger("State", 1);
            } 
            else anim.SetInteger("State", 0);
        }

        if (facingRight == false && moveHorizontal > 0)
        {
            Flip();
        }
        else
            if (facingRight == true && moveHorizontal < 0)
        {
            Flip();
        }
        
    }
    public void FixedUpdate() {
        // Stored here so that Update sees the value from the latest physics step.
        moveHorizontal = Input.GetAxis("Horizontal");
        Vector2 movement = new Vector2(moveHorizontal, 0);

        rb2d.AddForce(movement * speed);
        
    } 
    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.collider.tag == "Ground")
        {
            TouchingGround = true;
        }

    }
    void OnCollisionStay2D(Collision2D collision) {
        // Any contact while grounded and holding Up gives one impulse. Clearing the flag stops the
        // next Stay call from adding another before Ground is entered again.
        if (TouchingGround && Input.GetKey(KeyCode.UpArrow)) {
            rb2d.AddForce(new Vector2(0.0f, jumpForce), ForceMode2D.Impulse);
            TouchingGround = false;
        }
    }
    void OnCollisionExit2D(Collision2D other)
    {
        if (other.collider.tag == "Ground")
        {
            TouchingGround = false;
            anim.SetInteger("State", 2);
        }

    }
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Pickup"))
        {
            other.gameObject.SetActive(false);
            Score += 1;
            SetScoreText();
        } else if (other.gameObject.CompareTag("Enemy"))
        {
            other.gameObject.SetActive(false);
            --lives;
            SetLivesText();
        }
    }
    void SetScoreText()
    {
        scoreText.text = "Score: " + Score.ToString();
        // At exactly 4 points the player is moved to (40, 0) and gains a life. From 8 on, gameWin
        // is set, which Countdown and GameController poll.
        if (Score == 4)
        {
            this.transform.position = new Vector2(40f, 0f);
            lives += 1;
            SetLivesText();
        }else if  (Score >= 8) {
            gameWin = true;
        }
    }

    void SetLivesText() {
        livesText.text = "Lives: " + lives.ToString();
        // At zero lives the player deactivates itself, which GameController reads as a loss.
        if (lives <= 0)
        {
            this.gameObject.SetActive(false);
        }
    }

    void Flip()
    {
        facingRight = !facingRight;
        Vector2 theScale = transform.localScale;
        theScale.x *= -1;
        transform.localScale = theScale;
    }
}
