// Stand-in for the cloud service (see CloudService.csproj): starts it.
//   mono CloudService.exe [--port N] [--seed file.json]
// The port comes from --port, else the environment variable CLOUDSERVICE_PORT, else 5080. The seed is
// --seed, else seed.json beside the exe when it is there. Runs until the process is ended.
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace CloudService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string Option(string name)
            {
                var at = Array.IndexOf(args, name);
                return at >= 0 && at + 1 < args.Length ? args[at + 1] : null;
            }

            var port = int.Parse(Option("--port") ?? Environment.GetEnvironmentVariable("CLOUDSERVICE_PORT") ?? "5080");
            var seedFile = Option("--seed") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");

            var store = new CloudStore();
            if (File.Exists(seedFile))
                store.Seed(File.ReadAllText(seedFile));

            var server = new CloudServer(store, port);
            server.Start();
            Console.WriteLine($"Cloud service stand-in listening on {server.BaseUrl}/ (sign-in user: {store.TestUser.Email})");
            // Links the designer opens (it takes them as its argument).
            foreach (var item in store.Items.Values.OrderBy(i => i.Name))
            {
                var idParam = item.Kind == "application" ? "appid" : item.Kind == "module" ? "modid" : "compid";
                var package = item.PackageId is Guid p ? $"&pkgid={p}" : "";
                Console.WriteLine($"  {item.Name}: flowapp://edit?org={item.OrgId}{package}&{idParam}={item.Id}&appv={item.HeadVersionId}&branch={item.BranchId}");
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
