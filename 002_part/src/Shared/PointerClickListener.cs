using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>Calls onClick with its object when the pointer clicks it.</summary>
public class PointerClickListener : MonoBehaviour, IPointerClickHandler
{
    public Action<GameObject> onClick;

    public void OnPointerClick(PointerEventData eventData)
    {
        onClick?.Invoke(gameObject);
    }
}
