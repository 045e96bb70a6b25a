/*
 * Keeps a list of thumbnail and image pairs and disposes each pair's image when the entry is
 * removed or cleared. Entries are matched by reference, because TemporaryImageHolder does not
 * override equality. A pair can also be found or removed by its thumbnail.
 */
using Atalasoft.Imaging.WinControls;
using System;
using System.Collections.Generic;

namespace Simple.FileEditor.Client
{
    class TemporaryImageCollection
    {
        List<TemporaryImageHolder> _items = new List<TemporaryImageHolder>();

        public TemporaryImageCollection()
        {
        }
        public void Add(TemporaryImageHolder item)
        {
            // Removing first keeps at most one entry per holder and moves a re-added holder to the
            // end. List.Remove does nothing when the holder is absent.
            _items.Remove(item);
            _items.Add(item);
        }
        public void Clear()
        {
            foreach (TemporaryImageHolder item in _items)
            {
                if (item.Image != null)
                    item.Image.Dispose();
            }
            _items.Clear();
        }

        public void Remove(TemporaryImageHolder item)
        {
            if (_items.IndexOf(item) == -1)
                return;
            if (item.Image != null)
                item.Image.Dispose();
            _items.Remove(item);
            
        }

        public void Remove(Thumbnail thumbnail)
        {
            TemporaryImageHolder itemToRemove = null;
            foreach (TemporaryImageHolder item in _items)
            {
                if (item.Thumbnail == thumbnail)
                {
                    itemToRemove = item;
                    break;
                }
            }

            if (itemToRemove!=null)
            {
                _items.Remove(itemToRemove);
                // Only the first entry that matches the thumbnail is removed. Its image is not
                // disposed when it is the thumbnail's own Image, so the thumbnail still holds an
                // undisposed image.
                if (itemToRemove.Image!=null && itemToRemove.Image!=thumbnail.Image)
                    itemToRemove.Image.Dispose();
            }   
        }

        public bool Contains(Thumbnail thumbnail)
        {
            foreach (TemporaryImageHolder item in _items)
            {
                if (item.Thumbnail == thumbnail)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
