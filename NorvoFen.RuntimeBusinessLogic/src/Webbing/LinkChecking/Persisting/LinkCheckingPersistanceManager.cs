/*
 * Adds age handling on top of the persistence controller. Persist sets LastScanDate to the current
 * local time before saving. TryRestore marks data older than MaxAgeHours as too old, and when
 * asked it deletes the file and returns null. Each call creates a new controller for the same base
 * folder.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.LinkChecking.Persisting;

public sealed class LinkCheckingPersistanceManager
{
    public const int MaxAgeHours = 24;

    private readonly DirectoryInfo _projectBaseFolderPath;

    public LinkCheckingPersistanceManager(DirectoryInfo projectBaseFolderPath) =>
        _projectBaseFolderPath = projectBaseFolderPath;

    public void Invalidate()
    {
        var controller = new LinkCheckingPersistanceController(_projectBaseFolderPath);
        controller.Invalidate();
    }

    public void Persist(LinkCheckingPersistanceData? data)
    {
        if (data is not null)
        {
            data.LastScanDate = DateTime.Now;
        }

        var controller = new LinkCheckingPersistanceController(_projectBaseFolderPath);
        controller.Persist(data);
    }

    public LinkCheckingPersistanceData? TryRestore(bool ditchAllIfTooOld)
    {
        var controller = new LinkCheckingPersistanceController(_projectBaseFolderPath);
        LinkCheckingPersistanceData? res = controller.Restore();
        if (res is null)
        {
            return null;
        }

        // The comparison is strict. Data saved 25 hours ago is too old, while data exactly 24
        // hours old is not.
        res.IsTooOld = res.LastScanDate < DateTime.Now.AddHours(-MaxAgeHours);
        if (ditchAllIfTooOld && res.IsTooOld)
        {
            Invalidate();
            return null;
        }

        return res;
    }
}
