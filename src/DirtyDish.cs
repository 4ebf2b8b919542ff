/*
 * Counts the cleaner's passes over a dish. Each trigger exit during play removes half a cycle, so
 * the default of 1 needs two exits. After that the dish advances the parent controller's state and
 * hides itself.
 */
using UnityEngine;

public class DirtyDish : MonoBehaviour
{
    CleanGameController cleanGameController;

    public float ciclyes = 1;

    float lastEnterPoint;

    void Start()
    {
        cleanGameController = GetComponentInParent<CleanGameController>();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Records the entering collider's height for the exit check.
        lastEnterPoint = collision.transform.position.y;
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (cleanGameController.gameStarted)
        {
            if ((lastEnterPoint > collision.transform.position.y - 10f) || (lastEnterPoint < collision.transform.position.y + 10f))
            {
                ciclyes -= 0.5f;
                if (ciclyes <= 0)
                {
                    cleanGameController.DishNextState();
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
