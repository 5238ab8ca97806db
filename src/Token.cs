/*
 * A coloured token that starts hidden. SetColour records its TokenColour, tints the background
 * with RGB.Get and takes the matching symbol sprite from TokenSymbols. Select and Drop play named
 * animations on its AnimationPlayer with an optional completion callback, and StopAnims halts
 * them. OriginalPosition is only stored here, for callers to read back.
 */
using System;
using Ascent.Hardware;
using UnityEngine;
using UnityEngine.UI;

public class Token : MonoBehaviour
{
    Image m_ImgSymbol;

    AnimationPlayer m_Player;
    public TokenColour Colour { get; private set; }
    public Image Image { get; private set; }
    public Vector3 OriginalPosition { get; set; }

    public RectTransform Rect { get; private set; }

    void Awake()
    {
        Image = transform.FindComponent<Image>("BtnDrag/ImgBg");
        m_ImgSymbol = transform.FindComponent<Image>("BtnDrag/ImgSymbol");

        m_Player = transform.GetComponent<AnimationPlayer>();

        Rect = transform.ToRect();
        Toggle(false);
    }

    public void Toggle(bool state)
    {
        transform.SetActive(state);
    }

    public void SetColour(TokenColour colour, TokenSymbols symbols)
    {
        Colour = colour;

        Image.color = RGB.Get(colour);
        m_ImgSymbol.sprite = symbols.Get(colour);
    }

    public void ResetRotation()
    {
        Rect.eulerAngles = Vector3.zero;
    }

    public void Select(Action callback = null)
    {
        m_Player.Play("Select", callback);
    }

    public void Drop(Action callback = null)
    {
        m_Player.Play("Drop", callback);
    }

    public void StopAnims()
    {
        m_Player.StopAnimations();
    }
}
