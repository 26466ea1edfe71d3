/*
 * Each frame, turns this object to face whichever Camera FindObjectOfType returns first.
 */
using UnityEngine;

public class BillBoard : MonoBehaviour
{
    void Start()
    {

    }


    void Update()
    {
        transform.LookAt(FindObjectOfType<Camera>().transform);
    }
}
