namespace Fenneria.Shared.Localization;

/// <summary>
/// Marker for <c>IStringLocalizer&lt;AppStrings&gt;</c>. Its type name finds the texts in
/// Localization/AppStrings.resx (German) and AppStrings.en.resx.
/// </summary>
public sealed class AppStrings
{
}
