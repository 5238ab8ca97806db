/*
 * Tracks the buttons registered during a press and reports the pointer's hold and release to each
 * one, by raycasting from this controller's camera through the mouse position. AddButton fills the
 * list; OnInputHold and OnInputUp raycast, check whether each registered button's HitBox is among
 * the hits, and pass that result to the button. OnInputUp then empties the list, so buttons must
 * be added again for the next press. GetHitButtons returns the RectButtons under the mouse,
 * filtered by tag and sorted by sort layer.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class ButtonController
{
    private List<RectButton> m_Buttons = new List<RectButton>();

    private float m_Distance;
    private int m_LayerMask;

    private Camera m_Camera;

    public ButtonController(Camera camera, params int[] layers)
    {
        m_LayerMask = Utilities.CreateLayerMask(layers);
        // The ray covers the camera's whole depth range, e.g. near 0.3 and far 1000 give 999.7.
        m_Distance = camera.farClipPlane - camera.nearClipPlane;
        m_Camera = camera;
    }

    public void ClearButtons()
    {
        m_Buttons = new List<RectButton>();
    }
    
    public List<RectButton> GetHitButtons(string tag)
    {
        List<RaycastHit> hits = RaycastAtCurrentMousePosition();
        
        List<RectButton> list = hits.Extract((hit) => hit.collider.GetComponent<RectButton>());
        // A null tag keeps every hit button.
        list.RemoveAll(btn => tag != null && !btn.CompareTag(tag));
        list.Sort(Comparisons.BySortLayer);
        
        return list;
    }

    public void AddButton(RectButton button)
    {
        m_Buttons.Add(button);
    }

    public void OnInputHold()
    {
        CheckButtonImpact((btn, hit) => btn.OnPointerHold(hit));
    }

    public void OnInputUp()
    {
        CheckButtonImpact((btn, hit) => btn.OnPointerUp(hit));
        ClearButtons();
    }

    private void CheckButtonImpact(Action<RectButton, bool> handler)
    {
        List<RaycastHit> hits = RaycastAtCurrentMousePosition();
        float distance = m_Distance;

        for (int i = 0; i < m_Buttons.Count; i++)
        {
            // When no hit matches, Find returns a default RaycastHit whose collider is null, which
            // is how a miss is detected.
            RaycastHit hit = hits.Find(obj => obj.collider == m_Buttons[i].HitBox);
            handler(m_Buttons[i], hit.collider != null);
            
            Debug.DrawLine(hit.point, hit.point + hit.normal);

            // The debug ray is drawn to the last hit button's distance, or to the full depth when
            // nothing was hit.
            if (hit.collider != null)
                distance = hit.distance;
        }
        
        Color colour = m_Camera == MonoSingleton<CameraMan>.Instance.HudCam ? Color.cyan : Color.green;
        
        m_Camera.ScreenPointToRay(Input.mousePosition).Draw(distance, colour);
    }

    public List<RaycastHit> RaycastAtCurrentMousePosition() 
    {
        Ray ray = m_Camera.ScreenPointToRay(Input.mousePosition);
        return ray.RaycastAll(m_Distance, m_LayerMask);
    }
}
