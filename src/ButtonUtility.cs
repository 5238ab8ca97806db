/*
 * Sizes and centres a RectButton's BoxCollider to its RectTransform, so raycasts against the
 * collider cover the same area as the rect.
 */
using UnityEngine;

public static class ButtonUtility
{
    /// <summary>
    /// With centre z of -0.5 and depth 1, the box spans local z from -1 to 0.
    /// </summary>
    private const float ColliderOffset = -0.5f;
    private const float ColliderDepth = 1f;

    public static void AlignColliderToRect(RectButton btn)
    {
        RectTransform rect = btn.GetComponent<RectTransform>();
        BoxCollider collider = btn.GetComponent<BoxCollider>();

        Vector3[] corners = new Vector3[4];
        rect.GetLocalCorners(corners);

        float centerX = 0, centerY = 0;

        for (int i = 0; i < corners.Length; i++)
        {
            centerX += corners[i].x;
            centerY += corners[i].y;
        }

        // Averages the four corners, e.g. x values -50, -50, 50, 50 give a centre x of 0.
        centerX *= 1f / corners.Length;
        centerY *= 1f / corners.Length;

        float width = rect.rect.size.x;
        float height = rect.rect.size.y;

        Vector3 center = new Vector3(centerX, centerY, ColliderOffset);
        Vector3 size = new Vector3(width, height, ColliderDepth);

        collider.center = center;
        collider.size = size;
    }
}
