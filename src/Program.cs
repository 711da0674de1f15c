/*
 * Exports invoices, purchase orders, customers, inventory and suppliers from an OleDb database to
 * timestamped CSV files, then marks the exported records in the database. Main opens the
 * connection, resolves the log and output paths with getPaths, and reads the package setting into
 * isUsingNetSuite. It then runs the manual queue from GenFilter.index and the bulk export calls,
 * which all share one DataSetFilter. Each non-empty table is written by its createOutputFile_*
 * method, and only after that write succeeds does the matching UpdateExportFlag* method set
 * ysnExported for rows whose ysnNew* flag is true. The static paths and package flag are shared
 * state, so getPaths and setAccountingPackage must run before any logging or file step.
 */
using System;
using System.IO;
using System.Linq;

using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;


using System.Windows.Forms;

namespace MS_ExportGen
{
    /// <summary>
    /// Holds the run's settings in static members, so a process uses one set of paths and one
    /// package choice for the whole run.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Stamped once, when the class is initialized, in yyMMddHHmmss form, so every log line of
        /// a run goes to the same file; WriteToLog joins it to sLogPath with a backslash.
        /// </summary>
        public static string sLogFileName = "MSExportGen_" + System.DateTime.Now.ToString("yyMMddHHmmss") + ".txt";

        /// <summary>
        /// Folder of the running executable with no trailing backslash, which is why the queue file
        /// path adds @"\".
        /// </summary>
        public static string sInstallDir { get; set; }
        /// <summary>
        /// Set by getPaths: lowercased, with one trailing backslash removed, or "C:" when the
        /// setting is empty.
        /// </summary>
        public static string sLogPath { get; set; }

        /// <summary>
        /// Full CSV paths, one per record kind, built by getPaths from the configured name cut
        /// before its first ".csv", plus "_" and a yyyyMMddHHmmss stamp; each createOutputFile_*
        /// method overwrites its own path.
        /// </summary>
        public static string sOutputFileDir_Invoices { get; set; }
        public static string sOutputFileDir_PO { get; set; }
        public static string sOutputFileDir_Customer { get; set; }
        public static string sOutputFileDir_Inventory { get; set; }
        public static string sOutputFileDir_Supplier { get; set; }

        /// <summary>
        /// True only when strPackage reads NETSUITE in any letter case. It selects the NetSuite
        /// manual invoice export and file layout, skips the bulk invoice and PO pass, and makes the
        /// PO, customer, inventory and supplier files quote every value.
        /// </summary>
        public static bool isUsingNetSuite { get; set; }

