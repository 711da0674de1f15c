/*
 * Seeds a warehouse, a supplier and four purchase orders, of which only the open, unexported PO-1
 * and PO-2 should be written. It runs the program and compares the whole pos CSV, header included.
 * PO-1 fills each column through its discount, serial, tax and other-charge rows, and PO-2 shows
 * how empty strings and null dates come out.
 */
using Xunit;

namespace MS_ExportGen.Tests
{
    public class PurchaseOrderExportTests
    {
        const string sHeader = "PONumber,SupplierID,Name,Warehouse,Date,OrderedBy,PaymentTerm,FOB,ShippedVia,NoticeDate,ApprovedBy,ApprovedDate,Comments,SupplierInvoiceNo,SupplierInvDate,DateReceived,Subtotal,ItemNumber,QtyOrdered,UnitofMeasure,Cost,SupplierPartNo,QtyReceived,Description,DiscDesc,DiscRate,SerialNumber,SerCost,TaxName,TaxRate,Tax,OtherCharges,OCAmt,OCTaxName,OCTaxRate,OCTax";

        [Fact]
        public void BulkPurchaseOrdersWriteEachOpenOrderColumnForColumn()
        {
            using (ExportRun run = new ExportRun())
            {
                // INSERTs with no column list rely on the column order in src/schema.sql. PO-3 is
                // already received and PO-4 already exported, the two cases expected to be
                // skipped.
                run.Exec("INSERT INTO tblWarehouses VALUES ('MAIN', 'Main Store')",
                         "INSERT INTO tblSuppliers (SupplierID, SupplierName) VALUES ('S1', 'Paper Co')",
                         "INSERT INTO tblPO (strPONumber, strSupplierID, strWarehouseID, dtmDate, strOrderedBy, strPaymentTerms, strFOB, strShippedVia, dtmNoticeDate, strApprovedBy, dtmApprovedDate, memComments, strSupplierInvoiceNumber, dtmSupplierInvoiceDate, dtmDateReceived, dblSubTotal, ysnReceived, ysnExported) VALUES " +
                         "('PO-1', 'S1', 'MAIN', '2026-04-01', 'Jo', 'NET30', 'Origin', 'Courier', '2026-04-02', 'Sam', '2026-04-03', 'Rush\r\norder', 'SINV-1', '2026-04-10', '2026-04-11', 100, 0, 0), " +
                         "('PO-2', 'S1', 'MAIN', '2026-04-05', 'Jo', '', '', '', NULL, '', NULL, NULL, '', NULL, NULL, 20, 0, 0), " +
                         "('PO-3', 'S1', 'MAIN', '2026-04-05', '', '', '', '', NULL, '', NULL, NULL, '', NULL, NULL, 1, 1, 0), " +
                         "('PO-4', 'S1', 'MAIN', '2026-04-05', '', '', '', '', NULL, '', NULL, NULL, '', NULL, NULL, 1, 0, 1)",
                         "INSERT INTO tblPOLineItem VALUES (1, 'PO-1', 'PAPER', 10, 'BOX', 5, 'SP-1', 0, 'A4 paper'), (2, 'PO-2', 'TONER', 1, 'EA', 20, 'SP-2', 0, 'Toner'), " +
                         "(3, 'PO-3', 'X', 1, 'EA', 1, '', 0, 'x'), (4, 'PO-4', 'X', 1, 'EA', 1, '', 0, 'x')",
                         "INSERT INTO tblPOLineItemDiscount VALUES (1, 'Promo', 0.05)",
                         "INSERT INTO tblPOLineItemSerialized VALUES (1, 'SER1', 5)",
                         "INSERT INTO tblPOLineItemTaxDetail VALUES (1, 'GST', 0.1, 0.5)",
                         "INSERT INTO tblPOOC VALUES (1, 'PO-1', 'Freight', 7)",
                         "INSERT INTO tblPOOCTaxDetail VALUES (1, 'GST', 0.1, 0.7)");

                Assert.Equal(0, run.Run());

                // Dates come out as yyyyMMdd, the CR LF in PO-1's comments as "|", and PO-2's null
                // dates and missing detail rows as empty fields, giving 36 columns in each row.
                Assert.Equal(new[]
                {
                    sHeader,
                    "PO-1,S1,Paper Co,MAIN,20260401,Jo,NET30,Origin,Courier,20260402,Sam,20260403,Rush|order,SINV-1,20260410,20260411,100,PAPER,10,BOX,5,SP-1,0,A4 paper,Promo,0.05,SER1,5,GST,0.1,0.5,Freight,7,GST,0.1,0.7",
                    "PO-2,S1,Paper Co,MAIN,20260405,Jo,,,,,,,,,,,20,TONER,1,EA,20,SP-2,0,Toner,,,,,,,,,,,,",
                }, run.Csv("pos"));
                // PO-4 was flagged before the run and PO-3 stays unflagged, so the run flags just
                // the two orders it wrote.
                Assert.Equal("PO-1,PO-2,PO-4", run.Scalar("SELECT GROUP_CONCAT(strPONumber ORDER BY strPONumber) FROM tblPO WHERE ysnExported = 1"));
                Assert.Contains("Processed 2 purchase orders.", run.Log());
            }
        }
    }
}
