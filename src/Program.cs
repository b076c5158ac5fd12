using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Net;
using Newtonsoft.Json.Linq;
namespace HeliumLauncher
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.Title = "Launcher";
            var webClient = new WebClient();
            var launcherversion = "0.0.2";
            var gameversion = webClient.DownloadString("http://game-portal.example/api_subdomain/GetMD5Hash.php");
            var launcherVersion = webClient.DownloadString("http://game-portal.example/api_subdomain/launcherversion.php");
            var launchData = JObject.Parse(Parse(args[0]));
            string auth = (string)launchData["auth"];
            var gameid = (int)launchData["gameid"];
            string data = webClient.DownloadString("http://game-portal.example/api_subdomain/placeid2placeinfo.php?placeid=" + gameid);
            var jsonData = JObject.Parse(data);
            string ip = (string)jsonData["ip"];
            int port = (int)jsonData["port"];
            var escapedAuth = Uri.EscapeDataString(auth ?? "");
            var escapedIp = Uri.EscapeDataString(ip ?? "");
            
            var rokstrapuri = "-a \"http://game-portal.example/\" -j \"http://game-portal.example/game/2013player.php?authticket=" + escapedAuth + "&port=" + port + "&ip=" + escapedIp + "\" -t \"1\"";

            string banurl = webClient.DownloadString("http://game-portal.example/api_subdomain/clientbans.php");
            var resobanned =
                webClient.DownloadString("http://game-portal.example/api_subdomain/ticket2username.php?ticket=" + escapedAuth);
            if (resobanned.Contains(banurl))
            {
                Console.Title = "Launcher - Error";
                Console.WriteLine("You are banned!");
                Console.ReadKey();

                return;
            }

            if (CalculateMd5(AppDomain.CurrentDomain.BaseDirectory + "Helium.exe") != gameversion)
            {
                Console.Title = "Launcher - Critical Error";

                Console.WriteLine("An error has occured. Error code: 1");

                Console.ReadKey();

                return;
            }

            if (launcherversion != launcherVersion)
            {
                Console.Title = "Launcher - Info";

                Console.WriteLine("Your launcher is out of date. Please use the updater to update your client! (Get the updater from the discord server.)", "Message");

                Console.ReadKey();

                return;
            }

            Console.Title = "Launcher - Launching";

            foreach (var VARIABLE in args)
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = AppDomain.CurrentDomain.BaseDirectory + "Helium.exe",
                    Arguments = rokstrapuri
                };
                var process = new Process { StartInfo = startInfo };
                process.Start();
                Environment.Exit(0);
            }
        }

        static string CalculateMd5(string filename)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(filename))
            {
                var hash = md5.ComputeHash(stream);
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }

        static string Parse(string encodedstring)
        {
            var newstring = encodedstring.Replace("helium://", "").Replace("/", "");
            var bytes = Convert.FromBase64String(newstring);
            return System.Text.Encoding.UTF8.GetString(bytes);
        }
    }
}
