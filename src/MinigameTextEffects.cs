/*
 * Shows a random feedback sprite for a minigame type and success level, and plays the message
 * effect only when Utilities.GetRandomBool(100) returns true.
 */
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class MinigameTextEffects : MonoBehaviour
{
    [SerializeField] MinigameTextSprites m_SpriteMap;
    [SerializeField] AnimationEffect m_FxMessage;

    public void PlayFx(MinigameType type, MinigameSuccess success)
    {
        var random = Utilities.GetRandomBool(100);

        if (random)
        {
            var sprites = m_SpriteMap.GetImages(type, success);
            var sprite = sprites.GetRandom();
            m_FxMessage.ReplaceSprite(sprite);
            m_FxMessage.Play();
        }
    }
}
