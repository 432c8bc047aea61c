/*
 * Immutable event data carrying two paths and a flag for each side telling whether that file is
 * temporary; all four values are fixed by the constructor and exposed through read-only
 * properties.
 */
using System;

namespace Devart.FolderCompare
{
    public class FileComparisonCompletedEventArgs : EventArgs
    {
        #region Public Members

        /// <summary>
        /// Stores the arguments as given with no validation, so null or empty paths pass straight
        /// through to the properties.
        /// </summary>
        public FileComparisonCompletedEventArgs(
            string leftPath,
            string rightPath,
            bool isLeftFileTemp,
            bool isRightFileTemp)
        {
            this.leftPath = leftPath;
            this.rightPath = rightPath;
            this.isLeftFileTemp = isLeftFileTemp;
            this.isRightFileTemp = isRightFileTemp;
        }

        #endregion

        #region Properties

        public string LeftPath
        {
            get { return this.leftPath; }
        }

        public string RightPath
        {
            get { return this.rightPath; }
        }

        public bool IsLeftFileTemp
        {
            get { return this.isLeftFileTemp; }
        }

        public bool IsRightFileTemp
        {
            get { return this.isRightFileTemp; }
        }

        #endregion

        #region Private Members
        /// <summary>
        /// Assigned only in the constructor, so the values cannot change after the event data is
        /// created.
        /// </summary>
        private string leftPath;
        private string rightPath;
        private bool isLeftFileTemp;
        private bool isRightFileTemp;
        #endregion
    }
}