        /// <summary>
        /// Any exception, including one rethrown by WriteToLog, is caught at the end and rethrown
        /// as a new exception that keeps only the message, prefixed with the method name.
        /// </summary>
        static void Main(string[] args)
        {
            try
            {
                OleDbConnection dbConn = null;
                string sMSG = "";
                string sRecordKey = "";

                sInstallDir = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
                
                // Called with the install folder before ConnectionString is read on the next line,
                // so these two steps must keep this order.
                DatabaseHelper.getUserConnectionString(sInstallDir);
                dbConn = new OleDbConnection(DatabaseHelper.ConnectionString);
                dbConn.Open();


                // getPaths keeps checking after a bad name, so every setup error is printed before
                // it returns false.
                bool bResult = getPaths();
                if (bResult == false)
                {
                    // The failure goes to the console, and ReadLine waits for Enter so the message
                    // stays visible before the connection is closed and Main returns.
                    Console.WriteLine("There are setup errors.  Unable to continue.");
                    Console.ReadLine();
                    dbConn.Close();
                    dbConn.Dispose();
                    return;
                }

                // Must follow getPaths and come before both export passes and the file step, since
                // all of them branch on isUsingNetSuite; if reading strPackage throws, the
                // rethrown exception ends the run through Main's catch.
                setAccountingPackage();
                

                // The same data set is handed to every export call and then read by the file step,
                // so each record kind gets at most one output file per run.
                DataSetFilter dsTransactions = new DataSetFilter();

                //do manual transactions first
                WriteToLog("Checking for manual transactions...");
                if (File.Exists(sInstallDir + @"\GenFilter.index"))
                {
                    // ReadXml loads the queue into tblFilter as P1/P2 rows; because of the Exists
                    // check, a missing queue file skips the whole manual pass.
                    using (FileStream fs = new FileStream(sInstallDir + @"\GenFilter.index", FileMode.Open))
                    {
                        dsTransactions.ReadXml(fs);
                        fs.Close();
                    }
                    // The queue file is removed once read and before any entry is processed, so an
                    // entry that fails below is only logged and is not kept in the file for a
                    // later run.
                    File.Delete(sInstallDir + @"\GenFilter.index");

                    // P1 holds the record type code (I, P, CUST, ITEM, SUP) and P2 holds the
                    // record key. An unknown code matches no branch, so sMSG stays empty and the
                    // entry is logged as an error.
                    for (int i = 0; i < dsTransactions.tblFilter.Count; i++)
                    {
                        // Reset for each entry so that an unknown P1 code, which assigns nothing,
                        // cannot inherit the previous entry's "0" and be logged as added.
                        sMSG = "";
                        sRecordKey = dsTransactions.tblFilter[i].P2.ToString();
                        if (dsTransactions.tblFilter[i].P1.ToString().Equals("I"))
                        {
                            WriteToLog(string.Format("Processing Invoice: {0}", sRecordKey));

                            // Only the invoice entry has a NetSuite variant; PO, customer,
                            // inventory and supplier entries use one export whatever the package.
                            if (!isUsingNetSuite)
                                sMSG = Invoice.exportSingleInvoice(dbConn, dsTransactions, sRecordKey);
                            else
                                sMSG = Invoice.exportSingleInvoice_NetSuite(dbConn, dsTransactions, sRecordKey);

                        }
                        else if (dsTransactions.tblFilter[i].P1.ToString().Equals("P"))
                        {
                            WriteToLog(string.Format("Processing Purchase Order: {0}", sRecordKey));
                            sMSG = PurchaseOrderExport.exportSinglePO(dbConn, dsTransactions, sRecordKey);
                        }
                        else if (dsTransactions.tblFilter[i].P1.ToString().Equals("CUST"))
                        {                                                        
                            WriteToLog(string.Format("Processing Customer: {0}", sRecordKey));
                            sMSG = Others.exportSingleCustomer(dbConn, dsTransactions, sRecordKey);

                        }
                        else if (dsTransactions.tblFilter[i].P1.ToString().Equals("ITEM"))
                        {
                            WriteToLog(string.Format("Processing Inventory: {0}", sRecordKey));
                            sMSG = Others.exportSingleInventory(dbConn, dsTransactions, sRecordKey);
                        }
                        else if (dsTransactions.tblFilter[i].P1.ToString().Equals("SUP"))
                        {
                            WriteToLog(string.Format("Processing Supplier: {0}", sRecordKey));
                            sMSG = Others.exportSingleSupplier(dbConn, dsTransactions, sRecordKey);
                        }

                        
                        // Only the exact string "0" counts as success; any other value, including
                        // the empty string left by an unknown code, is logged as an error with the
                        // record key.
                        if (sMSG == "0")
                        {
                            WriteToLog(string.Format("Transaction: {0} has been manually added.", sRecordKey));
                        }
                        else
                        {
                            WriteToLog(string.Format("There was an error manually adding Transaction: {0}", sRecordKey));
                        }
                        
                    }

                }


                
                // The bulk invoice and PO pass runs only when not on NetSuite, while customers,
                // inventory and suppliers always run. None of the bulk results are checked; the
                // file step depends only on what the tables hold.
                if (!isUsingNetSuite)
                {
                    WriteToLog("Checking for new transactions...");
                    sMSG = Invoice.exportAllInvoices(dbConn, dsTransactions);
                    sMSG = PurchaseOrderExport.exportAllPOs(dbConn, dsTransactions);
                }

                WriteToLog("Checking for new customers...");
                Others.exportAllCustomers(dbConn, dsTransactions);
                WriteToLog("Checking for new inventory...");
                Others.exportAllInventory(dbConn, dsTransactions);
                WriteToLog("Checking for new suppliers...");
                Others.exportAllSuppliers(dbConn, dsTransactions);


                // The tables may hold rows from both the manual pass and the bulk pass. Only rows
                // whose ysnNew* column is true are counted here and flagged once their file is
                // written.
                if (dsTransactions.tblInvoice.Rows.Count > 0)
                {
                    // Select returns an array taken before the file is written; a row whose flag
                    // is false or DBNull does not match the filter, so it goes into the file but
                    // never gets ysnExported set here.
                    DataRow[] foundRows = dsTransactions.tblInvoice.Select("ysnNewInvoice=true");
                    WriteToLog(string.Format("Processed {0} invoices.", foundRows.Length));

                    // Both layouts write to sOutputFileDir_Invoices: the standard one with 37
                    // columns, the NetSuite one with 35.
                    if (!isUsingNetSuite)
                        bResult = createOutputFile_Invoice(dsTransactions, dbConn);
                    else
                    {
                        bResult = createOutputFile_InvoiceNetSuite(dsTransactions, dbConn);
                    }

                    // Flags are set only when the file was written, using the rows selected
                    // before the file step.
                    if (bResult)
                        UpdateExportFlagInvoice(dsTransactions, dbConn, foundRows);
                }

                if (dsTransactions.tblPO.Rows.Count > 0)
                {
                    // A table holding only unflagged rows still gets a file; in that case the
                    // logged count is 0 and no flags are updated.
                    DataRow[] foundRows = dsTransactions.tblPO.Select("ysnNewPO=true");
                    WriteToLog(string.Format("Processed {0} purchase orders.", foundRows.Length));

                    // The PO, customer, inventory and supplier writers check isUsingNetSuite
                    // themselves, quoting values under NetSuite.
                    bResult = createOutputFile_PO(dsTransactions, dbConn);

                    if (bResult)
                        UpdateExportFlagPO(dsTransactions, dbConn, foundRows);
                }

                if (dsTransactions.tblCustomer.Rows.Count > 0)
                {
                    DataRow[] foundRows = dsTransactions.tblCustomer.Select("ysnNewCustomer=true");
                    WriteToLog(string.Format("Processed {0} customers.", foundRows.Length));

                    bResult = createOutputFile_Customer(dsTransactions, dbConn);

                    if (bResult)
                        UpdateExportFlagCustomer(dsTransactions, dbConn, foundRows);
                }

                if (dsTransactions.tblInventory.Rows.Count > 0)
                {
                    DataRow[] foundRows = dsTransactions.tblInventory.Select("ysnNewInventory=true");
                    WriteToLog(string.Format("Processed {0} inventory.", foundRows.Length));

                    bResult = createOutputFile_Inventory(dsTransactions, dbConn);

                    if (bResult)
                        UpdateExportFlagInventory(dsTransactions, dbConn, foundRows);
                }

                if (dsTransactions.tblSupplier.Rows.Count > 0)
                {
                    DataRow[] foundRows = dsTransactions.tblSupplier.Select("ysnNewSupplier=true");
                    WriteToLog(string.Format("Processed {0} supplier.", foundRows.Length));

                    bResult = createOutputFile_Supplier(dsTransactions, dbConn);

                    if (bResult)
                        UpdateExportFlagSupplier(dsTransactions, dbConn, foundRows);
                }

                // Logged only when all five tables are empty; if any table has rows, even
                // unflagged ones, its own count line is logged instead.
                if (dsTransactions.tblInvoice.Rows.Count == 0 && dsTransactions.tblPO.Rows.Count == 0 && dsTransactions.tblCustomer.Rows.Count == 0 && dsTransactions.tblSupplier.Rows.Count == 0 && dsTransactions.tblInventory.Rows.Count == 0)
                {
                    WriteToLog("Processed 0 transactions.");
                }

                dbConn.Close();
                dbConn.Dispose();

            }
            catch (Exception expErr)
            {
                // The caught exception is not attached as an inner exception, so only its message,
                // prefixed with the method name, leaves Main.
                throw new Exception(string.Format("MS_ExportGen.Main(): {0}", expErr.Message));
            }


        }


