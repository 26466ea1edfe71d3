/*
 * Free-flying camera: each frame it moves along its own axes from keyboard input, then turns with
 * the mouse.
 */
using UnityEngine;

public class DeathCam : MonoBehaviour
{
    public float rotSpeed = 1.5f;
    private float walkSpeed = 5.0f;

    void Start()
    {
        
    }

    void move()
    {
        // Scaling by deltaTime makes walkSpeed units per second, so holding forward for one second
        // at 5 moves 5 units.
        float moveX = Input.GetAxis("Horizontal") * Time.deltaTime * walkSpeed;
        float moveZ = Input.GetAxis("Vertical") * Time.deltaTime * walkSpeed;

        transform.Translate(moveX, 0, 0);
        transform.Translate(0, 0, moveZ);

        // Shift raises the speed to 8 from the next frame, because this frame's move is already
        // computed; releasing Shift restores 5.
        if (Input.GetKey(KeyCode.LeftShift))
        {
            walkSpeed = 8.0f;
        }
        if (Input.GetKeyUp(KeyCode.LeftShift))
        {
            walkSpeed = 5.0f;
        }

    }
    void RotCtrl()
    {   //상하좌우 회전 - 수직방향 좌우 회전까지
        float rotX = Input.GetAxis("Mouse Y") * rotSpeed;
        float rotY = Input.GetAxis("Mouse X") * rotSpeed;
        // Both rotations compose in local space, so yaw turns about the camera's current up axis.
        transform.localRotation *= Quaternion.Euler(0, rotY, 0);
        transform.localRotation *= Quaternion.Euler(-rotX, 0, 0);
    }

    void Update()
    {
        move();
        RotCtrl();
    }
}
