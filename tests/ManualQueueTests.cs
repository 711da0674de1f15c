/*
 * Checks the manual queue: the test seeds records, most of them already flagged as exported, lists
 * them as type and key pairs in a GenFilter.index XML file in the install directory, runs the
 * export, then reads back the CSV files, the log and the export flags. The queue is honoured
 * whatever each record's flag says. A bad entry is logged without failing the run, and every
 * queued record ends up flagged.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace MS_ExportGen.Tests
{
    public class ManualQueueTests
    {
        [Fact]
        public void QueuedRecordsAreExportedOnceEvenIfAlreadyExported()
        {
            using (ExportRun run = new ExportRun())
            {
                // B1 is already flagged and exists only as a second bill-to of C1. PO-1 and PAPER
                // are flagged as well, so the rows expected for them below depend on their queue
                // entries.
                run.Exec("INSERT INTO tblCustomers (CustomerID, CompanyName, ysnExported) VALUES ('C1', 'Acme Office', 0), ('B1', 'Acme Head Office', 1)",
                         "INSERT INTO tblBillTo (CustomerID, BillToID) VALUES ('C1', 'C1'), ('C1', 'B1')",
                         "INSERT INTO tblInvoice (strInvoiceNumber, strType, strBillTo, strShipTo, dtmDate) VALUES ('INV-1', 'SB', 'C1', 'C1', '2026-03-05')",
                         "INSERT INTO tblInvoiceLineItem (lngLineNumber, strInvoiceNumber, strItemNumber, strDescription, dblPrice) VALUES (1, 'INV-1', 'DRUM', 'Drum', 40)",
                         "INSERT INTO tblWarehouses VALUES ('MAIN', 'Main Store')",
                         "INSERT INTO tblPO (strPONumber, strWarehouseID, dtmDate, ysnExported) VALUES ('PO-1', 'MAIN', '2026-04-01', 1)",
                         "INSERT INTO tblPOLineItem (lngLineNumber, strPONumber, strItemNumber) VALUES (1, 'PO-1', 'A'), (2, 'PO-1', 'B'), (3, 'PO-1', 'C')",
                         "INSERT INTO tblCategory VALUES (1, 'Paper')",
                         "INSERT INTO tblInventory (ItemNumber, CategoryID, ysnExported) VALUES ('PAPER', 1, 1)",
                         "INSERT INTO tblInventoryStockProf VALUES ('PAPER', 'MAIN', 5, 20)",
                         "INSERT INTO tblTaxGroups VALUES (1, 'GST')",
                         "INSERT INTO tblPaymentTerms VALUES ('NET30', 30)",
                         "INSERT INTO tblSuppliers (SupplierID, PaymentTerms, lngTaxGroupID) VALUES ('S1', 'NET30', 1)");
                string sIndex = Path.Combine(run.sInstallDir, "GenFilter.index");
                File.WriteAllText(sIndex, "<DataSetFilter>" +
                    string.Concat(new[] { "I", "INV-1", "P", "PO-1", "Q", "ZZ", "CUST", "C1", "ITEM", "PAPER", "SUP", "S1" }
                        .Select((s, i) => i % 2 == 0 ? "<tblFilter><P1>" + s + "</P1>" : "<P2>" + s + "</P2></tblFilter>")) +
                    "</DataSetFilter>");

                // The exit code is still 0 even though the ZZ entry fails.
                Assert.Equal(0, run.Run());

                // The queue file is removed once it has been processed.
                Assert.False(File.Exists(sIndex));
                Assert.Equal(new[] { "INV-1" }, run.Csv("invoices").Skip(1).Select(l => l.Split(',')[0]));
                // There is one row per PO line, with the item number in column 17, so PO-1 with
                // three lines gives the items A, B and C.
                Assert.Equal(new[] { "A", "B", "C" }, run.Csv("pos").Skip(1).Select(l => l.Split(',')[17]));
                // C1 has two bill-to rows (C1 and B1), so it yields two rows, yet the log still
                // counts one customer.
                Assert.Equal(new[] { "C1", "C1" }, run.Csv("customers").Skip(1).Select(l => l.Split(',')[0]));
                Assert.Equal(new[] { "PAPER" }, run.Csv("inventory").Skip(1).Select(l => l.Split(',')[0]));
                Assert.Equal(new[] { "S1" }, run.Csv("suppliers").Skip(1).Select(l => l.Split(',')[0]));
                string sLog = run.Log();
                foreach (string sKey in new[] { "INV-1", "PO-1", "C1", "PAPER", "S1" })
                    Assert.Contains(string.Format("Transaction: {0} has been manually added.", sKey), sLog);
                Assert.Contains("There was an error manually adding Transaction: ZZ", sLog);
                Assert.Contains("Processed 1 purchase orders.", sLog);
                Assert.Contains("Processed 1 customers.", sLog);
                // MIN over the four flag columns is 1 only if every invoice, customer, inventory
                // and supplier row is now flagged.
                Assert.Equal("1", run.Scalar("SELECT MIN(ysnExported) FROM (SELECT ysnExported FROM tblInvoice UNION ALL SELECT ysnExported FROM tblCustomers " +
                                               "UNION ALL SELECT ysnExported FROM tblInventory UNION ALL SELECT ysnExported FROM tblSuppliers) AS flags"));
            }
        }
    }
}
