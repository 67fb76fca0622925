using UnityEngine;

/// <summary>
/// Trails the object tagged "Player" along the path it took lagSeconds ago, replaying recorded
/// positions once the start delay has passed.
/// </summary>
public class ChaseController : MonoBehaviour {
    public GameObject player;
    private const int MAX_FPS = 60;
    public float lagSeconds = 1f;
    private bool facingRight = true;
    private Animator anim;
    private bool TouchingGround;
    private float timer = 1f;
    private float moveHorizontal;
    private bool startFollow;

    // Delay system
    private Vector3[] _positionBuffer;
    private float[] _timeBuffer;
    private int _oldestIndex;
    private int _newestIndex;

    private Transform leader; //leader object

    // Use this for initialization
    void Start () {
        TouchingGround = false;
        anim = GetComponent<Animator>();
        player = GameObject.FindWithTag("Player");

        leader = player.GetComponent<Transform>(); //get leader's transform

        //Delay System
        //buffer size is determined by the time it'll take a leader to unload an entire buffer of positions 
        var arraySize = Mathf.CeilToInt(lagSeconds * MAX_FPS);
        _positionBuffer = new Vector3[arraySize];
        _timeBuffer = new float[arraySize];

        // Seeds two entries with the same position and time so Follow always has a pair to
        // interpolate between, even on its first call.
        _positionBuffer[0] = _positionBuffer[1] = leader.position;
        _timeBuffer[0] = _timeBuffer[1] = Time.time;
        _oldestIndex = 0;
        _newestIndex = 1;
    }

    void Update()
    {
        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            // Stays true once set; the timer keeps counting below zero after that.
            startFollow = true; //will start getting called after 1 second
        }
    }
    
    //movng with leader
    void LateUpdate()
    {
        // Runs in LateUpdate so the leader has already moved this frame when its position is
        // recorded.
        var lastX = transform.position.x;
        if (startFollow == true)
        {
            Follow();
        }

        // Animation and facing come from how far Follow moved the pursuer this frame, as it sets the
        // position directly and leaves the physics velocity near zero.
        if (transform.position.x > lastX)
        {
            moveHorizontal = 1f;
        }
        else if (transform.position.x < lastX)
        {
            moveHorizontal = -1f;
        }
        else
        {
            moveHorizontal = 0f;
        }

        if (TouchingGround == true)
        {
            if (moveHorizontal > 0f)
            {
                anim.SetInteger("Cat State", 1);
            }
            else if (moveHorizontal < 0f)
            {
                anim.SetInteger("Cat State", 1);
            }
            else anim.SetInteger("Cat State", 0);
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

    void OnCollisionEnter2D(Collision2D collision) //check for grounded
    {
        if (collision.collider.tag == "Ground")
        {
            TouchingGround = true;
        }

    }
    void OnCollisionStay2D(Collision2D collision) //check for grounded
    {
        if (collision.collider.tag == "Ground")
        {
            TouchingGround = true;
        }

    }
    void OnCollisionExit2D(Collision2D collision) //check for grounded
    {
        if (collision.collider.tag == "Ground")
        {
            TouchingGround = false;
            anim.SetInteger("Cat State", 2);
        }

    }
    void Flip() //flip sprite
    {
        facingRight = !facingRight;
        Vector2 theScale = transform.localScale;
        theScale.x *= -1;
        transform.localScale = theScale;
    }
    
    //follow leader's position
    void Follow()
    {
        //calculate what the next newestIndex will be
        var nextIndex = (_newestIndex + 1) % _positionBuffer.Length;

        //only advance while the buffer is not full
        if (nextIndex != _oldestIndex)
            _newestIndex = nextIndex;

        // When the buffer is full the newest slot is overwritten rather than dropping the oldest,
        // so the trail stalls on the latest position until older entries expire.
        _positionBuffer[_newestIndex] = leader.position;
        _timeBuffer[_newestIndex] = Time.time;

        var renderTime = Time.time - lagSeconds;

        //if next allowed time would still be smaller than renderTime move on
        while (_timeBuffer[(_oldestIndex + 1) % _timeBuffer.Length] < renderTime)
            _oldestIndex = (_oldestIndex + 1) % _timeBuffer.Length;

        var nextOldestIndex = (_oldestIndex + 1) % _timeBuffer.Length;
        var timeDiff = _timeBuffer[nextOldestIndex] - _timeBuffer[_oldestIndex];
        var lerpValue = 0f;
        // Equal timestamps, as in the seeded start, would divide by zero; lerp stays 0 and the
        // oldest position is used.
        if (timeDiff > 0)
        {
            // Example: entries at 2.0 and 2.1, renderTime 2.05, gives 0.5, halfway between the two
            // positions.
            lerpValue = (renderTime - _timeBuffer[_oldestIndex]) / timeDiff;
        }
        transform.position = Vector2.Lerp(_positionBuffer[_oldestIndex], _positionBuffer[nextOldestIndex], lerpValue); //set cat's transform based on the delayed player's transform
    }
}
