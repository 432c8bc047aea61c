/*
 * A named comparison node that adds a settable 64-bit length to what CompareNode provides.
 */
namespace Devart.FolderCompare
{
    public class FileNode : CompareNode, IFileNode
    {
        #region Public Members

        public FileNode(string name)
            : base(name)
        {
        }

        #endregion

        #region Properties

        public long Length
        {
            get { return this.length; }
            set { this.length = value; }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Starts at -1, so a node whose length was never assigned can be told apart from a length
        /// of 0.
        /// </summary>
        private long length = -1;

        #endregion
    }
}
