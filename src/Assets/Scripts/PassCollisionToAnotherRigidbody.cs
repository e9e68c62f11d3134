/*
 * Forwards every 2D collision on this object to the handlers on the assigned character's rigidBody
 * GameObject through SendMessage.
 */
using UnityEngine;

public class PassCollisionToAnotherRigidbody : MonoBehaviour
{
    public CharacterController character;

    void OnCollisionEnter2D(Collision2D collision) {
        character.rigidBody.SendMessage( "OnCollisionEnter2D", collision );
    }
}
