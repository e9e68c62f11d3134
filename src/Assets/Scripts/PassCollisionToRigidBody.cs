/*
 * Forwards each 2D collision to the handlers on the GameObject of the Rigidbody2D that the
 * collision reports, through SendMessage.
 */
using UnityEngine;

public class PassCollisionToRigidBody : MonoBehaviour
{
    void OnCollisionEnter2D(Collision2D collision) {
        collision.rigidbody.SendMessage( "OnCollisionEnter2D", collision );
    }
}
