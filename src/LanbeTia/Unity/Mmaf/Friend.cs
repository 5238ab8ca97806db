namespace LanbeTia.Unity.Mmaf
{
    using System;
    using System.Text;

    using UnityEngine;

    /// <summary>
    /// A friend from a social platform: the platform's id, name and picture, and the game user id
    /// once the server has matched the platform id to an account.
    /// </summary>
    public class Friend
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="Friend"/> class.
        /// </summary>
        /// <param name="id">
        /// The platform id.
        /// </param>
        /// <param name="name">
        /// The platform name.
        /// </param>
        /// <param name="isPlatform">
        /// Whether the friend comes from the game's sign-in platform.
        /// </param>
        public Friend(string id, string name, bool isPlatform)
        {
            Id = id;
            Name = name;
            IsPlatform = isPlatform;
            UserId = string.Empty;
        }

        /// <summary>
        /// Gets the platform id.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Gets the platform name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the friend comes from the game's sign-in platform.
        /// </summary>
        public bool IsPlatform { get; private set; }

        /// <summary>
        /// Gets the game user id, empty until matched.
        /// </summary>
        public string UserId { get; private set; }

        /// <summary>
        /// Gets the platform picture, or null.
        /// </summary>
        public Texture2D Texture { get; private set; }

        /// <summary>
        /// Gets the platform id in base64, the form the server stores and searches.
        /// </summary>
        public string EncodedId
        {
            get { return Convert.ToBase64String(Encoding.UTF8.GetBytes(Id)); }
        }

        public void SetUserId(string id)
        {
            UserId = id;
        }

        public void SetTexture(Texture2D texture)
        {
            Texture = texture;
        }
    }
}
