/*
 * Shows a replay hint next to a map level. It fills a localized format string with the level's
 * number, play count, times, scores and coins, and moves the popup toward the screen centre.
 */
using RescueTeam.Profiles;
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

public class GlobalMapTooltip : SceneSingleton<GlobalMapTooltip>
{
    [SerializeField] private GameObject _tooltip;
    [SerializeField] private Text _tooltipText;
    
    protected override void Init()
    {
    }

    public void OpenTooltip(LevelResult levelResult, Vector3 position)
    {
        _tooltip.SetActive(true);
        // The offset points toward the origin; for example, a position of (2, -3) gets (-1.4, +1)
        // and becomes (0.6, -2), with z unchanged because the Vector2 widens with z 0.
        _tooltip.transform.position = position + PositionOffset(position);

        string hintText = LocalizationManager.Instance.GetString("MapHintReplay");
        // "$" in the localized text becomes a line break; format slots 0 to 6 take, in order, the
        // number, play count, time, score, best time, best score and coins.
        hintText = hintText.Replace("$", "\n");
        Debug.Log(levelResult.Time);
        _tooltipText.text =  string.Format(hintText, 
            levelResult.LevelNumber,
            levelResult.CountPlayed, ConvertToMinute(levelResult.Time), 
            levelResult.Score,ConvertToMinute(levelResult.BestTime), 
            levelResult.BestScore, 
            levelResult.Coins);
    }

    private Vector3 PositionOffset(Vector3 position)
    {
        float xOffset;
        
        if (position.x > 0)
        {
            xOffset = -1.4F;
        }
        else
        {
            xOffset = 1.4F;
        }

        float yOffset;
        
        if (position.y > 0)
        {
            yOffset = -1F;
        }
        else
        {
            yOffset = 1F;
        }

        return new Vector2(xOffset, yOffset);
    }
    
    public void CloseTooltip()
    {
        _tooltip.SetActive(false);
    }

    private string ConvertToMinute(float time)
    {
        string seconds;
        
        // Drops the fraction and splits into minutes and zero-padded seconds; for example, 125.7
        // gives 2:05.
        var remainingSeconds = (int)time % 60;
        int minutes = (int)time / 60;

        if (remainingSeconds < 10)
        {
            seconds = "0" + remainingSeconds;
        }
        else
        {
            seconds = remainingSeconds == 0 ? "00" : remainingSeconds.ToString();
        }
        
        return minutes + ":" + seconds;
    }
}
