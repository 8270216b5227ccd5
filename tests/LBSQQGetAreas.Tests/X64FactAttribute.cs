using System.Runtime.InteropServices;
using Xunit;

namespace LBSQQGetAreas.Tests
{
    /// <summary>
    /// A test that opens the database: System.Data.SQLite.Core 1.0.115.5 ships its native part for x86-64 only.
    /// </summary>
    public sealed class X64FactAttribute : FactAttribute
    {
        public X64FactAttribute()
        {
            // Other architectures are skipped rather than failing on the missing native
            // SQLite.Interop library.
            if (RuntimeInformation.ProcessArchitecture != Architecture.X64)
            {
                Skip = "System.Data.SQLite.Core ships SQLite.Interop for x86-64 only";
            }
        }
    }
}
