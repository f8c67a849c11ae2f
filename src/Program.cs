/*
 * Updates two databases and reports the outcome through the exit code and a log file. Main reads
 * the arguments, builds the "LocalDB" and then the "CenterModeDB" connection string for the given
 * version, and passes each to UpdateCommon.Update with the web root, the machines argument and the
 * dbInfo folders. It returns 1 only when both updates finish. In every case it then appends the
 * result to autoUpdate_DB.txt and counts down five seconds before exiting.
 */
using System;
using System.IO;
using Updater;

namespace autoUpdate_DB
{
    class Program
    {
        static int Main(string[] args)
        {
            string result = "";
            int flag = 0;
            string resultFile = Updater.CurrentWorkDirectory.FullName + "/autoUpdate_DB.txt";
            try
            {
                // Arguments are positional: machines, web root path, version. Fewer than three
                // throws, which the general catch handles, so Main returns 0.
                if (args.Length < 3)
                {
                    throw new ApplicationException("启动时未更新主程序未传递版本号与网络根目录");
                }

                string localVersion = args[2];
                string machines = args[0];
                string webRootPath = args[1];

               InitShow();

		       Console.WriteLine("正在更新");
                
                //更新数据库
                Updater.Configuration.Version_1 = new Updater.ConfigurationBase.Configuration_Versino_1();
                string connStr = Updater.Configuration.Version_1.GetConnectionString(localVersion, "LocalDB");
                UpdateCommon.Update(connStr, 
				    webRootPath, 
				    machines, 
				    CurrentWorkDirectory.FullName+ "/dbInfo", 
				    CurrentWorkDirectory.FullName + "/dbInfo", 
				    CurrentWorkDirectory.FullName + "/dbInfo/pre");
			Console.WriteLine("更新数据库1成功");
	
			    // Reached only if the first update did not throw, so a failure on LocalDB also
			    // skips CenterModeDB.
			    connStr = Updater.Configuration.Version_1.GetConnectionString(localVersion, "CenterModeDB");
                UpdateCommon.Update(connStr,
                    webRootPath, 
				    machines,
                    CurrentWorkDirectory.FullName + "/dbInfo", 
				    CurrentWorkDirectory.FullName + "/dbInfo", 
				    CurrentWorkDirectory.FullName + "/dbInfo/pre");
			Console.WriteLine("更新数据库2成功");

		Console.WriteLine("更新成功");
                flag = 1;
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                result = "服务" + 15 + "秒内未启动";
                Console.WriteLine(result);
            }
            catch (Exception ex)
            {
                result = ex.Message;
                result += Environment.NewLine + ex.StackTrace;
                Console.WriteLine("更新失败");
            }
            finally
            {
                // On success the result stays empty, so only a newline is appended. Otherwise the
                // timestamp is joined to the message with no separator.
                result = string.IsNullOrEmpty(result) ? "" : DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + result;
                WriteFinalFile(result, resultFile, true);
                WaitToColse(5);
            }

            return flag;
        }

        static void InitShow()
        {
            Console.Clear();
            Console.Title = "数据库自动更新程序";
        }

        static void InitSetting(string localVersion, string webRootPath)
        {
            Updater.Configuration.Version_1.SetLatestVersion(localVersion);
            Updater.Configuration.Version_1.SetWebRootDirectory(webRootPath);
        }

        static void WaitToColse(int timeOut)
        {
            //设置光标隐藏
            Console.CursorVisible = false;
            int topCursor = Console.CursorTop;
            // The post-decrement prints 5, 4, 3, 2, 1 for timeOut 5. Resetting CursorTop makes
            // each line overwrite the previous one.
            while (timeOut-- > 0)
            {
                Console.WriteLine(timeOut + 1 + "秒后结束");
                System.Threading.Thread.Sleep(1000);
                Console.CursorTop = topCursor;
            }
            //设置光标显示
            Console.CursorVisible = true;
        }

        static void WriteFinalFile(string content, string filePath, bool append = false)
        {
            // Append mode keeps earlier runs' entries in the file.
            using (StreamWriter stream = new StreamWriter(filePath, append))
            {
                stream.Write(content + Environment.NewLine);
                stream.Close();
            }
        }
    }
}
