/*
 * Keeps this object at a fixed offset from the player, taken at start and applied after movement
 * each frame.
 */
using UnityEngine;

public class MainController : MonoBehaviour {
    public GameObject player;
    private Vector3 offset;

    void Start() {
        offset = transform.position - player.transform.position;
    }

    void Update() {
    }

    void LateUpdate() {
        transform.position = player.transform.position + offset;
    }
}
