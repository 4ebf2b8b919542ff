/*
 * Runs the pouring microgame. After startTime, two animators play their Fill animation and the
 * audio plays, all sped up by the day's multiplier. EnableSweetSpot opens a window in which
 * pressing Space freezes the pour and wins. Pressing Space before that window opens loses, and
 * DisableSweetSpot ends the game as a loss. gameEnded stops further input.
 */
using UnityEngine;

public class FillController : MonoBehaviour
{
    public float speed = 1;
    public float startTime = 3f;

    bool gameEnded = false;

    bool sweetSpot = false;
    /// <summary>
    /// Once set, a losing press no longer freezes the animators or stops the audio.
    /// </summary>
    bool sweetSpotStarted = false;

    public Animator animator;
    public Animator animatorWithoutStream;
    public GameObject winIndicator;

    

    AudioSource audioSource;

    void Start()
    {
        speed *= GameManager.instance.SpeedMultiplier;
        audioSource = GetComponent<AudioSource>();

        Invoke("StartGame", startTime);
    }

    void StartGame()
    {
        animator.speed *= speed;
        // Raising the pitch by the same factor keeps the pouring sound in step with the faster
        // animation.
        audioSource.pitch *= speed;
        audioSource.Play();

        animatorWithoutStream.speed *= speed;
        animator.SetBool("Fill", true);
        animatorWithoutStream.SetBool("Fill", true);
    }

    void Update()
    {
        if(!gameEnded)
        {
            ReadInputs();
        }
    }

    void ReadInputs()
    {
        if(Input.GetKeyDown(KeyCode.Space))
        {
            if (!sweetSpot)
            {
                if (!sweetSpotStarted)
                {
                    animator.speed = 0;
                    audioSource.Stop();
                    animatorWithoutStream.speed = 0;
                }
                gameEnded = true;
                // The streaming sprite is hidden on any press, win or lose.
                animator.gameObject.GetComponent<SpriteRenderer>().enabled = false;
                GameManager.instance.dayController.MicrogameFinished(false);
                Debug.Log("Defeat");
            }
            else
            {
                animator.speed = 0;
                audioSource.Stop();
                animatorWithoutStream.speed = 0;
                animator.gameObject.GetComponent<SpriteRenderer>().enabled = false;
                GameManager.instance.dayController.MicrogameFinished(true);
                gameEnded = true;
                Debug.Log("Victory");
                winIndicator.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sets both flags; sweetSpotStarted is never cleared afterwards.
    /// </summary>
    public void EnableSweetSpot()
    {
        sweetSpotStarted = true;
        sweetSpot = true;
    }

    public void DisableSweetSpot()
    {
        sweetSpot = false;
        gameEnded = true;
        GameManager.instance.dayController.MicrogameFinished(false);
        Debug.Log("Defeat");
        animatorWithoutStream.gameObject.SetActive(false);
        winIndicator.SetActive(false);
    }
}
