/*
 * Plays the attached audio source whenever an animation event calls footstep.
 */
using UnityEngine;

public class AnimationEventTest : MonoBehaviour {

    public void footstep(AnimationEvent e)
    {
        audio.Play();
    }
}
