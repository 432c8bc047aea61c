/*
 * Provides IntSequence, an iterator over a fixed run of eight ints, three of them SeedValue xored
 * with a constant. ResolvedStrings folds the run into its key derivation.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

internal static class SequenceSource
{
    /// <summary>
    /// Serves as both the sequence and its enumerator. GetEnumerator copies StartValue into the
    /// enumerator's SeedValue, so StartValue must be set before enumerating.
    /// </summary>
    internal sealed class IntSequence : System.Collections.Generic.IEnumerable<int>, System.Collections.Generic.IEnumerator<int>, System.Collections.IEnumerable, System.Collections.IEnumerator, System.IDisposable
    {
        private int current;

        /// <summary>
        /// 0 means no item has been produced yet, 1 to 8 sit between items, and -1 means ended or
        /// mid-step. -2 marks an object allowed to act as its own enumerator.
        /// </summary>
        private int state;

        private int threadId;

        public int SeedValue;

        public int StartValue;

        [DebuggerHidden]
        public IntSequence(int initialState)
        {
            state = initialState;
            threadId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Reuses this object only on the creating thread while state is -2; otherwise a new
        /// instance starts at state 0.
        /// </summary>
        [DebuggerHidden]
        System.Collections.Generic.IEnumerator<int> System.Collections.Generic.IEnumerable<int>.GetEnumerator()
        {
            IntSequence enumerator;
            if (Thread.CurrentThread.ManagedThreadId == threadId && state == -2)
            {
                state = 0;
                enumerator = this;
            }
            else
            {
                enumerator = new IntSequence(0);
            }
            enumerator.SeedValue = StartValue;
            return enumerator;
        }

        [DebuggerHidden]
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.Generic.IEnumerable<int>)this).GetEnumerator();
        }

        /// <summary>
        /// Each call yields one value and moves to the next state; after state 8 it returns false
        /// from then on. Example: SeedValue 0 yields -397178866, -695721481, 526421700, -695721481,
        /// 1516148281, -340313646, 1848693177 and -405885643.
        /// </summary>
        bool System.Collections.IEnumerator.MoveNext()
        {
            switch (state)
            {
                case 0:
                    state = -1;
                    current = -397178866;
                    state = 1;
                    return true;
                case 1:
                    state = -1;
                    current = SeedValue ^ -695721481;
                    state = 2;
                    return true;
                case 2:
                    state = -1;
                    current = 526421700;
                    state = 3;
                    return true;
                case 3:
                    state = -1;
                    current = SeedValue ^ -695721481;
                    state = 4;
                    return true;
                case 4:
                    state = -1;
                    current = 1516148281;
                    state = 5;
                    return true;
                case 5:
                    state = -1;
                    current = SeedValue ^ -340313646;
                    state = 6;
                    return true;
                case 6:
                    state = -1;
                    current = 1848693177;
                    state = 7;
                    return true;
                case 7:
                    state = -1;
                    current = -405885643;
                    state = 8;
                    return true;
                case 8:
                    state = -1;
                    break;
            }
            return false;
        }

        int System.Collections.Generic.IEnumerator<int>.Current
        {
            [DebuggerHidden]
            get
            {
                return current;
            }
        }

        /// <summary>
        /// Reset throws; enumerating again means calling GetEnumerator, which returns a fresh
        /// instance once this one has run.
        /// </summary>
        [DebuggerHidden]
        void System.Collections.IEnumerator.Reset()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Holds no resources, so disposal leaves the state unchanged.
        /// </summary>
        void System.IDisposable.Dispose()
        {
        }

        object System.Collections.IEnumerator.Current
        {
            [DebuggerHidden]
            get
            {
                return current;
            }
        }
    }
}
