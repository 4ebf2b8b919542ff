/*
 * Shows an intro screen that hands control to DayController.StartMicroGame when Space is pressed
 * or five seconds after the object is enabled, whichever comes first, then hides itself.
 */
using UnityEngine;

public class BackGroundController : MonoBehaviour
{
    DayController dayController;

    /// <summary>
    /// Set on enable and cleared by whichever of the key press or the timer fires first, so only
    /// one microgame starts.
    /// </summary>
    bool active;

    void Start()
    {
        if (dayController == null)
        {
            dayController = GameManager.instance.GetComponent<DayController>();
        }
    }

    void Update()
    {
        if(active)
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                active = false;
                dayController.StartMicroGame();
                gameObject.SetActive(false);
            }
        }
    }

    void OnEnable()
    {
        active = true;
        Invoke("DisableAfterTime", 5);
    }

    void DisableAfterTime()
    {
        if (gameObject.activeInHierarchy)
        {
            if (active)
            {
                active = false;
                dayController.StartMicroGame();
                gameObject.SetActive(false);
            }
        }
    }
}
