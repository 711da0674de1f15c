/*
 * Reads invoices from an OleDb database and flattens each joined result row into a new row of the
 * tblInvoice table in a DataSetFilter dataset, using the generic columns Field1 to Field35 plus a
 * ysnNewInvoice flag. The three static methods share no state: each builds its own command on the
 * caller's connection, which must already be open for ExecuteReader to work. Each reading loop
 * remembers the previous row's invoice number, so the flag is true on the first row of each
 * invoice and false on the rows that follow. Each method returns "0" when its loops finish, or
 * logs the exception with the current SQL text and returns "MSError".
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace MS_ExportGen
{
    /// <summary>
    /// Every member is static and works only through its arguments, so callers pass in both the
    /// connection and the dataset that receives the rows.
    /// </summary>
    public static class Invoice
    {
        /// <summary>
        /// Appends one tblInvoice row for every row the join returns for the given invoice number,
        /// using the tax and other-charge layout for Field23 to Field30. Because several
        /// one-to-many tables are left-joined, one line item can produce many rows. For example, a
        /// line with two detail rows and two tax rows gives four rows, and all four are added.
        /// </summary>
        public static string exportSingleInvoice(System.Data.OleDb.OleDbConnection dbConn, DataSetFilter dsInvoices, string sInvoiceNumber)
        {
            // Declared outside the try block so the catch block can write the SQL text that was
            // being built or run into the log.
            string lsSQL = "";
            try
            {
                // These values persist across loop passes. sinvoiceNumber holds the previous row's
                // invoice number so the loop can tell where a new invoice starts, and strComments
                // is not reset here, so a row with empty comments keeps the last non-empty value.
                string sinvoiceNumber = "", invoiceType = "", strBillTo = "", strCompanyName = "", strShipTo = "";
                string invoiceDate = "", customerPO = "", strComments = "", salesOrderNumber = "";
                bool ysnNewInvoice = true;
                string strNotes = "";

                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = dbConn;

                // Invoices whose bill-to has no customer row, or that have no line items, drop out
                // at the two inner joins. Missing detail, discount, tax and other-charge rows come
                // back as nulls.
                lsSQL = "SELECT tblInvoice.strInvoiceNumber, tblInvoice.strType, tblInvoice.strBillTo, tblCustomers.CompanyName, tblInvoice.dtmDate, " +
                        "tblInvoice.strCustomerPO, tblInvoice.strOrderSource, tblInvoice.strPaymentTerms, tblInvoice.strSalesman, tblInvoice.strShippedVia, tblInvoice.memComments, " +
                        "tblInvoice.strSalesOrderNumber, tblInvoiceLineItem.strItemNumber, tblInvoiceLineItem.strUnit, tblInvoiceLineItem.strDescription, tblInvoiceLineItem.ysnContract, " +
                        "tblInvoiceLineItemDetail.strSerialNumber, tblInvoiceLineItemDetail.dblQuantity, tblInvoiceLineItemDetail.dblCost, tblInvoiceLineItem.dblPrice, tblInvoiceLineItemDiscount.strDescription AS DiscountDesc, " +
                        "tblInvoiceLineItemDiscount.dblRate, tblInvoiceLineItemTaxDetail.strTaxName, tblInvoiceLineItemTaxDetail.dblTaxRate, tblInvoiceLineItemTaxDetail.dblTax, " +
                        "tblInvoiceOC.strDescription AS OCDesc, tblInvoiceOC.dblAmount AS OCAmt, tblInvoiceOCTaxDetail.strTaxName AS OCTaxName, tblInvoiceOCTaxDetail.dblTaxRate AS OCTaxRate, " +
                        "tblInvoiceOCTaxDetail.dblTax AS OCTax, tblInvoice.strShipTo, tblInvoiceLineItem.ysnShowAmount, tblInvoiceLineItemDetail.strWarehouseID, tblInvoiceLineItem.lngSEID ";
                lsSQL += "FROM ((((((tblCustomers INNER JOIN tblInvoice ON tblCustomers.CustomerID = tblInvoice.strBillTo) INNER JOIN tblInvoiceLineItem ON tblInvoice.strInvoiceNumber = tblInvoiceLineItem.strInvoiceNumber) LEFT JOIN tblInvoiceOC ON tblInvoice.strInvoiceNumber = tblInvoiceOC.strInvoiceNumber) LEFT JOIN tblInvoiceLineItemDetail ON tblInvoiceLineItem.lngLineNumber = tblInvoiceLineItemDetail.lngLineNumber) LEFT JOIN tblInvoiceLineItemDiscount ON tblInvoiceLineItem.lngLineNumber = tblInvoiceLineItemDiscount.lngLineNumber) LEFT JOIN tblInvoiceLineItemTaxDetail ON tblInvoiceLineItem.lngLineNumber = tblInvoiceLineItemTaxDetail.lngLineNumber) LEFT JOIN tblInvoiceOCTaxDetail ON tblInvoiceOC.lngOCID = tblInvoiceOCTaxDetail.lngOCID ";
                // OleDb binds parameters by position, so the single question mark takes the one
                // parameter added below, whatever name that parameter has. Rows are ordered by
                // line number so each line's rows stay together.
                lsSQL += "WHERE ((tblInvoice.strInvoiceNumber)=?) ORDER BY tblInvoiceLineItem.lngLineNumber ASC";

                cmd.CommandText = lsSQL;
                // A null invoice number is sent as an empty string, not as a database null.
                cmd.Parameters.AddWithValue("@InvoiceNumber", sInvoiceNumber ?? "");

                OleDbDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // All rows here share one invoice number, so only the first row gets true.
                    // Later rows compare equal to the remembered number and get false.
                    if (sinvoiceNumber != reader["strInvoiceNumber"].ToString())
                    {
                        ysnNewInvoice = true;
                    }
                    else
                    {
                        ysnNewInvoice = false;
                    }
                    sinvoiceNumber = reader["strInvoiceNumber"].ToString();
                    invoiceType = reader["strType"].ToString();
                    strBillTo = reader["strBillTo"].ToString();
                    strShipTo = reader["strShipTo"].ToString();
                    // The value is formatted as four-digit year, two-digit month and two-digit day
                    // with no separators, giving eight digits for a date value.
                    invoiceDate = string.Format("{0:yyyyMMdd}", reader["dtmDate"]);
                    if (!string.IsNullOrEmpty(reader["memComments"].ToString()))
                    {
                        // Line breaks become "|" before the text goes to Program.Truncate with a
                        // limit of 300, so the comments stay on a single line in the output.
                        strComments = Program.Truncate(reader["memComments"].ToString().Replace("\r\n", "|"), 300);
                    }
                    customerPO = reader["strCustomerPO"].ToString();
                    strCompanyName = reader["CompanyName"].ToString();
                    string orderSource = reader["strOrderSource"].ToString();
                    string paymentTerms = reader["strPaymentTerms"].ToString();
                    string salesMan = reader["strSalesman"].ToString();
                    string shippedVia = reader["strShippedVia"].ToString();

                    salesOrderNumber = reader["strSalesOrderNumber"].ToString();

                    // The row is filled column by column and added to the table only at the end of
                    // the pass, so an exception part-way through leaves that row out. Rows added
                    // in earlier passes stay in the table.
                    DataSetFilter.tblInvoiceRow newRow = dsInvoices.tblInvoice.NewtblInvoiceRow();
                    newRow["Field1"] = sinvoiceNumber;
                    newRow["Field2"] = invoiceType;
                    newRow["Field3"] = strBillTo;
                    newRow["Field4"] = strCompanyName;
                    newRow["Field5"] = invoiceDate;
                    newRow["Field6"] = customerPO;
                    newRow["Field7"] = orderSource;
                    newRow["Field8"] = paymentTerms;
                    newRow["Field9"] = salesMan;
                    newRow["Field10"] = shippedVia;
                    newRow["Field11"] = strComments;
                    newRow["Field12"] = salesOrderNumber;
                    newRow["Field31"] = strShipTo;
                    // Field13 is chosen by type and the show-amount flag. For an "SB" line with
                    // ysnShowAmount true and description "Total Labor : 3 hrs", the prefix check
                    // gives "LABOUR". The type test ignores case, but the prefix tests are
                    // case-sensitive. A null ysnShowAmount on an "SB" or "PB" row makes
                    // Convert.ToBoolean throw, which ends the method in the catch block.
                    if (invoiceType.ToUpper().Equals("SB") && Convert.ToBoolean(reader["ysnShowAmount"]))
                    {
                        if (reader["strDescription"].ToString().StartsWith("Total Travel :") || reader["strDescription"].ToString().StartsWith("Total Travel Used on this call :"))
                        {
                            newRow["Field13"] = "TRAVEL";
                        }
                        else if (reader["strDescription"].ToString().StartsWith("Total Labor :") || reader["strDescription"].ToString().StartsWith("Total Labor Used on this call :"))
                        {
                            newRow["Field13"] = "LABOUR";
                        }
                        else
                        {
                            newRow["Field13"] = reader["strItemNumber"].ToString();
                        }
                    }
                    else if (invoiceType.ToUpper().Equals("PB") && Convert.ToBoolean(reader["ysnShowAmount"]))
                    {
                        // For a "PB" row with the flag set, Field13 is the fixed text and the item
                        // number is not used.
                        newRow["Field13"] = "COPYBLOCK";
                    }
                    else
                    {
                        // This branch covers all other types, and also "SB" or "PB" rows whose
                        // show-amount flag is false.
                        newRow["Field13"] = reader["strItemNumber"].ToString();
                    }


                    newRow["Field14"] = reader["strUnit"].ToString();

                    // Field15 is set only when the description has text. Otherwise it keeps the
                    // new row's default value, because strNotes is never written into the row on
                    // that path.
                    if (!string.IsNullOrEmpty(reader["strDescription"].ToString()))
                    {
                        // The service-call heading and its line break are removed first. Remaining
                        // line breaks become "|", and the result, truncated to 300, is wrapped in
                        // double quotes. For example, "A\r\nB" becomes "\"A|B\"".
                        strNotes = reader["strDescription"].ToString().Replace("Parts Used at this Service Call\r\n", "");
                        newRow["Field15"] = "\"" + Program.Truncate(strNotes.Replace("\r\n", "|"), 300) + "\"";
                    }


                    // Columns from rows the left joins did not find are DBNull, and
                    // DBNull.ToString gives an empty string, so these fields become empty rather
                    // than null. Numbers are turned to text with the current culture's ToString.
                    newRow["Field16"] = reader["ysnContract"].ToString();
                    newRow["Field17"] = reader["strSerialNumber"].ToString();
                    newRow["Field18"] = reader["dblQuantity"].ToString();
                    newRow["Field19"] = reader["dblCost"].ToString();
                    newRow["Field20"] = reader["dblPrice"].ToString();
                    newRow["Field21"] = reader["DiscountDesc"].ToString();
                    newRow["Field22"] = reader["dblRate"].ToString();

                    newRow["Field23"] = reader["strTaxName"].ToString();
                    newRow["Field24"] = reader["dblTaxRate"].ToString();
                    newRow["Field25"] = reader["dblTax"].ToString();

                    newRow["Field26"] = reader["OCDesc"].ToString();
                    newRow["Field27"] = reader["OCAmt"].ToString();
                    newRow["Field28"] = reader["OCTaxName"].ToString();
                    newRow["Field29"] = reader["OCTaxRate"].ToString();
                    newRow["Field30"] = reader["OCTax"].ToString();
                    // This test compares exactly, unlike the ToUpper test above. A lowercase "sb"
                    // type still gets the Field13 mapping but gets no service task lookup.
                    if (invoiceType == "SB")
                    {
                        // The lookup runs once for every row of the invoice, not once per invoice.
                        // Single quotes in the invoice number are doubled so the quoted SQL
                        // literal stays intact.
                        newRow["Field32"] = DatabaseHelper.getDataField2(string.Format("SELECT tblServiceTask.strServiceTaskNumber FROM tblServiceTask WHERE (((tblServiceTask.strInvoiceNumber)='{0}'))", sinvoiceNumber.Replace("'", "''")));
                    }
                    newRow["Field33"] = reader["strWarehouseID"].ToString();

                    // The location lookup runs only when the row has an equipment ID and its
                    // description starts with eight spaces followed by "Serial #:". The ID is
                    // inserted into the SQL as it stands.
                    if (!string.IsNullOrEmpty(reader["lngSEID"].ToString()) && reader["strDescription"].ToString().StartsWith("        Serial #:"))
                    {
                        newRow["Field34"] = DatabaseHelper.getDataField2(string.Format("SELECT strLocation FROM tblServiceEquipment WHERE lngSEID={0}", reader["lngSEID"].ToString()));
                    }
                    // The flag marks the first output row of each invoice, so consumers can start
                    // a new invoice there.
                    newRow["ysnNewInvoice"] = ysnNewInvoice;
                    dsInvoices.tblInvoice.AddtblInvoiceRow(newRow);
                }
                // "0" signals success to the caller. An empty result still returns "0" and adds no
                // rows.
                reader.Close();
                return "0";
            }
            catch (Exception ex)
            {
                // The log entry holds the exception message and the SQL text that was being built
                // or run. The caller receives only the "MSError" marker.
                Program.WriteToLog(string.Format("MS_ExportGen.exportAllInvoices(): {0} {1}\r\n", ex.Message, lsSQL));
                return "MSError";
            }
        }

        /// <summary>
        /// Uses the same join and column mapping as exportSingleInvoice, but for every invoice that
        /// matches the export criteria rather than for one invoice number. Invoices whose number
        /// appears in column P2 of the dataset's tblFilter table are left out.
        /// </summary>
        public static string exportAllInvoices(System.Data.OleDb.OleDbConnection dbConn, DataSetFilter dsInvoices)
        {
            string lsSQL = "";
            try
            {
                string sinvoiceNumber = "", invoiceType = "", strBillTo = "", strCompanyName = "", strShipTo = "";
                string invoiceDate = "", customerPO = "", strComments = "", salesOrderNumber = "";
                // Shared across all invoices in the result, these locals carry the previous kept
                // row's values. This is why the sort order in the query matters for the flag.
                bool ysnNewInvoice = true;
                string strNotes = "";

                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = dbConn;

                lsSQL = "SELECT tblInvoice.strInvoiceNumber, tblInvoice.strType, tblInvoice.strBillTo, tblCustomers.CompanyName, tblInvoice.dtmDate, " +
                        "tblInvoice.strCustomerPO, tblInvoice.strOrderSource, tblInvoice.strPaymentTerms, tblInvoice.strSalesman, tblInvoice.strShippedVia, tblInvoice.memComments, " +
                        "tblInvoice.strSalesOrderNumber, tblInvoiceLineItem.strItemNumber, tblInvoiceLineItem.strUnit, tblInvoiceLineItem.strDescription, tblInvoiceLineItem.ysnContract, " +
                        "tblInvoiceLineItemDetail.strSerialNumber, tblInvoiceLineItemDetail.dblQuantity, tblInvoiceLineItemDetail.dblCost, tblInvoiceLineItem.dblPrice, tblInvoiceLineItemDiscount.strDescription AS DiscountDesc, " +
                        "tblInvoiceLineItemDiscount.dblRate, tblInvoiceLineItemTaxDetail.strTaxName, tblInvoiceLineItemTaxDetail.dblTaxRate, tblInvoiceLineItemTaxDetail.dblTax, " +
                        "tblInvoiceOC.strDescription AS OCDesc, tblInvoiceOC.dblAmount AS OCAmt, tblInvoiceOCTaxDetail.strTaxName AS OCTaxName, tblInvoiceOCTaxDetail.dblTaxRate AS OCTaxRate, " +
                        "tblInvoiceOCTaxDetail.dblTax AS OCTax, tblInvoice.strShipTo, tblInvoiceLineItem.ysnShowAmount, tblInvoiceLineItemDetail.strWarehouseID, tblInvoiceLineItem.lngSEID ";
                lsSQL += "FROM ((((((tblCustomers INNER JOIN tblInvoice ON tblCustomers.CustomerID = tblInvoice.strBillTo) INNER JOIN tblInvoiceLineItem ON tblInvoice.strInvoiceNumber = tblInvoiceLineItem.strInvoiceNumber) LEFT JOIN tblInvoiceOC ON tblInvoice.strInvoiceNumber = tblInvoiceOC.strInvoiceNumber) LEFT JOIN tblInvoiceLineItemDetail ON tblInvoiceLineItem.lngLineNumber = tblInvoiceLineItemDetail.lngLineNumber) LEFT JOIN tblInvoiceLineItemDiscount ON tblInvoiceLineItem.lngLineNumber = tblInvoiceLineItemDiscount.lngLineNumber) LEFT JOIN tblInvoiceLineItemTaxDetail ON tblInvoiceLineItem.lngLineNumber = tblInvoiceLineItemTaxDetail.lngLineNumber) LEFT JOIN tblInvoiceOCTaxDetail ON tblInvoiceOC.lngOCID = tblInvoiceOCTaxDetail.lngOCID ";
                // Only invoices whose type is not 'SI', whose status is null and whose exported
                // flag is 0 are read. Sorting by invoice number first keeps each invoice's rows
                // together, which the new-invoice test relies on.
                lsSQL += "WHERE (((tblInvoice.strType)<>'SI') AND ((tblInvoice.strStatus) Is Null) AND ((tblInvoice.ysnExported)=0)) ORDER BY tblInvoice.strInvoiceNumber ASC, tblInvoiceLineItem.lngLineNumber ASC";

                cmd.CommandText = lsSQL;

                OleDbDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Unlike the single-invoice method, comments are cleared on every row, so a
                    // row with empty comments gets an empty Field11 rather than the previous row's
                    // value.
                    strComments = "";
                    // The filter string is a DataTable expression, so single quotes are doubled
                    // for it. For example, invoice A'1 is matched as "P2= 'A''1'". Any match skips
                    // the row.
                    DataRow[] drResult = dsInvoices.tblFilter.Select(string.Format("P2= '{0}'", reader["strInvoiceNumber"].ToString().Replace("'", "''")));

                    // A skipped row does not update sinvoiceNumber. The next kept invoice still
                    // differs from the last kept one, so it is still flagged as new.
                    if (drResult.Length > 0)
                    { continue; }

                    // Because rows are sorted by invoice number, the flag is true exactly on the
                    // first kept row of each invoice in this result.
                    if (sinvoiceNumber != reader["strInvoiceNumber"].ToString())
                    {
                        ysnNewInvoice = true;
                    }
                    else
                    {
                        ysnNewInvoice = false;
                    }
                    sinvoiceNumber = reader["strInvoiceNumber"].ToString();
                    invoiceType = reader["strType"].ToString();
                    strBillTo = reader["strBillTo"].ToString();
                    strShipTo = reader["strShipTo"].ToString();
                    // The date format matches exportSingleInvoice, so both methods give the same
                    // eight-digit form.
                    invoiceDate = string.Format("{0:yyyyMMdd}", reader["dtmDate"]);
                    if (!string.IsNullOrEmpty(reader["memComments"].ToString())) 
                    { 
                        strComments = Program.Truncate(reader["memComments"].ToString().Replace("\r\n", "|"), 300); 
                    }
                    customerPO = reader["strCustomerPO"].ToString();
                    strCompanyName = reader["CompanyName"].ToString();
                    string orderSource = reader["strOrderSource"].ToString();
                    string paymentTerms = reader["strPaymentTerms"].ToString();
                    string salesMan = reader["strSalesman"].ToString();
                    string shippedVia = reader["strShippedVia"].ToString();

                    salesOrderNumber = reader["strSalesOrderNumber"].ToString();

                    DataSetFilter.tblInvoiceRow newRow = dsInvoices.tblInvoice.NewtblInvoiceRow();
                    newRow["Field1"] = sinvoiceNumber;
                    newRow["Field2"] = invoiceType;
                    newRow["Field3"] = strBillTo;
                    newRow["Field4"] = strCompanyName;
                    newRow["Field5"] = invoiceDate;
                    newRow["Field6"] = customerPO;
                    newRow["Field7"] = orderSource;
                    newRow["Field8"] = paymentTerms;
                    newRow["Field9"] = salesMan;
                    newRow["Field10"] = shippedVia;
                    newRow["Field11"] = strComments;
                    newRow["Field12"] = salesOrderNumber;
                    newRow["Field31"] = strShipTo;
                    // The Field13 rules match exportSingleInvoice: a case-insensitive type test,
                    // case-sensitive description prefixes, and a throw on a null ysnShowAmount for
                    // "SB" and "PB" rows.
                    if (invoiceType.ToUpper().Equals("SB") && Convert.ToBoolean(reader["ysnShowAmount"]))
                    {
                        if(reader["strDescription"].ToString().StartsWith("Total Travel :") || reader["strDescription"].ToString().StartsWith("Total Travel Used on this call :"))
                        {
                            newRow["Field13"] = "TRAVEL";
                        }
                        else if(reader["strDescription"].ToString().StartsWith("Total Labor :") || reader["strDescription"].ToString().StartsWith("Total Labor Used on this call :"))
                        {
                            newRow["Field13"] = "LABOUR";
                        }
                        else
                        {
                            newRow["Field13"] = reader["strItemNumber"].ToString();
                        }
                        
                    }
                    else if (invoiceType.ToUpper().Equals("PB") && Convert.ToBoolean(reader["ysnShowAmount"]))
                    {
                        newRow["Field13"] = "COPYBLOCK";
                    }
                    else
                    {
                        newRow["Field13"] = reader["strItemNumber"].ToString();
                    }


                    newRow["Field14"] = reader["strUnit"].ToString();

                    // The description is cleaned, joined with "|", truncated to 300 and quoted in
                    // the same way as in exportSingleInvoice.
                    if (!string.IsNullOrEmpty(reader["strDescription"].ToString()))
                    {
                        strNotes = reader["strDescription"].ToString().Replace("Parts Used at this Service Call\r\n", "");
                        newRow["Field15"] = "\"" + Program.Truncate(strNotes.Replace("\r\n", "|"), 300) + "\"";
                    }


                    newRow["Field16"] = reader["ysnContract"].ToString();
                    newRow["Field17"] = reader["strSerialNumber"].ToString();
                    newRow["Field18"] = reader["dblQuantity"].ToString();
                    newRow["Field19"] = reader["dblCost"].ToString();
                    newRow["Field20"] = reader["dblPrice"].ToString();
                    newRow["Field21"] = reader["DiscountDesc"].ToString();
                    newRow["Field22"] = reader["dblRate"].ToString();

                    newRow["Field23"] = reader["strTaxName"].ToString();
                    newRow["Field24"] = reader["dblTaxRate"].ToString();
                    newRow["Field25"] = reader["dblTax"].ToString();

                    newRow["Field26"] = reader["OCDesc"].ToString();
                    newRow["Field27"] = reader["OCAmt"].ToString();
                    newRow["Field28"] = reader["OCTaxName"].ToString();
                    newRow["Field29"] = reader["OCTaxRate"].ToString();
                    newRow["Field30"] = reader["OCTax"].ToString();
                    if (invoiceType == "SB")
                    {
                        // The service task lookup runs again for every row of each "SB" invoice,
                        // matched exactly by type.
                        newRow["Field32"] = DatabaseHelper.getDataField2(string.Format("SELECT tblServiceTask.strServiceTaskNumber FROM tblServiceTask WHERE (((tblServiceTask.strInvoiceNumber)='{0}'))", sinvoiceNumber.Replace("'", "''")));
                    }
                    newRow["Field33"] = reader["strWarehouseID"].ToString();

                    if (!string.IsNullOrEmpty(reader["lngSEID"].ToString()) && reader["strDescription"].ToString().StartsWith("        Serial #:"))
                    {
                        // The equipment location lookup uses the same eight-space "Serial #:"
                        // prefix test as exportSingleInvoice.
                        newRow["Field34"] = DatabaseHelper.getDataField2(string.Format("SELECT strLocation FROM tblServiceEquipment WHERE lngSEID={0}", reader["lngSEID"].ToString()));
                    }
                    newRow["ysnNewInvoice"] = ysnNewInvoice;
                    dsInvoices.tblInvoice.AddtblInvoiceRow(newRow);
                }
                reader.Close();
                // Rows from every invoice that passed the filter are now in dsInvoices.tblInvoice,
                // ordered by invoice and then by line.
                return "0";
            }
            catch (Exception ex)
            {
                Program.WriteToLog(string.Format("MS_ExportGen.exportAllInvoices(): {0} {1}\r\n",ex.Message, lsSQL));
                return "MSError";
            }
        }

        /// <summary>
        /// Builds the rows for one invoice in a second layout, in two passes over the same command.
        /// The first pass reads line items and the second reads expenses, and both append to
        /// tblInvoice. Field23 to Field29 hold the ship-to customer's name and address, and Field30
        /// to Field35 hold the service task, warehouse, location, region, transaction type and
        /// technician names. Rows whose quantity times price is zero are skipped in both passes.
        /// </summary>
        public static string exportSingleInvoice_NetSuite(System.Data.OleDb.OleDbConnection dbConn, DataSetFilter dsInvoices, string sInvoiceNumber)
        {
            string lsSQL = "";
            try
            {
                string sinvoiceNumber = "", invoiceType = "", strBillTo = "", strCompanyName ="";
                string invoiceDate = "", customerPO = "", strComments = "", salesOrderNumber = "",strShipTo ="";
                // These two values are filled only in the expense pass. The line-item pass writes
                // region and type straight from the reader.
                string strRegionID ="",strSalesOrderDesc="";
                bool ysnNewInvoice = true;
                string strNotes = "";
              
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = dbConn;
                //####################################################################################
                // Inventory Items
                //####################################################################################
                lsSQL = "SELECT tblInvoice.strInvoiceNumber, tblInvoice.strType, tblInvoice.strBillTo, tblCustomers_1.CompanyName,  tblInvoice.dtmDate, " +
                        "tblInvoice.strCustomerPO, tblInvoice.strOrderSource, tblInvoice.strPaymentTerms, tblInvoice.strSalesman, tblInvoice.strShippedVia, tblInvoice.memComments, " +
                        "tblInvoice.strSalesOrderNumber, tblInvoiceLineItem.strItemNumber, tblInvoiceLineItem.strUnit, tblInvoiceLineItem.strDescription, tblInvoiceLineItem.ysnContract, " +
                        "tblInvoiceLineItemDetail.strSerialNumber, tblInvoiceLineItemDetail.dblQuantity, tblInvoiceLineItemDetail.dblCost, tblInvoiceLineItem.dblPrice, tblInvoiceLineItemDiscount.strDescription AS DiscountDesc, " +
                        "tblInvoiceLineItemDiscount.dblRate, tblInvoice.strShipTo, tblInvoiceLineItem.ysnShowAmount, tblInvoiceLineItemDetail.strWarehouseID, tblInvoiceLineItem.lngSEID, " +
                        "tblRegion.strRegionName, tblRegion.strRegionID, tblTransactionTypes.sType, tblInvoiceLineItem.iLineType, " +
                        "tblCustomers.CompanyName AS ShipCompanyName, tblCustomers.Address1, tblCustomers.Address2, tblCustomers.City, tblCustomers.ZipCode, tblCustomers.State " +
                        "FROM tblCustomers AS tblCustomers_1 INNER JOIN tblInvoice ON tblCustomers_1.CustomerID = tblInvoice.strBillTo INNER JOIN tblInvoiceLineItem " +
                        "ON tblInvoice.strInvoiceNumber = tblInvoiceLineItem.strInvoiceNumber INNER JOIN " +
                        "tblCustomers ON tblInvoice.strShipTo = tblCustomers.CustomerID LEFT OUTER JOIN  tblTransactionTypes ON tblInvoice.lngTransactionTypeID = tblTransactionTypes.lngTransactionTypeID LEFT OUTER JOIN " +                       
                        "tblRegion ON tblCustomers_1.strRegionID = tblRegion.strRegionID LEFT OUTER JOIN tblInvoiceLineItemDetail ON tblInvoiceLineItem.lngLineNumber = tblInvoiceLineItemDetail.lngLineNumber LEFT OUTER JOIN tblInvoiceLineItemDiscount " +
                        "ON tblInvoiceLineItem.lngLineNumber = tblInvoiceLineItemDiscount.lngLineNumber ";
                // This query inner-joins the ship-to customer as well as the bill-to customer, so
                // an invoice whose ship-to has no customer row returns no line-item rows.
                lsSQL += "WHERE ((tblInvoice.strInvoiceNumber)=?) ORDER BY tblInvoiceLineItem.lngLineNumber ASC";

                cmd.CommandText = lsSQL;
                cmd.Parameters.AddWithValue("@InvoiceNumber", sInvoiceNumber ?? "");

                OleDbDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // A line with no detail row has a null quantity, which counts as zero.
                    double dTotal = (Convert.IsDBNull(reader["dblQuantity"]) ? 0 : Convert.ToDouble(reader["dblQuantity"])) * Convert.ToDouble(reader["dblPrice"]);
                    if (dTotal == 0)
                    {
                        continue;
                    }
                    // The first kept line-item row gets true. Because sinvoiceNumber carries over
                    // into the expense pass, that pass's first row gets false if any line-item row
                    // was kept.
                    if (sinvoiceNumber != reader["strInvoiceNumber"].ToString())
                    {
                        ysnNewInvoice = true;
                    }
                    else
                    {
                        ysnNewInvoice = false;
                    }
                    sinvoiceNumber = reader["strInvoiceNumber"].ToString();
                    invoiceType = reader["strType"].ToString();
                    strBillTo = reader["strBillTo"].ToString();
                    strShipTo = reader["strShipTo"].ToString();
                    // The custom "/" in this format is replaced by the current culture's date
                    // separator, so the text can differ from slashes on some systems.
                    invoiceDate = string.Format("{0:MM/dd/yy}", reader["dtmDate"]);
                    if (!string.IsNullOrEmpty(reader["memComments"].ToString()))
                    {
                        strComments = Program.Truncate(reader["memComments"].ToString().Replace("\r\n", "|"), 300);
                    }
                    customerPO = reader["strCustomerPO"].ToString();                             
                    // CompanyName comes from the bill-to alias tblCustomers_1. The ship-to
                    // customer's name is read separately as ShipCompanyName.
                    strCompanyName = reader["CompanyName"].ToString();

                    string orderSource = reader["strOrderSource"].ToString();
                    string paymentTerms = reader["strPaymentTerms"].ToString();
                    string salesMan = reader["strSalesman"].ToString();
                    string shippedVia = reader["strShippedVia"].ToString();

                    salesOrderNumber = reader["strSalesOrderNumber"].ToString();

                    DataSetFilter.tblInvoiceRow newRow = dsInvoices.tblInvoice.NewtblInvoiceRow();
                    newRow["Field1"] = sinvoiceNumber;
                    newRow["Field2"] = invoiceType;
                    newRow["Field3"] = strBillTo;
                    newRow["Field4"] = strCompanyName;
                    newRow["Field5"] = invoiceDate;
                    newRow["Field6"] = customerPO;
                    newRow["Field7"] = orderSource;
                    newRow["Field8"] = paymentTerms;
                    newRow["Field9"] = salesMan;
                    newRow["Field10"] = shippedVia;
                    newRow["Field11"] = strComments;
                    newRow["Field12"] = salesOrderNumber;
                   

                    // For "SB" rows with the flag set, Field13 receives an account number found by
                    // the account type in place of the fixed TRAVEL or LABOUR text used by the
                    // other methods.
                    if (invoiceType.ToUpper().Equals("SB") && Convert.ToBoolean(reader["ysnShowAmount"]))
                    {
                        // Besides the description prefixes, an iLineType of "2" selects the travel
                        // branch here, and an iLineType of "1" selects the labor branch below. The
                        // account lookup runs once for each matching row.
                        if (reader["strDescription"].ToString().StartsWith("Total Travel :") || reader["strDescription"].ToString().StartsWith("Total Travel Used on this call :") || reader["iLineType"].ToString() == "2")
                        {
                            newRow["Field13"] = DatabaseHelper.getDataField2("SELECT AccountNumber FROM tblAccounting_Accounts WHERE AccountType ='Travel Revenue'");
                        }
                        else if (reader["strDescription"].ToString().StartsWith("Total Labor :") || reader["strDescription"].ToString().StartsWith("Total Labor Used on this call :") || reader["iLineType"].ToString() == "1")
                        {
                            newRow["Field13"] = DatabaseHelper.getDataField2("SELECT AccountNumber FROM tblAccounting_Accounts WHERE AccountType ='Labor Revenue'");
                        }
                        else
                        {
                            newRow["Field13"] = reader["strItemNumber"].ToString();
                        }

                        // Field35 is filled from the method's invoice number argument, and only on
                        // "SB" rows whose show-amount flag is set.
                        newRow["Field35"] = DatabaseHelper.getTechNames(sInvoiceNumber);
                    }
                    else if (invoiceType.ToUpper().Equals("PB") && Convert.ToBoolean(reader["ysnShowAmount"]))
                    {
                        newRow["Field13"] = "COPYBLOCK";
                    }
                    else
                    {
                        newRow["Field13"] = reader["strItemNumber"].ToString();
                    }


                    newRow["Field14"] = reader["strUnit"].ToString();

                    if (!string.IsNullOrEmpty(reader["strDescription"].ToString()))
                    {                      
                        strNotes = reader["strDescription"].ToString().Replace("Parts Used at this Service Call\r\n", "");
                        newRow["Field15"] = "\"" + Program.Truncate(strNotes.Replace("\r\n", "|"), 300) + "\"";
                    }

                   
                    newRow["Field16"] = reader["ysnContract"].ToString();
                    newRow["Field17"] = reader["strSerialNumber"].ToString();
                    newRow["Field18"] = reader["dblQuantity"].ToString();
                    newRow["Field19"] = reader["dblCost"].ToString();
                    newRow["Field20"] = reader["dblPrice"].ToString();
                    newRow["Field21"] = reader["DiscountDesc"].ToString();
                    newRow["Field22"] = reader["dblRate"].ToString();

                    // In this layout Field23 to Field28 carry the ship-to customer's name and
                    // address, and Field29 carries the ship-to ID.
                    newRow["Field23"] = reader["ShipCompanyName"].ToString();
                    newRow["Field24"] = reader["Address1"].ToString();
                    newRow["Field25"] = reader["Address2"].ToString();
                    newRow["Field26"] = reader["City"].ToString();
                    newRow["Field27"] = reader["ZipCode"].ToString();
                    newRow["Field28"] = reader["State"].ToString();
                    newRow["Field29"] = strShipTo;

                    
                    // Region ID and transaction type come from left joins, so an invoice with no
                    // region or no transaction type gets empty text here.
                    newRow["Field33"] = reader["strRegionID"].ToString();
                    newRow["Field34"] = reader["sType"].ToString();
                    // The service task number goes to Field30 here, where the other two methods
                    // use Field32. The test is again an exact "SB" comparison.
                    if (invoiceType == "SB")
                    {
                        newRow["Field30"] = DatabaseHelper.getDataField2(string.Format("SELECT tblServiceTask.strServiceTaskNumber FROM tblServiceTask WHERE (((tblServiceTask.strInvoiceNumber)='{0}'))", sinvoiceNumber.Replace("'", "''")));
                    }
                    newRow["Field31"] = reader["strWarehouseID"].ToString();

                    // The equipment location goes to Field32 in this layout, using the same
                    // eight-space "Serial #:" prefix test as the other methods.
                    if (!string.IsNullOrEmpty(reader["lngSEID"].ToString()) && reader["strDescription"].ToString().StartsWith("        Serial #:"))
                    {
                        newRow["Field32"] = DatabaseHelper.getDataField2(string.Format("SELECT strLocation FROM tblServiceEquipment WHERE lngSEID={0}", reader["lngSEID"].ToString()));
                    }
                    newRow["ysnNewInvoice"] = ysnNewInvoice;
                    dsInvoices.tblInvoice.AddtblInvoiceRow(newRow);
                }
                // The first reader is closed before the same command and connection run the
                // expense query.
                reader.Close();

                //####################################################################################
                // Expense Items
                //####################################################################################
                lsSQL = "SELECT tblInvoice.strInvoiceNumber, tblInvoice.strType, tblInvoice.strBillTo, tblCustomers_1.CompanyName, tblInvoice.dtmDate, " +
                        "tblInvoice.strCustomerPO, tblInvoice.strOrderSource, tblInvoice.strPaymentTerms, tblInvoice.strSalesman, tblInvoice.strShippedVia, tblInvoice.memComments, " +
                        "tblInvoice.strSalesOrderNumber, tblInvoice.strShipTo, tblRegion.strRegionName, tblRegion.strRegionID, tblTransactionTypes.sType, tblExpenseTypes.strName, " +
                        "tblInvoiceExpenses.strDescription, tblInvoiceExpenses.dblCost, tblInvoiceExpenses.dblPrice, tblInvoiceExpenses.dRetailPrice, tblInvoiceExpenses.dQuantity, tblInvoiceExpenses.dblPriceConverted, " +
                        "tblInvoiceExpenses.ysnContract, " +
                        "tblCustomers.CompanyName AS ShipCompanyName, tblCustomers.Address1, tblCustomers.Address2, tblCustomers.City, tblCustomers.ZipCode, tblCustomers.State " +
                        "FROM tblCustomers AS tblCustomers_1 INNER JOIN " +
                        " tblInvoice ON tblCustomers_1.CustomerID = tblInvoice.strBillTo INNER JOIN tblInvoiceExpenses ON tblInvoice.strInvoiceNumber = tblInvoiceExpenses.strInvoiceNumber INNER JOIN " +
                        "tblExpenseTypes ON tblInvoiceExpenses.lngExpenseTypeID = tblExpenseTypes.lngExpenseTypeID INNER JOIN " +
                        "tblCustomers ON tblInvoice.strShipTo = tblCustomers.CustomerID LEFT OUTER JOIN " +
                        "tblTransactionTypes ON tblInvoice.lngTransactionTypeID = tblTransactionTypes.lngTransactionTypeID LEFT OUTER JOIN " +
                        "tblRegion ON tblCustomers_1.strRegionID = tblRegion.strRegionID ";
                // Expense rows are ordered by expense ID and are appended after all line-item rows
                // of the invoice.
                lsSQL += "WHERE ((tblInvoice.strInvoiceNumber)=?) ORDER BY tblInvoiceExpenses.lngExpID ASC";

                cmd.CommandText = lsSQL;
                // The old parameter must be removed first. Otherwise the command would hold two
                // parameters for its one positional placeholder.
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@InvoiceNumber", sInvoiceNumber ?? "");

                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    double dTotal = Convert.ToDouble(reader["dQuantity"]) * Convert.ToDouble(reader["dRetailPrice"]);
                    if (dTotal == 0)
                    {
                        continue;
                    }
                    if (sinvoiceNumber != reader["strInvoiceNumber"].ToString())
                    {
                        ysnNewInvoice = true;
                    }
                    else
                    {
                        ysnNewInvoice = false;
                    }
                    sinvoiceNumber = reader["strInvoiceNumber"].ToString();
                    invoiceType = reader["strType"].ToString();
                    strBillTo = reader["strBillTo"].ToString();
                    strShipTo = reader["strShipTo"].ToString();
                    invoiceDate = string.Format("{0:MM/dd/yy}", reader["dtmDate"]);
                    if (!string.IsNullOrEmpty(reader["memComments"].ToString()))
                    {
                        strComments = Program.Truncate(reader["memComments"].ToString().Replace("\r\n", "|"), 300);
                    }
                    customerPO = reader["strCustomerPO"].ToString();
                    strCompanyName = reader["CompanyName"].ToString();


                    string orderSource = reader["strOrderSource"].ToString();
                    string paymentTerms = reader["strPaymentTerms"].ToString();
                    string salesMan = reader["strSalesman"].ToString();
                    string shippedVia = reader["strShippedVia"].ToString();

                    salesOrderNumber = reader["strSalesOrderNumber"].ToString();
                    // Region and transaction type are copied into locals here and written to
                    // Field33 and Field34 below.
                    strRegionID = reader["strRegionID"].ToString();
                    strSalesOrderDesc = reader["sType"].ToString();

                    DataSetFilter.tblInvoiceRow newRow = dsInvoices.tblInvoice.NewtblInvoiceRow();
                    newRow["Field1"] = sinvoiceNumber;
                    newRow["Field2"] = invoiceType;
                    newRow["Field3"] = strBillTo;
                    newRow["Field4"] = strCompanyName;
                    newRow["Field5"] = invoiceDate;
                    newRow["Field6"] = customerPO;
                    newRow["Field7"] = orderSource;
                    newRow["Field8"] = paymentTerms;
                    newRow["Field9"] = salesMan;
                    newRow["Field10"] = shippedVia;
                    newRow["Field11"] = strComments;
                    newRow["Field12"] = salesOrderNumber;
                    newRow["Field33"] = strRegionID;
                    newRow["Field34"] = strSalesOrderDesc;
                    // For expense rows the technician names and the service task number are looked
                    // up on every kept row, whatever the invoice type.
                    newRow["Field35"] = DatabaseHelper.getTechNames(sInvoiceNumber);
                    newRow["Field30"] = DatabaseHelper.getDataField2(string.Format("SELECT tblServiceTask.strServiceTaskNumber FROM tblServiceTask WHERE (((tblServiceTask.strInvoiceNumber)='{0}'))", sinvoiceNumber.Replace("'", "''")));

                    // The expense type name becomes Field13, and only the exact, case-sensitive
                    // name "Equipment Charge" is replaced with "Field Inspection".
                    if (reader["strName"].ToString().Equals("Equipment Charge"))
                    {
                        newRow["Field13"] = "Field Inspection";
                    }
                    else                
                    {                      
                            newRow["Field13"] = reader["strName"].ToString();
                        
                    }


                    // Expense descriptions get the same heading removal, "|" joining, truncation
                    // to 300 and quoting as line-item descriptions.
                    if (!string.IsNullOrEmpty(reader["strDescription"].ToString()))
                    {
                        strNotes = reader["strDescription"].ToString().Replace("Parts Used at this Service Call\r\n", "");
                        newRow["Field15"] = "\"" + Program.Truncate(strNotes.Replace("\r\n", "|"), 300) + "\"";


                    }


                    // Expense rows leave Field14, Field17, Field21, Field22, Field31 and Field32
                    // unset. Field20 takes the retail price, matching the value used in the
                    // zero-total test.
                    newRow["Field16"] = reader["ysnContract"].ToString();
                    newRow["Field18"] = reader["dQuantity"].ToString();
                    newRow["Field19"] = reader["dblCost"].ToString();
                    newRow["Field20"] = reader["dRetailPrice"].ToString();

                    // The ship-to name and address fill the same columns as in the line-item pass,
                    // so both kinds of rows line up.
                    newRow["Field23"] = reader["ShipCompanyName"].ToString();
                    newRow["Field24"] = reader["Address1"].ToString();
                    newRow["Field25"] = reader["Address2"].ToString();
                    newRow["Field26"] = reader["City"].ToString();
                    newRow["Field27"] = reader["ZipCode"].ToString();
                    newRow["Field28"] = reader["State"].ToString();
                    newRow["Field29"] = strShipTo;                   
                    newRow["ysnNewInvoice"] = ysnNewInvoice;
                    dsInvoices.tblInvoice.AddtblInvoiceRow(newRow);
                }
                reader.Close();
                // Success is reported only after both passes finish. An exception in the expense
                // pass returns "MSError", but the line-item rows already added stay in the table.
                return "0";
            }
            catch (Exception ex)
            {
                // The logged SQL is whichever of the two queries was current, which shows the log
                // reader which pass failed.
                Program.WriteToLog(string.Format("MS_ExportGen.exportAllInvoices(): {0} {1}\r\n", ex.Message, lsSQL));
                return "MSError";
            }
        }
    }
}
