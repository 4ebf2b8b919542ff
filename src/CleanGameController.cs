/*
 * Runs the dish-cleaning microgame. After a three-second delay, vertical input moves the cleaner
 * and plays the attached audio, while a timer scaled by the day's speed fills a row of timer
 * sprites. DirtyDish triggers call DishNextState to show the next dish sprite, and reaching the
 * last one reports a win. Reaching endTime first reports a loss. Both outcomes set gameOver, which
 * stops movement and keeps the audio paused.
 */
using System.Collections.Generic;
using UnityEngine;

public class CleanGameController : MonoBehaviour
{
    public GameObject cleaner;

    public float speed = 1; 
    public List<GameObject> clearDishes;
    int currentDish = 0;

    public float timer = 0;
    public float endTime = 5;
    public float timeSpeed = 1;
    public bool gameOver = false;

    public List<GameObject> visualTimer;

    public bool gameStarted = false;

    AudioSource audioSource;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();

        // Both movement and timer rate grow with the day, so later days give less real time before
        // endTime.
        speed *= GameManager.instance.SpeedMultiplier;
        timeSpeed *= GameManager.instance.SpeedMultiplier;

        // Index 0 stays visible as the starting dish state.
        for (int i = 1; i < clearDishes.Count; i++)
        {
            clearDishes[i].SetActive(false);
        }

        Invoke("StartWithDelay", 3f);
    }

    void StartWithDelay()
    {
        gameStarted = true;
    }

    void Update()
    {
        if(gameStarted)
        {
            ReadInputs();
        }
    }

    void ReadInputs()
    {

        timer += Time.deltaTime * timeSpeed;
        if (!gameOver)
        {
            if (timer >= endTime)
            {
                gameOver = true;
                GameManager.instance.dayController.MicrogameFinished(false);

                if (audioSource.isPlaying)
                {
                    audioSource.Pause();
                }

                gameStarted = false;

                Debug.Log("Defeat");
            }

            // Maps the elapsed fraction to a sprite: with four sprites and the timer at 60% of
            // endTime, the index is 2. The sprite before it is also turned on in case a frame
            // jumped past it.
            int index = (int)(visualTimer.Count * (timer / endTime));
            if (index < visualTimer.Count)
            {
                visualTimer[index].SetActive(true);
            }
            if((index - 1) >= 0 && !visualTimer[index - 1].activeInHierarchy)
            {
                visualTimer[index - 1].SetActive(true);
            }

            if (Input.GetAxisRaw("Vertical") != 0)
            {

                if (!audioSource.isPlaying)
                {
                    audioSource.Play();
                }
                
                cleaner.transform.position += Vector3.up * (speed * Input.GetAxisRaw("Vertical") * Time.deltaTime);
            }
            else
            {
                if(audioSource.isPlaying)
                { 
                    audioSource.Pause();
                }
            }
        }
        else
        {
            if (audioSource.isPlaying)
            {
                audioSource.Pause();
            }
        }
    }

    public void DishNextState()
    {
        currentDish++;
        clearDishes[currentDish].SetActive(true);
        if(currentDish == clearDishes.Count - 1)
        {
            GameManager.instance.dayController.MicrogameFinished(true);

            if (audioSource.isPlaying)
            {
                audioSource.Pause();
            }

            gameOver = true;
        }
    }
}
