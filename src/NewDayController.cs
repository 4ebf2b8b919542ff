/*
 * Updates the text to the current day number whenever the object is enabled.
 */
using UnityEngine;
using TMPro;

public class NewDayController : MonoBehaviour
{
    public TextMeshProUGUI dayText;

    void OnEnable()
    {
        dayText.text = "Dia " + GameManager.instance.dayController.currentDay.ToString();
    }
}
