/// <summary>
/// Destroy the roormost gameobject once all the attached particle systems are complete.
/// </summary>
public class ParticleDestroyer : ParticleHandler
{
    /// <summary>
    /// Polled each frame; once no system is alive the effect goes through the shared Stop and Clean
    /// path.
    /// </summary>
    private void Update()
    {
        bool destroy = true;
        // An empty system list counts as finished, so the object is cleaned at once.
        for (int i = 0; i < m_Systems.Count; i++)
        {
            if (m_Systems[i].IsAlive())
            {
                destroy = false;
                break;
            }

        }

        if (destroy)
            Stop();
    }
}
