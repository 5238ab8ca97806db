/*
 * Drives the combat HUD clock and turn bar, mapping the real total turn time onto a fixed
 * five-minute display round. Initialise must run first, because it sets the scale and turn length
 * that UpdateTimer reads. UpdateTimer then counts the display down, turns the final seconds red
 * and sends round-timer commentary. ToggleInfinity and SetTurnCount move the turn bar;
 * SetTurnCount does so only when turns are limited.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CombatTimer : MonoBehaviour
{
    #region Private
    private const float RoundTime = 300f;

    private RectButton m_BtnPause;
    private ProgressBar m_TurnsBar;
    private Image m_ImgInfinity;
    private Text m_TxtRound;
    private Text m_TxtTime;

    private int m_LastCommentaryTime;
    private float m_TimeScale;
    private float m_TurnTime;
    #endregion

    private void Awake()
    {
        m_BtnPause = transform.FindComponent<RectButton>("BtnPause");
        m_TurnsBar = transform.FindComponent<ProgressBar>("TurnCount");

        RectTransform timer = transform.FindRect("RoundTime");
        m_ImgInfinity = timer.FindComponent<Image>("ImgInfinity");
        m_TxtRound = timer.FindComponent<Text>("TxtRound");
        m_TxtTime = timer.FindComponent<Text>("TxtTime");
    }

    public void Initialise(int numTurns, float turnTime)
    {
        // Stretches the real round onto the 300-second display. For example, 10 turns of 5 seconds
        // give a scale of 6, so 20 real seconds show as 300 - 120 = 180, which is 03:00.
        m_TimeScale = RoundTime / (numTurns * turnTime);
        m_TurnTime = turnTime;
        // Starts at int.MaxValue so that the first UpdateTimer call sends commentary.
        m_LastCommentaryTime = int.MaxValue;

        // The clamp comes after the scale is computed, so it only keeps the bar's maximum at one
        // or more.
        numTurns = Mathf.Max(numTurns, 1);

        m_TurnsBar.SetMax(numTurns);
        m_TurnsBar.IncreaseTo(0f, 0f, 0f, null);
    }

    public void ToggleInfinity(bool state)
    {
        m_ImgInfinity.SetActive(state);
        m_TxtTime.SetActive(!state);

        m_TurnsBar.IncreaseTo(Singleton<CombatInfo>.Instance.Info.TurnCount, 0f, 0f, null);
    }

    /// <summary>
    /// Called to update the visual timer.
    /// </summary>
    /// <param name="roundTime"></param>
    /// <param name="roundNumber"></param>
    public void UpdateTimer(float roundTime, int roundNumber)
    {
        double time = RoundTime - (roundTime * m_TimeScale);
        TimeSpan endTime = TimeSpan.FromSeconds(time);

        m_TxtTime.text = endTime.ToString(@"mm\:ss");

        // Turns red only inside the last displayed minute, once the seconds are at or below the
        // turn time. With turnTime 5, 00:05 down to 00:00 shows red.
        bool flash = (endTime.Seconds <= m_TurnTime) && endTime.Minutes == 0;
        m_TxtTime.color = RGB.Get(flash ? Colour.Red : Colour.Gold);

        m_TxtRound.LocaliseText("combat-round", roundNumber);

        // Commentary on the round timer.
        if (time < m_LastCommentaryTime - 1)
        {
            // Fires once the display drops more than a second below the last commented value, then
            // stores the truncated time. For example, 180.0 records 180, then 178.9 fires and
            // records 178.
            m_LastCommentaryTime = (int)time;
            Singleton<CombatInfo>.Instance.Director.Commentary(CommType.RoundTimer, m_LastCommentaryTime);
        }
    }

    /// <summary>
    /// Updates the progress bar for the number of turns remaining.
    /// </summary>
    /// <param name="turnCount"></param>
    public void SetTurnCount(int turnCount)
    {
        if (!Singleton<CombatInfo>.Instance.Info.IsInfiniteTurns)
        {
            m_TurnsBar.IncreaseTo(turnCount, 0f, 0f, null);
        }
    }

    public void ToggleBtnPause(bool state)
    {
        m_BtnPause.ToggleInteractable(state);
    }

    public void TogglePause(bool state)
    {
        m_BtnPause.transform.SetActive(state);
    }
}
