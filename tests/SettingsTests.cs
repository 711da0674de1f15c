/*
 * Checks how the program stops or reports when its login or settings are wrong, and what it logs
 * when there is nothing to export. In the two failure cases a customer with a bill-to row is
 * seeded so there would be work. The tests then confirm that no file is written and that the
 * customer stays unflagged.
 */
using System.IO;
using Xunit;

namespace MS_ExportGen.Tests
{
    public class SettingsTests
    {
        const string sNewCustomer = "INSERT INTO tblCustomers (CustomerID, CompanyName) VALUES ('C1', 'Acme Office')";
        const string sNewBillTo = "INSERT INTO tblBillTo (CustomerID, BillToID) VALUES ('C1', 'C1')";

        [Fact]
        public void WrongPasswordEndsTheRunBeforeAnythingIsWritten()
        {
            using (ExportRun run = new ExportRun())
            {
                run.Exec(sNewCustomer, sNewBillTo);
                // Overwrites ms.xml with a password the database rejects. The database itself is
                // unchanged.
                run.WriteCredentials("not-the-password");

                Assert.NotEqual(0, run.Run());

                // A failed login ends with a non-zero exit code and a message on standard error
                // prefixed with the Main method's name.
                Assert.Contains("MS_ExportGen.Main(): ", run.sError);
                Assert.Empty(Directory.GetFiles(run.sOutDir));
                Assert.Equal("False", run.Scalar("SELECT ysnExported FROM tblCustomers"));
            }
        }

        [Fact]
        public void PathsWithoutCsvAreEachReportedAndStopTheRun()
        {
            using (ExportRun run = new ExportRun())
            {
                run.Exec(sNewCustomer, sNewBillTo,
                         "UPDATE tblAccounting_Preferences SET strExportFile1 = REPLACE(strExportFile1, '.csv', '.txt')",
                         "UPDATE tblExportPaths SET strSupplierExport = REPLACE(strSupplierExport, '.csv', '')");

                // Setup errors still end with exit code 0. Only the output text and the empty out
                // folder show the stop.
                Assert.Equal(0, run.Run());

                // Each path without a .csv ending gets its own line, invoices before suppliers,
                // then one closing line. The expected text uses "\n" line ends.
                Assert.Equal("Export file for invoices must be a .csv file type\n" +
                             "Export file for suppliers must be a .csv file type\n" +
                             "There are setup errors.  Unable to continue.\n", run.sOutput);
                Assert.Empty(Directory.GetFiles(run.sOutDir));
                Assert.Equal("False", run.Scalar("SELECT ysnExported FROM tblCustomers"));
            }
        }

        [Fact]
        public void RunWithNothingNewLogsEachStepAndZeroTransactions()
        {
            using (ExportRun run = new ExportRun())
            {
                Assert.Equal(0, run.Run());

                // The regex is anchored at both ends, so the log must hold exactly these six
                // time-stamped steps, in this order, each followed by a blank line. Either line
                // ending is accepted.
                Assert.Matches(@"^\d\d:\d\d:\d\d - Checking for manual transactions\.\.\.\r?\n\r?\n" +
                               @"\d\d:\d\d:\d\d - Checking for new transactions\.\.\.\r?\n\r?\n" +
                               @"\d\d:\d\d:\d\d - Checking for new customers\.\.\.\r?\n\r?\n" +
                               @"\d\d:\d\d:\d\d - Checking for new inventory\.\.\.\r?\n\r?\n" +
                               @"\d\d:\d\d:\d\d - Checking for new suppliers\.\.\.\r?\n\r?\n" +
                               @"\d\d:\d\d:\d\d - Processed 0 transactions\.\r?\n\r?\n$", run.Log());
                Assert.Empty(Directory.GetFiles(run.sOutDir));
            }
        }
    }
}
