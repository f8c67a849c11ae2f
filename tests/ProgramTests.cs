/*
 * Runs the updater's entry point in-process against temporary web roots and checks exit codes, the
 * SQLite databases and the log file. The constructor removes both database files, so each test
 * starts without them.
 */
using System.IO;
using Microsoft.Data.Sqlite;
using Xunit;

namespace autoUpdate_DB.Tests
{
    public class ProgramTests
    {
        public ProgramTests()
        {
            // Pooled connections may keep the database files open, which could make the deletes
            // below fail.
            SqliteConnection.ClearAllPools();
            File.Delete("LocalDB.db");
            File.Delete("CenterModeDB.db");
        }

        static int Run(params string[] args)
        {
            // Passes the array as the single argument of the entry point; the cast expects an int
            // result.
            return (int)typeof(Updater.UpdateCommon).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        // 在临时目录建网络根目录，files 为 相对路径 => 内容
        static string WebRoot(params string[] files)
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            // The arguments alternate path and content, so the loop steps by two; an odd count
            // throws on the final path.
            for (int i = 0; i < files.Length; i += 2)
            {
                string path = Path.Combine(root, files[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, files[i + 1]);
            }
            return root;
        }

        static object Query(string connStr, string sql)
        {
            using (SqliteConnection conn = new SqliteConnection(connStr))
            {
                conn.Open();
                using (SqliteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    return cmd.ExecuteScalar();
                }
            }
        }

        [Fact]
        public void UpdatesBothDatabasesFromAllMachines()
        {
            string root = WebRoot(
                "M1/dbInfo/pre/1.sql", "CREATE TABLE t (v TEXT);",
                "M1/dbInfo/a.sql", "INSERT INTO t VALUES ('M1');",
                "M2/dbInfo/b.sql", "INSERT INTO t VALUES ('M2');");

            Assert.Equal(1, Run("M1,M2", root, "1.0.0"));
            foreach (string connStr in new[] { "Data Source=LocalDB.db", "Data Source=CenterModeDB.db" })
            {
                // Sorting before group_concat makes the result independent of insertion order.
                Assert.Equal("M1,M2", Query(connStr, "SELECT group_concat(v) FROM (SELECT v FROM t ORDER BY v)"));
            }
        }

        [Fact]
        public void TooFewArgumentsFailsAndLogs()
        {
            // With two arguments instead of three, the run is expected to return 0 and log the
            // message.
            Assert.Equal(0, Run("M1", "/tmp"));
            string log = File.ReadAllText(Updater.CurrentWorkDirectory.FullName + "/autoUpdate_DB.txt");
            Assert.Contains("启动时未更新主程序未传递版本号与网络根目录", log);
        }

        [Fact]
        public void FailedScriptLeavesCenterModeDBUntouched()
        {
            string root = WebRoot(
                "M1/dbInfo/pre/1.sql", "CREATE TABLE t (v TEXT);",
                "M1/dbInfo/a.sql", "this is not sql");

            Assert.Equal(0, Run("M1", root, "1.0.0"));
            // SQLite returns count(*) as a long, hence 0L.
            Assert.Equal(0L, Query("Data Source=CenterModeDB.db", "SELECT count(*) FROM sqlite_master WHERE name = 't'"));
        }
    }
}
