/*
 * Runs m_InvokeEvents from Update in one of three ways: on a chosen key, on that key while the
 * player is inside this object's TriggerEventSender, or on every frame the player is inside. With
 * m_OneTimeUseOnly, the whole GameObject is destroyed after the first firing. It also offers
 * additive and single scene loading for use from events.
 */
using SysaNex;
using STR;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class UberEvents : MonoBehaviour
{
    public enum InvokeMethod 
    { 
        ButtonPress,
        ButtonInTrigger,
        OnTrigger
    }

    public enum Keys
    {
        Space,
        Esc,
        LMB,
        Tab,
        R, 
        F,
        E,
        G
    }

    public InvokeMethod m_Method;
    public Keys m_Keys;
    public bool m_OneTimeUseOnly;
    public UnityEvent m_InvokeEvents;

    private TriggerEventSender eventSender = null;
    private bool wasUsed = false;
    

    void Start()
    {
        if(m_Method == InvokeMethod.OnTrigger || m_Method == InvokeMethod.ButtonInTrigger)
        {
            // The trigger sender is looked up only on this same GameObject, once at start.
            eventSender = GetComponent<TriggerEventSender>();
        }
    }

    void Update()
    {
        switch (m_Method)
        {
            case InvokeMethod.ButtonPress:
            {
                InvokeOnButtonPress();
            }
            break;

            // This mode fires on every frame the player stays inside, not once per entry, unless
            // m_OneTimeUseOnly is set.
            case InvokeMethod.OnTrigger:
            {
                if(eventSender != null && eventSender.IsInTrigger(Player.Instance.Collider))
                {
                    m_InvokeEvents?.Invoke();
                    wasUsed = true;
                }
            }
            break;

            case InvokeMethod.ButtonInTrigger:
            {
                // The key is checked only while the player's collider is inside the trigger.
                if(!eventSender.IsInTrigger(Player.Instance.Collider)) break;

                InvokeOnButtonPress();
            }
            break;
        }

        // The check comes after the dispatch, so the object is destroyed on the same frame it
        // first fires.
        if(m_OneTimeUseOnly && wasUsed)
        {
            Destroy(gameObject);
        }
    }

    private void InvokeOnButtonPress()
    {
        switch(m_Keys)
        {
            case Keys.Space:
            {
                if(InputManager.Instance.SpaceTriggered())
                {
                    m_InvokeEvents?.Invoke();
                    wasUsed = true;
                }
            }
            break;

            case Keys.Esc:
            {
                if(InputManager.Instance.EscTriggered())
                {
                    m_InvokeEvents?.Invoke();
                    wasUsed = true;
                }
            }
            break;

            case Keys.LMB:
            {
                if(InputManager.Instance.LMBTriggered())
                {
                    m_InvokeEvents?.Invoke();
                    wasUsed = true;
                }
            }
            break;

            // Tab reads the PressingTAB property, while every other key calls an InputManager
            // method.
            case Keys.Tab:
            {
                if(InputManager.Instance.PressingTAB)
                {
                    m_InvokeEvents?.Invoke();
                    wasUsed = true;
                }
            }
            break;

            case Keys.R:
            {
                if(InputManager.Instance.TriggeredR())
                {
                    m_InvokeEvents?.Invoke();
                    wasUsed = true;
                }
            }
            break;

            case Keys.F:
            {
                if(InputManager.Instance.TriggeredF())
                {
                    m_InvokeEvents?.Invoke();
                    wasUsed = true;
                }
            }
            break;

            case Keys.E:
            {
                if(InputManager.Instance.TriggeredE())
                {
                    m_InvokeEvents?.Invoke();
                    wasUsed = true;
                }
            }
            break;

            case Keys.G:
            {
                if(InputManager.Instance.TriggeredG())
                {
                    m_InvokeEvents?.Invoke();
                    wasUsed = true;
                }
            }
            break;
        }
    }

    /// <summary>
    /// Loads levelName on top of the scenes already open.
    /// </summary>
    public void AddScene(string levelName)
    {
        SceneManager.LoadScene(levelName, LoadSceneMode.Additive);
    }

    /// <summary>
    /// Loads levelName after unloading every scene already open.
    /// </summary>
    public void ChangeScene(string levelName)
    {
        SceneManager.LoadScene(levelName, LoadSceneMode.Single);
    }
}
