/*
 * Spawn shows the object and plays its firework animation. A coroutine then hides the object once
 * the animation passes the end of its first loop.
 */
using UnityEngine;

public class WinFirework : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    public void Spawn()
    {
        gameObject.SetActive(true);
        animator.Play("effect_firework");
        StartCoroutine(CheckForAnimationEnd());
    }

    private System.Collections.IEnumerator CheckForAnimationEnd()
    {
        var wait = new WaitForEndOfFrame();
        var modulo = 0f;
        while(true)
        {
            yield return wait;
            var currentStateInfo = GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
            // The fractional part of normalizedTime drops when a new loop starts. Going from 0.98
            // to 1.02 gives 0.02, which is below 0.98, and the time is above 1, so the object is
            // hidden; deactivating it also stops this coroutine.
            var newModulo = currentStateInfo.normalizedTime % 1;
            if(currentStateInfo.normalizedTime > 1 && newModulo < modulo)
            {
                gameObject.SetActive(false);
            }
            modulo = newModulo;
        }
    }
}
