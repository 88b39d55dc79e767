/*
 * Starts a countdown animation by setting a flag and firing a trigger on an Animator.
 */
using UnityEngine;

public class CountDownPanel : MonoBehaviour {
    /// <summary>
    /// Must be assigned before CountDownWaitPlayer is called.
    /// </summary>
    public Animator anim;

    public void CountDownWaitPlayer() {
        anim.SetBool("isCount", true);
        anim.SetTrigger("TrigNewCount");
         
    }
}
