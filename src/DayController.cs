/*
 * Drives the day loop. Each day copies GameManager's microgame prefabs into todayMicrogames. Each
 * StartMicroGame call instantiates a random remaining prefab and removes it from the list, so no
 * prefab repeats within a day. Microgames report back through MicrogameFinished, which plays the
 * result clip and schedules EndMicroGameAfterDelay. That method shows the day background and the
 * characters earned, or the game-over screen once lives reach zero. When the list is empty, the
 * next StartMicroGame begins a new day instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class DayController : MonoBehaviour
{
    public int currentDay = 0;

    public GameObject startBackground;
    public GameObject startNewDayBackground;
    public List<GameObject> todayMicrogames;
    public GameObject dayBackground;
    public GameObject gameEnded;

    GameObject currentMicroGame;

    public AudioSource musicSource;

    public AudioSource crowSource;

    public float microgamesDestroyTime = 5f;

    /// <summary>
    /// Number of visible characters, kept between 1 and 3; a win adds one and a loss removes one.
    /// </summary>
    int charactersCount = 1;
    public List<GameObject> characters;
    public List<GameObject> charactersArms; 

    void Start()
    {
        StartFirstDay();
    }

    public void StartFirstDay()
    {
        AddMicrogames();
        startBackground.SetActive(true);
    }

    public void StartMicroGame()
    {
        crowSource.Pause();
        musicSource.Pause();

        if (todayMicrogames.Count <= 0)
        {
            NewDay();
            return;
        }

        // Random.Range with int arguments excludes the upper bound, so random is always a valid
        // index.
        int random = Random.Range(0, todayMicrogames.Count);
        if (currentMicroGame != null)
        {
            Destroy(currentMicroGame);
        }
        currentMicroGame = Instantiate(todayMicrogames[random]);
        startNewDayBackground.SetActive(false);
        dayBackground.SetActive(false);
        startBackground.SetActive(false);
        todayMicrogames.RemoveAt(random);
    }

    public void MicrogameFinished(bool victory)
    {
        if (victory)
        {
            GameManager.instance.resultAudioSource.clip = GameManager.instance.victoryClip;
            GameManager.instance.resultAudioSource.Play();
            if (charactersCount < 3)
            {
                charactersCount++;
            }
            Invoke("EndMicroGameAfterDelay", microgamesDestroyTime);
        }
        else
        {
            GameManager.instance.resultAudioSource.clip = GameManager.instance.defeatClip;
            GameManager.instance.resultAudioSource.Play();
            Invoke("EndMicroGameAfterDelay", microgamesDestroyTime);
            // Characters shrink only while lives remain; on the final loss the count is left as
            // is, because the game-over screen replaces them.
            GameManager.instance.lives--;
            if(GameManager.instance.lives > 0)
            {
                if(charactersCount <= 1)
                {
                    charactersCount = 1;
                }
                else
                {
                    charactersCount--;
                }
            }
        }
    }
    void EndMicroGameAfterDelay()
    {
        GameManager.instance.resultAudioSource.Stop();

        musicSource.Play();
        if (GameManager.instance.lives <= 0)
        {
            if (currentMicroGame != null)
            {
                Destroy(currentMicroGame);
            }
            startNewDayBackground.SetActive(false);
            dayBackground.SetActive(false);
            startBackground.SetActive(false);
            gameEnded.SetActive(true);

            GameManager.instance.resultAudioSource.Stop();
            return;
        }
        Destroy(currentMicroGame);
        dayBackground.SetActive(true);

        // Shows the first charactersCount characters and hides the rest: with two earned, indices
        // 0 and 1 are shown and those from 2 up to the number of arms are hidden.
        for (int i = 0; i < charactersCount; i++)
        {
            characters[i].SetActive(true);
            charactersArms[i].SetActive(true);
        }
        if (charactersCount < 3)
        {
            for(int i = charactersCount; i < charactersArms.Count;i++)
            {
                characters[i].SetActive(false);
                charactersArms[i].SetActive(false);
            }
        }
        // From the fourth day (currentDay 3) onward, a fourth character at index 3 is also shown.
        if (currentDay > 2)
        {
            characters[3].SetActive(true);
        }
    }

    public void AddMicrogames()
    {
        foreach (GameObject microGame in GameManager.instance.microGamesList)
        {
            todayMicrogames.Add(microGame);
        }
    }

    public void NewDay()
    {
        crowSource.Play();
        // A new day restores one life, capped at three.
        if (GameManager.instance.lives < 3)
        {
            GameManager.instance.lives++;
        }
        currentDay++;
        AddMicrogames();
        startNewDayBackground.SetActive(true);
    }
}
