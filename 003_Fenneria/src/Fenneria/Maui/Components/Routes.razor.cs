using System.Reflection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Fenneria.Maui.Services;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;
using Microsoft.Extensions.Localization;

namespace Fenneria.Maui.Components;

public partial class Routes : ComponentBase
{
    // The shared assembly holding IAppEnvironment; the router looks for pages there too.
    private static readonly Assembly[] AdditionalAssemblies = [typeof(IAppEnvironment).Assembly];

    /// <summary>
    /// Inherited attributes count, so a page whose base class carries AllowAnonymous also bypasses
    /// the sign-in checks.
    /// </summary>
    private static bool AllowsAnonymous(Type pageType) =>
        pageType.IsDefined(typeof(AllowAnonymousAttribute), true);
}