        /// <summary>
        /// Writes the standard invoice layout: the header, then one line per row of tblInvoice,
        /// flagged or not. Items 1 to 37 are Field1..Field37, and item 38 is ysnNewInvoice, which
        /// iCounter != 38 leaves out. Values are appended unquoted, and a DBNull value appends as
        /// an empty string. Returns false, after logging, only when the file write throws.
        /// </summary>
        static bool createOutputFile_Invoice(DataSetFilter dsTransactions, OleDbConnection dbConn)
        {
            string sHeader = "";
            System.Text.StringBuilder sSB = new System.Text.StringBuilder();
            int iCounter = 1;


            // {0} is filled with ","; this part ends with a comma so the next part continues the
            // same header line, and its 11 names plus the 26 that follow make the 37 columns.
            sHeader = string.Format("InvoiceNumber{0}Type{0}BillTo{0}Name{0}Date{0}CustomerPO{0}OrderSource{0}PaymentTerms{0}Salesman{0}ShippedVia{0}Comments{0}", ",");
            sHeader += string.Format("SalesOrderNo{0}ItemNumber{0}UnitofMeasure{0}Description{0}OnContract{0}SerialNumber{0}Qty{0}Cost{0}Price{0}DiscountDesc{0}DiscRate{0}TaxName{0}TaxRate{0}Tax{0}OtherCharges{0}OCAmt{0}OCTaxName{0}OCTaxRate{0}OCTax{0}ShipTo{0}ServiceCallNumber{0}Warehouse{0}UnitLocation{0}Region{0}GroupType{0}TechNames", ",");
            sSB.Append(sHeader);
            sSB.Append("\r\n");

            //create output for each transaction
            foreach (DataRow dr in dsTransactions.tblInvoice)
            {

                // iCounter is 1-based and reset for every row; the first item is written without a
                // leading comma and each later one with a comma in front.
                iCounter = 1;
                foreach (var item in dr.ItemArray)
                {

                    if (iCounter == 1)
                        sSB.Append(item);
                    else if (iCounter != 38)
                    {
                        sSB.Append("," + item);
                    }

                    iCounter++;
                }

                sSB.Append("\r\n");

            }

            //write to the file
            try
            {
                // WriteAllText creates the file or replaces an existing one at the path built by
                // getPaths.
                System.IO.File.WriteAllText(sOutputFileDir_Invoices, sSB.ToString());
            }
            catch (Exception expErr)
            {
                WriteToLog(string.Format("MS_ExportGen.createOutputFile_Invoice{0}\r\n", expErr.Message));
                return false;
            }


            return true;
        }

