using Xunit;

namespace MS_ExportGen.Tests
{
    public class OthersExportTests
    {
        const string sCustomerHeader = "CustomerID,CustomerName,TypeCustomer,Address1,Address2,City,State,ZipCode,Country,TaxGroup,RegionName,Phone,OtherPhone,Fax,Email,Contact,BillToID,BAddress1,BAddress2,BCity,BState,BZipCode,BCountry,BTaxGroup,RegionName,Inactive,STerms,Discount,CreditLimit,DueDays,QtyPricing,CreditHold,HeldBy,HeldDate,LabourSurcharge,TravelSurcharge,Exported";

        [Fact]
        public void BulkCustomersWritesTheNewCustomerAndFlagsIt()
        {
            using (ExportRun run = new ExportRun())
            {
                run.Exec("INSERT INTO tblCustomers (CustomerID, CompanyName, City, State, ysnExported) VALUES ('C1', 'Acme Office', 'Perth', 'WA', 0), ('C2', 'Old Co', 'Perth', 'WA', 1)",
                         "INSERT INTO tblBillTo (CustomerID, BillToID) VALUES ('C1', 'C1'), ('C2', 'C2')");

                Assert.Equal(0, run.Run());

                string[] lines = run.Csv("customers");
                Assert.Equal(new[] { sCustomerHeader, "C1,Acme Office,,,,Perth,WA,,,,,,,,,,C1,,,Perth,WA,,,,,False,,,,,False,False,,,,,False" }, lines);
                Assert.Equal("True", run.Scalar("SELECT ysnExported FROM tblCustomers WHERE CustomerID = 'C1'"));
            }
        }
    }
}
