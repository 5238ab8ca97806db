/*
 * Experience bar that sets its range from the next level's requirement, animates gains at a fixed
 * speed and shows "current / needed" text as the bar moves. A null level means the maximum level,
 * and the bar then stays full with "Max Level!" text. UpdatedValue is passed on from the inner
 * progress bar only when the level is not the maximum.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelBar : MonoBehaviour
{
    public event Action<float> UpdatedValue = arg => { };

    /// <summary>
    /// Used as a speed, so the duration is distance divided by 150; a gain of 300 exp gives a time
    /// of 2.
    /// </summary>
    private const int IncreaseSpeed = 150;

    private ProgressBar m_ExpBar;
    private Text m_TxtExp;
    private int m_NextExp;
    private bool m_IsMax;

    private void Awake()
    {
        m_TxtExp = transform.FindComponent<Text>("TxtExp");
        m_ExpBar = GetComponentInChildren<ProgressBar>();
        m_ExpBar.UpdatedValue += OnUpdatedExpValue;
    }

    public void InitialiseExp(int currentExp, FighterLevel level)
    {
        m_IsMax = level == null;

        if (level != null)
        {
            m_NextExp = level.Exp;
        }
        else
        {
            // avoid divide by zero
            m_NextExp = 1;
            currentExp = 1;
        }

        // At the maximum level, max and value are both 1, which shows a full bar.
        m_ExpBar.SetMax(m_NextExp);
        m_ExpBar.IncreaseTo(currentExp);
    }

    public void IncreaseExp(int exp, Action callback)
    {
        m_ExpBar.IncreaseBy(exp, speed: IncreaseSpeed, callback: callback);
    }

    public void StopAnimating()
    {
        m_ExpBar.StopAllTweens();
        StopAllCoroutines();
    }

    private void OnUpdatedExpValue(float value)
    {
        var greyColour = RGB.Get(Colour.DarkGrey);

        if (!m_IsMax)
        {
            var currentExp = (int)value;
            var nextExpString = m_NextExp.ToString("N0");
            var currentExpString = currentExp.ToString("N0");

            // Values use "N0" group formatting, giving text like "1,250 / 2,000" with the current
            // figure recoloured grey.
            m_TxtExp.text = currentExpString.Recolour(greyColour) + " / " + nextExpString;

            UpdatedValue(value);
        }
        else
        {
            m_TxtExp.text = "Max Level!".Recolour(greyColour);
        }
    }
}
