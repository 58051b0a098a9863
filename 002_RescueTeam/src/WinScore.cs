/*
 * Counts four result texts up from zero in steps of one until each reaches its own value.
 * ShowScore stores the values and starts the counting coroutine, and Awake resets every value to
 * zero beforehand.
 */
using System.Collections;
using System.Collections.Generic;
using RescueTeam;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

public class WinScore : MonoBehaviour
{
    [SerializeField] Text _scoreText;

    [SerializeField] Text _timeText;

    [SerializeField] Text _resourcesText;

    [SerializeField] Text _goldText;

    private Coroutine _scoreCounter;

    private int _score;

    private int _time;

    private int _resources;

    private int _gold;

    void Awake()
    {
        _score = 0;

        _time = 0;

        _resources = 0;

        _gold = 0;
    }

    public void ShowScore(int score, int time, int resources, int gold)
    {
        _score = score;

        _time = time;

        _resources = resources;

        _gold = gold;

        _scoreCounter = StartCoroutine(Cr_ScoreCounter());
    }

    /// <summary>
    /// For example, with score 3 and gold 5 the loop runs for counters 0 through 5, and the score
    /// text stops at 3. If all values are negative, the loop never runs and the texts stay as they
    /// were.
    /// </summary>
    private IEnumerator Cr_ScoreCounter()
    {
        WaitForSeconds wait = new WaitForSeconds(0.01f);

        int counter = 0;

        // The loop runs until the largest value is reached; each text stops at its own value.
        while (counter <= _score || counter <= _time || counter <= _resources || counter <= _gold)
        {
            // Each step waits at least 0.01 seconds and never less than one frame, so the total
            // time depends on frame rate.
            yield return wait;

            if (counter <= _score)
                _scoreText.text = counter.ToString();

            if (counter <= _time)
                _timeText.text = counter.ToString();

            if (counter <= _resources)
                _resourcesText.text = counter.ToString();

            if (counter <= _gold)
                _goldText.text = counter.ToString();

            counter += 1;
        }
    }
}
