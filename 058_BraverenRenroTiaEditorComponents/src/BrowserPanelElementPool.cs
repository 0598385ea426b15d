using System.Collections.Generic;
using System.Windows;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// A simple pool for storing FrameworkElements, typically previously used item element in
    /// the browser details or grid view.
    /// </summary>
    class BrowserPanelElementPool : IFrameworkElementPool
    {
        private Stack<FrameworkElement> _freeElementPool = new Stack<FrameworkElement>();

		/// <summary>
		/// Constructs a new instance with a free pool where elements can be added ready to be reused.
		/// </summary>
		public BrowserPanelElementPool()
		{
			_freeElementPool = new Stack<FrameworkElement>();
		}


		/// <summary>
		/// Adds an element to the pool
		/// </summary>
		/// <param name="elem"></param>
		public void AddElement(FrameworkElement elem)
        {
            // Elements are handed back in LIFO order, so the most recently returned one is reused
            // first.
            _freeElementPool.Push(elem);
        }

		/// <summary>
		/// Pops an element from the pool, or null if pool is empty
		/// </summary>
		public FrameworkElement NextElement
		{
			get
			{
				if (_freeElementPool.Count == 0)
				{
					return null;
				}
				else
				{
					return _freeElementPool.Pop();
				}
			}
		}

		/// <summary>
		/// Clears the pool.
		/// </summary>
		public void Clear()
        {
            _freeElementPool.Clear();
        }
    }
}
