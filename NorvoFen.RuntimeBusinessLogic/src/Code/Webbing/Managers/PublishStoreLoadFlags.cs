/*
 * Bit flags; ObjectNameLike is 1048576, well above the validity bits 1 to 128, which together sum
 * to 255.
 */
using System;


namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers
{
    [Flags]
    public enum PublishStoreLoadFlags
    {
        IDValid = 1,
        TemplateNameValid = 2,
        TypeValid = 4,
        DateValid = 8,
        NeedDeleteValid = 16,
        IsLocalValid = 32,
        ObjectNameValid = 64,
        PathNameValid = 128,        

        ObjectNameLike = 1024 * 1024 * 1
    }
}
