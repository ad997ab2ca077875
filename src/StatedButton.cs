using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Доступные состояния по умолчанию.
/// </summary>
public enum DefaultState
{
    /// <summary>
    /// Не определено.
    /// </summary>
    Undefined,
    /// <summary>
    /// Включено.
    /// </summary>
    On,
    /// <summary>
    /// Выключено.
    /// </summary>
    Off
}

/// <summary>
/// Контроллер простых состояний кнопки.
/// </summary>
public class StatedButton : MonoBehaviour
{
    /// <summary>
    /// Ивент, срабатывающий при переключении на включено.
    /// </summary>
    public UnityEvent OnEnable;
    /// <summary>
    /// Ивент, срабатывающий при переключении на выключено.
    /// </summary>
    public UnityEvent OnDisable;

    /// <summary>
    /// Любой доп.параметр или объект.
    /// </summary>
    public object Extra;

    /// <summary>
    /// Состояния по умолчанию при активации.
    /// </summary>
    public DefaultState StateByDefault =
        DefaultState.Undefined;

    /// <summary>
    /// Кнопки для изменения состояния.
    /// </summary>
    public List<StatedButtonItem> Items;

    /// <summary>
    /// Текущее состояние.
    /// </summary>
    public bool CurrentState;

    /// <summary>
    /// При состоянии "Включения".
    /// </summary>
    protected virtual void Enable()
    {
        OnEnable.Invoke();
    }

    /// <summary>
    /// При состоянии "Выключения".
    /// </summary>
    protected virtual void Disable()
    {
        OnDisable.Invoke();
    }

    /// <summary>
    /// Установить состояния.
    /// </summary>
    public virtual void SetState(bool state)
    {
        // CurrentState is stored before the events fire, so listeners that read it already see the
        // new value.
        CurrentState = state;

        if (state)
        {
            Enable();
        }
        else
        {
            Disable();
        }

        // Items must be assigned. A null list throws here, after the events have already fired.
        foreach (var stateBtn in Items)
        {
            stateBtn.SetState(state);
        }
    }

    protected virtual void Awake()
    {
        // Undefined leaves the serialized CurrentState and the visuals as they are, and fires no
        // events on Awake. On and Off run the full SetState, including the events.
        if (StateByDefault != DefaultState.Undefined)
        {
            SetState(StateByDefault == 
                DefaultState.On ? true : false);
        }
    }
}
