/*
 * The part that takes a hit: while a body whose root is in its Attack state touches it, its own root
 * loses a life and plays Damage. Damage lasts until the swing is over, and a Damage already set
 * takes no second hit from another of the attacker's colliders, so one swing hits once.
 */
using UnityEngine;

public class Reaction : MonoBehaviour
{
    void OnTriggerStay(Collider other)
    {
        Animator attacker = other.transform.root.GetComponent<Animator>();
        Animator anim = transform.root.GetComponent<Animator>();

        if (attacker != null && attacker.GetCurrentAnimatorStateInfo(0).IsName("Attack")
            && !anim.GetCurrentAnimatorStateInfo(0).IsName("Damage") && !anim.GetBool("Damage"))
        {
            transform.root.gameObject.SendMessage("hpDecrease");
            anim.SetTrigger("Damage");
        }
    }
}
