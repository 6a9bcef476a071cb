/*
 * Clickable sprite that plays configurable Animator states on press and release, on this object or
 * its parent. A release still over the collider calls DoAction, which raises Action unless a
 * subclass overrides it. A release elsewhere restarts the Float idle after half a second.
 */
using UnityEngine;
using System.Collections;
using System;

public class Button : MonoBehaviour
{
    public bool animateParent = true;
    public bool NoAnimations = false;
    public event EventHandler Action;
    public string animMouseDown = "Smaller";
    public string animMouseUp = "SmallerBack";

    public void Start()
    {
        if (!NoAnimations)
            if (transform.localScale.magnitude > 0.1)
            {
                GetComponentInParent<Animator>().Play("Float");
            }
    }
    public void OnMouseDown()
    {
        // An empty state name disables the press animation.
        if (animMouseDown != string.Empty)
            if (animateParent)
            {
                GetComponentInParent<Animator>().Play(animMouseDown);
            }
            else
            {
                GetComponent<Animator>().Play(animMouseDown);
            }        
    }

    public void OnMouseUp()
    {
        if (animMouseUp != string.Empty)
            if (animateParent)
            {
                GetComponentInParent<Animator>().Play(animMouseUp);
            }
            else
            {
                GetComponent<Animator>().Play(animMouseUp);
            }

        // The release position is converted to world space for the collider test, so dragging off
        // the button cancels the click.
        Vector3 c = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (GetComponent<Collider2D>().OverlapPoint(new Vector2(c.x, c.y)))
        {
            DoAction();
        }
        else
            if (!NoAnimations)
            {
                StartCoroutine(WaitPulse());
            }
                                                                             
    }
    
    public virtual void DoAction()
    {
        if (Action != null)
            Action(this, null);

    }
    public IEnumerator WaitPulse()
    {
        yield return new WaitForSeconds(0.5f);
        // Float always plays on the parent Animator, even when animateParent is false.
        GetComponentInParent<Animator>().Play("Float");
    }

}
