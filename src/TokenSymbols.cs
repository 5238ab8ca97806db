/*
 * Maps each TokenColour to its symbol sprite. Red gets m_YingYang and Yellow gets m_Shield, and
 * any colour outside the seven cases falls back to the dumbbell used for Blue.
 */
using Ascent.Hardware;
using UnityEngine;

[System.Serializable]
public class TokenSymbols
{
    [SerializeField] Sprite m_Dumbbell;
    [SerializeField] Sprite m_Fighter;
    [SerializeField] Sprite m_Fist;
    [SerializeField] Sprite m_HeartRate;
    [SerializeField] Sprite m_Medal;
    [SerializeField] Sprite m_Shield;
    [SerializeField] Sprite m_YingYang;

    public Sprite Get(TokenColour colour)
    {
        switch (colour)
        {
            case TokenColour.Blue: return m_Dumbbell;
            case TokenColour.DarkGrey: return m_Fighter;
            case TokenColour.Green: return m_Fist;
            case TokenColour.LightGrey: return m_HeartRate;
            case TokenColour.Purple: return m_Medal;
            case TokenColour.Red: return m_YingYang;
            case TokenColour.Yellow: return m_Shield;
            default: return m_Dumbbell;
        }
    }
}
