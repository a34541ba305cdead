using System;
using System.Windows.Forms;

namespace QuanoTroExample
{
    static class Program
    {
        /// <summary>
        /// QuanoTroExample.exe [programUID] [publicKey]: the public key is Base64 of the RSA key's
        /// XML, as licenseChecker takes it.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm(args.Length > 0 ? args[0] : "", args.Length > 1 ? args[1] : ""));
        }
    }
}
