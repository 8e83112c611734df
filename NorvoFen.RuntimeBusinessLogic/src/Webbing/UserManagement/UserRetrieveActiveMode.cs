/*
 * Chooses whether retrieving users also returns inactive ones; ActiveAndInactive is the zero
 * default.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement
{    
    public enum UserRetrieveActiveMode
    {
        ActiveAndInactive = 0,
        OnlyActive = 1
    }
}
