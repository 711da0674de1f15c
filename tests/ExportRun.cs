/*
 * Builds a throwaway export environment for one test: a database and a temp folder named from a
 * fresh GUID fragment, a copy of the built program with its two XML settings files, and the schema
 * plus settings rows whose paths lead into that folder. A test seeds rows with Exec, starts the
 * program with Run, and then inspects the results through Csv, Log and Scalar. The harness's own
 * MySQL connections and the encrypted password in ms.xml use the same credentials, so the program
 * logs in as the same user. Dispose drops the database and deletes the folder, so each instance
 * belongs in a using block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using MySqlConnector;

namespace MS_ExportGen.Tests
{
    /// <summary>
    /// One run of the built program against a fresh stand-in database made from src/schema.sql:
    /// an install folder holding a copy of the program with msclient.xml and ms.xml, the settings
    /// rows pointing at the log and out folders beside it.
    /// </summary>
    public sealed class ExportRun : IDisposable
    {
        static readonly string sUser = Environment.GetEnvironmentVariable("MS_DB_USER") ?? "msuser";
        static readonly string sPassword = Environment.GetEnvironmentVariable("MS_DB_PASSWORD") ?? "msexport";
        static readonly string sTestsBin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
        /// <summary>
        /// This is taken as the folder holding src, assuming the tests run from
        /// tests/bin/&lt;configuration&gt;/&lt;framework&gt;, four levels below it.
        /// </summary>
        static readonly string sRepo = Path.GetFullPath(Path.Combine(sTestsBin, "../../../.."));

        readonly string sDatabase;
        readonly string sRoot;
        public readonly string sInstallDir;
        public readonly string sOutDir;
        public string sOutput = "";
        public string sError = "";

        public ExportRun()
        {
            // Twelve hex digits of a GUID keep parallel runs apart. The "N" format has no hyphens,
            // which keeps the name valid unquoted in CREATE and DROP DATABASE.
            string sId = Guid.NewGuid().ToString("N").Substring(0, 12);
            sDatabase = "mstest_" + sId;
            sRoot = Path.Combine(Path.GetTempPath(), "msexport_" + sId);
            sInstallDir = Path.Combine(sRoot, "install");
            sOutDir = Path.Combine(sRoot, "out");
            Directory.CreateDirectory(sInstallDir);
            Directory.CreateDirectory(sOutDir);

            // The program built in the same configuration as these tests.
            string sBin = Path.Combine(sRepo, "src", "bin", new DirectoryInfo(sTestsBin).Parent.Name, "net48");
            // Copies only the top-level files of the build output. File.Copy cannot clash because
            // the install folder was just created.
            foreach (string sFile in Directory.GetFiles(sBin))
                File.Copy(sFile, Path.Combine(sInstallDir, Path.GetFileName(sFile)));

            File.WriteAllText(Path.Combine(sInstallDir, "msclient.xml"), string.Format(
                "<config><database>{0}</database><server>localhost</server><path>{1}</path></config>",
                sDatabase, Path.Combine(sInstallDir, "msclient.xml")));
            // Writes the right password. Tests that need a failing login overwrite ms.xml
            // afterwards.
            WriteCredentials(sPassword);

            // Connects with no default database, since the database does not exist until this
            // command runs.
            using (MySqlConnection cnn = Open(null))
            {
                new MySqlCommand("CREATE DATABASE " + sDatabase, cnn).ExecuteNonQuery();
            }
            // The whole schema file goes as one command text. The log folder lies beside out
            // rather than inside it, so out holds nothing but what the program exports. The third
            // accounting-preferences value is left empty.
            Exec(File.ReadAllText(Path.Combine(sRepo, "src", "schema.sql")),
                 string.Format("INSERT INTO tblOptions VALUES ('{0}/log')", sRoot),
                 string.Format("INSERT INTO tblAccounting_Preferences VALUES ('{0}/invoices.csv', '{0}/pos.csv', '')", sOutDir),
                 string.Format("INSERT INTO tblExportPaths VALUES ('{0}/customers.csv', '{0}/inventory.csv', '{0}/suppliers.csv')", sOutDir));
        }

        /// <summary>
        /// Writes ms.xml with the password encrypted as the README's openssl line does.
        /// </summary>
        public void WriteCredentials(string sPlain)
        {
            byte[] bPlain = Encoding.UTF8.GetBytes(sPlain);
            using (MD5 md5 = MD5.Create())
            using (Aes aes = Aes.Create())
            {
                // This must stay equal to the key text in the MS_Encrypt stub. Its MD5 hash is the
                // 16-byte AES-128 key, and the default PKCS7 padding matches what Decrypt expects.
                aes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes("ExportGenStandIn"));
                aes.Mode = CipherMode.ECB;
                string sCipher = Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(bPlain, 0, bPlain.Length));
                File.WriteAllText(Path.Combine(sInstallDir, "ms.xml"), string.Format(
                    "<connectionString><login>{0}</login><password>{1}</password></connectionString>", sUser, sCipher));
            }
        }

        /// <summary>
        /// With a null sDb the connection string ends in an empty Database, so the connection has
        /// no default database.
        /// </summary>
        MySqlConnection Open(string sDb)
        {
            MySqlConnection cnn = new MySqlConnection(string.Format("Server=localhost;User ID={0};Password={1};Database={2}", sUser, sPassword, sDb));
            cnn.Open();
            return cnn;
        }

        /// <summary>
        /// All statements share one connection and run in the order given. A statement that throws
        /// stops the rest.
        /// </summary>
        public void Exec(params string[] sqls)
        {
            using (MySqlConnection cnn = Open(sDatabase))
            {
                foreach (string sSQL in sqls)
                    new MySqlCommand(sSQL, cnn).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Convert.ToString turns a null or DBNull result into an empty string and a boolean value
        /// into "True" or "False", which is what the tests compare against.
        /// </summary>
        public string Scalar(string sSQL)
        {
            using (MySqlConnection cnn = Open(sDatabase))
            {
                return Convert.ToString(new MySqlCommand(sSQL, cnn).ExecuteScalar());
            }
        }

        /// <summary>
        /// Starts the program the README's way, with nothing on its console input, and returns
        /// its exit code.
        /// </summary>
        public int Run()
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", Path.Combine(sInstallDir, "MS_ExportGen.exe"));
            psi.WorkingDirectory = sInstallDir;
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            // Lets Mono resolve backslashes and differently cased paths the way Windows would.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(psi))
            {
                // Closing input at once gives the program end-of-file, so any console read returns
                // instead of waiting.
                p.StandardInput.Close();
                // Standard error is drained in the background while standard output is read, so
                // neither pipe can fill and stall the child.
                Task<string> tError = p.StandardError.ReadToEndAsync();
                sOutput = p.StandardOutput.ReadToEnd();
                sError = tError.Result;
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        /// <summary>
        /// The lines of the one CSV file written for kind (invoices, pos, customers, inventory,
        /// suppliers), or null when none was written.
        /// </summary>
        public string[] Csv(string sKind)
        {
            string[] files = Directory.GetFiles(sOutDir, sKind + "_*.csv");
            // Single throws when more than one file matches, so a run that writes one kind twice
            // fails the test.
            return files.Length == 0 ? null : File.ReadAllLines(files.Single());
        }

        public string Log()
        {
            string sLogDir = Path.Combine(sRoot, "log");
            // Joins all log files in the order GetFiles returns them. A missing log folder gives
            // an empty string.
            return Directory.Exists(sLogDir) ? string.Concat(Directory.GetFiles(sLogDir).Select(File.ReadAllText)) : "";
        }

        public void Dispose()
        {
            using (MySqlConnection cnn = Open(null))
            {
                // Runs before the folder is deleted. If the drop throws, the folder is left
                // behind.
                new MySqlCommand("DROP DATABASE " + sDatabase, cnn).ExecuteNonQuery();
            }
            Directory.Delete(sRoot, true);
        }
    }
}
