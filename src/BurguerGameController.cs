/*
 * Runs the burger microgame. All ingredients start hidden, and after three seconds the first one
 * appears and the animated background replaces the static one. Each ActivateNextIngredient call
 * reveals one more ingredient until the list runs out, which reports a win.
 */
using System.Collections.Generic;
using UnityEngine;

public class BurguerGameController : MonoBehaviour
{
    public List<GameObject> ingredients;

    int currentIngredient = 0;

    public GameObject background;
    public GameObject animatedBackground;

    public float TimeToStart = 3;


    void Start()
    {
        foreach(GameObject obj in ingredients)
        {
            obj.SetActive(false);
        }

        Invoke("StartAfterDelay", 3f);
    }

    void StartAfterDelay()
    {
        ingredients[0].SetActive(true);
        background.SetActive(false);
        animatedBackground.SetActive(true);
    }

    public void ActivateNextIngredient()
    {
        // Index 0 is already shown by StartAfterDelay, so each call reveals the next ingredient.
        currentIngredient++;
        // With three ingredients, the third call raises the index to 3 and reports victory.
        if(currentIngredient < ingredients.Count)
        {
            ingredients[currentIngredient].SetActive(true);
        }
        else
        {
            GameManager.instance.dayController.MicrogameFinished(true);
            Debug.Log("Victory");
        }
    }
}