        /// <summary>
        /// Writes the NetSuite invoice layout with every value in double quotes. iCounter &lt; 36
        /// keeps items 1 to 35, so Field36, Field37 and the flag at item 38 are left out. For
        /// example, a row whose Field1 is INV1 begins "INV1" with its quotes, and a DBNull value
        /// comes out as two quote marks.
        /// </summary>
        static bool createOutputFile_InvoiceNetSuite(DataSetFilter dsTransactions, OleDbConnection dbConn)
        {
            string sHeader = "";
            System.Text.StringBuilder sSB = new System.Text.StringBuilder();
            int iCounter = 1;


            // Its 11 names plus the 24 on the next line make 35, matching the items kept; this
            // header has ship-to address names where the standard header has tax and other-charge
            // names.
            sHeader = string.Format("InvoiceNumber{0}Type{0}BillTo{0}Name{0}Date{0}CustomerPO{0}OrderSource{0}PaymentTerms{0}Salesman{0}ShippedVia{0}Comments{0}", ",");
            sHeader += string.Format("SalesOrderNo{0}ItemNumber{0}UnitofMeasure{0}Description{0}OnContract{0}SerialNumber{0}Qty{0}Cost{0}Price{0}DiscountDesc{0}DiscRate{0}ShipToName{0}Address1{0}Address2{0}City{0}ZipCode{0}State{0}ShipTo{0}ServiceCallNumber{0}Warehouse{0}UnitLocation{0}Region{0}GroupType{0}TechNames", ",");
            sSB.Append(sHeader);
            sSB.Append("\r\n");

            //create output for each transaction
            foreach (DataRow dr in dsTransactions.tblInvoice)
            {

                iCounter = 1;
                foreach (var item in dr.ItemArray)
                {

                    if (iCounter == 1)
                        sSB.Append(string.Format("\"{0}\"", item));
                    else if (iCounter < 36)
                    {
                        sSB.Append(string.Format(",\"{0}\"", item));
                    }

                    iCounter++;
                }

                sSB.Append("\r\n");

            }

            //write to the file
            try
            {
                System.IO.File.WriteAllText(sOutputFileDir_Invoices, sSB.ToString());
            }
            catch (Exception expErr)
            {
                WriteToLog(string.Format("MS_ExportGen.createOutputFile_InvoiceNetSuite{0}\r\n", expErr.Message));
                return false;
            }


            return true;
        }


        /// <summary>
        /// PO layout: 36 header names for Field1..Field36, with the flag at item 37 skipped by
        /// iCounter != 37. Under NetSuite each value is quoted; otherwise it is written as is. As
        /// with invoices, every row is written whatever its flag.
        /// </summary>
        static bool createOutputFile_PO(DataSetFilter dsTransactions, OleDbConnection dbConn)
        {
            string sHeader = "";
            System.Text.StringBuilder sSB = new System.Text.StringBuilder();
            int iCounter = 1;



            // One line of 36 names, one per data column.
            sHeader = string.Format("PONumber{0}SupplierID{0}Name{0}Warehouse{0}Date{0}OrderedBy{0}PaymentTerm{0}FOB{0}ShippedVia{0}NoticeDate{0}ApprovedBy{0}ApprovedDate{0}Comments{0}SupplierInvoiceNo{0}SupplierInvDate{0}DateReceived{0}Subtotal{0}ItemNumber{0}QtyOrdered{0}UnitofMeasure{0}Cost{0}SupplierPartNo{0}QtyReceived{0}Description{0}DiscDesc{0}DiscRate{0}SerialNumber{0}SerCost{0}TaxName{0}TaxRate{0}Tax{0}OtherCharges{0}OCAmt{0}OCTaxName{0}OCTaxRate{0}OCTax", ",");
            sSB.Append(sHeader);
            sSB.Append("\r\n");

            //create output for each transaction
            foreach (DataRow dr in dsTransactions.tblPO)
            {

                //last column contains ysnNewPO ...which we don't output
                iCounter = 1;
                foreach (var item in dr.ItemArray)
                {

                    if (iCounter == 1)
                    {
                        // The package choice is read from the static flag for each value, so the
                        // first value and the later ones always use the same quoting.
                        if(!isUsingNetSuite)
                            sSB.Append(item);
                        else
                            sSB.Append(string.Format("\"{0}\"", item));
                    }
                    else if (iCounter != 37)
                    {
                        if (!isUsingNetSuite)
                            sSB.Append("," + item);
                        else
                            sSB.Append(string.Format(",\"{0}\"", item));
                    }

                    iCounter++;
                }

                sSB.Append("\r\n");

            }

            //write to the file
            try
            {
                System.IO.File.WriteAllText(sOutputFileDir_PO, sSB.ToString());
            }
            catch (Exception expErr)
            {
                WriteToLog(string.Format("MS_ExportGen.createOutputFile_PO{0}\r\n", expErr.Message));
                return false;
            }


            return true;
        }

