using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tests whether a world point hits the colliders of a page's next and previous page-turn objects.
/// The colliders are looked up once, in Awake.
/// </summary>
public class ItemBookPage : MonoBehaviour {
    [SerializeField] private GameObject _nextPage;
    [SerializeField] private GameObject _prevPage;

    private Collider2D _nextPageCollider;
    private Collider2D _prevPageCollider;

    private void Awake() {
        if (_nextPage != null)
            _nextPageCollider = _nextPage.GetComponent<Collider2D>();
        if (_prevPage != null)
            _prevPageCollider = _prevPage.GetComponent<Collider2D>();
    }

    public bool NextPageClicked(Vector2 worldPoint) {
        // A missing page object or collider counts as no click instead of throwing.
        if (_nextPageCollider == null) {
            return false;
        }
        return _nextPageCollider.OverlapPoint(worldPoint);
    }

    public bool PrevPageClicked(Vector2 worldPoint) {
        if (_prevPageCollider == null) {
            return false;
        }

        return _prevPageCollider.OverlapPoint(worldPoint);
    }
}
