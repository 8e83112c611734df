/*
 * Declares an integer ID that implementers must let callers both read and set.
 */
namespace NorvoFen.RuntimeBase.Code.Model {
    public interface IIdentifier {
        int ID {
            get;
            set;
        }
    }
}
