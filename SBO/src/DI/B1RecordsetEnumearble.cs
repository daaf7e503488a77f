using System.Collections;
using System.Collections.Generic;

namespace SBO.DI
{
    /// <summary>
    /// The rows of a recordset: each step moves the recordset to the next row, starting at the first.
    /// </summary>
    public class B1RecordsetEnumearble : IEnumerable<B1Recordset>
    {
        private readonly B1Recordset _recordset;

        public B1RecordsetEnumearble(B1Recordset recordset)
        {
            _recordset = recordset;
        }

        public IEnumerator<B1Recordset> GetEnumerator()
        {
            _recordset.MoveFirst();
            while (!_recordset.EoF)
            {
                yield return _recordset;
                _recordset.MoveNext();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
