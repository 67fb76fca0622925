using UnityEngine;

public class EnemyController : MonoBehaviour {
    public float speed = 1.0f;
    public Transform startMarker;
    public Transform endMarker;
    // Time when the movement started.
    private float startTime;

    // Total distance between the markers.
    private float journeyLength;

    void Start() {
        // Keep a note of the time the movement started.
        startTime = Time.time;

        // Calculate the journey length.
        journeyLength = Vector2.Distance(startMarker.position, endMarker.position);
    }

    void Update() {
        // Fraction of the way between the markers, going back and forth.
        float distCovered = Mathf.PingPong(Time.time * speed, 1);

        // Set our position as a fraction of the distance between the markers.
        transform.position = Vector2.Lerp(startMarker.position, endMarker.position, distCovered);
        transform.Rotate(new Vector3(0, 0, 45) * Time.deltaTime);
    }   
}
