/*
 * Sets the start colour of the ParticleSystem on its own object.
 */
using UnityEngine;

public class _particlecolor : MonoBehaviour
{
    public void _update_color(Color _c)
    {
        GetComponent<ParticleSystem>().startColor = _c;
    }
}
