using System;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Shared helpers for dates, market segments, scrip descriptions and stored passwords.
    /// </summary>
    public static class CommonMethods
    {
    }
}
