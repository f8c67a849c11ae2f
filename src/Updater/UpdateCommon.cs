/*
 * Copies every .sql file under each listed machine's dbInfo folder into a fresh local folder,
 * keeping subfolders, and then runs scripts on one open SQLite connection: the pre folder first if
 * it exists, then the script folder. RunScripts runs each top-level file in a folder as one
 * command.
 */
using System;
using System.IO;
using Microsoft.Data.Sqlite;

namespace Updater
{
    public static class UpdateCommon
    {
        public static void Update(string connStr, string webRootPath, string machines, string localPath, string scriptPath, string prePath)
        {
            //清除上次的脚本
            if (Directory.Exists(localPath))
            {
                // Deleting the folder and its contents keeps scripts from an earlier run from
                // being executed again.
                Directory.Delete(localPath, true);
            }
            foreach (string machine in machines.Split(','))
            {
                string source = Path.Combine(webRootPath, machine, "dbInfo");
                foreach (string file in Directory.GetFiles(source, "*.sql", SearchOption.AllDirectories))
                {
                    // M1/dbInfo/pre/1.sql becomes localPath/pre/1.sql; when two machines have the
                    // same relative path, the later machine's file overwrites the earlier one.
                    string target = Path.Combine(localPath, Path.GetRelativePath(source, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target, true);
                }
            }

            using (SqliteConnection conn = new SqliteConnection(connStr))
            {
                conn.Open();
                //先执行pre目录下的脚本
                if (Directory.Exists(prePath))
                {
                    RunScripts(conn, prePath);
                }
                RunScripts(conn, scriptPath);
            }
        }

        static void RunScripts(SqliteConnection conn, string path)
        {
            string[] files = Directory.GetFiles(path, "*.sql");
            // Ordinal sort fixes the run order, so "10.sql" runs before "2.sql".
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                using (SqliteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = File.ReadAllText(file);
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
