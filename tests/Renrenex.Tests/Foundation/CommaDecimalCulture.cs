using System.Globalization;

namespace Renrenex.Tests;

/// <summary>
/// Until disposed, the code runs under de-DE (a comma as decimal separator), as in a browser set to that language.
/// </summary>
public sealed class CommaDecimalCulture : IDisposable
{
    /// <summary>
    /// Field initializers run before the constructor body, so this captures the culture in force
    /// before the switch, and Dispose puts it back.
    /// </summary>
    private readonly CultureInfo m_Previous = CultureInfo.CurrentCulture;

    public CommaDecimalCulture() => CultureInfo.CurrentCulture = new CultureInfo("de-DE");

    public void Dispose() => CultureInfo.CurrentCulture = m_Previous;
}