        /// <summary>
        /// Customer layout: 37 header names for Field1..Field37, with the flag at item 38 left out.
        /// The header has RegionName twice, after TaxGroup and after BTaxGroup.
        /// </summary>
        static bool createOutputFile_Customer(DataSetFilter dsTransactions, OleDbConnection dbConn)
        {
            string sHeader = "";
            System.Text.StringBuilder sSB = new System.Text.StringBuilder();
            int iCounter = 1;

            sHeader = string.Format("CustomerID{0}CustomerName{0}TypeCustomer{0}Address1{0}Address2{0}City{0}State{0}ZipCode{0}Country{0}TaxGroup{0}RegionName{0}Phone{0}OtherPhone{0}Fax{0}Email{0}Contact{0}BillToID{0}BAddress1{0}BAddress2{0}BCity{0}BState{0}BZipCode{0}BCountry{0}BTaxGroup{0}RegionName{0}Inactive{0}STerms{0}Discount{0}CreditLimit{0}DueDays{0}QtyPricing{0}CreditHold{0}HeldBy{0}HeldDate{0}LabourSurcharge{0}TravelSurcharge{0}Exported", ",");
            sSB.Append(sHeader);
            sSB.Append("\r\n");

            //create output for each transaction
            foreach (DataRow dr in dsTransactions.tblCustomer)
            {

                //last column contains ysnNewCustomer ...which we don't output
                iCounter = 1;
                foreach (var item in dr.ItemArray)
                {

                    if (iCounter == 1)
                    {
                        if (!isUsingNetSuite)
                            sSB.Append(item);
                        else
                            sSB.Append(string.Format("\"{0}\"", item));
                    }
                    else if (iCounter != 38)
                    {
                        if (!isUsingNetSuite)
                            sSB.Append("," + item);
                        else
                            sSB.Append(string.Format(",\"{0}\"", item));
                    }

                    iCounter++;
                }

                sSB.Append("\r\n");

            }

            //write to the file
            try
            {
                System.IO.File.WriteAllText(sOutputFileDir_Customer, sSB.ToString());
            }
            catch (Exception expErr)
            {
                WriteToLog(string.Format("MS_ExportGen.createOutputFile_Customer{0}\r\n", expErr.Message));
                return false;
            }


            return true;

        }

        /// <summary>
        /// Column 15 is left out. The header has 14 names.
        /// </summary>
        static bool createOutputFile_Inventory(DataSetFilter dsTransactions, OleDbConnection dbConn)
        {
            string sHeader = "";
            System.Text.StringBuilder sSB = new System.Text.StringBuilder();
            int iCounter = 1;


            // 14 names for Field1..Field14; the ysnExported name here labels Field13, a different
            // column from the ysnNewInventory flag that is dropped.
            sHeader = string.Format("ItemNumber{0}Description{0}Retail{0}Cost{0}Minimum{0}Reorder{0}UnitMeasure{0}Category{0}Revenue{0}Asset{0}COGS{0}Supplier{0}ysnExported{0}Qty", ",");
            sSB.Append(sHeader);
            sSB.Append("\r\n");

            //create output for each transaction
            foreach (DataRow dr in dsTransactions.tblInventory)
            {

                //last column contains ysnNewInventory ...which we don't output
                iCounter = 1;
                // The flag sits at item 15, after the 14 data fields; under NetSuite each written
                // value is quoted.
                foreach (var item in dr.ItemArray)
                {

                    if (iCounter == 1)
                    {
                        
                        if (!isUsingNetSuite)
                            sSB.Append(item);
                        else
                            sSB.Append(string.Format("\"{0}\"", item));
                    }
                    else if (iCounter != 15)
                    {
                        if (!isUsingNetSuite)
                            sSB.Append("," + item);
                        else
                            sSB.Append(string.Format(",\"{0}\"", item));
                    }

                    iCounter++;
                }

                sSB.Append("\r\n");

            }

            //write to the file
            try
            {
                System.IO.File.WriteAllText(sOutputFileDir_Inventory, sSB.ToString());
            }
            catch (Exception expErr)
            {
                WriteToLog(string.Format("MS_ExportGen.createOutputFile_Inventory{0}\r\n", expErr.Message));
                return false;
            }


            return true;

        }

