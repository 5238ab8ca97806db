/*
 * Helpers for Unity UI layout and images. RectTransform access and anchoring helpers move, size
 * and pin rects using anchors, pivot and anchoredPosition. Text helpers localise or restyle a
 * Text's whole content. LoadAndApplyIcon swaps an Image's sprite through a SpriteLoader, keeping
 * the image hidden until the new sprite arrives.
 */
using System;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public static class UiExtensions
{ 
    /// <summary>
    /// The as cast gives null for a plain Transform, so callers get null rather than an exception.
    /// </summary>
    public static RectTransform ToRect(this Transform transform)
    {
        return transform as RectTransform;
    }

    public static RectTransform GetRect<T>(this T component) where T : Component
    {
        return component.transform.ToRect();
    }

    public static RectTransform GetRect(this GameObject go)
    {
        return go.transform.ToRect();
    }

    public static void TranslateRect(this RectTransform rect, float x, float y)
    {
        // anchoredPosition is a struct property, so it is copied, changed and assigned back.
        // Setting its x directly would not compile.
        var pos = rect.anchoredPosition;
        pos.x += x;
        pos.y += y;
        rect.anchoredPosition = pos;
    }

    public static void StretchToFitWidth<T>(this RectTransform rect, T element, float padding = 0f) where T : MonoBehaviour, UnityEngine.UI.ILayoutElement
    {
        // Subtracts the element's own size delta from its preferred width, so the result depends
        // on how that element is anchored. The padding is added to the width once.
        rect.sizeDelta = new Vector2(element.preferredWidth - element.GetRect().sizeDelta.x + padding, rect.sizeDelta.y);
    }

    public static void StretchToFitHeight<T>(this RectTransform rect, T element) where T : MonoBehaviour, UnityEngine.UI.ILayoutElement
    {
        // Unlike the width version, this takes no padding, but it subtracts the element's own size
        // delta in the same way.
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, element.preferredHeight - element.GetRect().sizeDelta.y);
    }

    /// <summary>
    /// Each axis given is written to the anchor min, anchor max and pivot together. For example, x
    /// = 1 pins the rect's right edge to the parent's right edge. A null axis keeps its current
    /// values.
    /// </summary>
    public static void SetAnchor(this RectTransform rect, float? x = null, float? y = null)
    {
        rect.anchorMax = new Vector2(x.HasValue ? x.Value : rect.anchorMax.x, y.HasValue ? y.Value : rect.anchorMax.y);
        rect.anchorMin = new Vector2(x.HasValue ? x.Value : rect.anchorMin.x, y.HasValue ? y.Value : rect.anchorMin.y);
        rect.pivot = new Vector2(x.HasValue ? x.Value : rect.pivot.x, y.HasValue ? y.Value : rect.pivot.y);
    }

    public static void AnchorTo(this RectTransform rect, float? x = null, float? y = null)
    {
        rect.SetAnchor(x, y);

        // Zeroing the offset on each anchored axis puts the rect exactly on its new anchor. An
        // axis left null keeps its offset.
        var posX = x.HasValue ? 0f : rect.anchoredPosition.x;
        var posY = y.HasValue ? 0f : rect.anchoredPosition.y;
        rect.anchoredPosition = new Vector2(posX, posY);
    }

    public static void LocaliseText(this UnityEngine.UI.Text text, string key, params object[] args)
    {
        text.text = Singleton<Localiser>.Instance.Localise(key, args);
    }

    public static void ToUpper(this UnityEngine.UI.Text text)
    {
        text.text = text.text.ToUpper();
    }

    /// <summary>
    /// Wraps the text's whole current content, so calling this again nests another colour tag.
    /// </summary>
    public static void Recolour(this UnityEngine.UI.Text text, string hexCode)
    {
        text.text = text.text.Recolour(hexCode);
    }

    public static void Recolour(this UnityEngine.UI.Text text, Color colour)
    {
        text.text = text.text.Recolour(colour);
    }

    public static void SetNativeSize(this UnityEngine.UI.Image image)
    {
        // With no sprite the size is left unchanged. Otherwise the rect takes the sprite's pixel
        // size.
        if (image.sprite != null)
        {
            image.rectTransform.sizeDelta = image.sprite.rect.size;
        }
    }

    public static Sprite ToSprite(this Texture2D tex, FilterMode filter = FilterMode.Bilinear)
    {
        var pivot = new Vector2(0.5f, 0.5f);
        var rect = new Rect(0, 0, tex.width, tex.height);
        // Covers the whole texture with a centred pivot. Apply uploads the texture after its
        // filter mode is set.
        var sprite = Sprite.Create(tex, rect, pivot);

        sprite.texture.filterMode = filter;
        sprite.texture.Apply();

        return sprite;
    }

    public static void LoadAndApplyIcon(this UnityEngine.UI.Image image, string name, SpriteLoader loader, Action callback = null, string suffix = null, MonoBehaviour host = null)
    {
        // If the image already shows a sprite with this name, no load starts and only the callback
        // runs.
        if (image.sprite == null || image.sprite.name != name)
        {
            // Pending loads are cancelled by the image itself, even when a different host is
            // passed. The image is then hidden and cleared so no old icon shows while loading.
            Assets.StopLoadingByHost(image);

            image.SetAlpha(0);
            image.sprite = null;

            host = host ?? image;

            loader.Invoke(host, sprite => 
            {
                if (sprite != null)
                {
                    image.SetAlpha(1);
                    image.sprite = sprite;
                }
                else
                {
                    // On failure the image stays transparent with no sprite, and the callback
                    // still runs afterwards.
                    Debug.LogWarning("Failed to load sprite for: " + name + "\n", host);
                }
                     
                callback.AttemptInvoke();
            }, suffix);
        }
        else
        {
            callback.AttemptInvoke();
        }
    }
}
