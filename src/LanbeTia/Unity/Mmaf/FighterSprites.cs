/*
 * Serializable sprite sets let the inspector assign images that the UI then picks by state.
 * LoginSprites chooses between two sprites with one flag, and PerkSprites maps each SecondaryType
 * value to one of twelve sprite fields.
 */
using UnityEngine;
using System;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Login sprites that can be displayed on the MMAF Key UI
	/// </summary>
  [Serializable]
	public class LoginSprites
	{
    [SerializeField] private Sprite m_Login;
    [SerializeField] private Sprite m_Logout;

    /// <summary>
    /// Returns m_Login when login is true and m_Logout otherwise; a field left unassigned in the
    /// inspector yields null.
    /// </summary>
    public Sprite GetImage(bool login)
    {
      return login ? m_Login : m_Logout;
    }
  }

  /// <summary>
  /// Sprites for perks.
  /// </summary>
  [Serializable]
  public class PerkSprites
  {
    /// <summary>
    /// Each field is set in the inspector; GetImage only reads them.
    /// </summary>
    [SerializeField] private Sprite m_Submission;
    [SerializeField] private Sprite m_Takedown;
    [SerializeField] private Sprite m_Critical;
    [SerializeField] private Sprite m_Counter;
    [SerializeField] private Sprite m_Harden;
    [SerializeField] private Sprite m_Combo;
    [SerializeField] private Sprite m_Evade;
    [SerializeField] private Sprite m_Stun;
    [SerializeField] private Sprite m_Sweep;
    [SerializeField] private Sprite m_Hold;
    [SerializeField] private Sprite m_Standup;
    [SerializeField] private Sprite m_Knockout;

    /// <summary>
    /// Several types have no sprite of their own and share m_Critical: Transition, Critical,
    /// Overload, Stamina, Feint and DefenseTransition.
    /// </summary>
    public Sprite GetImage(SecondaryType type)
    {
      switch (type)
      {
        case SecondaryType.Submission:
          return m_Submission;
        case SecondaryType.Transition:
          return m_Critical;
        case SecondaryType.Takedown:
          return m_Takedown;
        case SecondaryType.Critical:
        case SecondaryType.Overload:
        case SecondaryType.Stamina:
          return m_Critical;
        case SecondaryType.Counter:
          return m_Counter;
        case SecondaryType.Harden:
          return m_Harden;
        case SecondaryType.Combo:
          return m_Combo;
        case SecondaryType.Feint:
          return m_Critical;
        case SecondaryType.Evade:
          return m_Evade;
        case SecondaryType.Stun:
          return m_Stun;
        case SecondaryType.Sweep:
          return m_Sweep;
        case SecondaryType.DefenseTransition:
          return m_Critical;
        case SecondaryType.Hold:
          return m_Hold;
        case SecondaryType.Knockout:
          return m_Knockout;
        case SecondaryType.Standup:
          return m_Standup;
        // Any SecondaryType value not matched above also falls back to the m_Critical field.
        default:
          return m_Critical;
      }
    }
  }
}
