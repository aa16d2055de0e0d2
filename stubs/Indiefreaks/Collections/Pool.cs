// Stand-in for the Indiefreaks Game Framework's Pool<T> (Indiefreaks.Xna.Collections): a pool of
// reusable items; the valid ones come first and CleanUp frees the ones that are no longer valid.
using System;

namespace Indiefreaks.Xna.Collections
{
    /// <summary>
    /// Keeps items for reuse. Items [0, ValidCount) are in use; the rest are free.
    /// </summary>
    public class Pool<T> where T : class, new()
    {
        private T[] _items;
        private readonly Predicate<T> _validate;

        /// <summary>
        /// Runs on an item each time New hands it out.
        /// </summary>
        public Action<T> Initialize { get; set; }

        /// <summary>
        /// Runs on an item each time CleanUp frees it.
        /// </summary>
        public Action<T> Deinitialize { get; set; }

        /// <summary>
        /// The number of items in use.
        /// </summary>
        public int ValidCount { get; private set; }

        /// <summary>
        /// The item in use at the index (0 to ValidCount - 1).
        /// </summary>
        public T this[int index]
        {
            get { return _items[index]; }
        }

        /// <param name="initialSize">Number of items created up front.</param>
        /// <param name="validate">Tells whether an item is still in use.</param>
        public Pool(int initialSize, Predicate<T> validate)
        {
            _validate = validate;
            _items = new T[initialSize];
            for (int i = 0; i < initialSize; i++)
            {
                _items[i] = new T();
            }
        }

        /// <summary>
        /// Hands out a free item (created when none is left) and runs Initialize on it.
        /// </summary>
        public T New()
        {
            if (ValidCount == _items.Length)
            {
                Array.Resize(ref _items, Math.Max(1, _items.Length * 2));
            }
            if (_items[ValidCount] == null)
            {
                _items[ValidCount] = new T();
            }

            T item = _items[ValidCount++];
            if (Initialize != null)
            {
                Initialize(item);
            }
            return item;
        }

        /// <summary>
        /// Moves the items that are no longer valid to the free part, running Deinitialize on
        /// each; the valid items keep their order.
        /// </summary>
        public void CleanUp()
        {
            int valid = 0;
            for (int i = 0; i < ValidCount; i++)
            {
                T item = _items[i];
                if (_validate(item))
                {
                    _items[i] = _items[valid];
                    _items[valid++] = item;
                }
                else if (Deinitialize != null)
                {
                    Deinitialize(item);
                }
            }
            ValidCount = valid;
        }
    }
}
