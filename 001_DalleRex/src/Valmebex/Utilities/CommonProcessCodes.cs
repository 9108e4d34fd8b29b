/*
 * Declares the kinds of file processing operation and a callback delegate that takes a file and
 * caller-supplied data and returns a FileInfo.
 */
using System;

using System.IO;

namespace Valmebex.Utilities
{
    #region Enumerations

    public enum ProcessType
    {

        Checking,

        BackUp,

        Delete,

        CreateRestore,

        ClearUp

    }

    #endregion

    #region Delegates

    public delegate FileInfo RecurseFileHandler(FileInfo objFileInfo, Object objData);

    #endregion

}
