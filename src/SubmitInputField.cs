/*
 * Extends InputField with an event raised when the on-screen keyboard is finished without being
 * cancelled. The check runs every frame, so the event fires on each Update in which the keyboard
 * still reports done.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class SubmitInputField : InputField {

    /// <summary>
    /// The field is serialized, so listeners can be set in the Inspector as well as through
    /// onKeyboardDone.
    /// </summary>
    [SerializeField]
    private KeyboardDoneEvent m_keyboardDone = new KeyboardDoneEvent();
    
    [System.Serializable] public class KeyboardDoneEvent : UnityEvent {}
    
    /// <summary>
    /// Event delegates triggered when keyboard's done button is touched
    /// </summary>
    public KeyboardDoneEvent onKeyboardDone
    {
        get { return m_keyboardDone; }
        set { m_keyboardDone = value; }
    }

    void Update()
    {
        if (m_Keyboard != null)
        {
            if (m_Keyboard.done)
            {
                if (!m_Keyboard.wasCanceled)
                {
                    m_keyboardDone.Invoke();
                }

            }
        }
    }


}
