/*
 * Describes an inventory batch in a selectable list, and numbers the selections in order through a
 * counter shared by all instances.
 */
using System;

namespace EntityLayer.ListEntity
{
    public class ProductBatchNumberListEntity
    {
        private bool _isSlected;

        private static int _counter = 0;
        private int _selectionIndex;
        public string BatchNumberId { get; set; }
        public string? ProductId { get; set; }
        public string Name { get; set; }
        public string BatchNumber { get; set; }
        public DateTime ExpiryDate { get; set; }

        /// <summary>
        /// Remaining quantity which is available in inventory
        /// </summary>
        public decimal? RemainingQuantity { get; set; }

        public bool IsSelected
        {
            get => _isSlected;
            set
            {
                // Each true assignment takes the next counter value, even if the item is already
                // selected: selecting A then B gives 1 and 2, and reselecting A gives 3. Setting
                // false leaves SelectionIndex as it is.
                if (value)
                {
                    _counter += 1;
                    SelectionIndex = _counter;
                }

                _isSlected = value;
            }

        }

        public int SelectionIndex { get => _selectionIndex; set => _selectionIndex = value; }
    }
}
