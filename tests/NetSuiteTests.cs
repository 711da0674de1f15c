/*
 * Runs the export with the accounting package set to netsuite and pins the exact rows it writes.
 * Only INV-1 and PO-1 are queued, so INV-2 and PO-2 act as controls that must stay out of the
 * files and stay unflagged. Customers, inventory and suppliers are still written without being
 * queued. The expected strings show the NetSuite layout: every data field is wrapped in quotes,
 * dates use MM/dd/yy, and invoice rows combine line items, expenses, ship-to, service task and
 * technician data.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace MS_ExportGen.Tests
{
    public class NetSuiteTests
    {
        [Fact]
        public void NetSuiteModeExportsQueuedInvoicesInItsLayoutAndQuotesEveryFile()
        {
            using (ExportRun run = new ExportRun())
            {
                run.Exec("UPDATE tblAccounting_Preferences SET strPackage = 'netsuite'",
                         "INSERT INTO tblAccounting_Accounts (AccountType, AccountNumber) VALUES ('Labor Revenue', '4100'), ('Travel Revenue', '4200')",
                         "INSERT INTO tblRegion VALUES ('R1', 'North')",
                         "INSERT INTO tblTransactionTypes VALUES (3, 'Service')",
                         "INSERT INTO tblCustomers (CustomerID, CompanyName, Address1, City, ZipCode, State, strRegionID, dtmHeldDate) VALUES " +
                         "('C1', 'Acme Office', '1 Main St', 'Perth', '6000', 'WA', 'R1', '2026-02-03'), ('C2', 'Acme Branch', '9 Side Rd', 'Fremantle', '6160', 'WA', NULL, NULL)",
                         "INSERT INTO tblBillTo (CustomerID, BillToID) VALUES ('C1', 'C1')",
                         "INSERT INTO tblInvoice (strInvoiceNumber, strType, strBillTo, strShipTo, dtmDate, lngTransactionTypeID) VALUES " +
                         "('INV-1', 'SB', 'C1', 'C2', '2026-03-05', 3), ('INV-2', 'SB', 'C1', 'C2', '2026-03-06', 3)",
                         "INSERT INTO tblInvoiceLineItem (lngLineNumber, strInvoiceNumber, strItemNumber, strUnit, strDescription, dblPrice, ysnShowAmount, iLineType) VALUES " +
                         "(1, 'INV-1', 'LAB', 'HR', 'Labour', 90, 1, 1), (2, 'INV-1', 'TRV', 'HR', 'Travel', 60, 1, 2), (3, 'INV-1', 'FREE', 'EA', 'No charge', 0, 0, 0), " +
                         "(4, 'INV-2', 'LAB', 'HR', 'Labour', 90, 1, 1), (5, 'INV-1', 'NOTE', 'EA', 'No detail row', 10, 0, 0)",
                         "INSERT INTO tblInvoiceLineItemDetail (lngLineNumber, dblQuantity, dblCost, strWarehouseID) VALUES (1, 2, 0, 'MAIN'), (2, 1, 0, 'MAIN'), (3, 1, 0, 'MAIN'), (4, 1, 0, 'MAIN')",
                         "INSERT INTO tblServiceTask VALUES (1, 'ST-9', 'INV-1')",
                         "INSERT INTO tblServiceTaskTech VALUES (1, 'T1'), (1, 'T2')",
                         "INSERT INTO tblProviders VALUES ('T1', 'Pat Tech'), ('T2', 'Lee Tech')",
                         "INSERT INTO tblExpenseTypes VALUES (1, 'Equipment Charge'), (2, 'Parking')",
                         "INSERT INTO tblInvoiceExpenses (lngExpID, strInvoiceNumber, lngExpenseTypeID, strDescription, dblCost, dRetailPrice, dQuantity) VALUES " +
                         "(1, 'INV-1', 1, 'Inspection', 10, 35, 1), (2, 'INV-1', 2, 'Parking', 5, 0, 1)",
                         "INSERT INTO tblWarehouses VALUES ('MAIN', 'Main Store')",
                         "INSERT INTO tblPO (strPONumber, strWarehouseID, dtmDate) VALUES ('PO-1', 'MAIN', '2026-04-01'), ('PO-2', 'MAIN', '2026-04-02')",
                         "INSERT INTO tblPOLineItem (lngLineNumber, strPONumber, strItemNumber) VALUES (1, 'PO-1', 'A'), (2, 'PO-2', 'B')",
                         "INSERT INTO tblCategory VALUES (1, 'Paper')",
                         "INSERT INTO tblInventory (ItemNumber, CategoryID) VALUES ('PAPER', 1)",
                         "INSERT INTO tblInventoryStockProf VALUES ('PAPER', 'MAIN', 5, 20)",
                         "INSERT INTO tblTaxGroups VALUES (1, 'GST')",
                         "INSERT INTO tblPaymentTerms VALUES ('NET30', 30)",
                         "INSERT INTO tblSuppliers (SupplierID, PaymentTerms, lngTaxGroupID) VALUES ('S1', 'NET30', 1)");
                // Only one invoice and one PO are queued, and the other of each stays unflagged,
                // so the test can show that only queued ones are written and flagged.
                File.WriteAllText(Path.Combine(run.sInstallDir, "GenFilter.index"),
                    "<DataSetFilter><tblFilter><P1>I</P1><P2>INV-1</P2></tblFilter><tblFilter><P1>P</P1><P2>PO-1</P2></tblFilter></DataSetFilter>");

                Assert.Equal(0, run.Run());

                // These columns are shared by every INV-1 row. The bill-to's company name fills
                // Name, and 2026-03-05 is written as 03/05/26.
                string sHead = "\"INV-1\",\"SB\",\"C1\",\"Acme Office\",\"03/05/26\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",";
                // The ship-to columns come from C2, which has no Address2. ServiceCallNumber ST-9
                // comes from the service task linked to INV-1.
                string sShipTo = "\"Acme Branch\",\"9 Side Rd\",\"\",\"Fremantle\",\"6160\",\"WA\",\"C2\",\"ST-9\",";
                // Region is R1, the id of the bill-to C1, since C2 has none. GroupType is the name
                // of transaction type 3, and the task's two technicians are joined with "; ".
                string sEnd = ",\"\",\"R1\",\"Service\",\"Pat Tech; Lee Tech\"";
                Assert.Equal(new[]
                {
                    "InvoiceNumber,Type,BillTo,Name,Date,CustomerPO,OrderSource,PaymentTerms,Salesman,ShippedVia,Comments,SalesOrderNo,ItemNumber,UnitofMeasure,Description,OnContract,SerialNumber,Qty,Cost,Price,DiscountDesc,DiscRate,ShipToName,Address1,Address2,City,ZipCode,State,ShipTo,ServiceCallNumber,Warehouse,UnitLocation,Region,GroupType,TechNames",
                    sHead + "\"4100\",\"HR\",\"\"Labour\"\",\"False\",\"\",\"2\",\"0\",\"90\",\"\",\"\"," + sShipTo + "\"MAIN\"" + sEnd,
                    sHead + "\"4200\",\"HR\",\"\"Travel\"\",\"False\",\"\",\"1\",\"0\",\"60\",\"\",\"\"," + sShipTo + "\"MAIN\"" + sEnd,
                    sHead + "\"Field Inspection\",\"\",\"\"Inspection\"\",\"False\",\"\",\"1\",\"10\",\"35\",\"\",\"\"," + sShipTo + "\"\"" + sEnd,
                }, run.Csv("invoices"));
                // PO rows have 36 columns, with the warehouse name in column 3, the date in column
                // 4 and the line's item in column 17.
                Assert.Equal("\"PO-1\",\"\",\"\",\"Main Store\",\"04/01/26\"," + string.Join(",", Enumerable.Repeat("\"\"", 12)) + ",\"A\"," + string.Join(",", Enumerable.Repeat("\"\"", 18)), run.Csv("pos")[1]);
                // C1's own address repeats in the bill-to columns, the region is shown by its
                // name, North, and the held date is written as 02/03/26.
                Assert.Equal("\"C1\",\"Acme Office\",\"\",\"1 Main St\",\"\",\"Perth\",\"WA\",\"6000\",\"\",\"\",\"North\",\"\",\"\",\"\",\"\",\"\",\"C1\",\"1 Main St\",\"\",\"Perth\",\"WA\",\"6000\",\"\",\"\",\"North\",\"False\",\"\",\"\",\"\",\"\",\"False\",\"False\",\"\",\"02/03/26\",\"\",\"\",\"False\"", run.Csv("customers")[1]);
                // Minimum 5 and Reorder 20 come from the MAIN stock profile, and unset fields are
                // written as empty quoted strings.
                Assert.Equal("\"PAPER\",\"\",\"\",\"\",\"5\",\"20\",\"\",\"Paper\",\"\",\"\",\"\",\"\",\"False\",\"\"", run.Csv("inventory")[1]);
                Assert.StartsWith("\"S1\",", run.Csv("suppliers")[1]);
                // The sorted list shows that the unqueued INV-2 and PO-2 were left unflagged.
                Assert.Equal("INV-1,PO-1", run.Scalar("SELECT GROUP_CONCAT(sKey ORDER BY sKey) FROM (SELECT strInvoiceNumber AS sKey FROM tblInvoice WHERE ysnExported = 1 UNION ALL SELECT strPONumber FROM tblPO WHERE ysnExported = 1) AS done"));
            }
        }
    }
}
