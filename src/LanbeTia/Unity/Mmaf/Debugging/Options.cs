/*
 * Holds static debug switches. SkipTraining and SkipStory are true only when IsDebug is true and
 * either left Control is held or that flag's star count is above zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf.Debugging
{
    public static class Options
    {
        static readonly List<string> DebugIds = new List<string>()
        {
			"9985e77582a4ccee",
			"3fa04e81fc71b1ac" ,
			"1ec62797cfb9b5c7" ,
			"3e8fc9d9aaa55f74" ,
			"57f9c4fdfa5cbef4" ,
			"cf6722404e5bd6d0" ,
            "45ddac658b20f4d9",
            "7364d4296817a91b",
        };

        public static bool IsDebug => false;
		public static bool Master => Input.GetKey(KeyCode.LeftControl);
		
        public static bool SkipTraining => CheckBool(SkipTrainingStars > 0);
        /// <summary>
        /// A count of 1 or more turns its flag on, subject to IsDebug, and holding Master makes the
        /// count irrelevant.
        /// </summary>
        public static int SkipTrainingStars { get; set; } = 0;

        public static bool SkipStory => CheckBool(SkipStoryStars > 0);
        public static int SkipStoryStars { get; set; } = 0;

        static bool CheckBool(bool value)
        {
            return IsDebug && (Master || value);
        }
    }
}
