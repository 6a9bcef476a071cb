/*
 * Plays the Animator state named State whenever the object is enabled.
 */
using UnityEngine;

public class SetAnimationState : MonoBehaviour
{
    public string State;

    void OnEnable()
    {
        GetComponent<Animator>().Play(State);
    }
}
