/*
 * On any collision, deals 10 damage to the hit object if it has Health, then always destroys the
 * bullet.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
        Health health = collision.gameObject.GetComponent<Health>();
        if(health!= null)
        {
            health.TakeDamage(10);
        }
        Destroy(gameObject);
    }
    void Start()
    {

    }

    void Update()
    {

    }

}