        /// <summary>
        /// Supplier layout: 22 header names for Field1..Field22, with the flag at item 23 skipped;
        /// quoting follows isUsingNetSuite as in the other writers.
        /// </summary>
        static bool createOutputFile_Supplier(DataSetFilter dsTransactions, OleDbConnection dbConn)
        {
            string sHeader = "";
            System.Text.StringBuilder sSB = new System.Text.StringBuilder();
            int iCounter = 1;

            sHeader = string.Format("SupplierID{0}SupplierName{0}TypeofSupplier{0}Address1{0}Address2{0}City{0}State{0}ZipCode{0}Country{0}Email{0}Terms{0}FedTaxID{0}CustomerNumber{0}TaxGroup{0}Active{0}Phone{0}OtherPhone{0}Fax{0}CreditLimit{0}Attention{0}Exported{0}DueDays", ",");
            sSB.Append(sHeader);
            sSB.Append("\r\n");

            //create output for each transaction
            foreach (DataRow dr in dsTransactions.tblSupplier)
            {

                //last column contains ysnNewSupplier ...which we don't output
                iCounter = 1;
                foreach (var item in dr.ItemArray)
                {

                    if (iCounter == 1)
                    {
                        if (!isUsingNetSuite)
                            sSB.Append(item);
                        else
                            sSB.Append(string.Format("\"{0}\"", item));
                    }

                    else if (iCounter != 23)
                    {
                        if (!isUsingNetSuite)
                            sSB.Append("," + item);
                        else
                            sSB.Append(string.Format(",\"{0}\"", item));
                    }

                    iCounter++;
                }

                sSB.Append("\r\n");

            }

            //write to the file
            try
            {
                System.IO.File.WriteAllText(sOutputFileDir_Supplier, sSB.ToString());
            }
            catch (Exception expErr)
            {
                WriteToLog(string.Format("MS_ExportGen.createOutputFile_Supplier{0}\r\n", expErr.Message));
                return false;
            }


            return true;

        }


