/*
 * Shows the combat HUD feedback under this object: secondary-move and combo banners, praise or
 * hit/blocked messages, damage numbers, minigame intros, the fight banner and win or loss banners.
 * Every spawn goes through SpawnEffect, which records the instance in m_Spawned so that
 * MurderAllFx can remove it later. m_ComboCount keeps each combo skill's progress between turns.
 * ClearCombos must run before the first turn whose winner uses a combo, because DealWithCombos
 * reads that dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

public class CombatHudEffects : MonoBehaviour
{
    [SerializeField]
    PerkSprites m_SecondaryImages;
    [SerializeField]
    List<Sprite> m_ComboImages;
    [SerializeField]
    List<Sprite> m_PositiveMessages;
    [SerializeField]
    WinSprites m_ResultImages;
    [SerializeField]
    Sprite m_FightImage;
    [SerializeField]
    Sprite m_LoseImage;
    [SerializeField]
    Sprite m_WinImage;
    [SerializeField]
    Sprite m_SubmissionMinigameImage;
    [SerializeField]
    Sprite m_KnockoutMinigameImage;
    [SerializeField]
    Sprite m_BlockedImage;
    [SerializeField]
    Sprite m_HitImage;

    [SerializeField]
    GameObject m_FxDamageDefenceRight;

    [SerializeField]
    GameObject m_FxDamageOffenceRight;

    [SerializeField]
    GameObject m_FxDamageDefenceLeft;

    [SerializeField]
    GameObject m_FxDamageOffenceLeft;

    [SerializeField]
    GameObject m_FxMessageRight;

    [SerializeField]
    GameObject m_FxMessageLeft;

    [SerializeField]
    GameObject m_FxMessage;

    [SerializeField]
    GameObject m_FxSecondaryRight;

    [SerializeField]
    GameObject m_FxSecondaryLeft;

    [SerializeField]
    GameObject m_FxMinigame;

    [SerializeField]
    GameObject m_FxWin;

    [SerializeField]
    GameObject m_FxLarge;

    /// <summary>
    /// Maps a skill id to its combo progress: -1 means this combo is shown as a plain secondary,
    /// and 0 or more is an index into m_ComboImages.
    /// </summary>
    Dictionary<string, int> m_ComboCount;
    RectTransform m_Parent;
    List<UiEffect> m_Spawned = new List<UiEffect>();

    private void Awake()
    {
        this.m_Parent = this.transform.ToRect();
    }

    public void ClearCombos()
    {
        m_ComboCount = new Dictionary<string, int>();
    }

    public void PlayFxForTurn(ExchangeHolder holder, MoveWinnerInfo result)
    {
        var damage = holder.Result.GetDefenseDamage();
        if (result.Winner.HasActiveSecondary())
        {

            SecondaryType secondaryType = result.Winner.Secondary.Attribute;
            GameObject fxLocation = result.PlayerHasWon ? m_FxSecondaryLeft : m_FxSecondaryRight;


            // When the combo banner was not shown and the secondary is Standup, nothing is shown
            // at all.
            if (!DealWithCombos(fxLocation, result.Winner))
            {
                if (secondaryType == SecondaryType.Standup)
                {
                    return;
                }
                PlayFxWithSprite(fxLocation, m_SecondaryImages.GetImage(secondaryType));
            }
        }
        else if (result.PlayerHasWon && result.PlayerOffence && damage >= 5)
        {
            var message = m_PositiveMessages.GetRandom();
            PlayFxWithSprite(m_FxMessage, message);
        }
        else
        {
            // A hit is shown when the player wins on offence or loses on defence. In both cases
            // the attacker won.
            Sprite hitsImage = result.PlayerHasWon == result.PlayerOffence
                ? m_HitImage
                : m_BlockedImage;
            GameObject fxLocation = result.PlayerHasWon ? m_FxMessageLeft : m_FxMessageRight;
            PlayFxWithSprite(fxLocation, hitsImage);
        }
    }

    public void PlayDamageFx(bool offence, bool leftWon, int value)
    {
        // The tuples are paired so that item B is the right-hand prefab for offence and the
        // left-hand one for defence. For example, offence with leftWon spawns
        // m_FxDamageOffenceRight, and defence with leftWon false spawns m_FxDamageDefenceRight.
        var offenceFx = Tuple.Create(m_FxDamageOffenceLeft, m_FxDamageOffenceRight);
        var defenceFx = Tuple.Create(m_FxDamageDefenceRight, m_FxDamageDefenceLeft);

        var fxData = offence ? offenceFx : defenceFx;

        var fxProfab = leftWon
            ? fxData.B
            : fxData.A;
        var spawned = this.SpawnEffect<UiEffect>(fxProfab);
        var texts = spawned.GetComponentsInChildren<Text>().ToList();
        // Every Text under the effect shows the same number.
        texts.ForEach(txt => txt.text = value.ToString());
        spawned.Play();
    }

    /// <summary>
    /// Only Submission and Knockout spawn anything. For any other type, callback is not called
    /// here.
    /// </summary>
    public void PlayFxForMinigame(SecondaryType type, Action callback)
    {
        if (type == SecondaryType.Submission)
        {
            PlayFxWithSprite(m_FxMinigame, m_SubmissionMinigameImage, callback);
        }
        else if (type == SecondaryType.Knockout)
        {
            PlayFxWithSprite(m_FxMinigame, m_KnockoutMinigameImage, callback);
        }
    }

    public void PlayFxResult(WinType type)
    {
        var sprite = m_ResultImages.GetImage(type);
        // A win type with no image spawns nothing.
        if (sprite != null)
        {
            var spawned = this.SpawnEffect<ComboEffect>(m_FxLarge);
            spawned.ReplaceSprite(sprite);
            spawned.Play();
        }
    }

    public void PlayFxFight()
    {
        var spawned = this.SpawnEffect<ComboEffect>(m_FxLarge);
        spawned.ReplaceSprite(m_FightImage);
        spawned.Play();
    }

    /// <summary>
    /// Shows the number of turns left in a limited match on the message banner.
    /// </summary>
    public void PlayFxTurns(int turnsLeft)
    {
        var spawned = this.SpawnEffect<UiEffect>(m_FxMessage);
        var texts = spawned.GetComponentsInChildren<Text>().ToList();
        texts.ForEach(txt => txt.text = turnsLeft.ToString());
        spawned.Play();
    }

    /// <summary>
    /// Destroys every effect spawned so far that still exists.
    /// </summary>
    public void MurderAllFx()
    {
        // Destroyed Unity objects compare equal to null, so entries that are already gone are
        // skipped before Destroy.
        m_Spawned.FindAll(fx => fx != null).ForEach(fx => Destroy(fx.gameObject));
        m_Spawned.Clear();
    }

    public void PlayFxForWinner(bool isWinner)
    {
        var tex = isWinner ? m_WinImage : m_LoseImage;
        PlayFxWithSprite(m_FxWin, tex);
    }

    private void PlayFxWithSprite(GameObject prefab, Sprite sprite, Action callback = null)
    {

        var spawned = SpawnEffect<AnimationEffect>(prefab);
        spawned.ReplaceSprite(sprite);
        spawned.Play(callback);
    }

    private bool DealWithCombos(GameObject prefab, Skill winner)
    {
        // Only Combo secondaries are handled here. Any other secondary returns false, and the
        // caller falls back to its own image.
        if (winner.Secondary.Attribute == SecondaryType.Combo)
        {
            var comboId = winner.Id.GetSkillId();
            // not in the list
            if (!m_ComboCount.ContainsKey(comboId))
            {
                // The first time a combo id is seen, a coin flip decides its path. On heads it
                // shows the first combo image now and counts up on later turns. On tails it stores
                // -1, so that combo never shows combo images and the caller shows the usual
                // secondary image.
                if (Utilities.GetRandomBool())
                {
                    m_ComboCount.Add(comboId, 0);
                    PlayFxWithSprite(prefab, m_ComboImages[0]);
                    return true;
                }
                else
                {
                    m_ComboCount.Add(comboId, -1);
                }
            }
            else if (m_ComboCount[comboId] >= 0)
            {
                // The index grows by one per repeat but stops at the last image. With three
                // images, the index goes 0, 1, 2, 2.
                m_ComboCount[comboId] = Math.Min(m_ComboCount[comboId] + 1, m_ComboImages.Count - 1);
                var sprite = m_ComboImages[m_ComboCount[comboId]];
                PlayFxWithSprite(prefab, sprite);
                return true;
            }
        }

        return false;
    }

    T SpawnEffect<T>(GameObject prefab) where T : UiEffect
    {
        var spawned = prefab.Clone<T>();
        // Passing false keeps the prefab's local layout relative to this HUD instead of its world
        // position.
        spawned.GetRect().SetParent(m_Parent, false);
        m_Spawned.Add(spawned);
        return spawned;

    }
}
