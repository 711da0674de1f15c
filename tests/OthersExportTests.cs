/*
 * Covers the bulk pass without the NetSuite setting and without a queue file. The export picks up
 * customers, inventory items and suppliers from their tables, writes plain unquoted CSV rows, then
 * flags what it wrote. Each test seeds a few rows, some of which must be left out, then checks the
 * exact file contents and which rows carry the flag afterwards. One test breaks the customer
 * output path to show that a failed write is logged while the run still returns 0 and the rows
 * stay unflagged.
 */
using Xunit;

namespace MS_ExportGen.Tests
{
    public class OthersExportTests
    {
        /// <summary>
        /// There are 37 columns. From BillToID on, the address block repeats for the bill-to, so
        /// RegionName appears once per block.
        /// </summary>
        const string sCustomerHeader = "CustomerID,CustomerName,TypeCustomer,Address1,Address2,City,State,ZipCode,Country,TaxGroup,RegionName,Phone,OtherPhone,Fax,Email,Contact,BillToID,BAddress1,BAddress2,BCity,BState,BZipCode,BCountry,BTaxGroup,RegionName,Inactive,STerms,Discount,CreditLimit,DueDays,QtyPricing,CreditHold,HeldBy,HeldDate,LabourSurcharge,TravelSurcharge,Exported";

        [Fact]
        public void BulkCustomersWritesTheNewCustomerAndFlagsIt()
        {
            using (ExportRun run = new ExportRun())
            {
                // C2 is already flagged, so only C1 is expected in the file.
                run.Exec("INSERT INTO tblCustomers (CustomerID, CompanyName, City, State, ysnExported) VALUES ('C1', 'Acme Office', 'Perth', 'WA', 0), ('C2', 'Old Co', 'Perth', 'WA', 1)",
                         "INSERT INTO tblBillTo (CustomerID, BillToID) VALUES ('C1', 'C1'), ('C2', 'C2')");

                Assert.Equal(0, run.Run());

                string[] lines = run.Csv("customers");
                // The Exported column holds the value read before flagging, so it says False
                // although the flag is set by the end of the run.
                Assert.Equal(new[] { sCustomerHeader, "C1,Acme Office,,,,Perth,WA,,,,,,,,,,C1,,,Perth,WA,,,,,False,,,,,False,False,,,,,False" }, lines);
                Assert.Equal("True", run.Scalar("SELECT ysnExported FROM tblCustomers WHERE CustomerID = 'C1'"));
            }
        }

        [Fact]
        public void BulkCustomersStayUnflaggedWhenTheirFileCannotBeWritten()
        {
            using (ExportRun run = new ExportRun())
            {
                // Replacing /out/ with /missing/ in the customer path points the file at a folder
                // the run is expected not to find, so the write fails.
                run.Exec("INSERT INTO tblCustomers (CustomerID, CompanyName) VALUES ('C1', 'Acme Office')",
                         "INSERT INTO tblBillTo (CustomerID, BillToID) VALUES ('C1', 'C1')",
                         "UPDATE tblExportPaths SET strCustomerExport = REPLACE(strCustomerExport, '/out/', '/missing/')");

                Assert.Equal(0, run.Run());

                // The log names the failing method, and the run still exits with 0.
                Assert.Contains("MS_ExportGen.createOutputFile_Customer", run.Log());
                // The flag is left unset when the customer file could not be written.
                Assert.Equal("False", run.Scalar("SELECT ysnExported FROM tblCustomers WHERE CustomerID = 'C1'"));
            }
        }

        [Fact]
        public void BulkCustomersFillTheLookupsLeaveProspectsOutAndCountEachCustomerOnce()
        {
            using (ExportRun run = new ExportRun())
            {
                // P1 is a prospect with its own bill-to row, while B1 exists only as C1's second
                // bill-to.
                run.Exec("INSERT INTO tblStateProvince VALUES ('WA', 'Western Australia')",
                         "INSERT INTO tblTaxGroups VALUES (1, 'GST')",
                         "INSERT INTO tblRegion VALUES ('R1', 'North')",
                         "INSERT INTO tblPaymentTerms VALUES ('NET30', 30)",
                         "INSERT INTO tblCustomers (CustomerID, CompanyName, State, TaxGroupID, strRegionID, strDefaultPaymentTerm, dtmHeldDate, ysnProspect) VALUES " +
                         "('C1', 'Acme Office', 'WA', 1, 'R1', 'NET30', '2026-02-03', 0), ('B1', 'Acme Head Office', 'WA', 1, 'R1', 'NET30', NULL, 0), ('P1', 'Maybe Ltd', 'WA', 1, 'R1', 'NET30', NULL, 1)",
                         "INSERT INTO tblBillTo (CustomerID, BillToID) VALUES ('C1', 'C1'), ('C1', 'B1'), ('P1', 'P1')");

                Assert.Equal(0, run.Run());

                // The lookups turn TaxGroupID 1 into GST and strRegionID R1 into North. State
                // stays the code WA even though tblStateProvince holds a name for it.
                string sC1 = "C1,Acme Office,,,,,WA,,,GST,North,,,,,,";
                // NET30 fills STerms and its 30 days fill DueDays. The held date 2026-02-03 is
                // written here as 20260203.
                string sC1End = ",False,NET30,,,30,False,False,,20260203,,,False";
                // C1 gives one row per bill-to, and the second row takes its bill-to fields from
                // B1's own record. P1 gives no row.
                Assert.Equal(new[] { sCustomerHeader, sC1 + "C1,,,,WA,,,GST,North" + sC1End, sC1 + "B1,,,,WA,,,GST,North" + sC1End }, run.Csv("customers"));
                // Each customer is counted once, not once per written row.
                Assert.Contains("Processed 1 customers.", run.Log());
                Assert.Equal("False", run.Scalar("SELECT ysnExported FROM tblCustomers WHERE CustomerID = 'P1'"));
            }
        }