        /// <summary>
        /// Returns value unchanged when it has at most maxLength characters, otherwise its first
        /// maxLength characters: ("ABCDEF", 4) gives "ABCD" and ("AB", 4) gives "AB". A null value
        /// throws, and a negative maxLength always reaches Substring and throws.
        /// </summary>
        public static string Truncate(string value, int maxLength)
        {
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        /// <summary>
        /// Reads the log folder and the five export file names from the database and sets the
        /// static paths. A name without ".csv" prints a console error and sets the result to false,
        /// but the remaining names are still read so that all such errors show in one run. Any
        /// exception instead returns false at once, leaving later paths unset.
        /// </summary>
        public static bool getPaths()
        {
            bool bResult = true;

            try
            {
                int idx = 0;
                string sFileName = "";
                // One stamp, taken when getPaths runs, is shared by all five output files; it is a
                // different format from the log file's yyMMddHHmmss stamp.
                string sDate = System.DateTime.Now.ToString("yyyyMMddHHmmss");
                
                //grab log file path
                sLogPath = DatabaseHelper.getDataField2("SELECT strLogFilePath FROM tblOptions").ToLower();
                // An empty setting falls back to "C:" without a backslash; WriteToLog adds the
                // separator, giving a log file in the root of drive C.
                if (string.IsNullOrEmpty(sLogPath))
                    sLogPath = @"C:";
                else
                {
                    // Only one trailing backslash is removed: "d:\logs\" becomes "d:\logs", and
                    // WriteToLog adds one back.
                    if (sLogPath.EndsWith(@"\"))
                        sLogPath = sLogPath.Substring(0, sLogPath.Length - 1);
                }
                

                //grab output path for export
                sFileName = DatabaseHelper.getDataField2("SELECT strExportFile1 FROM tblAccounting_Preferences").ToLower();
                // The whole path was lowercased, so ".CSV" matches too. IndexOf finds the first
                // ".csv" anywhere, so "d:\out\inv.csv" becomes "d:\out\inv_" plus the stamp plus
                // ".csv", and "d:\out\a.csv.old" is cut the same way after "a".
                idx = sFileName.IndexOf(".csv");
                if (idx != -1)
                {
                    sOutputFileDir_Invoices = string.Format("{0}_{1}.csv", sFileName.Substring(0, idx), sDate);
                }
                else
                {
                    Console.WriteLine("Export file for invoices must be a .csv file type");
                    bResult = false;
                }

                //grab output path for export all purchase orders
                sFileName = DatabaseHelper.getDataField2("SELECT strExportFile3 FROM tblAccounting_Preferences").ToLower();
                idx = sFileName.IndexOf(".csv");
                if (idx != -1)
                {
                    sOutputFileDir_PO = string.Format("{0}_{1}.csv", sFileName.Substring(0, idx), sDate);
                }
                else
                {
                    Console.WriteLine("Export file for purchase orders must be a .csv file type");
                    bResult = false;
                }


                // grab output path for export all customers.
                sFileName = DatabaseHelper.getDataField2("SELECT strCustomerExport FROM tblExportPaths").ToLower();
                idx = sFileName.IndexOf(".csv");
                if (idx != -1)
                {
                    sOutputFileDir_Customer = string.Format("{0}_{1}.csv", sFileName.Substring(0, idx), sDate);
                }
                else
                {
                    Console.WriteLine("Export file for customers must be a .csv file type");
                    bResult = false;
                }

                // grab output path for export all inventory.
                sFileName = DatabaseHelper.getDataField2("SELECT strInventoryExport FROM tblExportPaths").ToLower();
                idx = sFileName.IndexOf(".csv");
                if (idx != -1)
                {
                    sOutputFileDir_Inventory = string.Format("{0}_{1}.csv", sFileName.Substring(0, idx), sDate);
                }
                else
                {
                    Console.WriteLine("Export file for inventory must be a .csv file type");
                    bResult = false;
                }

                // grab output path for export all supplier.
                sFileName = DatabaseHelper.getDataField2("SELECT strSupplierExport FROM tblExportPaths").ToLower();
                idx = sFileName.IndexOf(".csv");
                if (idx != -1)
                {
                    sOutputFileDir_Supplier = string.Format("{0}_{1}.csv", sFileName.Substring(0, idx), sDate);
                }
                else
                {
                    Console.WriteLine("Export file for suppliers must be a .csv file type");
                    bResult = false;
                }


            }
            catch (Exception)
            {
                // Any exception returns false without printing a console message, so the caller
                // only reports a general setup error.
                return false;
            }

            return bResult;

        }

        /// <summary>
        /// Compares after ToUpper, so "NetSuite" or "netsuite" sets the flag; any other text,
        /// including empty, clears it.
        /// </summary>
        public static void setAccountingPackage()
        {
            try
            {
                string sPackage = DatabaseHelper.getDataField2("SELECT strPackage FROM tblAccounting_Preferences").ToUpper();

                if (sPackage == "NETSUITE")
                    isUsingNetSuite = true;
                else
                    isUsingNetSuite = false;
            }
            catch (Exception expErr)
            {
                throw new Exception(string.Format("MS_ExportGen.setAccountingPackage(): {0}", expErr.Message));
            }

        }

        /// <summary>
        /// Appends one line with the time of day and the message to sLogPath plus "\" plus
        /// sLogFileName, creating the folder if needed. The "\r\n" in the format plus WriteLine's
        /// own line end leave a blank line after each entry. The writer is opened and closed on
        /// every call. A failure to check or create the folder is ignored and the write is still
        /// tried; a failure to write is rethrown with the method name.
        /// </summary>
        public static void WriteToLog(string errorMsg)
        {
            try
            {

                string sFileName = "";


                try
                {
                    if (!System.IO.Directory.Exists(sLogPath))
                    {
                        System.IO.Directory.CreateDirectory(sLogPath);
                    }
                    sFileName = string.Format(@"{0}{1}{2}", sLogPath, @"\", sLogFileName);
                }
                catch
                {
                    sFileName = string.Format(@"{0}{1}{2}", sLogPath, @"\", sLogFileName);
                }
                
                // The true argument appends to an existing log file of that name rather than
                // replacing it.
                TextWriter tw = new StreamWriter(sFileName, true);
                tw.WriteLine(string.Format("{0} - {1}\r\n", System.DateTime.Now.ToLongTimeString(), errorMsg));
                tw.Close();


            }
            catch (Exception expError)
            {
                throw new Exception("MS_ExportGen.WriteToLog(): " + expError.Message);
            }


        }

        /// <summary>
        /// Sets ysnExported=1 in tblInvoice for each selected row, keyed by Field1 as
        /// strInvoiceNumber; a null key is sent as an empty string. The first failing update is
        /// logged and ends the loop, so earlier rows stay updated, later rows are not, and the
        /// caller is not told.
        /// </summary>
        static void UpdateExportFlagInvoice(DataSetFilter dsTransactions, OleDbConnection dbConn, DataRow[] foundRows)
        {
            try
            {
                OleDbCommand cmdInvoice = new OleDbCommand();
                cmdInvoice.Connection = dbConn;

                for (int i = 0; i < foundRows.Length; i++)
                {
                    cmdInvoice.CommandText = "UPDATE tblInvoice SET ysnExported=1 WHERE strInvoiceNumber=?";
                    // OleDb binds "?" placeholders by position and ignores the parameter name;
                    // clearing first keeps exactly one value for the single placeholder on each
                    // pass.
                    cmdInvoice.Parameters.Clear();
                    cmdInvoice.Parameters.AddWithValue("@strInvoiceNumber", foundRows[i].Field<string>("Field1") ?? "");
                    cmdInvoice.ExecuteNonQuery();

                    WriteToLog(string.Format("Exported flag for Invoice {0} has been set to True", foundRows[i].Field<string>("Field1")));
                }
            }
            catch (Exception expErr)
            {
                WriteToLog(string.Format("MS_ExportGen.UpdateExportFlagInvoice{0}\r\n", expErr.Message));
            }
        }

        /// <summary>
        /// Same pattern as the invoice update, against tblPO keyed by strPONumber.
        /// </summary>
        static void UpdateExportFlagPO(DataSetFilter dsTransactions, OleDbConnection dbConn, DataRow[] foundRows)
        {
            try
            {
                OleDbCommand cmdPO = new OleDbCommand();
                cmdPO.Connection = dbConn;

                for (int i = 0; i < foundRows.Length; i++)
                {
                    cmdPO.CommandText = "UPDATE tblPO SET ysnExported=1 WHERE strPONumber=?";
                    cmdPO.Parameters.Clear();
                    cmdPO.Parameters.AddWithValue("@strPONumber", foundRows[i].Field<string>("Field1") ?? "");
                    cmdPO.ExecuteNonQuery();

                    WriteToLog(string.Format("Exported flag for Purchase Order {0} has been set to True", foundRows[i].Field<string>("Field1")));
                }
            }
            catch (Exception expErr)
            {
                WriteToLog(string.Format("MS_ExportGen.UpdateExportFlagPO{0}\r\n", expErr.Message));
            }
        }

        /// <summary>
        /// Same pattern, against tblCustomers keyed by CustomerID, taken from Field1.
        /// </summary>
        static void UpdateExportFlagCustomer(DataSetFilter dsTransactions, OleDbConnection dbConn, DataRow[] foundRows)
        {
            try
            {
                OleDbCommand cmdCustomer = new OleDbCommand();
                cmdCustomer.Connection = dbConn;

                for (int i = 0; i < foundRows.Length; i++)
                {
                    cmdCustomer.CommandText = "UPDATE tblCustomers SET ysnExported=1 WHERE CustomerID=?";
                    cmdCustomer.Parameters.Clear();
                    cmdCustomer.Parameters.AddWithValue("@CustomerID", foundRows[i].Field<string>("Field1") ?? "");
                    cmdCustomer.ExecuteNonQuery();

                    WriteToLog(string.Format("Exported flag for Customer {0} has been set to True", foundRows[i].Field<string>("Field1")));
                }
            }
            catch (Exception expErr)
            {
                WriteToLog(string.Format("MS_ExportGen.UpdateExportFlagCustomer{0}\r\n", expErr.Message));
            }
        }

        /// <summary>
        /// Same pattern, against tblInventory keyed by ItemNumber, taken from Field1.
        /// </summary>
        static void UpdateExportFlagInventory(DataSetFilter dsTransactions, OleDbConnection dbConn, DataRow[] foundRows)
        {
            try
            {
                OleDbCommand cmdInventory = new OleDbCommand();
                cmdInventory.Connection = dbConn;

                for (int i = 0; i < foundRows.Length; i++)
                {
                    cmdInventory.CommandText = "UPDATE tblInventory SET ysnExported=1 WHERE ItemNumber=?";
                    cmdInventory.Parameters.Clear();
                    cmdInventory.Parameters.AddWithValue("@ItemNumber", foundRows[i].Field<string>("Field1") ?? "");
                    cmdInventory.ExecuteNonQuery();

                    WriteToLog(string.Format("Exported flag for Inventory {0} has been set to True", foundRows[i].Field<string>("Field1")));
                }
            }
            catch (Exception expErr)
            {
                WriteToLog(string.Format("MS_ExportGen.UpdateExportFlagInventory{0}\r\n", expErr.Message));
            }
        }

        /// <summary>
        /// Same pattern, against tblSuppliers keyed by SupplierID, taken from Field1.
        /// </summary>
        static void UpdateExportFlagSupplier(DataSetFilter dsTransactions, OleDbConnection dbConn, DataRow[] foundRows)
        {
            try
            {
                OleDbCommand cmdSupplier = new OleDbCommand();
                cmdSupplier.Connection = dbConn;

                for (int i = 0; i < foundRows.Length; i++)
                {
                    cmdSupplier.CommandText = "UPDATE tblSuppliers SET ysnExported=1 WHERE SupplierID=?";
                    cmdSupplier.Parameters.Clear();
                    cmdSupplier.Parameters.AddWithValue("@SupplierID", foundRows[i].Field<string>("Field1") ?? "");
                    cmdSupplier.ExecuteNonQuery();

                    WriteToLog(string.Format("Exported flag for Supplier {0} has been set to True", foundRows[i].Field<string>("Field1")));
                }
            }
            catch (Exception expErr)
            {
                WriteToLog(string.Format("MS_ExportGen.UpdateExportFlagSupplier{0}\r\n", expErr.Message));
            }
        }

        /// <summary>
        /// Returns true only when the given folder exists. Directory.Exists returns false rather
        /// than throwing for null, empty or invalid paths, and the catch returns false for anything
        /// else.
        /// </summary>
        public static bool isRunningAWS(string sClientAWSPath)
        {
            try
            {
                //check for file directory
                if (Directory.Exists(sClientAWSPath))
                {
                    return true;
                }

                return false; 
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
