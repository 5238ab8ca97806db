using UnityEngine;
using System.Collections;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Example of simple screen shaking effect.
/// </summary>
public class ObjectShake : MonoBehaviour
{
    /// <summary>
    /// Local members.
    /// </summary>
    private float m_Magnitude;
    /// <summary>
    /// Rest position, captured in Awake and again at each StartShake made while no shake is running. Every shake returns here when
    /// it ends.
    /// </summary>
    private Vector3 m_OrignalPos;
    private bool m_Shaking;
    private float m_Duration;
    private float m_Speed;

    public enum Type { All, Vertical, Horizontal, Direction }

    /// <summary>
    /// Init members.
    /// </summary>
    private void Awake()
    {
        // Defaults used by the shorter StartShake overloads. Values set by the four-argument
        // overload persist for later shakes.
        m_Magnitude = 0.2f;
        m_Duration = 0.5f;
        m_Speed = 2f;

        m_OrignalPos = transform.localPosition;
    }

    public void ResetPos()
    {
        transform.localPosition = m_OrignalPos;
    }

    /// <summary>
    /// Public function for shaking an object.
    /// </summary>
    /// <param name="magnitude">The intensity of the shaking.</param>
    public void StartShake(float magnitude, Type type)
    {
        // Calling this mid-shake keeps the current rest point.
        if (!m_Shaking) m_OrignalPos = transform.localPosition;
        m_Magnitude = magnitude;
        Shake(type);
    }

    public void StartShake(float magnitude, Type type, Vector3 direction)
    {
        if (!m_Shaking) m_OrignalPos = transform.localPosition;
        m_Magnitude = magnitude;
        Shake(type);
    }

    /// <summary>
    /// Duration and speed stay in effect for every later shake, not just this one.
    /// </summary>
    public void StartShake(float magnitude, Type type, float duration, float speed)
    {
        if (!m_Shaking) m_OrignalPos = transform.localPosition;
        m_Magnitude = magnitude;
        m_Duration = duration;
        m_Speed = speed;
        Shake(type);
    }

    /// <summary>
    /// Start the shaking effect.
    /// </summary>
    private void Shake(Type type)
    {
        m_Shaking = true;
        // Coroutines are started by name so StopCoroutine with the same name can cancel a running
        // shake of that type. Shakes of different types are not stopped and can overlap.
        switch (type)
        {
            case Type.All:
                StopCoroutine("AllDirectionShake");
                StartCoroutine("AllDirectionShake");
                break;
            case Type.Horizontal:
                StopCoroutine("HorizontalShake");
                StartCoroutine("HorizontalShake");
                break;
            case Type.Vertical:
                StopCoroutine("VerticalShake");
                StartCoroutine("VerticalShake");
                break;
            case Type.Direction:
                StopCoroutine("DirectionalShake");
                StartCoroutine("DirectionalShake");
                break;
        }
    }

    /// <summary>
    /// Shake the transform within position over time around the Y axes.
    /// </summary>
    private IEnumerator VerticalShake()
    {
        float elapsed = 0.0f;
        // Random offset into the noise so each shake follows a different path.
        float randomStart = Utilities.GetRandom (-1000, 1000);

        while (elapsed < m_Duration) {

            // Elapsed is advanced before sampling, so the last frame can overshoot to a percentage
            // above 1. The clamp keeps the damper at 0 there. With a zero duration the loop never
            // runs.
            elapsed += Time.deltaTime; 

            float percentComplete = elapsed / m_Duration;         
            // Full strength for the first half, then a linear fade to zero at the end. For
            // example, 75% complete gives 1 - 0.5 = 0.5.
            float damper = 1.0f - Mathf.Clamp(2.0f * percentComplete - 1.0f, 0.0f, 1.0f);

            // map value to [-1, 1]
            float alpha = randomStart + m_Speed * percentComplete;
            // Speed scales how far along the noise curve the shake travels over its duration.
            float y = Mathf.PerlinNoise(0f, alpha) * 2.0f - 1.0f;
            y *= m_Magnitude * damper;

            transform.localPosition = new Vector3( m_OrignalPos.x, y + m_OrignalPos.y, m_OrignalPos.z);

            yield return null;
        }

        // Snaps back so the last frame's offset is not left behind.
        transform.localPosition = m_OrignalPos;
        m_Shaking = false;
    }


    /// <summary>
    /// Shake the transform within position over time around the X axes.
    /// </summary>
    private IEnumerator HorizontalShake()
    {
        float elapsed = 0.0f;
        float randomStart = Utilities.GetRandom (-1000, 1000);

        while (elapsed < m_Duration) {
                    
            elapsed += Time.deltaTime;          

            float percentComplete = elapsed / m_Duration;         
            float damper = 1.0f - Mathf.Clamp(2.0f * percentComplete - 1.0f, 0.0f, 1.0f);

            // map value to [-1, 1]
            float alpha = randomStart + m_Speed * percentComplete;
            float x = Mathf.PerlinNoise(0f, alpha) * 2.0f - 1.0f;
            x *= m_Magnitude * damper;

            transform.localPosition = new Vector3(x + m_OrignalPos.x, m_OrignalPos.y, m_OrignalPos.z);

            yield return null;
        }

        transform.localPosition = m_OrignalPos;
        m_Shaking = false;
    }

    private IEnumerator DirectionalShake()
    {
        yield return null;
        m_Shaking = false;
        
        transform.localPosition = m_OrignalPos;
    }

    /// <summary>
    /// Shakes the transform over time randomly in all directions.
    /// </summary>
    private IEnumerator AllDirectionShake()    
    {               
        float elapsed = 0.0f;
        float randomStart = Utilities.GetRandom (-1000, 1000);

        while (elapsed < m_Duration) 
        {            
            elapsed += Time.deltaTime;           

            float percentComplete = elapsed / m_Duration;         
            float damper = 1.0f - Mathf.Clamp(2.0f * percentComplete - 1.0f, 0.0f, 1.0f);

            // map noise to [-1, 1]      
            float alpha = randomStart + m_Speed * percentComplete;
            // Sampling along separate noise axes gives x and y different paths from the same
            // alpha.
            float x = Mathf.PerlinNoise(alpha, 0f) * 2.0f - 1.0f;
            float y = Mathf.PerlinNoise(0f, alpha) * 2.0f - 1.0f;            
            x *= m_Magnitude * damper;
            y *= m_Magnitude * damper;

            transform.localPosition = new Vector3(x + m_OrignalPos.x, y + m_OrignalPos.y, m_OrignalPos.z);

            yield return null;
        }

        transform.localPosition = m_OrignalPos;
        m_Shaking = false;
    }

    private IEnumerator ScaleUp(Vector3 scale)
    {       
        yield return new WaitForSeconds(0.5f);

        StartCoroutine(ScaleDown());
    }

    private IEnumerator ScaleDown()
    {       
        yield return new WaitForSeconds(0.5f);
    }
}
