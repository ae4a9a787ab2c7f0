/*
 * Flips through a fixed array of page objects, showing one at a time and caching its ItemBookPage
 * to test where a click landed. Enabling and disabling the book play sounds and record the opening
 * time that IsActive uses.
 */
using UnityEngine;

namespace LostInBardo
{
    public class ItemBookController : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] _pages;

        private int _currentPageIndex;
        private ItemBookPage _currentPage;

        /// <summary>
        /// -1 marks the book as closed; any other value is the unscaled time at which it was
        /// enabled.
        /// </summary>
        private float _openedAt = -1f;
        const float timeBeforeIsActive = 0.5f;

        /// <summary>
        /// True only after the book has been open for more than half a second. Example: opened at
        /// 10.0, it turns true after 10.5.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _openedAt != -1f &&
                       Time.unscaledTime - _openedAt > timeBeforeIsActive;
            }
        }

        private void Awake()
        {
            // The index starts at 0 and OnEnable does not reset it, so the book reopens on the
            // page last shown.
            _currentPage = _pages[_currentPageIndex].GetComponent<ItemBookPage>();
        }

        private void OnEnable()
        {
            SoundDispatcher.Instance.PlaySound("Kitchen_BookOpen");

            _openedAt = Time.unscaledTime;
        }

        private void OnDisable()
        {
            SoundDispatcher.Instance.PlaySound("Kitchen_BookClose");

            _openedAt = -1f;
        }

        public void BookClicked(Vector2 worldPointCoordinate)
        {
            // The next-page area is tested first, so a point that lies in both areas turns
            // forward.
            if (_currentPage.NextPageClicked(worldPointCoordinate))
            {
                OnNextPage();
            }
            else if (_currentPage.PrevPageClicked(worldPointCoordinate))
            {
                OnPrevPage();
            }
        }

        /// <summary>
        /// Hides the current page, shows the neighbouring one and refreshes the cached page. The
        /// new page needs an ItemBookPage component for later clicks to work.
        /// </summary>
        private void OnNextPage()
        {
            SoundDispatcher.Instance.PlaySound("Kitchen_BookPage");

            _pages[_currentPageIndex].SetActive(false);
            _pages[++_currentPageIndex].SetActive(true);

            _currentPage = _pages[_currentPageIndex].GetComponent<ItemBookPage>();
        }

        private void OnPrevPage()
        {
            SoundDispatcher.Instance.PlaySound("Kitchen_BookPage");

            _pages[_currentPageIndex].SetActive(false);
            _pages[--_currentPageIndex].SetActive(true);

            _currentPage = _pages[_currentPageIndex].GetComponent<ItemBookPage>();
        }
    }
}
