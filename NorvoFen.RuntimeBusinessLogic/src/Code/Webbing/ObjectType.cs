using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBase.Code.Webbing.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing
{
    // !!! attention DO NOT CHANGE THE ORDER OF THE ITEMS !!!
    // (serialized)

    public enum ObjectType
    {
        /// <summary>
        /// Values 1 to 8 are persisted. Text and Form stay only so old data still loads, so never
        /// reuse their numbers.
        /// </summary>
        Unknown = 0, // not serialized
        Page = 1,
        Article = 2,
        Text = 3, // !!! deprecated
        Form = 4, // !!! deprecated
        Image = 5,
        File = 6,
        Folder = 7,
        ProjectFolder = 8
    }
}
