using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static string SaveFolder
        {
            get
            {
                string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
                return Path.Combine(root.Length > 0 ? root : AppContext.BaseDirectory, "ALNERO", "savedata");
            }
        }

        public static int Main(string[] args)
        {
            float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
            Host.Reset(SaveFolder);
            Scenes.Register();
            Host.LoadScene("splash");
            Host.Run(seconds);
            return 0;
        }
    }
}
