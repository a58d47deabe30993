/*
 * Reacts to no collisions, because its trigger callback body is empty.
 */
using UnityEngine;

public class FinishInqDots : MonoBehaviour {

    void OnTriggerEnter( Collider other ) {
    }
     
}
