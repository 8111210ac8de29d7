/*
 * Handles clicks on a world-map level icon and holds the level number and the path pivot where
 * MapCharacter stands.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class MapLevel : MonoBehaviour, IPointerClickHandler
{
    Vector3 _originalScale;

    public int Number;
    public Transform PathPivot;

    [SerializeField]
    private MapCamera _mapCamera;

    public void Awake()
    {
        _originalScale = transform.localScale;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A click that ends a camera drag is ignored, so panning the map does not open a game.
        if (_mapCamera.dragged)
            return;

        if (GetComponent<TALNETRO.WorldMapIconButton>())
            GetComponent<TALNETRO.WorldMapIconButton>().IconClicked();
    }
}
