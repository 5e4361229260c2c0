/*
 * Wraps a fixed array of 27 levelGridRecord entries. Each entry is initialised on construction,
 * and the grid can be copied, indexed, compared entry by entry and enumerated. Every member works
 * on the same NullBasedArray, so any code holding that public field sees the same data.
 */
using GraphWPF;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LAEngine
{
    public sealed class LevelGrid : System.Collections.IEnumerable, IEnumerable<levelGridRecord>
    {
        public levelGridRecord[] NullBasedArray;

        public LevelGrid()
        {
            NullBasedArray = new levelGridRecord[27];
            // The bound 27 is hard-coded here and in both operators, and it matches the array
            // length.
            for (int i = 0; i < 27; i++)
                NullBasedArray[i].init();
        }
        public LevelGrid Clone()
        {
            var t = new LevelGrid();
            // Copies all 27 elements of this grid over the freshly initialised ones in the new
            // grid.
            this.NullBasedArray.CopyTo(t.NullBasedArray, 0);
            return t;
        }
        [System.Runtime.CompilerServices.IndexerName("val")]
        internal levelGridRecord this[int param]
        {
            get => NullBasedArray[param];
            set => NullBasedArray[param] = value;
        }
        public static bool operator ==(LevelGrid a, LevelGrid b)
        {
            // Two grids are equal only when all 27 positions compare equal under the record's own
            // != operator.
            for (int i = 0; i < 27; i++)
                if (a.NullBasedArray[i] != b.NullBasedArray[i]) return false;
            return true;
        }
        public static bool operator !=(LevelGrid a, LevelGrid b)
        {
            for (int i = 0; i < 27; i++)
                if (a.NullBasedArray[i] != b.NullBasedArray[i]) return true;
            return false;
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            return NullBasedArray.GetEnumerator();
        }
        System.Collections.Generic.IEnumerator<levelGridRecord> System.Collections.Generic.IEnumerable<levelGridRecord>.GetEnumerator()
        {
            // Goes through LINQ AsEnumerable to get a typed IEnumerator, since the array's own
            // GetEnumerator is non-generic.
            return NullBasedArray.AsEnumerable<levelGridRecord>().GetEnumerator();
        }
    }
}
