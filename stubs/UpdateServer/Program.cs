// Stands in for the launcher's update server, an outside server that can't be had here:
// the command line that runs Server until Enter or Ctrl+C.
using System;
using System.Threading;

namespace UpdateServer
{
    public static class Program
    {
        /// <summary>
        /// UpdateServer &lt;folder&gt; &lt;url&gt;
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: UpdateServer <folder> <url>   e.g. UpdateServer ./upd http://127.0.0.1:18080/");
                return 2;
            }
            using (Server _Server = new Server(args[0], args[1]))
            using (ManualResetEventSlim _Done = new ManualResetEventSlim())
            {
                _Server.Start();
                Console.WriteLine($"serving {args[0]} at {args[1]}; Enter or Ctrl+C stops");
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; _Done.Set(); };
                // 标准输入已关闭（后台运行）时只等 Ctrl+C
                new Thread(() => { if (Console.ReadLine() != null) _Done.Set(); }) { IsBackground = true }.Start();
                _Done.Wait();
            }
            return 0;
        }
    }
}
