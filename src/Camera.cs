/*
 * Tilts the object up and down with vertical mouse movement, scaled by rotSpeed. rotX is negated,
 * so moving the mouse up tilts the view up.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Camera : NetworkBehaviour
{

    public float rotSpeed = 1.5f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        RotCtrl();
    }

    void RotCtrl()
    {
        float rotX = Input.GetAxis("Mouse Y") * rotSpeed;
        transform.localRotation *= Quaternion.Euler(-rotX, 0, 0);
    }
}
