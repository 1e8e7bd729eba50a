/*
 * Tracks a cursor over a list split into fixed-size pages. Up and down move CurrentItem within the
 * page, left and right move CurrentPage, both are clamped, and each move raises OnItemChanged or
 * OnPageChanged with the new index. ApplyOnItems hands the current page's items to a callback and
 * records how many there are. NextItem uses that count as its upper limit, so ApplyOnItems should
 * be rerun after every page change. Moving to another page leaves CurrentItem as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fenrirex.Steredenn {
    public class MultiDirectionTable {

        private readonly int NUMBER_OF_ITEMS_PER_PAGE;
        private readonly int NUMBER_OF_ITEMS;

        #region Accessors
        public int CurrentPage {
            get;
            set;
        }

        public int CurrentItem {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Count from the last ApplyOnItems call, zero before any call.
        /// </summary>
        private int currentNumberOfItemsForCurrentPage;

        #region Events
        public event Action<int> OnPageChanged;

        public event Action<int> OnItemChanged;
        #endregion

        public MultiDirectionTable(int numberOfItemsPerPage, int numberOfItems) {
            NUMBER_OF_ITEMS_PER_PAGE = numberOfItemsPerPage;
            NUMBER_OF_ITEMS = numberOfItems;
        }

        #region Run the action
        /// <summary>
        /// With 4 per page and 10 items, page 2 skips 8 and takes the remaining 2, so apply gets
        /// indexes 0 and 1, counted within the page.
        /// </summary>
        public void ApplyOnItems<T>(List<T> list, Action<T, int> apply) {
            int nb = NUMBER_OF_ITEMS_PER_PAGE;
            int start = CurrentPage * nb;

            var pageItems = list.Skip(start).Take(nb).ToList();
            currentNumberOfItemsForCurrentPage = pageItems.Count;
            for(int i = 0; i < currentNumberOfItemsForCurrentPage; i++) {
                var item = pageItems[i];
                apply(item, i);
            }
        }
        #endregion

        #region Change logic by up and down
        /// <summary>
        /// Bottom goes to the next item; any other direction goes back.
        /// </summary>
        public void ChangeItem(UIVerticalDirection direction) {
            if(direction == UIVerticalDirection.Bottom) {
                NextItem();
            }
            else {
                PreviousItem();
            }
        }

        public void PreviousItem() {
            CurrentItem--;
            if(CurrentItem <= 0) {
                CurrentItem = 0;
            }
            RaiseItemChanged();
        }

        /// <summary>
        /// Clamps to the last item on the current page; the event fires even when the index did not
        /// change.
        /// </summary>
        public void NextItem() {
            CurrentItem++;
            if(CurrentItem >= currentNumberOfItemsForCurrentPage) {
                CurrentItem = currentNumberOfItemsForCurrentPage - 1;
            }
            RaiseItemChanged();
        }
        #endregion

        #region Change logic by left and right
        /// <summary>
        /// Right goes forward and any other direction back; as with item moves, the event fires
        /// even at a limit.
        /// </summary>
        public void ChangePage(UIHorizontalDirection direction) {
            if(direction == UIHorizontalDirection.Right) {
                NextPage();
            }
            else {
                PreviousPage();
            }
        }

        public void PreviousPage() {
            CurrentPage--;
            if(CurrentPage <= 0) {
                CurrentPage = 0;
            }
            RaisePageChanged();
        }

        public void NextPage() {
            CurrentPage++;
            if(CurrentPage >= GetNumberOfPages()) {
                CurrentPage = GetNumberOfPages() - 1;
            }
            RaisePageChanged();
        }
        #endregion

        #region Raise functions
        /// <summary>
        /// Item event first, then page, each with the current values.
        /// </summary>
        public void RaiseAll() {
            RaiseItemChanged();
            RaisePageChanged();
        }

        private void RaiseItemChanged() {
            if(OnItemChanged != null) {
                OnItemChanged(CurrentItem);
            }
        }

        private void RaisePageChanged() {
            if(OnPageChanged != null) {
                OnPageChanged(CurrentPage);
            }
        }
        #endregion

        #region Accessors functions
        /// <summary>
        /// 10 items at 4 per page gives ceil(2.5) = 3 pages.
        /// </summary>
        public int GetNumberOfPages() {
            return Mathf.CeilToInt(NUMBER_OF_ITEMS / (float)NUMBER_OF_ITEMS_PER_PAGE);
        }

        /// <summary>
        /// Item 1 on page 2 with 4 per page is absolute index 9.
        /// </summary>
        public int GetAbsoluteIndexOfCurrentItem() {
            return CurrentItem + CurrentPage * NUMBER_OF_ITEMS_PER_PAGE;
        }
        #endregion
    }
}
