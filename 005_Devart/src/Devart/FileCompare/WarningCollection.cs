/*
 * Ordered list of warnings that raises Changed after every add and every removal, so a listener
 * sees each step. Lookups and removals go through the list's default equality, which compares
 * warnings by text.
 */
using System;
using System.Collections.Generic;
using Devart.CodeCompare;

namespace Devart.FileCompare
{
    public class WarningCollection : IEnumerable<Warning>
    {
        private List<Warning> warnings = new List<Warning>();


        #region Event Changed
        public event EventHandler Changed;

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
        #endregion

        public int Count
        {
            get { return warnings.Count; }
        }

        public void Add(Warning warning)
        {
            warnings.Add(warning);
            OnChanged();
        }

        /// <summary>
        /// Changed is raised even when no warning matched.
        /// </summary>
        public void Remove(Warning warning)
        {
            warnings.Remove(warning);
            OnChanged();
        }

        /// <summary>
        /// Matches the exact runtime type, so subclasses of T stay. Matches are gathered in a
        /// separate list because removing from warnings while enumerating it would make the
        /// enumerator throw.
        /// </summary>
        public void RemoveAll<T>()
            where T : Warning
        {
            List<Warning> toRemove = new List<Warning>();
            foreach (Warning warning in warnings)
            {
                if (warning.GetType() == typeof(T))
                {
                    toRemove.Add(warning);
                }
            }
            foreach (Warning warning in toRemove)
            {
                Remove(warning);
            }
        }

        public void RemoveAll(Predicate<Warning> match)
        {
            // Matches are collected first, as in RemoveAll<T>, and each removal raises Changed.
            foreach (Warning warning in warnings.FindAll(match))
            {
                Remove(warning);
            }
        }

        /// <summary>
        /// True for any warning with the same text, not only the same instance.
        /// </summary>
        public bool Contains(Warning warning)
        {
            return warnings.Contains(warning);
        }

        /// <summary>
        /// True when at least one warning reports IsCritical, such as a StructureWarning.
        /// </summary>
        public bool ContainsCritialWarning()
        {
            return warnings.Find(delegate(Warning w) { return w.IsCritical; } ) != null;
        }

        #region IEnumerable<Warning> Members

        public IEnumerator<Warning> GetEnumerator()
        {
            return warnings.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return warnings.GetEnumerator();
        }

        #endregion
    }
}
