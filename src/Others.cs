/*
 * Reads customer, inventory and supplier records from an OLE DB database and appends them to the
 * tblCustomer, tblInventory and tblSupplier tables of a DataSetFilter, one row per result row,
 * with each value stored as text in a numbered FieldN column. The Single methods bind one ID to a
 * positional ? parameter. The All methods select only records whose ysnExported is 0, and they
 * skip any record whose ID already appears in the P2 column of tblFilter. No state is kept between
 * calls: the only shared state is the dataset passed in, which these methods append to and, in the
 * All variants, also read through tblFilter. Each method returns "0" on success; if any exception
 * occurs it logs the message and SQL through Program.WriteToLog and returns "MSError".
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;

namespace MS_ExportGen
{
    /// <summary>
    /// Static methods only; the caller provides an open connection and the dataset, and the class
    /// keeps no fields of its own.
    /// </summary>
    public static class Others
    {
        //*****************************************************************************
        //	exportSingleCustomer - Export Single Customer
        //*****************************************************************************
        public static string exportSingleCustomer(OleDbConnection dbConn, DataSetFilter dsTransactions, string sCustomerID)
        {
            // Declared outside the try so the catch can log the statement being run; it is still
            // "" if the failure happens before the SQL is assigned, for example inside
            // GetDateFormat.
            string sSQL = "";

            try
            {
                // Starts empty, so the first row read always counts as a new customer unless its
                // CustomerID is itself empty.
                string sLastCustomerID = "";
                string sDateFormat = "";
                bool ysnNewCustomer = true;
                OleDbCommand cmdDB = new OleDbCommand();

                cmdDB.Connection = dbConn;

                // Read once before the loop; it is used only to format dtmHeldDate into Field34.
                sDateFormat = DatabaseHelper.GetDateFormat();

                OleDbDataReader dR;
                DateTime dtDatePopulate = DateTime.MinValue;

                // The first tblCustomers is the customer being exported, and tblCustomers_1 is its
                // bill-to customer, reached through tblBillTo; the B-prefixed aliases come from
                // that bill-to record. The INNER JOIN on tblBillTo drops a customer that has no
                // bill-to entry and gives one row per entry when there are several. The state, tax
                // group, region and payment term joins are outer joins, so a missing match yields
                // DBNull, which ToString later turns into "".
                sSQL = "SELECT tblCustomers.*, tblStateProvince.SPName AS StateLong, tblBillTo.BillToID,  tblCustomers_1.CompanyName AS BCompanyName, tblCustomers_1.TypeofCustomer AS BTypeofCustomer, tblCustomers_1.Address1 AS BAddress1, tblCustomers_1.Address2 AS BAddress2, tblCustomers_1.City AS BCity, tblCustomers_1.State AS BState, tblStateProvince_1.SPName AS BStateLong, tblCustomers_1.ZipCode AS BZipCode, tblCustomers_1.Country AS BCountry, tblTaxGroups_1.GroupCode AS BTaxGroup, tblTaxGroups.GroupCode, tblPaymentTerms.sngNumDays, tblRegion_1.strRegionName AS BRegionName, tblRegion.strRegionName, tblCustomers_1.Phone AS BPhone, tblCustomers_1.Fax AS BFax, tblCustomers_1.OtherPhone AS BOtherPhone, tblCustomers_1.strAttention AS BContact, tblCustomers_1.Comments AS BComments, tblCustomers_1.CreditLimit AS BCreditLimit, tblCustomers_1.strDefaultPaymentTerm AS BPTerm, tblCustomers_1.Active AS BActive FROM tblPaymentTerms RIGHT JOIN (tblRegion RIGHT JOIN (tblTaxGroups RIGHT JOIN ((tblStateProvince RIGHT JOIN tblCustomers ON tblStateProvince.Abbreviation = tblCustomers.State) INNER JOIN ((((tblBillTo INNER JOIN tblCustomers AS tblCustomers_1 ON tblBillTo.BillToID = tblCustomers_1.CustomerID) LEFT JOIN tblTaxGroups AS tblTaxGroups_1 ON tblCustomers_1.TaxGroupID = tblTaxGroups_1.GroupID) LEFT JOIN tblRegion AS tblRegion_1 ON tblCustomers_1.strRegionID = tblRegion_1.strRegionID) LEFT JOIN tblStateProvince AS tblStateProvince_1 ON tblCustomers_1.State = tblStateProvince_1.Abbreviation) ON tblCustomers.CustomerID = tblBillTo.CustomerID) ON tblTaxGroups.GroupID = tblCustomers.TaxGroupID) ON tblRegion.strRegionID = tblCustomers.strRegionID) ON tblPaymentTerms.PaymentTerm = tblCustomers.strDefaultPaymentTerm ";
                // OLE DB matches ? placeholders by position, not by name, so the parameter added
                // below must stay the only one and in this order.
                sSQL = sSQL + "WHERE ((tblCustomers.CustomerID)=?) ";

                cmdDB.CommandText = sSQL;
                // A null ID is bound as "", which matches only a customer whose CustomerID is
                // empty; in that case the method adds no rows and still returns "0".
                cmdDB.Parameters.AddWithValue("@CustomerID", sCustomerID ?? "");
                dR = cmdDB.ExecuteReader();

                // Every row here shares the requested CustomerID, so only the first row gets
                // ysnNewCustomer true. For example, a customer with two bill-to entries yields two
                // rows flagged true and then false.
                while (dR.Read())
                {
                    // The flag is true whenever this row's CustomerID differs from sLastCustomerID.
                    if (sLastCustomerID != dR["CustomerID"].ToString())
                    {
                        ysnNewCustomer = true;
                    }
                    else
                    {
                        ysnNewCustomer = false;
                    }
                    sLastCustomerID = dR["CustomerID"].ToString();

                    DataSetFilter.tblCustomerRow newRow = dsTransactions.tblCustomer.NewtblCustomerRow();

                    // Takes the requested ID from the argument rather than from the column; the
                    // WHERE clause makes the two refer to the same customer.
                    newRow["Field1"] = sCustomerID;
                    // Every value goes through ToString, so DBNull becomes "", booleans become
                    // "True" or "False", and numbers use the current culture's format.
                    newRow["Field2"] = dR["CompanyName"].ToString();
                    newRow["Field3"] = dR["TypeofCustomer"].ToString();
                    newRow["Field4"] = dR["Address1"].ToString();
                    newRow["Field5"] = dR["Address2"].ToString();
                    newRow["Field6"] = dR["City"].ToString();
                    newRow["Field7"] = dR["State"].ToString();
                    newRow["Field8"] = dR["ZipCode"].ToString();
                    newRow["Field9"] = dR["Country"].ToString();
                    newRow["Field10"] = dR["GroupCode"].ToString();
                    newRow["Field11"] = dR["strRegionName"].ToString();

                    newRow["Field12"] = dR["Phone"].ToString();
                    newRow["Field13"] = dR["OtherPhone"].ToString();
                    newRow["Field14"] = dR["Fax"].ToString();
                    newRow["Field15"] = dR["Email"].ToString();
                    newRow["Field16"] = dR["strAttention"].ToString();
                    // Fields 18 to 25 describe the bill-to customer named by BillToID, not the
                    // customer in Field1.
                    newRow["Field17"] = dR["BillToID"].ToString();

                    newRow["Field18"] = dR["BAddress1"].ToString();
                    newRow["Field19"] = dR["BAddress2"].ToString();
                    newRow["Field20"] = dR["BCity"].ToString();
                    newRow["Field21"] = dR["BState"].ToString();
                    newRow["Field22"] = dR["BZipCode"].ToString();
                    newRow["Field23"] = dR["BCountry"].ToString();
                    newRow["Field24"] = dR["BTaxGroup"].ToString();
                    newRow["Field25"] = dR["BRegionName"].ToString();
                    // These are the exported customer's own Active, payment term and credit
                    // values; the bill-to equivalents (BActive, BPTerm, BCreditLimit) are selected
                    // but not copied.
                    newRow["Field26"] = dR["Active"].ToString();
                    newRow["Field27"] = dR["strDefaultPaymentTerm"].ToString();
                    newRow["Field28"] = dR["DiscountPercent"].ToString();
                    newRow["Field29"] = dR["CreditLimit"].ToString();
                    newRow["Field30"] = dR["sngNumDays"].ToString();
                    newRow["Field31"] = dR["QtyPricing"].ToString();

                    newRow["Field32"] = dR["ysnCreditHold"].ToString();
                    newRow["Field33"] = dR["strHeldBy"].ToString();
                    // A DBNull held date gives "" here, so Field34 is left unset; otherwise the
                    // value is converted to DateTime and written with sDateFormat.
                    if (!string.IsNullOrEmpty(dR["dtmHeldDate"].ToString()))
                    {
                        dtDatePopulate = Convert.ToDateTime(dR["dtmHeldDate"]);
                        newRow["Field34"] = dtDatePopulate.ToString(sDateFormat);
                    }
                    newRow["Field35"] = dR["dblLabourSurcharge"].ToString();
                    newRow["Field36"] = dR["dblTravelSurcharge"].ToString();
                    newRow["Field37"] = dR["ysnExported"].ToString();

                    // Stored as a bool, unlike the FieldN columns, which all receive strings.
                    newRow["ysnNewCustomer"] = ysnNewCustomer;

                    // The row is added at once, so rows added before a later exception stay in the
                    // dataset after "MSError" is returned.
                    dsTransactions.tblCustomer.AddtblCustomerRow(newRow);


                }

                // Closing the reader releases the connection for the caller's next command.
                dR.Close();

                // "0" means the query ran; it is returned even when no row matched.
                return "0";
            }
            catch (Exception e)
            {
                // The log shows the SQL text with its ? placeholder, not the bound ID.
                Program.WriteToLog(string.Format("MS_ExportGen.exportSingleCustomer(): {0} {1}\r\n", e.Message, sSQL));
                return "MSError";
            }

        }

        //*****************************************************************************
        //	exportAllCustomers - Export All Customers
        //*****************************************************************************
        public static string exportAllCustomers(OleDbConnection dbConn, DataSetFilter dsTransactions)
        {
            // Kept outside the try so the catch can include the statement in the log.
            string sSQL = "";

            try
            {
                // Compared only with the last customer actually added, because skipped rows do not
                // update it.
                string sLastCustomerID = "";
                string sDateFormat = "";
                bool ysnNewCustomer = true;
                OleDbCommand cmdDB = new OleDbCommand();

                cmdDB.Connection = dbConn;

                // Fetched once; used only for dtmHeldDate.
                sDateFormat = DatabaseHelper.GetDateFormat();

                OleDbDataReader dR;
                DateTime dtDatePopulate = DateTime.MinValue;

                // Same joins as the single-customer query, but instead of filtering on one ID it
                // takes every customer not yet exported and not marked as a prospect.
                sSQL = "SELECT tblCustomers.*, tblStateProvince.SPName AS StateLong, tblBillTo.BillToID,  tblCustomers_1.CompanyName AS BCompanyName, tblCustomers_1.TypeofCustomer AS BTypeofCustomer, tblCustomers_1.Address1 AS BAddress1, tblCustomers_1.Address2 AS BAddress2, tblCustomers_1.City AS BCity, tblCustomers_1.State AS BState, tblStateProvince_1.SPName AS BStateLong, tblCustomers_1.ZipCode AS BZipCode, tblCustomers_1.Country AS BCountry, tblTaxGroups_1.GroupCode AS BTaxGroup, tblTaxGroups.GroupCode, tblPaymentTerms.sngNumDays, tblRegion_1.strRegionName AS BRegionName, tblRegion.strRegionName, tblCustomers_1.Phone AS BPhone, tblCustomers_1.Fax AS BFax, tblCustomers_1.OtherPhone AS BOtherPhone, tblCustomers_1.strAttention AS BContact, tblCustomers_1.Comments AS BComments, tblCustomers_1.CreditLimit AS BCreditLimit, tblCustomers_1.strDefaultPaymentTerm AS BPTerm, tblCustomers_1.Active AS BActive FROM tblPaymentTerms RIGHT JOIN (tblRegion RIGHT JOIN (tblTaxGroups RIGHT JOIN ((tblStateProvince RIGHT JOIN tblCustomers ON tblStateProvince.Abbreviation = tblCustomers.State) INNER JOIN ((((tblBillTo INNER JOIN tblCustomers AS tblCustomers_1 ON tblBillTo.BillToID = tblCustomers_1.CustomerID) LEFT JOIN tblTaxGroups AS tblTaxGroups_1 ON tblCustomers_1.TaxGroupID = tblTaxGroups_1.GroupID) LEFT JOIN tblRegion AS tblRegion_1 ON tblCustomers_1.strRegionID = tblRegion_1.strRegionID) LEFT JOIN tblStateProvince AS tblStateProvince_1 ON tblCustomers_1.State = tblStateProvince_1.Abbreviation) ON tblCustomers.CustomerID = tblBillTo.CustomerID) ON tblTaxGroups.GroupID = tblCustomers.TaxGroupID) ON tblRegion.strRegionID = tblCustomers.strRegionID) ON tblPaymentTerms.PaymentTerm = tblCustomers.strDefaultPaymentTerm WHERE tblCustomers.ysnExported = 0 AND tblCustomers.ysnProspect = 0";

                cmdDB.CommandText = sSQL;
                // The query has no parameters and no ORDER BY, so row order, and with it the
                // ysnNewCustomer flag, depends on the order the provider returns rows in.
                dR = cmdDB.ExecuteReader();

                while (dR.Read())
                {

                    {
                        // Looks up this CustomerID in the P2 column of tblFilter using a DataTable
                        // filter expression. Single quotes are doubled so the literal stays valid;
                        // for example, O'Neil becomes 'O''Neil'.
                        System.Data.DataRow[] drQueuedCustomers = dsTransactions.tblFilter.Select(string.Format("P2= '{0}'", dR["CustomerID"].ToString().Replace("'", "''")));

                        // An ID already listed in tblFilter is skipped entirely; the empty branch
                        // means no row is added for it.
                        if (drQueuedCustomers.Length > 0)
                        { }
                        else
                        {
                            // The flag is true whenever this row's CustomerID differs from
                            // sLastCustomerID.
                            if (sLastCustomerID != dR["CustomerID"].ToString())
                            {
                                ysnNewCustomer = true;
                            }
                            else
                            {
                                ysnNewCustomer = false;
                            }
                            // Updated only for rows that pass the tblFilter check.
                            sLastCustomerID = dR["CustomerID"].ToString();

                            DataSetFilter.tblCustomerRow newRow = dsTransactions.tblCustomer.NewtblCustomerRow();

                            // Here the ID comes from the result row, because there is no single
                            // requested ID.
                            newRow["Field1"] = dR["CustomerID"].ToString();
                            newRow["Field2"] = dR["CompanyName"].ToString();
                            newRow["Field3"] = dR["TypeofCustomer"].ToString();
                            newRow["Field4"] = dR["Address1"].ToString();
                            newRow["Field5"] = dR["Address2"].ToString();
                            newRow["Field6"] = dR["City"].ToString();
                            newRow["Field7"] = dR["State"].ToString();
                            newRow["Field8"] = dR["ZipCode"].ToString();
                            newRow["Field9"] = dR["Country"].ToString();
                            newRow["Field10"] = dR["GroupCode"].ToString();
                            newRow["Field11"] = dR["strRegionName"].ToString();

                            newRow["Field12"] = dR["Phone"].ToString();
                            newRow["Field13"] = dR["OtherPhone"].ToString();
                            newRow["Field14"] = dR["Fax"].ToString();
                            newRow["Field15"] = dR["Email"].ToString();
                            newRow["Field16"] = dR["strAttention"].ToString();
                            newRow["Field17"] = dR["BillToID"].ToString();

                            newRow["Field18"] = dR["BAddress1"].ToString();
                            newRow["Field19"] = dR["BAddress2"].ToString();
                            newRow["Field20"] = dR["BCity"].ToString();
                            newRow["Field21"] = dR["BState"].ToString();
                            newRow["Field22"] = dR["BZipCode"].ToString();
                            newRow["Field23"] = dR["BCountry"].ToString();
                            newRow["Field24"] = dR["BTaxGroup"].ToString();
                            newRow["Field25"] = dR["BRegionName"].ToString();
                            newRow["Field26"] = dR["Active"].ToString();
                            newRow["Field27"] = dR["strDefaultPaymentTerm"].ToString();
                            newRow["Field28"] = dR["DiscountPercent"].ToString();
                            newRow["Field29"] = dR["CreditLimit"].ToString();
                            newRow["Field30"] = dR["sngNumDays"].ToString();
                            newRow["Field31"] = dR["QtyPricing"].ToString();

                            newRow["Field32"] = dR["ysnCreditHold"].ToString();
                            newRow["Field33"] = dR["strHeldBy"].ToString();
                            // DBNull gives "", which leaves Field34 unset; any other value is
                            // converted to a date and formatted with sDateFormat.
                            if (!string.IsNullOrEmpty(dR["dtmHeldDate"].ToString()))
                            {
                                dtDatePopulate = Convert.ToDateTime(dR["dtmHeldDate"]);
                                newRow["Field34"] = dtDatePopulate.ToString(sDateFormat);
                            }
                            newRow["Field35"] = dR["dblLabourSurcharge"].ToString();
                            newRow["Field36"] = dR["dblTravelSurcharge"].ToString();
                            newRow["Field37"] = dR["ysnExported"].ToString();

                            // Carries the first-row-of-customer marker computed above into the
                            // dataset.
                            newRow["ysnNewCustomer"] = ysnNewCustomer;

                            // Appended immediately; there is no rollback if a later row throws.
                            dsTransactions.tblCustomer.AddtblCustomerRow(newRow);
                        }
                    }

                }

                // Releases the reader so the connection can serve further commands.
                dR.Close();

                // Success is reported whether or not any rows were added.
                return "0";
            }
            catch (Exception e)
            {
                // The message names this method and includes the full SQL that was running.
                Program.WriteToLog(string.Format("MS_ExportGen.exportAllCustomers(): {0} {1}\r\n", e.Message, sSQL));
                return "MSError";
            }

        }

        //*****************************************************************************
        //	exportSingleInventory - Export Single Inventory
        //*****************************************************************************
        public static string exportSingleInventory(OleDbConnection dbConn, DataSetFilter dsTransactions, string ItemNumber)
        {
            // Visible to the catch so a failure can be logged with its SQL.
            string sSQL = "";

            try
            {
                OleDbCommand cmdDB = new OleDbCommand();

                cmdDB.Connection = dbConn;

                // Both joins are INNER, so an item with no stock profile or no category returns
                // nothing. ReorderPoint and ReorderQuantity come from the profile of the MAIN
                // warehouse only.
                sSQL = "SELECT tblInventory.ItemNumber, tblInventory.Description, tblInventory.Retail, tblInventory.Cost, tblInventoryStockProf.ReorderPoint, tblInventory.UnitofMeasure, tblInventory.SupplierID, tblInventory.ysnExported, tblInventory.dblQIS, tblInventoryStockProf.ReorderQuantity, tblCategory.Name, tblInventory.CategoryID FROM tblInventory INNER JOIN tblInventoryStockProf ON tblInventory.ItemNumber = tblInventoryStockProf.ItemNumber INNER JOIN tblCategory ON tblInventory.CategoryID = tblCategory.CategoryID ";
                sSQL = sSQL + "WHERE ((tblInventory.ItemNumber=?) AND (tblInventoryStockProf.WarehouseID = N'MAIN')) ";

                cmdDB.CommandText = sSQL;
                // The single ? is filled by position; a null item number is bound as "".
                cmdDB.Parameters.AddWithValue("@ItemNumber", ItemNumber ?? "");
                OleDbDataReader dR;
                dR = cmdDB.ExecuteReader();

                // Each matching row becomes one inventory row; if the item has more than one MAIN
                // profile row, it appears more than once.
                while (dR.Read())
                {
                    DataSetFilter.tblInventoryRow newRow = dsTransactions.tblInventory.NewtblInventoryRow();

                    // Uses the argument rather than the ItemNumber column.
                    newRow["Field1"] = ItemNumber;
                    newRow["Field2"] = dR["Description"].ToString();
                    newRow["Field3"] = dR["Retail"].ToString();
                    newRow["Field4"] = dR["Cost"].ToString();
                    newRow["Field5"] = dR["ReorderPoint"].ToString();
                    newRow["Field6"] = dR["ReorderQuantity"].ToString();
                    newRow["Field7"] = dR["UnitofMeasure"].ToString();
                    newRow["Field8"] = dR["Name"].ToString();
                    // Fields 9, 10 and 11 each run a separate lookup in tblAccounting_Accounts for
                    // the item's CategoryID, with Type set to R, A and C respectively. The
                    // CategoryID is placed in the SQL text unquoted, so it is compared as a
                    // number, which means three extra queries for every item.
                    newRow["Field9"] = DatabaseHelper.getDataField2(string.Format("SELECT AccountNumber FROM tblAccounting_Accounts WHERE Type = 'R' AND ID ={0}", dR["CategoryID"].ToString()));
                    newRow["Field10"] = DatabaseHelper.getDataField2(string.Format("SELECT AccountNumber FROM tblAccounting_Accounts WHERE Type = 'A' AND ID ={0}", dR["CategoryID"].ToString()));
                    newRow["Field11"] = DatabaseHelper.getDataField2(string.Format("SELECT AccountNumber FROM tblAccounting_Accounts WHERE Type = 'C' AND ID ={0}", dR["CategoryID"].ToString()));
                    newRow["Field12"] = dR["SupplierID"].ToString();
                    newRow["Field13"] = dR["ysnExported"].ToString();
                    newRow["Field14"] = dR["dblQIS"].ToString();

                    // Always true, because each item is expected to produce a single row rather
                    // than a group.
                    newRow["ysnNewInventory"] = true;

                    dsTransactions.tblInventory.AddtblInventoryRow(newRow);
                }

                // Closes the reader after all rows and account lookups are done.
                dR.Close();

                // Returned even when the item was not found.
                return "0";
            }
            catch (Exception e)
            {
                // Logs the SQL with its placeholder, not the item number.
                Program.WriteToLog(string.Format("MS_ExportGen.exportSingleInventory(): {0} {1}\r\n", e.Message, sSQL));
                return "MSError";
            }
        }

        //*****************************************************************************
        //	exportAllInventory - Export All Inventory
        //*****************************************************************************
        public static string exportAllInventory(OleDbConnection dbConn, DataSetFilter dsTransactions)
        {
            // Kept outside the try for logging.
            string sSQL = "";

            try
            {
                OleDbCommand cmdDB = new OleDbCommand();

                cmdDB.Connection = dbConn;

                // Takes every item not yet exported that has a MAIN stock profile and a category;
                // there are no parameters.
                sSQL = "SELECT tblInventory.ItemNumber, tblInventory.Description, tblInventory.Retail, tblInventory.Cost, tblInventoryStockProf.ReorderPoint, tblInventory.UnitofMeasure, tblInventory.SupplierID, tblInventory.ysnExported, tblInventory.dblQIS, tblInventoryStockProf.ReorderQuantity, tblCategory.Name, tblInventory.CategoryID FROM tblInventory INNER JOIN tblInventoryStockProf ON tblInventory.ItemNumber = tblInventoryStockProf.ItemNumber INNER JOIN tblCategory ON tblInventory.CategoryID = tblCategory.CategoryID WHERE ((tblInventoryStockProf.WarehouseID = N'MAIN') AND (tblInventory.ysnExported=0)) ";

                cmdDB.CommandText = sSQL;
                OleDbDataReader dR;
                dR = cmdDB.ExecuteReader();

                while (dR.Read())
                {
                    // Skips items whose number is already in tblFilter.P2, with quotes doubled so
                    // a number such as A'1 is searched as 'A''1'. This is the same P2 column the
                    // customer and supplier methods check.
                    System.Data.DataRow[] drQueuedItems = dsTransactions.tblFilter.Select(string.Format("P2= '{0}'", dR["ItemNumber"].ToString().Replace("'", "''")));

                    // An item already queued is skipped and adds nothing.
                    if (drQueuedItems.Length > 0)
                    { }
                    else
                    {

                        DataSetFilter.tblInventoryRow newRow = dsTransactions.tblInventory.NewtblInventoryRow();

                        // The item number comes from the result row.
                        newRow["Field1"] = dR["ItemNumber"].ToString();
                        newRow["Field2"] = dR["Description"].ToString();
                        newRow["Field3"] = dR["Retail"].ToString();
                        newRow["Field4"] = dR["Cost"].ToString();
                        newRow["Field5"] = dR["ReorderPoint"].ToString();
                        newRow["Field6"] = dR["ReorderQuantity"].ToString();
                        newRow["Field7"] = dR["UnitofMeasure"].ToString();
                        newRow["Field8"] = dR["Name"].ToString();
                        // The three account lookups run only for items that were not skipped, one
                        // query each for Type R, A and C.
                        newRow["Field9"] = DatabaseHelper.getDataField2(string.Format("SELECT AccountNumber FROM tblAccounting_Accounts WHERE Type = 'R' AND ID ={0}", dR["CategoryID"].ToString()));
                        newRow["Field10"] = DatabaseHelper.getDataField2(string.Format("SELECT AccountNumber FROM tblAccounting_Accounts WHERE Type = 'A' AND ID ={0}", dR["CategoryID"].ToString()));
                        newRow["Field11"] = DatabaseHelper.getDataField2(string.Format("SELECT AccountNumber FROM tblAccounting_Accounts WHERE Type = 'C' AND ID ={0}", dR["CategoryID"].ToString()));
                        newRow["Field12"] = dR["SupplierID"].ToString();
                        newRow["Field13"] = dR["ysnExported"].ToString();
                        newRow["Field14"] = dR["dblQIS"].ToString();

                        // Every added item is flagged true; no grouping is done here.
                        newRow["ysnNewInventory"] = true;

                        dsTransactions.tblInventory.AddtblInventoryRow(newRow);
                    }
                }

                // Closes the reader once every row has been processed.
                dR.Close();

                // "0" means no exception occurred, regardless of how many items were added.
                return "0";
            }
            catch (Exception e)
            {
                // The log includes the full SQL statement.
                Program.WriteToLog(string.Format("MS_ExportGen.exportAllInventory(): {0} {1}\r\n", e.Message, sSQL));
                return "MSError";
            }
        }

        //*****************************************************************************
        //	exportSingleSupplier - Export Single Supplier
        //*****************************************************************************
        public static string  exportSingleSupplier(OleDbConnection dbConn, DataSetFilter dsTransactions, string sSupplierID)
        {
            // Available to the catch for the log message.
            string sSQL = "";

            try
            {
                OleDbCommand cmdDB = new OleDbCommand();

                cmdDB.Connection = dbConn;

                // Tax group and payment term are INNER joins, so a supplier whose lngTaxGroupID or
                // PaymentTerms has no match in those tables is not returned. Unlike customers, no
                // state long name is selected.
                sSQL = "SELECT tblSuppliers.SupplierID, tblSuppliers.SupplierName, tblSuppliers.TypeofSupplier, tblSuppliers.Address1, tblSuppliers.Address2, tblSuppliers.City, tblSuppliers.ZipCode, tblSuppliers.Country, tblSuppliers.Email, tblSuppliers.PaymentTerms, tblSuppliers.FedTaxID, tblSuppliers.txtCustomerNumber, tblSuppliers.ysnActive, tblSuppliers.Phone, tblSuppliers.Fax, tblSuppliers.OtherPhone, tblSuppliers.CreditLimit, tblSuppliers.strAttention, tblSuppliers.ysnExported, tblSuppliers.State, tblTaxGroups.GroupCode, tblPaymentTerms.sngNumDays FROM tblSuppliers INNER JOIN tblTaxGroups ON tblSuppliers.lngTaxGroupID = tblTaxGroups.GroupID INNER JOIN tblPaymentTerms ON tblSuppliers.PaymentTerms = tblPaymentTerms.PaymentTerm ";
                sSQL = sSQL + "WHERE ((tblSuppliers.SupplierID)=?) ";

                cmdDB.CommandText = sSQL;
                // A null ID is bound as "" through the single positional placeholder.
                cmdDB.Parameters.AddWithValue("@SupplierID", sSupplierID ?? "");
                OleDbDataReader dR;
                dR = cmdDB.ExecuteReader();

                // Normally at most one row for one supplier; any extra rows come from duplicate
                // matches in the joined tables.
                while (dR.Read())
                {
                    DataSetFilter.tblSupplierRow newRow = dsTransactions.tblSupplier.NewtblSupplierRow();

                    // Unlike the single customer and inventory methods, Field1 comes from the
                    // column, not from the argument.
                    newRow["Field1"] = dR["SupplierID"].ToString();
                    newRow["Field2"] = dR["SupplierName"].ToString();
                    newRow["Field3"] = dR["TypeofSupplier"].ToString();
                    newRow["Field4"] = dR["Address1"].ToString();
                    newRow["Field5"] = dR["Address2"].ToString();
                    newRow["Field6"] = dR["City"].ToString();
                    newRow["Field7"] = dR["State"].ToString();
                    newRow["Field8"] = dR["ZipCode"].ToString();
                    newRow["Field9"] = dR["Country"].ToString();
                    newRow["Field10"] = dR["Email"].ToString();
                    // Field11 holds the payment term text, while Field22 holds its day count from
                    // tblPaymentTerms.
                    newRow["Field11"] = dR["PaymentTerms"].ToString();
                    newRow["Field12"] = dR["FedTaxID"].ToString();
                    newRow["Field13"] = dR["txtCustomerNumber"].ToString();
                    newRow["Field14"] = dR["GroupCode"].ToString();
                    newRow["Field15"] = dR["ysnActive"].ToString();
                    newRow["Field16"] = dR["Phone"].ToString();
                    newRow["Field17"] = dR["OtherPhone"].ToString();
                    newRow["Field18"] = dR["Fax"].ToString();
                    newRow["Field19"] = dR["CreditLimit"].ToString();
                    newRow["Field20"] = dR["strAttention"].ToString();
                    newRow["Field21"] = dR["ysnExported"].ToString();
                    newRow["Field22"] = dR["sngNumDays"].ToString();

                    // Always true for suppliers.
                    newRow["ysnNewSupplier"] = true;

                    // Added immediately; it remains in the dataset even if a later error occurs.
                    dsTransactions.tblSupplier.AddtblSupplierRow(newRow);
                }

                // Closes the reader before returning success.
                dR.Close();

                // Returned even when no supplier matched.
                return "0";
            }
            catch (Exception e)
            {
                // The SQL in the log still shows the ? rather than the supplier ID.
                Program.WriteToLog(string.Format("MS_ExportGen.exportSingleSupplier(): {0} {1}\r\n", e.Message, sSQL));
                return "MSError";
            }
        }

        //*****************************************************************************
        //	exportAllSuppliers - Export All Suppliers
        //*****************************************************************************
        public static string exportAllSuppliers(OleDbConnection dbConn, DataSetFilter dsTransactions)
        {
            // Declared outside the try so the catch can log it.
            string sSQL = "";

            try
            {
                OleDbCommand cmdDB = new OleDbCommand();

                cmdDB.Connection = dbConn;

                // Same joins as the single-supplier query, limited to suppliers with ysnExported
                // equal to 0.
                sSQL = "SELECT tblSuppliers.SupplierID, tblSuppliers.SupplierName, tblSuppliers.TypeofSupplier, tblSuppliers.Address1, tblSuppliers.Address2, tblSuppliers.City, tblSuppliers.ZipCode, tblSuppliers.Country, tblSuppliers.Email, tblSuppliers.PaymentTerms, tblSuppliers.FedTaxID, tblSuppliers.txtCustomerNumber, tblSuppliers.ysnActive, tblSuppliers.Phone, tblSuppliers.Fax, tblSuppliers.OtherPhone, tblSuppliers.CreditLimit, tblSuppliers.strAttention, tblSuppliers.ysnExported, tblSuppliers.State, tblTaxGroups.GroupCode, tblPaymentTerms.sngNumDays FROM tblSuppliers INNER JOIN tblTaxGroups ON tblSuppliers.lngTaxGroupID = tblTaxGroups.GroupID INNER JOIN tblPaymentTerms ON tblSuppliers.PaymentTerms = tblPaymentTerms.PaymentTerm WHERE tblSuppliers.ysnExported=0";

                cmdDB.CommandText = sSQL;
                OleDbDataReader dR;
                dR = cmdDB.ExecuteReader();

                while (dR.Read())
                {
                    {
                        // Checks whether this SupplierID is already in tblFilter.P2; quotes are
                        // doubled to keep the filter literal valid.
                        System.Data.DataRow[] drQueuedSuppliers = dsTransactions.tblFilter.Select(string.Format("P2= '{0}'", dR["SupplierID"].ToString().Replace("'", "''")));

                        // A supplier already queued is skipped.
                        if (drQueuedSuppliers.Length > 0)
                        { }
                        else
                        {

                            DataSetFilter.tblSupplierRow newRow = dsTransactions.tblSupplier.NewtblSupplierRow();

                            // All 22 fields are mapped in the same order as in
                            // exportSingleSupplier.
                            newRow["Field1"] = dR["SupplierID"].ToString();
                            newRow["Field2"] = dR["SupplierName"].ToString();
                            newRow["Field3"] = dR["TypeofSupplier"].ToString();
                            newRow["Field4"] = dR["Address1"].ToString();
                            newRow["Field5"] = dR["Address2"].ToString();
                            newRow["Field6"] = dR["City"].ToString();
                            newRow["Field7"] = dR["State"].ToString();
                            newRow["Field8"] = dR["ZipCode"].ToString();
                            newRow["Field9"] = dR["Country"].ToString();
                            newRow["Field10"] = dR["Email"].ToString();
                            newRow["Field11"] = dR["PaymentTerms"].ToString();
                            newRow["Field12"] = dR["FedTaxID"].ToString();
                            newRow["Field13"] = dR["txtCustomerNumber"].ToString();
                            newRow["Field14"] = dR["GroupCode"].ToString();
                            newRow["Field15"] = dR["ysnActive"].ToString();
                            newRow["Field16"] = dR["Phone"].ToString();
                            newRow["Field17"] = dR["OtherPhone"].ToString();
                            newRow["Field18"] = dR["Fax"].ToString();
                            newRow["Field19"] = dR["CreditLimit"].ToString();
                            newRow["Field20"] = dR["strAttention"].ToString();
                            newRow["Field21"] = dR["ysnExported"].ToString();
                            newRow["Field22"] = dR["sngNumDays"].ToString();

                            // Every supplier added here is flagged as new.
                            newRow["ysnNewSupplier"] = true;

                            // Appended at once, with no rollback.
                            dsTransactions.tblSupplier.AddtblSupplierRow(newRow);
                        }
                    }
                }

                // Closes the reader after the loop.
                dR.Close();

                // Reports success even if every supplier was skipped.
                return "0";
            }
            catch (Exception e)
            {
                // Logs the error message and SQL, and the method then returns "MSError".
                Program.WriteToLog(string.Format("MS_ExportGen.exportAllSuppliers(): {0} {1}\r\n", e.Message, sSQL));
                return "MSError";
            }
        }
    }
}
