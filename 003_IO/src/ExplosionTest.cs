/*
 * Pushes nearby rigidbodies away whenever a collider enters this trigger: it gathers colliders
 * within radius and applies power and upwardsModifier from this object's position.
 */
using UnityEngine;

public class ExplosionTest : MonoBehaviour {
    public float radius = 3.0f;
    public float power = 500.0f;
    public float upwardsModifier = 3;

    void DoActivateTrigger()
    {
        Vector3 myPos = transform.position;
        // Applies an explosion force to all nearby rigidbodies
        var colliders = Physics.OverlapSphere(myPos, radius);
        foreach (var hit in colliders)
        {
            if (!hit) continue;

            // Colliders without a rigidbody, such as static geometry, are skipped.
            if (hit.rigidbody) 
                hit.rigidbody.AddExplosionForce(power, myPos, radius, upwardsModifier);
        }
    }

    void OnTriggerEnter(Collider other) {
        Debug.Log("Explosion Triggered");
        DoActivateTrigger();
    }

}
