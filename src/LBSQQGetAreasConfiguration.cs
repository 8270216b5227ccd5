/*
 * Code-based EF6 configuration that registers System.Data.SQLite's ADO.NET factory and its EF6
 * factory under their invariant names, and takes the EF provider services for "System.Data.SQLite"
 * from the EF6 factory.
 */
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace LBSQQGetAreas
{
    /// <summary>
    /// 在代码中注册SQLite的EF6提供程序（.NET不认App.config中的system.data节）
    /// </summary>
    public class LBSQQGetAreasConfiguration : DbConfiguration
    {
        public LBSQQGetAreasConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
        }
    }
}
