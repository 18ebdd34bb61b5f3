using System;

namespace LORVETRO.GenericBL
{
    /// <summary>
    /// Shared helpers: field checks, password protection, compression, CSV and mail.
    /// </summary>
    public static class GenericMethods
    {
    }
}
