/*
 * Seeds one customer and five invoices in different states, with travel, labour, serialized and
 * part lines, line and other-charge taxes, a service task and a piece of equipment. It runs the
 * program once and checks the invoices CSV row for row. Only INV-1 and INV-2 are expected out:
 * INV-3 has type SI, INV-4 is already exported and INV-5 is void. Each written line repeats its
 * invoice's head fields and other charge, and the test also checks which invoices end up flagged
 * and the logged count.
 */
using System.Linq;
using Xunit;

namespace MS_ExportGen.Tests
{
    public class InvoiceExportTests
    {
        const string sHeader = "InvoiceNumber,Type,BillTo,Name,Date,CustomerPO,OrderSource,PaymentTerms,Salesman,ShippedVia,Comments,SalesOrderNo,ItemNumber,UnitofMeasure,Description,OnContract,SerialNumber,Qty,Cost,Price,DiscountDesc,DiscRate,TaxName,TaxRate,Tax,OtherCharges,OCAmt,OCTaxName,OCTaxRate,OCTax,ShipTo,ServiceCallNumber,Warehouse,UnitLocation,Region,GroupType,TechNames";

        [Fact]
        public void BulkInvoicesWriteEachNewLineWithTheItemCodeRules()
        {
            using (ExportRun run = new ExportRun())
            {
                // CR LF pairs become "|" and the field is cut to 300 characters: "Call back|after
                // lunch" is 21 characters, leaving 279 of the 400 x's, as sHead1 expects.
                string sComments = "Call back\r\nafter lunch" + new string('x', 400);
                run.Exec("INSERT INTO tblCustomers (CustomerID, CompanyName) VALUES ('C1', 'Acme Office')",
                         "INSERT INTO tblInvoice (strInvoiceNumber, strType, strBillTo, strShipTo, dtmDate, strCustomerPO, strPaymentTerms, memComments, strStatus, ysnExported) VALUES " +
                         "('INV-1', 'SB', 'C1', 'C1', '2026-03-05', 'PO77', 'NET30', '" + sComments + "', NULL, 0), " +
                         "('INV-2', 'PB', 'C1', 'C1', '2026-03-06', '', 'NET30', NULL, NULL, 0), " +
                         "('INV-3', 'SI', 'C1', 'C1', '2026-03-07', '', '', NULL, NULL, 0), " +
                         "('INV-4', 'SB', 'C1', 'C1', '2026-03-07', '', '', NULL, NULL, 1), " +
                         "('INV-5', 'SB', 'C1', 'C1', '2026-03-07', '', '', NULL, 'VOID', 0)",
                         "INSERT INTO tblInvoiceLineItem (lngLineNumber, strInvoiceNumber, strItemNumber, strUnit, strDescription, dblPrice, ysnShowAmount, lngSEID) VALUES " +
                         "(1, 'INV-1', 'TRV', 'HR', 'Total Travel : 1.5 hrs', 60, 1, NULL), " +
                         "(2, 'INV-1', 'LAB', 'HR', 'Total Labor : 2 hrs', 90, 1, NULL), " +
                         "(3, 'INV-1', 'DRUM', 'EA', '        Serial #: SN1', 0, 0, 7), " +
                         "(4, 'INV-2', 'BLK', 'EA', 'Copies', 25, 1, NULL), " +
                         "(5, 'INV-2', 'PAPER', 'BOX', 'Parts Used at this Service Call\r\nA4\r\npaper', 9, 0, NULL), " +
                         "(6, 'INV-3', 'X', 'EA', 'x', 1, 0, NULL), (7, 'INV-4', 'X', 'EA', 'x', 1, 0, NULL), (8, 'INV-5', 'X', 'EA', 'x', 1, 0, NULL)",
                         "INSERT INTO tblInvoiceLineItemDetail (lngLineNumber, strSerialNumber, dblQuantity, dblCost, strWarehouseID) VALUES (3, 'SN1', 1, 40, 'MAIN')",
                         "INSERT INTO tblInvoiceLineItemTaxDetail (lngLineNumber, strTaxName, dblTaxRate, dblTax) VALUES (2, 'GST', 0.1, 9)",
                         "INSERT INTO tblInvoiceOC (lngOCID, strInvoiceNumber, strDescription, dblAmount) VALUES (1, 'INV-1', 'Freight', 10)",
                         "INSERT INTO tblInvoiceOCTaxDetail (lngOCID, strTaxName, dblTaxRate, dblTax) VALUES (1, 'GST', 0.1, 1)",
                         "INSERT INTO tblServiceTask (strServiceTaskNumber, strInvoiceNumber) VALUES ('ST-9', 'INV-1')",
                         "INSERT INTO tblServiceEquipment (lngSEID, strLocation) VALUES (7, 'Front office')");

                Assert.Equal(0, run.Run());

                string[] lines = run.Csv("invoices");
                Assert.Equal(sHeader, lines[0]);
                // The head fields are invoice number, type, bill-to, the customer's CompanyName,
                // the date as yyyyMMdd, PO, an empty OrderSource, terms, empty salesman and
                // ship-via, and comments. The trailing comma plus each line's leading comma leave
                // SalesOrderNo empty.
                string sHead1 = "INV-1,SB,C1,Acme Office,20260305,PO77,,NET30,,," + ("Call back|after lunch" + new string('x', 400)).Substring(0, 300) + ",";
                string sHead2 = "INV-2,PB,C1,Acme Office,20260306,,,NET30,,,,";
                // Item codes TRV, LAB and BLK come out as TRAVEL, LABOUR and COPYBLOCK, while DRUM
                // and PAPER pass unchanged, and descriptions are quoted. PAPER loses its "Parts
                // Used at this Service Call" line and joins the rest with "|". Only LAB carries
                // GST 9, and only DRUM gets serial SN1, quantity 1, cost 40, warehouse MAIN and
                // the equipment's location. Freight 10 with GST 1 and task ST-9 repeat on each
                // INV-1 line.
                Assert.Equal(new[]
                {
                    sHead1 + ",TRAVEL,HR,\"Total Travel : 1.5 hrs\",False,,,,60,,,,,,Freight,10,GST,0.1,1,C1,ST-9,,,,,",
                    sHead1 + ",LABOUR,HR,\"Total Labor : 2 hrs\",False,,,,90,,,GST,0.1,9,Freight,10,GST,0.1,1,C1,ST-9,,,,,",
                    sHead1 + ",DRUM,EA,\"        Serial #: SN1\",False,SN1,1,40,0,,,,,,Freight,10,GST,0.1,1,C1,ST-9,MAIN,Front office,,,",
                    sHead2 + ",COPYBLOCK,EA,\"Copies\",False,,,,25,,,,,,,,,,,C1,,,,,,",
                    sHead2 + ",PAPER,BOX,\"A4|paper\",False,,,,9,,,,,,,,,,,C1,,,,,,",
                }, lines.Skip(1));
                // INV-4 was flagged before the run. INV-3 and INV-5 stay unflagged because they
                // were not written.
                Assert.Equal("INV-1,INV-2,INV-4", run.Scalar("SELECT GROUP_CONCAT(strInvoiceNumber ORDER BY strInvoiceNumber) FROM tblInvoice WHERE ysnExported = 1"));
                // The count is of the two written invoices, not their five lines.
                Assert.Contains("Processed 2 invoices.", run.Log());
            }
        }
    }
}
