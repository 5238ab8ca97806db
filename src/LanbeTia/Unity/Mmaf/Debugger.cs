/*
 * Writes user and session details into tabs of a Bugsnag component found in the scene and leaves
 * breadcrumbs through it. Every public call first looks the component up, so calls made while no
 * Bugsnag object exists are silently dropped.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public static class Debugger
    {
        private static Bugsnag m_Bugsnag;

        public static void SetUserId(string id, string username)
        {
            AddToTab("User", "User Id", id);
            AddToTab("User", "Username", username);
        }

        public static void SetLastSession(string id)
        {
            AddToTab("Session", "Training", id);
        }

        public static void SetLastStory(string id)
        {
            AddToTab("Session", "Story", id);
        }

        public static void SetTutorial(TutorialStage persistence)
        {
            AddToTab("Session", "Tutorial", persistence.ToString());
        }

        public static void LeaveBreadcrumb(string crumb)
        {
            if (VerifyBugSnag())
            {
                Bugsnag.LeaveBreadcrumb(crumb);
            }
        }

        private static void AddToTab(string tabName, string attributeName, string attributeValue)
        {
            if (VerifyBugSnag())
            {
                Bugsnag.AddToTab(tabName, attributeName, attributeValue);
            }
        }

        /// <summary>
        /// Caches the first Bugsnag found; while none exists, the scene search runs again on every
        /// call.
        /// </summary>
        private static bool VerifyBugSnag()
        {
            if (m_Bugsnag == null)
            {
                m_Bugsnag = UnityEngine.Object.FindObjectOfType<Bugsnag>();
            }

            return m_Bugsnag != null;
        }
    }
}
