namespace LanbeTia.Unity.Mmaf
{
    using System;

    using UnityEngine;

    /// <summary>
    /// A friend shown on the story map at their fighter's current story node: a real friend read
    /// from the server, or a made-up one around a generated fighter.
    /// </summary>
    public class StoryFriendProfile : ChallengeableUser
    {
        /// <summary>
        /// Makes this a made-up friend around a generated fighter.
        /// </summary>
        /// <param name="fighter">
        /// The generated fighter, owned by a generated user.
        /// </param>
        public void MakeRandom(FighterProfile fighter)
        {
            SetUserId(fighter.User.Id);
            SetUsername(fighter.User.Name);
            SetFighterId(fighter.Id);
            SetFighter(fighter);
            SetBobbles(BobblesType.Story);
            // Made-up friends stand in for live players, so they show as online.
            SetAvailability(UserAvailability.Online);
        }

        /// <summary>
        /// Whether the friend can be placed on the map: it has a fighter at a known story node.
        /// </summary>
        public bool IsValid()
        {
            return Fighter != null && Fighter.Story.GetCurrentNode<MapNode>() != null;
        }

        /// <summary>
        /// Loads the mugshot of the friend's fighter.
        /// </summary>
        /// <param name="callback">
        /// Called with the sprite, or null when none could be loaded.
        /// </param>
        public void LoadAvatar(Action<Sprite> callback)
        {
            PrefabSingleton<Screenshotter>.Instance.LoadMugshot(callback, Fighter);
        }
    }
}
