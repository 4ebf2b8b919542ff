/*
 * Global singleton that holds the shared audio, the microgame prefab list and lives. It exposes a
 * speed multiplier that grows with the current day, and Escape quits.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public DayController dayController;

    public AudioSource resultAudioSource;
    public AudioClip victoryClip;
    public AudioClip defeatClip;

    public List<GameObject> microGamesList;

    float speedMultiplier = 1f;
    public float SpeedMultiplier
    {
        get
        {
            // Adds 0.25 per day: day 0 gives 1 and day 2 gives 1.5.
            return speedMultiplier + (dayController.currentDay * 0.25f);
        }
    }
    public int lives = 3;

    void Awake()
    {
        instance = this;
        dayController = GetComponent<DayController>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
}
