// Stand-in for the SAP Business One DI API (SAPbobsCOM): the line list behind the metadata objects' child collections.
using System.Collections.Generic;
using System.Linq;

namespace SAPbobsCOM
{
    /// <summary>
    /// Starts with one empty current line; Add appends a line and makes it current. Lines whose first value is
    /// empty are not saved.
    /// </summary>
    internal class Lines
    {
        private readonly int _width;
        private List<string[]> _items = new List<string[]>();
        private int _current;

        internal Lines(int width)
        {
            _width = width;
            Add();
        }

        /// <summary>
        /// The number of lines; a single empty line counts as none.
        /// </summary>
        internal int Count
        {
            get { return _items.Count == 1 && _items[0][0] == string.Empty ? 0 : _items.Count; }
        }

        internal string[] Current
        {
            get { return _items[_current]; }
        }

        internal IEnumerable<string[]> Filled
        {
            get { return _items.Where(x => x[0] != string.Empty); }
        }

        internal void SetCurrentLine(int lineNum)
        {
            _current = lineNum;
        }

        internal void Add()
        {
            _items.Add(Enumerable.Repeat(string.Empty, _width).ToArray());
            _current = _items.Count - 1;
        }

        /// <summary>
        /// Replaces the lines with the stored ones (one empty line when there are none).
        /// </summary>
        internal void Load(Recordset rows)
        {
            _items = new List<string[]>();
            for (rows.MoveFirst(); _items.Count < rows.RecordCount; rows.MoveNext())
            {
                _items.Add(Enumerable.Range(0, _width).Select(i => rows.Value(i).ToString()).ToArray());
            }
            if (_items.Count == 0)
            {
                Add();
            }
            _current = 0;
        }
    }
}
