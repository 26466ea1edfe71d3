/*
 * Toggles two help panels: manualClick flips the manual panel's visibility, so a UI button can
 * call it.
 */
using UnityEngine;

public partial class Canvas : MonoBehaviour
{
    void Start()
    {

    }

    public void manualClick()
    {
        if (manual.active)
        {
            manual.SetActive(false);
        }
        else
        {
            manual.SetActive(true);
        }
    }

    void Update()
    {
        // Each F1 press flips the Keyboard panel on or off.
        if (Input.GetKeyDown(KeyCode.F1))
        {
            if (Keyboard.active)
            {
                Keyboard.SetActive(false);
            }
            else
            {
                Keyboard.SetActive(true);
            }
        }
    }
}
