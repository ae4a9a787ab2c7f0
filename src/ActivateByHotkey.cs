/*
 * Shows or hides the object's other behaviours and its children depending on whether a key chord
 * is held. Start switches everything off, and Update switches it on while every assigned hotkey is
 * down and off again once any is released.
 */
using UnityEngine;

public class ActivateByHotkey : MonoBehaviour
{
    [SerializeField]
    private KeyCode _hotkey1, _hotkey2, _hotkey3;

    private bool _active;

    [SerializeField]
    private bool _inverseInEditor = true;

    private bool _isInverse
    {
        get
        {
            return false;
        }
    }

    private void Start()
    {
        Toggle(_isInverse);
    }

    private void Update()
    {
        if (_hotkey1 != KeyCode.None || _hotkey2 != KeyCode.None || _hotkey3 != KeyCode.None)
        {
            // A hotkey left as KeyCode.None counts as held, so one or two assigned keys are enough
            // to form the chord.
            if (_hotkey1 == KeyCode.None || Input.GetKey(_hotkey1))
            {
                if (_hotkey2 == KeyCode.None || Input.GetKey(_hotkey2))
                {
                    if (_hotkey3 == KeyCode.None || Input.GetKey(_hotkey3))
                    {
                        // Toggling only when the state differs avoids re-enabling components and
                        // children every frame.
                        if (_active == _isInverse)
                        {
                            Toggle(!_isInverse);            
                        }

                        // Returning here keeps the check below from switching the result off again
                        // in the same frame.
                        return;
                    }
                }
            }
        }

        if (_active != _isInverse)
        {
            Toggle(_isInverse);    
        }
    }

    private void Toggle(bool activate)
    {
        foreach (var c in GetComponents<MonoBehaviour>())
        {
            // This component is skipped so that Update keeps polling the keys while everything
            // else is hidden.
            if (c != this)
            {
                c.enabled = activate;
            }
        }
        for (int i = 0, imax = transform.childCount; i < imax; i++)
        {
            transform.GetChild(i).gameObject.SetActive(activate);
        }

        _active = activate;
    }
}
