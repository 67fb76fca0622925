/*
 * Spins this object about the z axis at 45 degrees per second.
 */
using UnityEngine;

public class PickupController : MonoBehaviour {
    void Start() {
    }
    
    void Update() {
        transform.Rotate(new Vector3(0, 0, 45) * Time.deltaTime);
    }
}
