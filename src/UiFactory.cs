/*
 * Creates a child Image showing a sprite and switches it to sliced drawing when the sprite has any
 * non-zero border, so the edges keep their size when the image is stretched.
 */
using UnityEngine;
using UnityEngine.UI;

public static class UiFactory
{
    public static Image CreateImage(Transform parent, string name, Sprite sprite)
    {
        var image = UnityFactory.CreateChild<Image>(parent, name);

        image.sprite = sprite;

        if(sprite.border.sqrMagnitude != 0f)
            image.type = Image.Type.Sliced;

        return image;
    }
}