        [Fact]
        public void BulkInventoryWritesItemsWithAMainProfileAndTheirCategoryAccounts()
        {
            using (ExportRun run = new ExportRun())
            {
                // The accounts with ID 1 line up with category 1 and fill Revenue, Asset and COGS
                // from types R, A and C. The ID 2 row does not appear.
                run.Exec("INSERT INTO tblCategory VALUES (1, 'Paper')",
                         "INSERT INTO tblAccounting_Accounts (ID, Type, AccountNumber) VALUES (1, 'R', '4000'), (1, 'A', '1200'), (1, 'C', '5000'), (2, 'R', '4100')",
                         "INSERT INTO tblInventory (ItemNumber, Description, Retail, Cost, UnitofMeasure, SupplierID, CategoryID, dblQIS) VALUES " +
                         "('PAPER', 'A4 paper', 9.5, 5, 'BOX', 'S1', 1, 40), ('WESTONLY', 'West item', 1, 1, 'EA', 'S1', 1, 1)",
                         "INSERT INTO tblInventoryStockProf VALUES ('PAPER', 'MAIN', 5, 20), ('PAPER', 'WEST', 1, 2), ('WESTONLY', 'WEST', 1, 2)");

                Assert.Equal(0, run.Run());

                // WESTONLY has only a WEST stock profile and gets no row. PAPER takes Minimum and
                // Reorder from its MAIN profile, and its Qty is dblQIS.
                Assert.Equal(new[]
                {
                    "ItemNumber,Description,Retail,Cost,Minimum,Reorder,UnitMeasure,Category,Revenue,Asset,COGS,Supplier,ysnExported,Qty",
                    "PAPER,A4 paper,9.5,5,5,20,BOX,Paper,4000,1200,5000,S1,False,40",
                }, run.Csv("inventory"));
                Assert.Equal("PAPER", run.Scalar("SELECT GROUP_CONCAT(ItemNumber) FROM tblInventory WHERE ysnExported = 1"));
            }
        }

        [Fact]
        public void BulkSuppliersWriteThoseWithATaxGroupAndATerm()
        {
            using (ExportRun run = new ExportRun())
            {
                // S2 has no tax group and must be skipped.
                run.Exec("INSERT INTO tblTaxGroups VALUES (1, 'GST')",
                         "INSERT INTO tblPaymentTerms VALUES ('NET30', 30)",
                         "INSERT INTO tblSuppliers (SupplierID, SupplierName, City, PaymentTerms, lngTaxGroupID, ysnActive) VALUES " +
                         "('S1', 'Paper Co', 'Perth', 'NET30', 1, 1), ('S2', 'No Tax Co', 'Perth', 'NET30', NULL, 1)");

                Assert.Equal(0, run.Run());

                // Terms NET30 also brings DueDays 30 in the last column, tax group 1 becomes GST,
                // and ysnActive 1 is written as True.
                Assert.Equal(new[]
                {
                    "SupplierID,SupplierName,TypeofSupplier,Address1,Address2,City,State,ZipCode,Country,Email,Terms,FedTaxID,CustomerNumber,TaxGroup,Active,Phone,OtherPhone,Fax,CreditLimit,Attention,Exported,DueDays",
                    "S1,Paper Co,,,,Perth,,,,,NET30,,,GST,True,,,,,,False,30",
                }, run.Csv("suppliers"));
                // Only the supplier that was written is flagged.
                Assert.Equal("S1", run.Scalar("SELECT GROUP_CONCAT(SupplierID) FROM tblSuppliers WHERE ysnExported = 1"));
            }
        }
    }
}
