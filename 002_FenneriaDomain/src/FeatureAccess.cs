namespace Fenneria.Domain;

/// <summary>
/// Which feature each platform offers: the web and desktop offer everything, the phone only what its bottom bar
/// lists, plus Settings. Admins see every user feature on every platform; the admin area needs the role and
/// stays off the phone.
/// </summary>
public static class FeatureAccess
{
    private static readonly AppFeature[] Mobile =
        [AppFeature.Home, AppFeature.Availability, AppFeature.Skills, AppFeature.NotifyBrokers, AppFeature.Export, AppFeature.Settings];

    public static bool IsMobile(AppPlatform platform) => platform is AppPlatform.Android or AppPlatform.iOS;

    public static bool IsAvailable(AppFeature feature, AppPlatform platform, bool isAdmin = false) =>
        feature == AppFeature.Admin
            ? isAdmin && !IsMobile(platform)
            : isAdmin || !IsMobile(platform) || Mobile.Contains(feature);
}
