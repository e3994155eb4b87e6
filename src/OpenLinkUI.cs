/*
 * Opens the serialized URL as soon as a pointer is pressed on this element.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class OpenLinkUI : MonoBehaviour, IPointerDownHandler, IEventSystemHandler
{
    [SerializeField]
    private string _url;

    public void OnPointerDown(PointerEventData eventData)
    {
        Application.OpenURL(_url);
    }
}
