/*
 * Moves a combat object, such as an avatar, shadow or effect, between its home spot and an
 * off-screen spot. It can also move the object into a numbered exchange slot and back. Awake
 * records the home parent and local position and derives the off-screen position by shifting x by
 * m_OffScreenOffset, so any move before Awake uses zero vectors.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Client logic for controlling combat objects like avatars, shadows, and effects.
/// Handles animating those in and out, as well as some positioning logic for what they
/// are parented to.
/// </summary>
public class CombatObject : MonoBehaviour
{
    Transform m_ExchangeParent;
    Transform m_OriginalParent;

    [SerializeField]
    float m_OffScreenOffset;

    public Vector3 StartingPos
    {
        get;
        private set;
    }

    public Vector3 OffScreenPos
    {
        get;
        private set;
    }

    void Awake()
    {
        var fighter = this.GetComponentInParent<FighterPanel>();
        if (fighter != null)
        {
            // The exchange parent is found only when a FighterPanel is an ancestor. Without one,
            // ParentToExchange has no parent to search.
            this.m_ExchangeParent = fighter.transform.FindChild("Exchange");
        }

        this.m_OriginalParent = this.transform.parent;
        this.StartingPos = this.transform.localPosition;
        var off = StartingPos;
        // For example, a start of (10, 0, 0) with an offset of 500 gives an off-screen position of
        // (510, 0, 0).
        off.x += m_OffScreenOffset;
        this.OffScreenPos = off;
    }

    public void ParentToExchange(int index)
    {
        // The slot is the child named after the index, so 2 looks for a child called "2".
        this.transform.SetParent(this.m_ExchangeParent.FindChild(index.ToString()));
    }

    public void ParentToOriginal()
    {
        this.transform.SetParent(this.m_OriginalParent);
        // The scale is reset because the exchange slot may have changed it.
        this.transform.localScale = Vector3.one;
    }

    public void MoveToStart(bool instant)
    {
        // Running tweens are stopped first so the new move or snap is not overridden by an older
        // tween.
        this.StopTweens<MoveTween>();
        if (!instant)
        {
            MoveTo(this.StartingPos, .5f);
        }
        else
        {
            this.transform.localPosition = this.StartingPos;
        }
    }

    public void MoveToOffscreen(bool instant)
    {
        this.StopTweens<MoveTween>();
        if (!instant)
        {
            MoveTo(this.OffScreenPos, .5f);
        }
        else
        {
            this.transform.localPosition = this.OffScreenPos;
        }
    }

    void MoveTo(Vector3 position, float time, bool local = true)
    {
        this.Create<MoveTween>(time).Initialise(position,  MoveType.Local);
    }
}
