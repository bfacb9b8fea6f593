/*
 * Marks a hoverboard pickup as caught each time any collider enters its trigger: it sets the
 * Animator's HasCatched flag, plays the hoverboard's particles, hides the idle particles and
 * raises HasCatchedOverboard.
 */
using UnityEngine;

public class HoverboardIndicator : MonoBehaviour
{
    public GameObject hoverboard;
    public ParticleSystem IdlParticle;

    public delegate void OnHasCatchedOverboard();
    public event OnHasCatchedOverboard HasCatchedOverboard;

    private void OnTriggerEnter(Collider other)
    {
        GetComponent<Animator>().SetBool("HasCatched", true);
        hoverboard.GetComponent<ParticleSystem>().Play();

        IdlParticle.gameObject.SetActive(false);

        if (HasCatchedOverboard != null)
        {
            HasCatchedOverboard();
        }
    }
}
