/*
 * Walks a fixed object array by index for non-generic enumeration; DataMatrix uses it over a
 * snapshot of its rows.
 */
using System;
using System.Collections;

namespace ValreTra.FarmManager.Controls
{
    internal class GenericEnumerator : IEnumerator
    {
        private readonly object[] _list;
        private int _position = -1;

        public GenericEnumerator(object[] list)
        {
            this._list = list;
        }

        public bool MoveNext()
        {
            _position++;
            return (_position < _list.Length);
        }

        public object Current
        {
            get
            {
                // Reading at index -1 before the first MoveNext, or at Length after the last,
                // becomes InvalidOperationException.
                try
                {
                    return _list[_position];
                }
                catch (IndexOutOfRangeException)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public void Reset() => _position = -1;

    }
}
